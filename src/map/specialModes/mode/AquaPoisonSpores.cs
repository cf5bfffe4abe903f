/*
 * Runs a short attack wave under the same gravity, loot and blood settings as Agua, then calls
 * Init(65) on the special mode manager once frame passes 10. Whole units of frame cycle in threes.
 * When the whole part of frame mod 3 is 2, the screen shakes, with a bass hit and a scream when
 * that phase is entered. When it is 0, attack pods spawn at ground level ahead of the scroll
 * position and move left.
 */
using CharlieWin.debug;
using CharlieWin.sfx;
using CharlieWin.particles;

using Microsoft.Xna.Framework;

using MapEdit;

namespace CharlieWin.map.specialModes.mode
{
    public class AquaPoisonSpores: SpecialMode
    {
        public override void Init()
        {
            // Starting at 1.9 puts the first shake, with its sounds, only a tenth of a unit away.
            frame=1.9f;
            this.mode=0;
            base.Init();
        }

        internal override float GetGravity()
        {
            return 0.7f;
        }

        internal override bool LootDropOk()
        {
            return true;
        }

        public override bool GetNoGroundBlood()
        {
            return true;
        }

        internal override bool IsAgua()
        {
            return true;
        }

        public override void Update()
        {
            float origF=frame;
            frame+=Game1.frameTime;
            if((int)frame>0)
            {
                if((int)frame%3==2)
                {
                    QuakeManager.SetQuake(0.3f);
                    if((int)origF%3==1)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "bass");
                        Sound.PlaySnd(Sound.Category.Vox, "octoscream");
                    }
                }
                // Spawns at most one pod per twentieth of a unit during this phase, at a random X
                // 1000–1500 past the scroll and 60 above the ground there.
                if((int)frame%3==0 && (int)(frame*20)!=(int)(origF*20))
                {
                    float sX=ScrollManager.scroll.X+1000;
                    Vector3 vec=Rand.GetRandomVec3(sX, sX+500, 500, 1150, 60, 60);
                    float ground=Game1.Map().GetGround(vec);
                    vec.Z=ground+60;
                    Game1.pMan.AddParticle(ParticleCatalog.ATTACK_POD, vec, new Vector3(-800, 0, 0), 1, 0, 0, -1);
                }
            }
            if(frame>10)
            {
                // After about 8.1 units from the start, Init(65) is called on the special mode
                // manager every update while frame stays above 10.
                Game1.map.specialModeMgr.Init(65);
            }
            base.Update();
        }
     
    }
}
