/*
 * Runs a particle that falls under gravity, checks hits while owned, sticks to the ground and then
 * expires. Frame runs from 1 to 0 in flight and is reset to 1 on landing, so the landed phase
 * lasts one more unit. Rotation follows the velocity. Draw switches between a stretched flight
 * sprite (150) and a flat ground sprite (151).
 */
namespace CharlieWin.particles.particles
{
    using Microsoft.Xna.Framework;

    /// <summary>Summary description for Web.</summary>
    public class Web : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = 0.5f;
            // The angle is taken between the screen positions of the velocity vector and the
            // origin. Size is fixed at 0.5, and the passed size, rotation and flags reach only
            // base.Init.
            p.rotation = Trig.GetAngle(MapEdit.ScrollManager.GetScreenLoc(traj, 1f), MapEdit.ScrollManager.GetScreenLoc(new Vector3(), 1f));
            p.flags = 150;
            p.owner = owner;
            p.frame = 1f;
            p.grounded = false;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float d = Game1.frameTime;

            if (!p.grounded)
            {
                p.traj.Z -= Game1.frameTime * 1500;

                float zBounds = Game1.Map().GetGround(p.loc);

                // Landing zeroes velocity, snaps to the ground and restarts frame at 1 for the
                // ground phase.
                if (p.loc.Z < zBounds)
                {
                    p.traj = new Vector3();
                    p.loc.Z = zBounds;
                    p.grounded = true;
                    p.frame = 1f;
                }
            }

            //optimize for sound
            if (p.owner > -1)
            {
                //player or monster
                if (HitManager.CheckHit(p))
                {
                    //disable if we hit a monster or player, to reduce sound effects
                    p.owner = -1;
                }
            }

            // Rotation follows the current velocity as (X, -Z).
            p.rotation = Trig.GetAngle(new Vector2(), new Vector2(p.traj.X, -p.traj.Z));

            p.loc += (p.traj * d);
            p.frame -= d;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.grounded)
            {
                // The ground sprite grows in: (1.1 - frame) * 5 is 0.5 at landing and reaches full
                // size at frame 0.9.
                float lilBit = ((1.1f - p.frame) * 5f);
                if (lilBit > 1f)
                {
                    lilBit = 1f;
                }

                Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),
                            151,
                            new Vector2(3f, 0.8f) * p.size * lilBit * MapEdit.ScrollManager.cannedDepth[0],
                            0f,
                            1f, 1f, 1f,
                            p.frame * 4 //ring is faster
                );
            }
            else
            {
                float frameDebug_shit = 1f;
                // The last Draw argument ramps up over the first 0.05 of frame (frame 0.98 gives
                // 0.4 before scaling), ramps down under frame 0.1, and is then scaled by 0.4.
                if (p.frame > (1f - 0.05f))
                {
                        frameDebug_shit = (1f - p.frame) * 20f;
                }

                if (p.frame < (0.1f))
                {
                        frameDebug_shit = p.frame * 10f;
                }

                frameDebug_shit *= 0.4f;

                float dist2Floor = 1f;
                // Within 20 of the ground the horizontal scale shrinks with height; for example,
                // 10 above gives 0.5.
                float whyD = p.loc.Z - Game1.Map().GetGround(p.loc);
                if (whyD < 20f)
                {
                    dist2Floor = whyD / 20f;
                }

                // Scale grows to 1 over the first 0.2 of frame, then is multiplied by 0.7.
                float last = ((1f - p.frame) * 5f);
                if (last > 1f)
                {
                    last = 1f;
                }

                last *= 0.7f;

                Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),
                    150,
                    new Vector2(dist2Floor, 1f) * p.size * last * 3f  * MapEdit.ScrollManager.cannedDepth[0],
                    p.rotation + Trig.PI,
                    1f, 1f, 1f,
                    frameDebug_shit);
            }
        }
    }
}
