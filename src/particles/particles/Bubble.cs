/*
 * Bubble sprite with a 0.8 s starting frame that spins and, apart from that, relies on the base
 * Update. It grows and fades as frame falls.
 */
using MapEdit;

namespace CharlieWin.particles.particles
{
    public class Bubble : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;

            // A random pick among the bubble sprite cells starting at ParticleSprites.bubble.
            p.flags = Rand.GetRandomInt((int)ParticleSprites.bubble, (int)ParticleSprites.bubble + 2);
            p.owner = owner;
            p.frame = 0.8f;
            p.draw = 0;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            // Above 100 particles, an extra frameTime is taken from frame each update.
            if (Game1.pMan.totalParticles > 100) p.frame -= Game1.frameTime;

            p.rotation += Game1.frameTime;

            base.Update(p);
        }


        public override void Draw(Particle p, float brite)
        {
            // Scale is (1-frame) capped at 0.5, then halved, so it tops out at 0.25 of size. Alpha
            // is frame*2 capped at 0.5. For example, frame 0.8 gives scale 0.1 and alpha 0.5;
            // frame 0.1 gives 0.25 and 0.2.
            float matte = (1f - p.frame);
            if (matte > 0.5f) matte = 0.5f;
            matte *= 0.5f;

            float fadeUp = p.frame * 2f;
            if (fadeUp > 0.5f) fadeUp = 0.5f;

           Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Microsoft.Xna.Framework.Vector2(1f, 1f) * p.size * matte * ScrollManager.cannedDepth[0], 0f, 1f, 1, 1, fadeUp);
        }


    }
}
