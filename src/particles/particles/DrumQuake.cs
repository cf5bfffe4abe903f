/*
 * An invisible emitter that ripples ground bits outward for a life equal to its size. Each Update
 * runs the base step five times. Every sub-step in which frame*60 crosses an integer spawns a
 * DRUM_QUAKE_BIT on the ground. Its random Y offset widens as the quake ages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class DrumQuake : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.owner = owner;
            // frame and size start equal, so size - frame measures the elapsed time.
            p.frame = size;
            p.size = size;
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            for (int i = 0; i < 5; i++)
            {

                float time = p.frame;
                base.Update(p);

                // If a sub-step ended the particle, the remaining sub-steps and their bits are
                // skipped.
                if (!p.exists)
                    return;

                if (((int)(time * 60)) != ((int)(p.frame * 60)))
                {
                    float distance = p.size - p.frame;
                    // The spread is ±(100 + 200*elapsed); at 0.5 elapsed it is ±200. The same
                    // offset is added to the bit's trajectory, so farther bits also move outward
                    // faster.
                    float rand = Rand.GetRandomFloat(-100 - distance * 200, 100 + distance * 200);
                    Vector3 l = (p.loc + new Vector3(0, rand, 0));
                    // The bit's height is snapped to the ground height at its offset point.
                    l.Z = Game1.Map().GetGround(l);

                    Game1.pMan.AddParticle(ParticleCatalog.DRUM_QUAKE_BIT, l, p.traj + new Vector3(0, rand, 0), Rand.GetRandomFloat(1,2), 0, 0, p.owner);
                }
            }
        }


        public override void Draw(Particle p, float brite)
        {

        }

    }
}
