/*
 * Scripts a timed run-past. Init places character 4 on the bad team, grabbing character 5, and
 * sets frame to 10. Each update counts frame down and carries character 4 to the right, while the
 * four player slots trail behind at fixed positions. Once frame reaches 3, both scripted
 * characters are removed and the mode ends.
 */
using System;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class Kidnap : SpecialMode
    {
        public override void Init()
        {
            Game1.character[4].Init(new Vector3(-100, 800, 0), -1, "tepes", CharlieWin.character.Character.Team.BadGuys);
            Game1.character[5].Init(new Vector3(), -1, "kelly", CharlieWin.character.Character.Team.GoodGuys);

            Game1.character[4].grabbing=5;
            Game1.character[5].grabbedBy=4;
            Game1.character[5].grabbable=true;

            Game1.character[4].state=0;
            Game1.character[4].face=1;

            Game1.character[4].cAnim.SetAnimation("grun", true);

            frame=10f;
            base.Init();
        }

        
        public override bool IsAnimatedInvUse()
        {
            return false;
        }
        
        public override void Update()
        {
            frame-=Game1.frameTime;
            // At frame 10 this gives X = -100. At frame 4 it gives -100 + 6*500 = 2900, so
            // character 4 moves 500 units per second.
            Game1.character[4].loc.X=-100f+(10f-frame)*500f;

            for(int a=0;a<4;a++)
            {
                float offset=-300f;

                if(frame<6f)
                {
                    // Until frame 6 the offset stays at -300. At frame 4 it becomes -300 + 2*300 =
                    // 300, and players in state 0 turn right and run.
                    offset+=(6f-frame)*300f;
                    
                    if(Game1.character[a].exists==true &&
                       Game1.character[a].state==0)
                    {
                        Game1.character[a].face=1;
                        Game1.character[a].cAnim.SetAnimation("run");
                    }
                }
                
                // Each slot sits 20 units behind the one before it, so at frame 4 slot 3 is at 300
                // - 60 = 240.
                offset-=a*20f;
                Game1.character[a].loc.X=Convert.ToSingle(offset);
            }
            
            if(frame<=3f)
            {
                frame=0f;
                Game1.character[4].exists=false;
                Game1.character[5].exists=false;
                Kill();
            }
            base.Update();
        }

        public override int GetCharMove(int ID)
        {
            return 1;
        }
    }
}
