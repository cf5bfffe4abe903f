/*
 * A spinning skull projectile with a random 2 to 5 second frame. A hit removes it and bursts ten
 * FIRE particles. Each time frame*50 crosses an integer, a coin toss emits either a fire or a
 * smoke trail particle. Draw cycles through cells 92, 93, 94 and 93. It adds a glow on the ground
 * below the skull and one at the skull itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class Fireskull : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat(0, 6.28f);
            p.owner = owner;
            p.frame = Rand.GetRandomFloat(2, 5);
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {

            float time = p.frame;

            p.rotation += Game1.frameTime;
            base.Update(p);
            
            if (HitManager.CheckHit(p))
            {
                p.exists = false;

                for (int i = 0; i < 10; i++)
                {
                    // The burst particles start at the hit point with random velocities, size 1.
                    Game1.pMan.AddParticle(ParticleCatalog.FIRE, p.loc, Rand.GetRandomVec3(50), 1.0f, 0);
                }
            }

            // The trail check runs even on the step that set exists false, so a hit can still
            // leave one trail particle.
            if (((int)(time * 50)) != ((int)(p.frame * 50)))
            {
                if (Rand.CoinToss(0.5f))
                {
                    Game1.pMan.AddParticle(ParticleCatalog.FIRE, p.loc, Rand.GetRandomVec3(-50, 50, -50, 50, 0, 100), Rand.GetRandomFloat(0.5f, 1.0f), 0);
                }
                else
                {
                    // Smoke starts where the skull was a tenth of a second ago, lifted 10 to 30.
                    Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc - p.traj * 0.1f + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30), Rand.GetRandomVec3(-50, 50, -50, 50, 0, 200), Rand.GetRandomFloat(0.5f, 1.0f), 0);
                }
            }
        }


        public override void Draw(Particle p, float brite)
        {
            int frame = 92;

            // frame 2.37 gives 23 % 4 = 3, which selects cell 93.
            switch (((int)(p.frame * 10) % 4))
            {
                case 0: frame = 92; break;
                case 1:
                case 3: frame = 93; break;
                case 2: frame = 94; break;
            }

            DrawFromTexture(p.loc, frame, new Vector2(1,1), 0, 1, 1, 1, 1, (p.traj.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None));
            // The first glow is placed at ground height under the skull. Both glows scale with
            // size and the layer-0 depth factor.
            Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1), 0.1f, 0.07f, 0, 0.4f * p.size * MapEdit.ScrollManager.cannedDepth[0], -1);
            Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1), 0.1f, 0.07f, 0, 0.2f * p.size * MapEdit.ScrollManager.cannedDepth[0], -1);
        }

    }
}
