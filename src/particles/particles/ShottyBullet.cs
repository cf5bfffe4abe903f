/*
 * A shotgun pellet that travels along its trajectory and is removed on its first hit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class ShottyBullet : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = 0; p.owner = owner; p.frame = 1; p.draw = 0; p.flags = flags;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            p.rotation += Game1.frameTime;
            base.Update(p);

            if (HitManager.CheckHit(p))
                p.exists = false;
        }
        public override void Draw(Particle p, float brite)
        {
            // A new sprite cell in the 47 to 52 range is picked on each draw, so the pellet
            // flickers. It is flipped when moving right.
            DrawFromTexture(p.loc, Rand.GetRandomInt(47, 52), new Vector2(2, .2f), 0, 1, 1, 1, 1, p.traj.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
        }
    }
}
