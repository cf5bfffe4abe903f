/*
 * A debris flash drawn in two parts. One is a tall streak made from the top half of its sprite
 * cell. The other is a flat, yellow-tinted copy of the whole cell, flattened to a fifth of its
 * height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class QuakeBit : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size;p.owner = owner; p.frame = 2; p.flags = Rand.GetRandomInt(52, 56); p.draw = 1;
            p.rotation = Rand.GetRandomFloat(-1, 1)*.25f;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            base.Update(p);
        }
        public override void Draw(Particle p, float brite)
        {
            float light = p.frame;
            float fade = 1;


            // A quick fade-in over the first .1 of frame. At frame 1.95, light is 1.95 * .5 =
            // .975, which the next step caps to .5.
            if (p.frame > 1.9f)
                light *= (2 - p.frame) *10;

            if (light > .5f) light = .5f;

            // After the cap, light can reach at most 1.5.
            light *= 3;

            SheetEdit.TextureSheet.XSprite sp = Game1.drawMgr.GetSpritesTexture().cell[p.flags];

            // Draws only the top half of the cell's source rectangle. Its alpha ramps in while
            // frame is above 1, and below frame .5 it stretches vertically, reaching a Y scale of
            // 5 at frame 0.
            SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), new Rectangle(sp.srcRect.X, sp.srcRect.Y, sp.srcRect.Width, sp.srcRect.Height / 2), new Color(1, 1, 1, light * (p.frame > 1 ? 2 - p.frame : 1)), 0, sp.origin - new Vector2(sp.srcRect.X, sp.srcRect.Y), new Vector2(.5f, 2 + (p.frame < .5f ? (.5f - p.frame) * 6 : 0)) * MapEdit.ScrollManager.cannedDepth[0] * 1.25f, 0, 1);

            // The blue channel is half of red and green, and fade stays 1.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, .2f) * MapEdit.ScrollManager.cannedDepth[0] * fade * p.size, p.rotation, 1 * light, 1 * light, .5f * light, 1);
        }
    }
}
