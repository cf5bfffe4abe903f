/*
 * Runs a scripted cutscene with AI, inventory, the bucket and the HUD blocked. Init saves the
 * current camera and sets a target, UpdateScroll eases toward that target over five seconds, and
 * Update advances frame and fires actor animation changes as set times are crossed. Update holds
 * frame below 10 until a player presses jump. From frame 20, DrawFore darkens the screen and fades
 * in three text lines one after another.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class MashupMode : SpecialMode
    {
        internal override bool GetBlockAI()
        {
            return true;
        }
        
        public override bool CanShowInv(int ID)
        {
            return false;
        }
        
        public override void Init()
        {
            // UpdateScroll blends from this saved start view to destVec and destZoom.
            origVec=MapEdit.ScrollManager.scroll;
            origZoom=MapEdit.ScrollManager.zoom;
            destVec=new Vector2(3600f,600f);
            destZoom=-10f;
            
            frame=0f;
            
            stuff=new StringBuilder[3];
            stuff[0]=new StringBuilder("I love you Marisol!");
            stuff[1]=new StringBuilder("Thanks for making me");
            stuff[2]=new StringBuilder("the happiest guy ever!");
            base.Init();
        }
        
        
        internal override void DrawBack()
        {
            // Background brightness rises from 0 to 1 over the first five seconds, reaching 0.5 at
            // frame 2.5.
            float brit=frame/5f;
            if(brit>1f){brit=1f;}
            
            Game1.map.mapBack.Draw(1,brit);
        }

        private StringBuilder[] stuff;
        public override bool IsAnimatedInvUse()
        {
            return false;
        }
        
        internal override bool GetBucketBlock()
        {
            return true;
        }

        internal override void UpdateScroll()
        {
            if(frame<5f)
            {
                // GetCosProg of frame/5 shapes the blend over five seconds. After that the view is
                // pinned to the destination.
                MapEdit.ScrollManager.scroll=origVec+(destVec-origVec)*Trig.GetCosProg(frame/5f);
                MapEdit.ScrollManager.zoom=origZoom+(destZoom-origZoom)*Trig.GetCosProg(frame/5f);
            }
            else
            {
                MapEdit.ScrollManager.scroll=destVec;
                MapEdit.ScrollManager.zoom=destZoom;
            }
        }
        
        internal override void DrawFore()
        {
            if(frame<=20f)
            {return;}

            SpriteTools.BeginAlpha();
            // The black overlay's alpha grows by 0.25 per second after frame 20 and reaches full
            // black at frame 24.
            SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(0f,0f,0f,(frame-20f)*0.25f));
            
            
            for(int a=0;a<stuff.Length;a++)
            {
                float alpha=frame-25-(a*2);
                if(alpha>0f)
                {
                    text.Text.DrawText(stuff[a],MapEdit.ScrollManager.screenSize/2f+new Vector2(0f,-100f)+new Vector2(0f,a*60f),new Color(1f,1f,1f,alpha),1f,1); 
                }
            }
            
            SpriteTools.End();
        }
        
        
        public override void Update()
        {
            float lastFrame=frame;
            frame+=Game1.frameTime;

            
            // These are fixed slots in actorMgr that the later steps animate.
            int plrAnim=15;
            int melAnim=7;
            // Each step compares the previous and the new frame, so it fires only on the update
            // that crosses its time.
            if(lastFrame<8f && frame>=8f)
            {
                Game1.actorMgr.actor[plrAnim].SetAnim("meknee",Game1.clothes);
            }
            if(lastFrame<9f && frame>=9f)
            {
                Game1.actorMgr.actor[melAnim].SetAnim("marisoloo",Game1.clothes);
            }
            if(lastFrame<10f && frame>=10f)
            {
                // Rolling frame back to lastFrame keeps it below 10, so this check repeats every
                // update. When any of the four players holds jump, frame moves to 10.9 and the
                // step at 11 follows on a later update.
                frame=lastFrame;
                for(int a=0;a<4;a++)
                {
                    if(Game1.character[a].charKeys.keyJump==true)
                    {
                        frame=10.9f;
                    }
                }
            }
            if(lastFrame<11f && frame>=11f)
            {
                Game1.actorMgr.actor[plrAnim].SetAnim("megive",Game1.clothes);
                Game1.actorMgr.actor[melAnim].SetAnim("marisolring",Game1.clothes);
            }
            if(lastFrame<13f && frame>=13f)
            {
                Game1.actorMgr.actor[plrAnim].SetAnim("hugs",Game1.clothes);
                Game1.actorMgr.actor[melAnim].exists=false;
            }

            base.Update();
        }
        
        internal override bool GetHideHUD()
        {
            return true;
        }
    }
}
