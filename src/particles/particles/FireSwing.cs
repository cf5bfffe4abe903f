/*
 * A brief flame streak, five times wider than tall, that keeps the caller's rotation and turns at
 * a random rate. Update counts down its 0.15 of frame with the adjusted frame time, ageing faster
 * under load. It moves the streak along its trajectory and removes it at zero. Draw grows the
 * streak slightly as frame falls and uses frame*3, at most 0.45, as the last value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class FireSwing : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = Rand.GetRandomInt(52, 56);
            p.owner = owner;
            p.frame = 0.15f;

            p.draw = 1;

            p.rDir = Rand.GetRandomFloat(-1, 1);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float dist = Game1.frameTime;
            dist = Particle.AdjustFrameTime(dist, p);

            // Both thresholds add to the count. Above 100 live particles, frame drops by 3*dist in
            // one step, so the streak lasts about 0.05 seconds.
            if (Game1.pMan.totalParticles > 100)
                p.frame -= dist;

            if (Game1.pMan.totalParticles > 50)
                p.frame -= dist;

            // rDir is between -1 and 1, so the turn rate is at most one unit per adjusted second.
            p.rotation += dist * p.rDir;

            p.loc += p.traj * dist;

            p.frame -= dist;
            if (p.frame <= 0)
                p.exists = false;
        }


        public override void Draw(Particle p, float brite)
        {
            // (1 - frame) runs from 0.85 to 1, so the size barely changes over the streak's life.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(5, 2) * p.size *
                (1 - p.frame) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 3);
        }
    }
}
