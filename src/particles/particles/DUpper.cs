/*
 * A short-lived effect that travels along its trajectory and draws three copies of a randomly
 * picked sprite cell stacked along Z. The middle copy is the largest and strongest of the three.
 * Init sets the facing from the trajectory's direction on screen and a spin direction from flags.
 * Update moves the effect, caps its upward speed late in its life, and removes it when frame
 * reaches zero. Draw fades it in and out from frame, and it glows only in its first 0.02 seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class DUpper : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            // The facing is the screen-space angle from the projected origin to the projected
            // trajectory, so the sprite points the way it travels on screen.
            p.rotation = Trig.GetAngle(MapEdit.ScrollManager.GetScreenLoc(traj, 1), MapEdit.ScrollManager.GetScreenLoc(Vector3.Zero, 1));

            // With flags 0, rDir is 0.5. The start angle is 0.25 before the travel angle, and
            // turning at 1.5 per second for 0.25 seconds brings it 0.125 past that angle.
            p.rDir = 0.5f - flags;
            p.rotation -= (p.rDir * 0.5f);

            p.flags = Rand.GetRandomInt(69, 73);
            p.owner = owner;
            // This is the lifetime in seconds. The Update thresholds (0.1, 0.05) and the Draw
            // thresholds (0.24, 0.23, 0.1) count down from this value.
            p.frame = 0.25f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {

            // While the owner is slowed, movement and lifetime run at a tenth of the speed.
            // Rotation still uses the unscaled frameTime.
            float dist = Game1.frameTime;
            if (p.owner > -1)
                if (Game1.character[p.owner].slow > 0)
                    dist /= 10.0f;

            // The caps stay in effect because traj is stored. Upward Z speed is held to 500 in the
            // last 0.1 of life and to 100 in the last 0.05. Downward speed is not touched.
            if (p.frame < 0.1f)
            {
                if (p.traj.Z > 500)
                    p.traj.Z = 500;
            }

            if (p.frame < 0.05f)
            {
                if (p.traj.Z > 100)
                    p.traj.Z = 100;
            }

            p.loc += (p.traj * dist);

            p.frame -= dist;
            p.rotation += p.rDir * Game1.frameTime * 3;
            if (p.frame <= 0)
                p.exists = false;
        }

        public override void Draw(Particle p, float brite)
        {
            float s = 1;
            // s ramps from 0 to 1 while frame falls from 0.25 to 0.24, holds at 1, then falls
            // linearly over the last 0.1. For example, frame 0.245 and frame 0.05 both give 0.5.
            if (p.frame > 0.24f) s = ((0.25f - p.frame) * 100);
            if (p.frame < 0.1f) s = (p.frame * 10);

            float s2 = 1;
            if (p.frame < 0.1f) s2 = (p.frame * 10);

            // The copies sit at Z offsets -100, 0 and +100. The outer copies get 0.6 of the scale
            // and half of the final value, s*0.4.
            for (int i = 0; i < 3; i++)
                DrawFromTexture(p.loc + new Vector3(0, 0, -100 + i * 100), p.flags, new Vector2(1, 1) * s2 * (i == 1 ? 1.0f :0.6f), p.rotation + (float)Math.PI, 1, 1, 1, (s * 0.4f) * (i == 1 ? 1.0f : 0.5f));

            if (p.frame > 0.23f)
            {
                // Inside this block s rises from 0 to 0.02. After the *50 below, the glow goes
                // from 0 to 1 over the first 0.02 seconds; frame 0.24 gives 0.5.
                s = 0.25f - p.frame;
                if (s > 0.02f)
                    s = 0.02f - s;

                s *= 50;

                Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), 0.1f, 0.1f, 0.1f, s, -1);
            }
        }

    }
}
