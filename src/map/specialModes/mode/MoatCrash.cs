/*
 * Plays the opening of a crash scene with cinema bars and no HUD. For 2.5 seconds, present players
 * are placed high above a spot near X 1270, Y 990 and held in the hit state. UpdateScroll raises
 * the camera toward Y 200, and the mode ends after five seconds.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class MoatCrash : SpecialMode
    {
        public override void Init()
        {
            base.Init();
            frame=0f;
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override void UpdateScroll()
        {
            float step=5f-frame;
            
            float destY = 200f;
            if(MapEdit.ScrollManager.scroll.Y<destY)
            {
                // While the camera is above Y 200, it is set to 200 - (5 - frame) * 500. That
                // gives -2300 at frame 0 and -300 at frame 4, and reaching 200 at frame 5 stops
                // further changes.
                MapEdit.ScrollManager.scroll.Y = destY - (step * 500f);
            }
            
            base.UpdateScroll();
        }

        public override void Update()
        {
            frame+=Game1.frameTime;

            if(frame<2.5f)
            {
                for(int a=0;a<4;a++)
                {
                    if(Game1.character[a].exists==true)
                    {
                        // Only players below height 1000 are repositioned, so those already lifted
                        // keep their random drop height.
                        if(Game1.character[a].loc.Z<1000f)
                        {
                            Game1.character[a].loc.Z=3000f+Rand.GetRandomFloat(0f,5000f);
                            Game1.character[a].loc.X=1270f+Rand.GetRandomFloat(-500f,500f);
                            Game1.character[a].loc.Y=990f+Rand.GetRandomFloat(-10f,10f);
                        }
                        
                        Game1.character[a].cAnim.SetAnimation("jhit");
                        Game1.character[a].traj=new Vector3();
                        Game1.character[a].state=1;
                    }
                }
            }

            if(frame>5f){Kill();}
            base.Update();
        }
    }
}
