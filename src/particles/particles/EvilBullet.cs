/*
 * A projectile with a 5-second frame that spins, runs the base step, and removes itself as soon as
 * HitManager reports a hit. Draw picks a random cell from the same range on every call, so the
 * image flickers. It draws the cell double-width, mirrored when the bullet moves toward +X, and
 * adds a glow that scales with size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class EvilBullet : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = 0;
            p.owner = owner;
            p.frame = 5.0f;
            p.draw = 0;

            p.flags = Rand.GetRandomInt(47, 52);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {

            p.rotation += Game1.frameTime;
            base.Update(p);
            // The hit test runs after the base step, so it sees the position this step has just
            // produced.
            if (HitManager.CheckHit(p))
            {
                p.exists = false;
            }
        }


        public override void Draw(Particle p, float brite)
        {
            int frame = Rand.GetRandomInt(47, 52);

            // The sixth argument alternates between 0 and 1 each time frame*30 changes its integer
            // part.
            DrawFromTexture(p.loc, frame, new Vector2(2, 1) * 2.0f, 0, 1, (((int)(p.frame * 30)) % 2), 0, 1f, (p.traj.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None));
            Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1), 0.1f, 0.07f, 0, 0.6f * p.size, -1);

        }

    }
}
