/*
 * A flame puff that moves along its trajectory and ages faster when it is near its end or when
 * many particles are live. Update does its own countdown using a per-particle adjusted frame time.
 * Draw grows the puff as frame falls and fades it with frame*3. Draw also removes the puff once it
 * leaves the screen horizontally.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class FireSmash : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, 6.28f);
            p.flags = Rand.GetRandomInt(52, 56);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(0.4f, 0.5f);
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            float dist = Game1.frameTime;
            // dist is the adjusted frame time, used for ageing, spin and movement alike.
            dist = Particle.AdjustFrameTime(dist, p);

            // Each condition subtracts dist once more. With 250 live particles and frame 0.2,
            // frame drops by 4*dist in one step.
            if (p.frame < 0.25f)
                p.frame -= dist;

            if (Game1.pMan.totalParticles > 100)
                p.frame -= dist;

            if (Game1.pMan.totalParticles > 200)
                p.frame -= dist;

            p.rotation += dist;

            p.loc += p.traj * dist;

            p.frame -= dist;
            if (p.frame <= 0)
                p.exists = false;
        }


        public override void Draw(Particle p, float brite)
        {
            Vector2 loc = MapEdit.ScrollManager.GetScreenLoc(p.loc, 0);

            // Only X is tested against the screen, so a puff above or below the screen is kept.
            if ((loc.X < 0) || (loc.X > MapEdit.ScrollManager.screenSize.X))
            {
                p.exists = false;
            }
            else
            {
                // The (1 - frame) factor grows as the puff ages: 0.55 at frame 0.45 and 0.9 at
                // frame 0.1.
                Game1.drawMgr.GetSpritesTexture().Draw(loc, p.flags, new Vector2(1, 1) * p.size * (1 - p.frame) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 3);
            }

        }

    }
}
