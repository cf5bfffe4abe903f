/*
 * Plays an ascent sequence of about 15 units of frame. The camera scrolls 7000 units up while the
 * first four characters are lifted, kept at full HP, drawn toward fixed X/Y points and given
 * sparkles. Other existing characters start hovering on a stagger, and those in the hover
 * animation circle their AI target at stepped heights. From frame 10 to 15 the screen fades to
 * white through an additive overlay and the music volume drops, while the music filter value falls
 * from 1 to 0 and the aux filter rises from 0 to 1. HUD, markers, inventory, joining and AI are
 * off throughout, and SetMode(4) is called once frame passes 15.
 */
using System;


using Microsoft.Xna.Framework;

using MapEdit;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class Ascend : SpecialMode
    {
        public override void Init()
        {
            frame=0;
            base.Init();
        }

        internal override bool GetOpenCeiling()
        {
            return true;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool GetBlockAI()
        {
            return true;
        }

        internal override void DrawFore()
        {
            SpriteTools.BeginAdditive();
            if(frame>10)
            {
                // Adds a grey that grows from 0 at frame 10 to 1 at frame 15, for example 0.4 at
                // frame 12, so the additive draw whitens the whole screen.
                float alpha=frame-10;
                alpha/=5;
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(alpha, alpha, alpha, 1));
            }
            SpriteTools.End();
        }

        public override float GetMusicVol()
        {
            // Volume is 1 until frame 10 and then falls linearly to 0 at 13, for example 0.5 at
            // 11.5.
            if(frame>13)
                return 0;
            else if(frame>10)
                return (13-frame)/3;
            else
                return 1;
        }

        internal override float GetAuxFilter()
        {
            return frame/15;
        }

        public override float GetMusicFilter()
        {
            return (15-frame)/15;
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        public override bool IsAnimatedInvUse()
        {
            return false;
        }

        internal override void UpdateScroll()
        {
            if(frame>1)
            {
                // Progress runs from frame 1 to 15 through 1-cos(t·1.57), which starts slow and
                // speeds up. At frame 8, t is 0.5 and the result is about 0.29, so the camera has
                // moved about 2050 of its 7000 units.
                float prg=(frame-1)/14;
                prg=1-(float)Math.Cos(prg*1.57f);
                ScrollManager.scroll.Y=(destVec.Y-origVec.Y)*prg+origVec.Y;
            }
        }

        internal override bool GetHideCharMarkers()
        {
            return true;
        }

        internal override bool CanJoin()
        {
            return false;
        }

        public override void Update()
        {
            float origF=frame;
            frame+=Game1.frameTime;
            // Fires each time frame*0.6 crosses a whole number, about every 1.67 units, playing
            // the defib sound and a brightness flash.
            if((int)(origF*0.6f)!=(int)(frame*0.6f))
            {
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "defib");
                Game1.camMgr.fxBrite[6].Set();
            }
            if(frame>4 && origF<=4)
            {
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "holy");
            }
            // Before frame 1 the start and target scroll are taken again on each update, so the
            // climb begins from wherever the camera is when frame 1 is reached.
            if(frame<1)
            {
                origVec=ScrollManager.scroll;
                destVec=ScrollManager.scroll+new Vector2(0, -7000);
            }
            for(int a=0; a<4; a++)
            {
                // Staggered start times: character 0 at frame 1, 1 at 1.5, 2 at 2 and 3 at 2.5.
                float thisFrame=a*0.5f+1;
                if(frame>thisFrame && Game1.character[a].exists)
                {
                    Game1.character[a].cAnim.SetAnimation("jhit");
                    Game1.character[a].traj=new Vector3(0, 0, 400);
                    // HP and dyingFrame are reset on every update, so a lifted character cannot
                    // die during the ascent.
                    Game1.character[a].hp=Game1.character[a].GetMaxHP();
                    Game1.character[a].dyingFrame=0;
                    float prg=(frame-1)/14;
                    prg=1-(float)Math.Cos(prg*1.57f);
                    float destZ=prg*8000;
                    // Z chases a height that rises toward about 8000 on the same curve as the
                    // camera, closing frameTime of the gap on each update.
                    Game1.character[a].loc.Z+=(destZ-Game1.character[a].loc.Z)*Game1.frameTime*1;
                    Game1.character[a].state=1;
                    Vector2 destXY=new Vector2();
                    switch(a)
                    {
                        case 0:
                            destXY=new Vector2(545, 800);
                            break;
                        case 1:
                            destXY=new Vector2(960, 970);
                            break;
                        case 2:
                            destXY=new Vector2(1270, 850);
                            break;
                        case 3:
                            destXY=new Vector2(1500, 960);
                            break;
                    }
                    // X and Y drift toward a fixed point for each slot at half the rate used for
                    // Z.
                    Game1.character[a].loc.X+=(destXY.X-Game1.character[a].loc.X)*Game1.frameTime*.5f;
                    Game1.character[a].loc.Y+=(destXY.Y-Game1.character[a].loc.Y)*Game1.frameTime*.5f;
                    Game1.pMan.AddParticle(ParticleCatalog.SPARKLE, Game1.character[a].loc+Rand.GetRandomVec3(-100, 100, 1, 20, 0, 500), Rand.GetRandomVec3(-10, 10, 0, 0, 50, 10), 1, 0, 0, a);
                }
            }
            for(int a=4; a<Game1.character.Length; a++)
            {
                if(!Game1.character[a].exists)
                    continue;
                switch(Game1.character[a].cAnim.animName)
                {
                    case "idle":
                        {
                            // The start is staggered by slot: slot 4 begins hovering at frame 1.2,
                            // slot 5 at 1.8.
                            if(frame>(a-2)*0.6f)
                                Game1.character[a].cAnim.SetAnimation("hovstart");
                            break;
                        }
                    case "hover":
                        {
                            if(Game1.character[a].charAI.targ>-1)
                            {
                                float hover=Game1.character[Game1.character[a].charAI.targ].loc.Z-frame*40;
                                // The height falls 40 per frame below the target's Z and is offset
                                // by 40 per slot, then snapped down to a multiple of 500 and
                                // clamped to 300–1200. For example, target Z 2000 at frame 5 in
                                // slot 5 gives 1840, snapped to 1500, then clamped to 1200.
                                hover=((int)((hover+(a-4)*40)/500))*500;
                                if(hover<300)
                                    hover=300;
                                if(hover>1200)
                                    hover=1200;
                                // The offset lies on an 800×300 ellipse around the target, and its
                                // angle changes with the slot and the hover height.
                                Vector3 vec=new Vector3((float)Math.Cos(a*0.37f*hover*0.005f), (float)Math.Sin(a*0.37f*hover*0.005f), 0);
                                vec*=new Vector3(800, 300, 0);
                                // charUpdate.hover is set to the target's Z only when frame
                                // crosses a whole number.
                                if((int)origF!=(int)frame)
                                    Game1.character[a].charUpdate.hover=Game1.character[Game1.character[a].charAI.targ].loc.Z;
                                Vector3 vec2=Game1.character[Game1.character[a].charAI.targ].loc+vec-Game1.character[a].loc;
                                if(Game1.character[a].loc.X>Game1.character[Game1.character[a].charAI.targ].loc.X)
                                    Game1.character[a].face=0;
                                else
                                    Game1.character[a].face=1;
                                // Horizontal chase only happens above Z 400, but vertical speed is
                                // always 4 times the gap to the hover height.
                                if(Game1.character[a].loc.Z>400)
                                {
                                    Game1.character[a].traj.X=vec2.X*4;
                                    Game1.character[a].traj.Y=vec2.Y*4;
                                }
                                Game1.character[a].traj.Z=(hover-Game1.character[a].loc.Z)*4;
                            }
                            break;
                        }
                }
            }
            if(frame>15)
                SetMode(4);
            base.Update();
        }
   }
}
