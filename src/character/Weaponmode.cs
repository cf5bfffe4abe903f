namespace CharlieWin.character
{
    /// <summary>
    /// Values of Character.weapMode. With a second weapon held, mode 0 swings both (akimbo) and
    /// each shot toggles the mode.
    /// </summary>
    public class Weaponmode
    {
        public const int AKIMBO = 0;
    }
}
