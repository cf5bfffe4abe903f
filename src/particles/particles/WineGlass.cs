/*
 * Simulates a spinning object that falls for up to 2 units of frame time, sprays blood particles
 * during its first quarter unit and is removed as soon as it is below Z 5.
 */
namespace CharlieWin.particles.particles
{
    using Microsoft.Xna.Framework;

    /// <summary>Summary description for WineGlass.</summary>
    public class WineGlass : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 2f;
            p.grounded = false;
            p.rDir = Rand.GetRandomFloat(-1, 1);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float d = Particle.AdjustFrameTime(Game1.frameTime, p);

            p.rotation += (d * p.rDir);

            float delayB = p.frame;
            p.frame -= d;

            // Spray happens only while frame is above 1.75 and has crossed a 1/60 boundary this
            // tick; spray size 2 - frame grows from near 0 to 0.25.
            if (p.frame > 1.75f && !((int)(delayB * 60) == (int)(p.frame * 60)))
            {
                Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, p.loc + new Vector3(0, 0, 30), Rand.GetRandomVec3(-500, 500, 0, 0, 200, -200), 2f - p.frame);
            }

            p.traj.Z -= d * 2500;
            // Below Z 5 the particle is removed before moving; otherwise it moves and ages out at
            // frame 0.
            if (p.loc.Z < 5)
            {
                p.exists = false;
            }
            else
            {
                p.loc += (p.traj * d);

                if (p.frame <= 0)
                {
                    p.exists = false;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float rotate = 0;

            rotate = p.rotation;

            //fix window 5 spin on distance hax
            if (float.IsNaN(rotate))
            {
                rotate = 0;
            }

            // Sprite 90 at a fixed 0.8 scale, lit by brite and ignoring p.size.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc),
                90,
                new Vector2(1f, 1f) * 0.8f * MapEdit.ScrollManager.cannedDepth[0],
                rotate,
                brite, brite, brite,
                1f
            );
        }
    }
}
