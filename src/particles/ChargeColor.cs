namespace CharlieWin.particles
{
    /// <summary>
    /// Tint of a charge spark, by the hero's defIdx (charlie, lester, tommy, rex, kelly).
    /// </summary>
    public enum ChargeColor
    {
        green = 0,
        red = 1,
        yellow = 2,
        orange = 3,
        white = 4
    }
}
