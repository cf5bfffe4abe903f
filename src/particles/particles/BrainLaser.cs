/*
 * Brief red laser flash lasting 0.2 s: Update only counts down the lifetime. Draw re-picks the
 * sprite index every frame and stacks four copies with random thickness.
 */
using MapEdit;

namespace CharlieWin.particles.particles
{
    public class BrainLaser : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            // flags is a sprite index that Draw overwrites each frame.
            p.flags = Rand.GetRandomInt(52, 56);
            p.owner = owner;
            p.frame = 0.2f;
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            p.frame -= Game1.frameTime;
            if (p.frame <= 0) p.exists = false;
        }


        public override void Draw(Particle p, float brite)
        {
            p.flags = Rand.GetRandomInt(52, 56);

            for (int fadeUp = 0; fadeUp < 4; fadeUp++)
            {
                // Alpha is frame*5, capped at 0.3. It stays at 0.3 until frame drops below 0.06,
                // then fades to zero.
                float matte = p.frame * 5f;
                if (matte > 0.3f) matte = 0.3f;

                // Each of the four passes gets its own random height of 0.1 to 1.25, so the beam
                // flickers.
                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), (int)ParticleSprites.laserStream + 1, new Microsoft.Xna.Framework.Vector2(p.size, Rand.GetRandomFloat(0.1f, 1.25f)) * ScrollManager.cannedDepth[0], p.rotation, 1f, 0.1f, 0.1f, matte);
            }
        }

    }
}
