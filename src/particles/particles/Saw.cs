/*
 * A ground saw that moves only on flat ground and hits every 1/10 of frame. Its animation cycles
 * through eight sprite cells, and it scales in and out at both ends of its life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class Saw : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = Rand.GetRandomFloat(0,6.28f); p.owner = owner; p.frame = 2;
            // The saw starts on the ground under its spawn point.
            p.loc.Z = Game1.map.Map().GetGround(loc);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            Vector3 oldLoc = p.loc;
            float oldFrame = p.frame;

            base.Update(p);

            // If the ground 100 units to the left or right differs from the current height, the
            // move is undone. This stops the saw at edges and steps.
            if (Game1.Map().GetGround(p.loc + new Vector3(-100, 0, 0)) != p.loc.Z || Game1.Map().GetGround(p.loc + new Vector3(100, 0, 0)) != p.loc.Z)
                p.loc = oldLoc;

            // The hit test runs 100 units above the ground and traj.X * .1 ahead, then the
            // position is restored.
            if ((int)(oldFrame * 10) != (int)(p.frame * 10))
            {
                Vector3 restore = p.loc;

                p.loc.Z += 100;

                p.loc.X += p.traj.X * .1f;

                HitManager.CheckHit(p);

                p.loc = restore;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // The cell is (frame * 50) % 8 + 61, giving 61 to 68; at frame 1, 50 % 8 = 2 gives
            // cell 63.
            int flags = (int)(p.frame * 50) % 8 + 61;

            float scale = 1;

            // Scale ramps from 1 to 0 over the last .25 of frame and from 0 to 1 over the first
            // .25, when frame is above 1.75.
            if (p.frame < .25f)
                scale = p.frame * 4;

            if (p.frame > 1.75f)
                scale = (2 - p.frame) * 4;

            DrawFromTexture(p.loc, flags, new Vector2(1, 1) * scale * 1.25f, 0, brite, brite, brite, 1, p.traj.X < 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
        }
    }
}
