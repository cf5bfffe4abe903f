namespace DataGen
{
    /// <summary>
    /// Maps the special modes 0-45 travel to when they end: surf whites out to the
    /// ship, the ring fight sends the party to the ring's hall. Plain floors.
    /// </summary>
    public static class ModeEndMaps
    {
        public static void Write()
        {
            foreach (string name in new[] { "ship0", "ringhall" })
                Maps.WriteLevel(new[] { name, "4", "6", "", "setclear" });
        }
    }
}
