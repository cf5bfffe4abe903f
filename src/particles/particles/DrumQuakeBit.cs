/*
 * A ground bit from a drum quake. It moves only briefly, then draws a fading blue column above a
 * flattened copy of its sprite cell. It starts with 0.5 of frame and a random cell. Update zeroes
 * its trajectory once 0.05 has passed, then runs the base step. Draw builds one fade value s from
 * frame and uses it for both sprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class DrumQuakeBit : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.owner = owner;
            p.frame = 0.5f;
            p.flags = Rand.GetRandomInt(52, 56);
            p.draw = 1;
            p.rotation = Rand.GetRandomFloat(-1, 1) * 0.25f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            if (p.frame < 0.45f)
            {
                // The trajectory is cleared before every base step from here on, so the bit holds
                // its place after 0.05 of life.
                p.traj.X = p.traj.Y = p.traj.Z = 0;
            }

            base.Update(p);
        }


        public override void Draw(Particle p, float brite)
        {
            // s is frame times a fade-in over the first 0.1, capped at 0.5, then tripled. For
            // example, frame 0.45 gives 0.225*3 = 0.675, and frame 0.3 gives 0.9.
            float s = p.frame;
            float s2 = 1;

            if (p.frame > 0.4f)
                s *= (0.5f - p.frame) * 10;

            if (s > 0.5f)
                s = 0.5f;

            s *= 3.0f;

            SheetEdit.TextureSheet.XSprite frame = CharlieWin.Game1.drawMgr.GetSpritesTexture().cell[p.flags];

            // This draws only the top half of the cell's source rectangle, tinted blue, with the
            // origin made relative to that rectangle. The Y stretch grows from 2 by (0.5 -
            // frame)*6, so frame 0.25 gives 3.5.
            SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), new Rectangle(frame.srcRect.X, frame.srcRect.Y, frame.srcRect.Width, frame.srcRect.Height / 2), new Color(0.2f, 0.2f, 1.0f, s * (p.frame > 1.0f ? (2-p.frame) : 1)), 0, frame.origin - new Vector2(frame.srcRect.X, frame.srcRect.Y), new Vector2(0.5f, 2.0f + (p.frame < 0.5f ? (0.5f - p.frame) * 6 : 0)) * MapEdit.ScrollManager.cannedDepth[0] * 1.25f, SpriteEffects.None, 1.0f);

            // The flattened copy is 1 by 0.2, scaled by size. Its first two colour arguments are s
            // and its third is 0.5*s.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 0.2f) * MapEdit.ScrollManager.cannedDepth[0] * s2 * p.size, p.rotation, 1 * s, 1 * s, 0.5f * s, 1);
        }

    }
}
