namespace DataGen
{
    /// <summary>
    /// Maps the special modes 0-45 travel to when they end (issue J5): surf whites out to the
    /// ship, the ring fight sends the party to the ring's hall. Plain floors.
    /// </summary>
    public static class J5EndsA
    {
        public static void Write()
        {
            foreach (string name in new[] { "ship0", "ringhall" })
                Maps.WriteLevel(new[] { name, "4", "6", "", "setclear" });
        }
    }
}
