/*
 * A short orange glow with no update logic of its own. It adds one light at the ground under the
 * particle and one at its actual height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class RedGlow : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.owner = owner; p.frame = .15f; p.draw = 0;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Draw(Particle p, float brite)
        {
            // Intensity is frame * 20 capped at 3: it is 3 at the start (frame .15) and 1 at frame
            // .05.
            float lite = p.frame * 20;

            if (lite > 3) lite = 3;

            // The glow on layer 0 is placed at ground height and is slightly smaller than the one
            // on layer 1.
            Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1), .1f * lite, .07f * lite, 0 * lite, .5f * p.size, -1);
            Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1), .1f * lite, .07f * lite, 0 * lite, .6f * p.size, -1);
        }
    }
}
