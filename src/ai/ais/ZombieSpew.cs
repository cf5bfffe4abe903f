namespace CharlieWin.ai.ais
{
    /// <summary>
    /// A zombie that spews: it walks in to attack or wanders like a plain zombie, and now and then
    /// lines up on the screen and fires its special (JOB_SPECIAL_SPEW). Odds: 30% attack, 30%
    /// spew, 25% random walk, 15% idle.
    /// </summary>
    public class ZombieSpew : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                float flip = Rand.GetRandomFloat(0, 1);
                if (flip < 0.3f)
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                }
                else if (flip < 0.6f)
                {
                    SetJob(charAI, JOB_SPECIAL_SPEW, 3f);
                }
                else if (flip < 0.85f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else
                {
                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                }
            }

            base.Update(charAI);
        }
    }
}
