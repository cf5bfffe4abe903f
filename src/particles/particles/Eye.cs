/*
 * A fading 128 by 128 image cut from attribsTex and drawn at a random rotation. frame starts at 1
 * and is advanced only by the base step. Draw turns it into an opacity that peaks at 0.5 halfway
 * through.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class Eye : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.owner = owner;
            p.frame = 1;
            p.draw = 1;
            p.rotation = Rand.GetRandomFloat(-1, 1);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            base.Update(p);
        }


        public override void Draw(Particle p, float brite)
        {
            // The opacity forms a triangle over frame: 0.8 gives 0.2 and 0.3 gives 0.3.
            float s = p.frame;
            if (p.frame > 0.5f)
                s = 1 - p.frame;

            // The origin (64, 64) is the region's centre, so the image rotates in place.
            SpriteTools.sprite.Draw(CharlieWin.Game1.attribsTex, MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), new Rectangle(256, 1152, 128, 128), new Color(1, 1, 1, s), p.rotation, new Vector2(64, 64), MapEdit.ScrollManager.cannedDepth[0], SpriteEffects.None, 1.0f);

        }
    }
}
