namespace CharlieWin.particles
{
    /// <summary>
    /// Cells of the "sprites" sheet that particles draw by name. A range is first to last, or
    /// first to one past last where the caller picks with GetRandomInt.
    /// </summary>
    public enum ParticleSprites
    {
        bubble = 9,
        Explode2 = 14,
        SparkGlow = 14,
        crit = 14,
        CursedStationary = 27,
        CursedMove = 31,
        laserStream = 77,
        beam = 78,
        ShockBit0 = 78,
        ShockBit3 = 81,
        Spark0 = 82,
        Spark2 = 84,
        arrow = 95,
        CircleShadow = 97,
        MagicBag = 14,
        Coin = 109
    }
}
