/*
 * Short cursed sprite lasting 0.45 to 0.5 s that drifts along its trajectory and scrolls left with
 * the highway speed. It grows and fades, and is removed once it leaves the screen horizontally.
 */
using MapEdit;

namespace CharlieWin.particles.particles
{
    public class Cursed : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(-0.5f, 0.5f);

            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.45f, 0.50f);
            p.draw = 3;


            // A random sprite index between the CursedStationary and CursedMove cells.
            p.flags = Rand.GetRandomInt((int)ParticleSprites.CursedStationary, (int)ParticleSprites.CursedMove);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float frameTime = Game1.frameTime;

			// The adjusted time drives movement and normal decay. The load-based extra decay below
			// uses the raw frameTime.
			frameTime = Particle.AdjustFrameTime(frameTime, p);

            // Above 100 particles the lifetime burns twice as fast, and above 200 three times as
            // fast.
            if (Game1.pMan.totalParticles > 100) p.frame -= Game1.frameTime;
            if (Game1.pMan.totalParticles > 200) p.frame -= Game1.frameTime;

            // The highway-speed shift is applied in every mode, not only on highways.
            p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
            p.loc += p.traj * frameTime;

            p.frame -= frameTime;

            if (p.frame <= 0) p.exists = false;//Dissipate.


        }

        public override void Draw(Particle p, float brite)
        {
            Microsoft.Xna.Framework.Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            // Drawing doubles as culling: once the projected X is outside the screen width, the
            // particle is removed and not drawn.
            if (screenLoc.X < 0 || screenLoc.X > ScrollManager.screenSize.X) p.exists = false;
            else
            {
                float speed = 0.5f;
                // Scale is size*(1-frame) and alpha is frame*4. For example, frame 0.25 gives 0.75
                // of size at alpha 1. The tint is 0.5 on all three channels.
                DrawFromTexture(p.loc, p.flags, p.size * (1 - p.frame) * new Microsoft.Xna.Framework.Vector2(1.0f, 1.0f), p.rotation, 0.50f, speed, speed, p.frame * 4f);
            }
        }

    }
}
