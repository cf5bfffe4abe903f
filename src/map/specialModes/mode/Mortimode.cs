/*
 * Plays a boss-introduction cutscene over 15 seconds with AI, inventory, movement and HUD held
 * back. Init saves the current view, writes a second camera target into the catalog's mode 10,
 * finds the actor named "mortimer", stops the music and blocks transitions to the left.
 * UpdateScroll moves the camera between the start view and two targets on a fixed timeline. Update
 * fires one-off events as frame crosses set times, including swapping the actor for a spawned
 * monster. Finally it clears bossInFrame on characters with defIdx 13 and calls Kill.
 */
using Microsoft.Xna.Framework;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class Mortimode : SpecialMode
    {
        private Vector2 auxVec;
        private float auxZoom;

        /// <summary>
        /// Index in actorMgr of the last matching actor. If none matches, Init leaves it unchanged.
        /// </summary>
        private int MORT_IDX;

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
            origVec=MapEdit.ScrollManager.scroll;
            origZoom=MapEdit.ScrollManager.zoom;
            destVec=new Vector2(3300f,-184f);
            destZoom=-8f;
            auxVec=new Vector2(3400f,800f);
            auxZoom=-10f;
            
            frame=0f;
            
            // Writes the second target into the destVec and destZoom of the catalog's mode 10, so
            // both modes share it.
            Game1.map.specialModeMgr.catalog.mode[10].destVec=auxVec;
            Game1.map.specialModeMgr.catalog.mode[10].destZoom=auxZoom;
            
            for(int a=0;a<Game1.actorMgr.actor.Length;a++)
            {
                if(Game1.actorMgr.actor[a].exists==true && Game1.actorMgr.actor[a].mDef.name=="mortimer")
                {
                    MORT_IDX=a;
                }
            }
            
            sfx.Music.SetMusic(-1);
            Game1.map.transMgr.canTransLeft=false;
            
            base.Init();
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }
        
        public override int GetCharMove(int ID)
        {
            return 3;
        }
        
        internal override void DrawBack()
        {
            Game1.map.mapBack.Draw(0,1f);
        }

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
            // Camera timeline: from 0 to 2 it eases from the start to the first target, and from 2
            // to 8 it holds. From 8 to 10 it eases to the second target, and from 10 to 13 it
            // holds. From 13 to 15 it eases back to the saved start and stays there.
            if(frame<2f)
            {
                MapEdit.ScrollManager.scroll=origVec+(destVec-origVec)*Trig.GetCosProg(frame/2f);
                MapEdit.ScrollManager.zoom=origZoom+(destZoom-origZoom)*Trig.GetCosProg(frame/2f);
            }
            else if(frame<8f)
            {
                MapEdit.ScrollManager.scroll=destVec;
                MapEdit.ScrollManager.zoom=destZoom;
            }
            else if(frame<10f)
            {
                MapEdit.ScrollManager.scroll=destVec+(auxVec-destVec)*Trig.GetCosProg((frame-8f)/2f);
                MapEdit.ScrollManager.zoom=destZoom+(auxZoom-destZoom)*Trig.GetCosProg((frame-8f)/2f);
            }
            else if(frame<13f)
            {
                MapEdit.ScrollManager.scroll=auxVec;
                MapEdit.ScrollManager.zoom=auxZoom;
            }
            else if(frame<15f)
            {
                // The (15 - frame) / 2 term runs the progress from 1 at frame 13 to 0 at frame 15,
                // so the view returns from auxVec to origVec.
                MapEdit.ScrollManager.scroll=origVec+(auxVec-origVec)*Trig.GetCosProg((15f-frame)/2f);
                MapEdit.ScrollManager.zoom=origZoom+(auxZoom-origZoom)*Trig.GetCosProg((15f-frame)/2f);
            }
            else
            {
                MapEdit.ScrollManager.scroll=origVec;
                MapEdit.ScrollManager.zoom=origZoom;
            }
        }
        
        
        public override void Update()
        {
            float lastFrame=frame;
            frame+=Game1.frameTime;

            // Each event compares lastFrame with frame, so it fires once on the crossing update.
            // At 2 the music and the actor's animation change, at 6 a wine glass is thrown, and at
            // 7 the glass sound plays.
            if(frame>2f && lastFrame<=2f)
            {
                sfx.Music.SetMusic(23);
                Game1.actorMgr.actor[MORT_IDX].SetAnim("secrets",Game1.clothes);
            }
            if(frame>6f && lastFrame<=6f)
            {
                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"throw");
                Game1.pMan.AddParticle(ParticleCatalog.WINEGLASS,new Vector3(3456f,838f,1000f),new Vector3(800f,0f,100f),0f,0f,0,0);
            }
            if(frame>7f && lastFrame<=7f)
            {
                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"glass");
            }

            if(lastFrame<9.3f && frame>=9.3f)
            {
                Game1.actorMgr.actor[MORT_IDX].exists=false;
                
                // At 9.3 the scripted actor is hidden and a monster is made in its place.
                // MakeMonster returns a character index, and a negative result skips the setup.
                int a=CharlieWin.map.bucket.Bucket.MakeMonster("mortimer",new Vector3(3400f,1000f,0f),"mortimer");
                if(a>-1)
                {
                    Game1.character[a].state=1;
                    Game1.character[a].loc.Z=1000f;
                    Game1.character[a].cAnim.SetAnimation("fly");
                    Game1.character[a].face=0;
                }
            }

            if(lastFrame<10f && frame>=10f)
            {
                for(int a=0;a<Game1.character.Length;a++)
                {
                    // At frame 10, every present character with defIdx 13 plays its activate
                    // animation facing 0.
                    if(Game1.character[a].exists==true && Game1.character[a].defIdx==13)
                    {
                        Game1.character[a].cAnim.SetAnimation("activate",true);
                        Game1.character[a].face=0;
                    }
                }
            }
            
            

            // frame keeps increasing past 15, so this branch is reached on any update after that.
            if(frame>15f)
            {
                for(int a=0;a<Game1.character.Length;a++)
                {
                    if(Game1.character[a].exists==true && Game1.character[a].defIdx==13)
                    {
                        Game1.character[a].bossInFrame=false;
                    }
                }
                Kill();
            }
            base.Update();
        }
        
        internal override bool GetHideHUD()
        {
            return true;
        }
    }
}
