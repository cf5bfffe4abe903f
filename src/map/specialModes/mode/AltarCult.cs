/*
 * Plays a camera cutscene at a fixed map location. Init poses a mummer and four cultists at
 * hard-coded spots, saves the current camera, and sets a target point and zoom. Update advances
 * frame, doubling its rate after 10, and copies the target to the mode in catalog slot 10, cast as
 * BossToast. It lowers the target between frames 8 and 10 and switches each actor's animation once
 * at set times. UpdateScroll and SetGradients use the same frame to ease the camera in and out and
 * to darken the screen, and the mode kills itself after frame 20.
 */
using System;


using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class AltarCult : SpecialMode
    {
        /// <summary>
        /// The mummer uses character slot 8 and the cultists use slots 9 to 12, so MUMMER+1 to
        /// MUMMER+4 in Update are the four cultists.
        /// </summary>
        const int MUMMER=8;
        const int CULT=9;

        public override void Init()
        {
            mode=0;
            frame=0;
            origVec=MapEdit.ScrollManager.scroll;
            origZoom=MapEdit.ScrollManager.zoom;
            destVec=new Vector2(3686, 514);
            destZoom=-9;
            Game1.character[MUMMER].Init(new Vector3(3686, 814, 0), -1, "mummer",  character.Character.Team.BadGuys);
            Game1.character[MUMMER].face=0;
            Game1.character[MUMMER].flags="mummer";
            Game1.character[MUMMER].cAnim.SetAnimation("altar");
            for(int a=0; a<4; a++)
            {
                Vector3 loc=new Vector3();
                switch(a)
                {
                    case 0:
                        loc=new Vector3(3257, 631, 0);
                        break;
                    case 1:
                        loc=new Vector3(4091, 631, 0);
                        break;
                    case 2:
                        loc=new Vector3(3143, 840, 0);
                        break;
                    case 3:
                        loc=new Vector3(4210, 887, 0);
                        break;
                }
                Game1.character[CULT+a].Init(loc, -1, "cultie",  character.Character.Team.BadGuys);
                // Cultists 0 and 2 get face 1, and cultists 1 and 3 get face 0, so they face each
                // other across the altar.
                Game1.character[CULT+a].face=1-(a%2);
                Game1.character[CULT+a].cAnim.SetAnimation("altar");
            }
            base.Init();
        }

        internal override bool GetNoBarriers()
        {
            // 30*0.5 is 15, so barriers are off and characters get move value 3 until frame 15,
            // then move value 0.
            return frame<30*0.5f;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        public override int GetCharMove(int ID)
        {
            if(frame>30*0.5f)
                return 0;
            else
                return 3;
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        internal override bool GetBlockAI()
        {
            return true;
        }

        public override void Update()
        {
            float origFr=frame;
            frame+=Game1.frameTime;
            // After frame 10 the frame time is added twice, so the ease-out from 10 to 20 takes
            // half as long as the first ten units.
            if(frame>10)
                frame+=Game1.frameTime;
            ((BossToast)Game1.map.specialModeMgr.catalog.mode[10]).destVec=destVec;
            ((BossToast)Game1.map.specialModeMgr.catalog.mode[10]).destZoom=destZoom;
            // The target Y moves from 514 to 714 between frames 8 and 10, for example 614 at frame
            // 9. The ease-in still sees 514, and the hold and ease-out use the lowered point.
            if(frame<8)
                destVec=new Vector2(3686, 514);
            else if(frame<10)
                destVec=new Vector2(3686, 514+(frame-8)*100);
            else
                destVec=new Vector2(3686, 514+200);
            // Each check compares frame before and after this update, so it fires only on the
            // single update that crosses the threshold.
            if(origFr<=19 && frame>19)
                Game1.character[MUMMER+1].cAnim.SetAnimation("idle");
            if(origFr<=18 && frame>18)
                Game1.character[MUMMER+2].cAnim.SetAnimation("idle");
            if(origFr<=18.3f && frame>18.3f)
                Game1.character[MUMMER+3].cAnim.SetAnimation("idle");
            if(origFr<=19.2f && frame>19.2f)
                Game1.character[MUMMER+4].cAnim.SetAnimation("idle");
            if(origFr<=6 && frame>6)
                Game1.character[MUMMER].cAnim.SetAnimation("altarrise");
            if(frame>20)
                Kill();
            base.Update();
        }

        internal override bool GetGrindDraw()
        {
            return true;
        }

        internal override void SetGradients(MapEdit.map.MapFX mapFx)
        {
            // blurAmt rises from 0 to 1 over frames 0–5, holds at 1 until 10, then falls to 0 at
            // 20. At frame 15 it is 0.5, scaled to 0.05, which takes 0.05 from red and 0.1 each
            // from green and blue.
            float blurAmt=1;
            if(frame<5)
                blurAmt=frame/5;
            if(frame>10)
                blurAmt=(20-frame)/10;
            blurAmt*=0.1f;
            mapFx.burnR-=blurAmt;
            mapFx.burnG-=blurAmt*2;
            mapFx.burnB-=blurAmt*2;
            CharlieWin.draw.FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.125f*blurAmt);
            base.SetGradients(mapFx);
        }

        internal override void UpdateScroll()
        {
            if(frame<5)
            {
                // Eases from the saved camera to the target over frames 0–5, with GetCosProg given
                // a progress of 0 to 1.
                MapEdit.ScrollManager.scroll.X=origVec.X+(destVec.X-origVec.X)*Trig.GetCosProg(frame/5);
                MapEdit.ScrollManager.scroll.Y=origVec.Y+(destVec.Y-origVec.Y)*Trig.GetCosProg(frame/5);
                MapEdit.ScrollManager.zoom=origZoom+(destZoom-origZoom)*Trig.GetCosProg(frame/5);
            }
            else if(frame<10)
            {
                MapEdit.ScrollManager.scroll.X=destVec.X;
                MapEdit.ScrollManager.scroll.Y=destVec.Y;
                MapEdit.ScrollManager.zoom=destZoom;
            }
            else if(frame<20)
            {
                // Runs the same easing backwards, with progress falling from 1 at frame 10 to 0 at
                // frame 20, so the camera returns to where it started.
                MapEdit.ScrollManager.scroll.X=origVec.X+(destVec.X-origVec.X)*Trig.GetCosProg((20-frame)/10);
                MapEdit.ScrollManager.scroll.Y=origVec.Y+(destVec.Y-origVec.Y)*Trig.GetCosProg((20-frame)/10);
                MapEdit.ScrollManager.zoom=origZoom+(destZoom-origZoom)*Trig.GetCosProg((20-frame)/10);
                // An extra zoom dip that is 0 at frames 10 and 20 and reaches its full 5 at frame
                // 15, where the sine is 1.
                MapEdit.ScrollManager.zoom-=(float)Math.Sin((frame-10)/10*Math.PI)*5;
            }
            else
            {
                MapEdit.ScrollManager.scroll.X=origVec.X;
                MapEdit.ScrollManager.scroll.Y=origVec.Y;
                MapEdit.ScrollManager.zoom=origZoom;
            }
            base.UpdateScroll();
        }
    }
}
