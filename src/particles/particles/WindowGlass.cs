/*
 * Simulates a shard that spins, falls, bounces off a flat floor at Z 0 and lies there until its
 * random 1 to 2 unit life ends, blinking in its last half unit. Height is tested against Z 0, not
 * the map ground.
 */
namespace CharlieWin.particles.particles
{
    using Microsoft.Xna.Framework;

    /// <summary>Summary description for WindowGlass.</summary>
    public class WindowGlass : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(1f, 2f);
            p.grounded = false;
            // Random spin of -5 to 5 rad per unit.
            p.rDir = Rand.GetRandomFloat(-5, 5);
            p.draw = 1;

            // Shard size is random from 0.5 to 1; the size argument reaches only base.Init.
            p.size = Rand.GetRandomFloat(.5f, 1f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float d = Particle.AdjustFrameTime(Game1.frameTime, p);

            p.rotation += (d * p.rDir);

            p.frame -= d;

            if (!p.grounded)
            {
                p.traj.Z -= d * 2500;
                if (p.loc.Z < 5)
                {
                    // Only fast impacts bounce: traj.Z -1200 is lifted to Z 5 and becomes 600
                    // upward, while slower shards settle at Z 0.
                    if (p.traj.Z < -1000)
                    {
                        p.loc.Z = 5;
                        p.traj.Z *= -0.5f;
                    }
                    else
                    {
                        p.loc.Z = 0;
                        p.grounded = true;
                    }
                }
            }
            else
            {
                // Grounded shards are pinned with zero velocity; rotation keeps changing, but Draw
                // ignores it when grounded.
                p.loc.Z = 0;
                p.traj = new Vector3();
            }

            p.loc += (p.traj * d);
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float rotate = 0;

            // In the last half unit the shard skips every other 1/60 of frame, so it blinks out.
            if ((p.frame < 0.5f) && (int)(p.frame * 60f) % 2 == 0)
            {
                return;
            }
            else
            {
                // Always drawn dark grey at 0.3, ignoring brite, at 2 * size.
                float r = 0.3f;
                float g = 0.3f;
                float b = 0.3f;

                //we'll assume we're never rotating between the two! (we have a specific throw motion)
                if (!p.grounded)
                {
                    rotate = p.rotation;
                }

                //fix window 5 spin on distance hax
                if (float.IsNaN(rotate))
                {
                    rotate = 0;
                }

                Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),
                    43,
                    new Vector2(1f, 1f) * 2f * p.size * MapEdit.ScrollManager.cannedDepth[0],
                    rotate,
                    r, g, b,
                    1f
                );
            }
        }
    }
}
