/*
 * Runs a three-second lights-out effect with sprint, jump, character markers and HUD suppressed.
 * Update advances frame, plays one sound on passing 0 and another on passing 2, and ends the mode
 * after 3. Over the same timeline, SetGradients lowers gamma to darken the map and adds a
 * brightness flash between 2.25 and 3.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class MidDolls : SpecialMode
    {
        public override void Init()
        {
            mode=MODE_IN;
            frame=0f;
            base.Init();
        }
        
        internal override bool GetSlowDown()
        {
            return true;
        }

        public override bool GetNoSprintOrJump()
        {
            return true;
        }

        internal override bool GetHideCharMarkers()
        {
            return true;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool GetGrindDraw()
        {
            return true;
        }

        internal override void SetGradients(MapEdit.map.MapFX mapFx)
        {
            if(frame>=2f && frame >=2.25f)
            {
                if(frame<2.5f)
                {
                    // The flash rises 4 per second from 2.25 to +1 at 2.5, then falls 2 per second
                    // back to 0 at 3.
                    mapFx.brite+=(frame-2.25f)*4f;
                }
                else if(frame<3f)
                {
                    mapFx.brite+=(3f-frame)*2f;
                }
            }
            
            
            float fade=0f;
            // fade rises from 0 to 1 in the first second, holds at 1 until frame 2, then falls to
            // 0 at frame 3.
            if(frame<1f){fade=frame;}
            else if(frame<2f){fade=1f;}
            else{fade=3f-frame;}
            
            // burn stays 0, so the burn subtractions below leave the colours unchanged.
            float burn=0f;

            float cappedFade=fade;
            if(cappedFade>0.9f){cappedFade=0.9f;}
            burn*=0.5f;

            mapFx.burnR-=burn;
            mapFx.burnG-=burn;
            mapFx.burnB-=burn;
            
            if(fade>0f)
            {
                // At fade 1, gamma drops by 0.25 plus (1 - 0.9) * 8 = 0.8, or 1.05 in all. Below
                // 0.9 only the linear part applies.
                mapFx.gamma-=fade*0.25f;
                if(fade>0.9f)
                {
                    mapFx.gamma-=(fade-0.9f)*8f;
                }
            }
            base.SetGradients(mapFx);
        }

        public override void Update()
        {
            float lastFrame=frame;
            frame+=Game1.frameTime;

            if(frame>0f && lastFrame<=0f)
            {
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX,"poweroff");
            }
            if(frame>2f && lastFrame<=2f)
            {
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX,"poweron");
            }

            if(frame>3f){Kill();}
            base.Update();
        }
    }
}
