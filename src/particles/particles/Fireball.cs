/*
 * A falling fireball with no drawing of its own; only its trail of FIRE and SMOKE_SMASH particles
 * shows. Init calls Set on the second fxBrite entry of the camera manager. Update spins the
 * fireball, runs the base step, and pulls its vertical speed down. It removes the fireball once
 * its height goes below zero. Each time frame*50 crosses an integer, a coin toss emits either a
 * fire or a smoke trail particle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class Fireball : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, 6.28f);
            p.flags = Rand.GetRandomInt(52, 56);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(2, 5);
            p.draw = 1;

            Game1.camMgr.fxBrite[1].Set();

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {

            float time = p.frame;

            p.rotation += Game1.frameTime;
            base.Update(p);

            // Vertical speed drops by 1500 per second. A fireball launched upward at 600 starts
            // falling after 0.4 seconds.
            p.traj.Z -= Game1.frameTime * 1500;
            // The test is against height zero, not the map's ground height at that point.
            if (p.loc.Z < 0)
            {
                p.exists = false;
            }

            if (((int)(time * 50)) != ((int)(p.frame * 50)))
            {
                if (Rand.CoinToss(0.5f))
                {
                    Game1.pMan.AddParticle(ParticleCatalog.FIRE, p.loc, Rand.GetRandomVec3(-50, 50, -50, 50, 0, 100), Rand.GetRandomFloat(0.5f, 1.0f), 0);
                }
                else
                {
                    // Smoke starts where the fireball was a tenth of a second ago, lifted 10 to
                    // 30.
                    Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc - p.traj * 0.1f + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30), Rand.GetRandomVec3(-50, 50, -50, 50, 0, 200), Rand.GetRandomFloat(1, 2), 0);
                }
            }
        }


        public override void Draw(Particle p, float brite)
        {
        }

    }
}
