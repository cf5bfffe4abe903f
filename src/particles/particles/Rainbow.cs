/*
 * A spinning rainbow sprite that grows and fades over a short life starting at frame .15. It dies
 * faster when many particles exist.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CharlieWin.particles.particles
{
    public class Rainbow : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc; p.traj = traj; p.size = size; p.rotation = rotation; p.flags = 154; p.owner = owner; p.frame = .15f; p.draw = 1;
            p.rDir = Rand.GetRandomFloat(-.5f, .5f);
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float frameSpeed = Game1.frameTime;

            frameSpeed = Particle.AdjustFrameTime(frameSpeed, p);

            // Above 100 particles, frame drops by three steps per update; above 50, by two.
            if (Game1.pMan.totalParticles > 100)
                p.frame -= frameSpeed;

            if (Game1.pMan.totalParticles > 50)
                p.frame -= frameSpeed;

            // Spin speed comes from rDir, which is random between -.5 and .5.
            p.rotation += frameSpeed * p.rDir;

            p.loc += p.traj * frameSpeed;

            p.frame -= frameSpeed;

            if (p.frame <= 0)
                p.exists = false;
        }
        public override void Draw(Particle p, float brite)
        {
            // Scale is 5 * size * (1 - frame), starting at 4.25 * size. Alpha is frame * 3,
            // starting at .45.
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(5, 5) * p.size * (1 - p.frame) * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 3);
        }
    }
}
