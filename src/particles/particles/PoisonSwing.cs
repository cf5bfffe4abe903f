/*
 * A short-lived sprite that flies along its trajectory and fades. It is hidden below height 30 and
 * thins out between heights 30 and 50.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class PoisonSwing : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            // The sprite cell is chosen at random from the 121 to 124 range, and frame starts at
            // .3.
            p.loc = loc; p.traj = traj; p.size = size; p.flags = Rand.GetRandomInt(121, 124); p.owner = owner; p.frame = .3f; p.draw = 0;
            p.rotation = rotation;
            p.rDir = Rand.GetRandomFloat(0, 1);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float frameSpeed = Game1.frameTime;

            frameSpeed = Particle.AdjustFrameTime(frameSpeed, p);

            // When more than 100 particles exist, frame also drops by the raw frame time. This
            // roughly halves the particle's life.
            if (Game1.pMan.totalParticles > 100)
                p.frame -= Game1.frameTime;

            p.loc += p.traj * frameSpeed;

            p.frame -= frameSpeed;

            if (p.frame <= 0)
                p.exists = false;
        }
        public override void Draw(Particle p, float brite)
        {
            // Since frame starts at .3, 1 - frame starts at .7, so the .5 cap sets the scale.
            float smallness = 1 - p.frame;

            if (smallness > .5f) smallness = .5f;

            float fade = 1;

            // Fade goes linearly from 1 at height 50 to 0 at height 30; for example, height 40
            // gives .5.
            if (p.loc.Z < 50)
                fade *= (p.loc.Z - 30) / 20;

            if (p.loc.Z < 30) return;

            // Alpha is frame * 2 * fade, so it starts at .6 and falls to 0.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * smallness * MapEdit.ScrollManager.cannedDepth[0], p.rotation + (float)Math.PI/2, 0, 1, 0, p.frame * 2 * fade);
        }
    }
}
