/*
 * An invisible emitter that lives 5 seconds, spreading gas clouds and putting a drugs debuff on
 * characters near its centre. Its reach grows with age. Each Update runs the base step, then
 * compares frame before and after that step to fire on fixed ticks. Clouds spawn five times a
 * second and debuff checks run ten times a second. The owner character is never debuffed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace  CharlieWin.particles.particles
{
    public class DrugsGasFarm : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            // The stored location is 800 lower in Y. Update adds 800 back to get the working
            // centre, bloc.
            p.loc.Y -= 800;
            p.traj = traj;
            p.size = size;
            p.owner = owner;
            p.frame = 5;
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            float time = p.frame;
            base.Update(p);

            Vector3 bloc = p.loc + new Vector3(0, 800, 0);
            // This is the elapsed time, from 0 to 5 seconds. It widens both the cloud scatter and
            // the hit box in Y.
            float distance = 5 - p.frame;

            // A cloud spawns whenever frame*5 crosses an integer, which stops in the final second.
            // Y scatter is ±50 per elapsed second.
            if (p.frame > 1)
                if (((int)(time * 5)) != ((int)(p.frame * 5)))
                {
                    Game1.pMan.AddParticle(ParticleCatalog.MOD_CLOUD, bloc + Rand.GetRandomVec3(-100, 100, distance * -50, distance * 50, 200, 300), 
                        Rand.GetRandomVec3(-50, 50, -20, 20, -100, 0), Rand.GetRandomFloat(2, 3), 0, 16, 0);
                }

            // Every character except the owner within ±120 in X and ±(100 + 5*elapsed) in Y of
            // bloc gets the debuff with value 5. After 2 seconds, for example, the Y range is
            // ±110.
            if (p.frame < 5)
                if (((int)(time * 10)) != ((int)(p.frame * 10)))
                {
                    for (int i = 0; i < Game1.character.Length; i++)
                        if (i != p.owner)
                        {
                            Vector3 diff = Game1.character[i].loc - bloc;
                            if ((diff.X > -120) && (diff.X < 120) && (diff.Y > -100 - distance * 5) && (diff.Y < 100 + distance * 5))
                                Game1.character[i].buffs.SetBuff(CharlieWin.character.CharBuffs.DEBUFF_DRUGS, 5);
                        }
                }
        }


        public override void Draw(Particle p, float brite)
        {
        }
    }
}
