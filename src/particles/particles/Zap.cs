/*
 * A 0.1-unit spark that drifts, spins, randomly re-rolls its angle, spin and sprite, grows as it
 * ages and sometimes adds glows. It ages faster when many particles are live.
 */
namespace CharlieWin.particles.particles
{
    using Microsoft.Xna.Framework;

    /// <summary>Summary description for Zap.</summary>
    public class Zap : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // Sprite index from the 78..82 range, re-rolled later in Update.
            p.flags = Rand.GetRandomInt(78, 82);

            p.owner = owner;
            p.frame = 0.1f;
            p.draw = 1;
            p.rDir = Rand.GetRandomFloat(-1, 1);


            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float d = Particle.AdjustFrameTime(Game1.frameTime, p);

            float delayB = p.frame;

            if (Game1.pMan.totalParticles > 100)
            {
                // Above 100 live particles, frame also drops by an extra frameTime each tick,
                // which shortens the spark's life.
                p.frame -= Game1.frameTime;
            }

            // Spin is 10 times rDir per unit, so up to ±10 rad.
            p.rotation += Game1.frameTime * p.rDir * 10;

            p.loc += (p.traj * d);
            p.frame -= d;

            // Each tick that crosses a 1/60 boundary of frame has a 50% chance to re-roll angle,
            // spin and sprite.
            if (!((int)(p.frame * 60) == (int)(delayB * 60)))
            {
                if (Rand.CoinToss(.5f))
                {
                    p.rotation = Rand.GetRandomFloat(0, 6.28f);
                    p.rDir = Rand.GetRandomFloat(-1, 1);
                    p.flags = Rand.GetRandomInt(78, 82);
                }
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Scale is 1 - frame, so it grows from 0.9 at birth toward 1. Red and green are a
            // tenth of rotation, so the tint shifts with the angle.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),
                p.flags,
                new Vector2(1f,1f) * p.size * (1f - p.frame) * MapEdit.ScrollManager.cannedDepth[0],
                p.rotation,
                p.rotation * 0.1f, p.rotation * .1f, 1f,
            p.frame * 10); //hax to make it recalculate every frame!

            // About one draw in five adds a glow at the ground point under the spark and another
            // at the spark itself.
            if (Rand.CoinToss(.2f))
            { 
                Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f), 0.1f, 0.15f, 0.2f, 0.1f, -1f);

                Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f, 0.15f, 0.2f, 0.2f, -1f);
            }

        }
    }
}
