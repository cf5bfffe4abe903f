/*
 * A slowly spinning spray sprite with a random direction and spin that fades in and out over two
 * units of frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class ShipSpray : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = Rand.GetRandomFloat(0, (float)Math.PI * 2); p.flags = Rand.GetRandomInt(9, 14); p.owner = owner; p.frame = 2; p.grounded = false; p.rDir = Rand.GetRandomFloat(-.5f, .5f); p.draw = 1;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            p.rotation += p.rDir * Game1.frameTime;
            base.Update(p);
        }
        public override void Draw(Particle p, float brite)
        {
            // Fade rises from 0 at frame 2 to .2 at frame 1, then falls back: it is .1 at both 1.5
            // and .5.
            float fade = (p.frame > 1 ? 2 - p.frame : p.frame) * .2f;

            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, brite * .9f, brite, brite, fade);
        }
    }
}
