/*
 * Drives a moving-moat stage where the scenery slides past the players. Update first drops players
 * in from above, then moves smashables and map segments left at 500 per second. A smashable that
 * reaches X 1580 triggers Crash, which throws characters and loose objects upward. Each segment's
 * behaviour depends on its tile cell's flags value. The X of a segment with flag 47 is kept in
 * scrollLimLocX, which sets mode 1 below 400. Once it is no longer positive, MoveEverythingAtEnd
 * runs instead. The host sends scrollFlag so clients agree on which segments move.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using MapEdit;
using CharlieWin;
using CharlieWin.character;
using MapEdit.map;
using CharlieWin.netplay;
using CharlieWin.particles;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace CharlieWin.map.specialModes.mode
{
    public class Moat : SpecialMode
    {
        /// <summary>
        /// Seconds left of a crash slowdown. Crash sets it to 0.5, and Update counts it down while
        /// scaling the scroll speeds and the quake by it.
        /// </summary>
        public float crashFrame;
        /// <summary>
        /// Countdown in seconds to the next smashable spawn attempt, used only after frame 30. Init
        /// zeroes it, so the first attempt comes at once.
        /// </summary>
        public float smashableFrame;
        
        /// <summary>
        /// X of the last flag-47 segment processed. Init starts it at 1000, so scrolling runs until
        /// those segments have moved far enough left.
        /// </summary>
        private float scrollLimLocX;
        
        public override void Init()
        {
            frame=0f;
            smashableFrame=0f;
            
            scrollLimLocX=1000f;
            
            // Mode 2 differs from the value 1 that GetCharMove and GetNoBarriers test, so those
            // keep their normal results until the scroll limit sets mode to 1.
            mode=2;
            
            Game1.worldMap.SetClear("moat");
            
            base.Init();
        }
        
        internal override bool HostNetSend(PacketWriter writer)
        {
            // ClientNetReceive reads this one boolean before handing off to the base class, so the
            // write and the read must stay in the same order.
            NetPacker.WriteBoolean(writer,Game1.map.mapScript.scrollFlag);
            
            return base.HostNetSend(writer);
        }
        
        internal override void ClientNetReceive(PacketReader reader)
        {
            Game1.map.mapScript.scrollFlag=NetPacker.ReadBoolean(reader);
            
            base.ClientNetReceive(reader);
        }

        public override void Outit()
        {
            base.Outit();
        }
        
        public override int GetCharMove(int ID)
        {
            // GetCharMove returns 3 during transition 3 and while mode is 1, and 0 otherwise.
            if(Game1.map.transMgr.trans==3){return 3;}
            
            if(mode==1){return 3;}
            
            return 0;
        }

        internal override bool GetCinemaBars()
        {
            return (Game1.map.transMgr.trans==3);
        }
        
        public override bool GetNoGroundBlood()
        {
            return true;
        }
        
        internal override bool GetFloorIsLava()
        {
            return true;
        }
        
        internal override bool GetNoBarriers()
        {
            return (mode==1);
        }

        internal override bool LootDropOk()
        {
            return true;
        }
        
        internal override bool NoBreakdowns()
        {
            return true;
        }

        public override int GetCamSpecial()
        {
            // The first four seconds use camera mode 0 while UpdateScroll pans in. Mode 1 applies
            // after that.
            if(frame<4f)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        internal override bool GetHideHUD()
        {
            // The HUD is hidden for the first six seconds, and again once scrollLimLocX drops
            // below 0 for the end sequence.
            if(frame<6f){return true;}
            else if(scrollLimLocX<0f){return true;}
            else{return false;}
        }
        
        internal override void UpdateScroll()
        {
            if(frame<4f)
            {
                // The camera pans from X 2700 at frame 0 to X 1100 at frame 4, at a fixed zoom of
                // -12. After that only the base scrolling applies.
                MapEdit.ScrollManager.scroll.X=((4f-frame)*400f)+1100f;
                MapEdit.ScrollManager.zoom=-12f;
            }
            
            base.UpdateScroll();
        }

        internal override void DrawFore()
        {
            if(frame<3f)
            {
                SpriteTools.BeginAlpha();
                float fade=0f;
                if(frame<1f){fade=1f;}

                // Overlay alpha falls by half each second from frame 1, reaching 0 at frame 3,
                // after which nothing is drawn.
                fade=1f-((frame-1f)/2f);
                SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(0f,0f,0f,fade));
                SpriteTools.End();
            }
        }

        public override void Update()
        {
            // For the first 2.5 seconds, each present player below height 1000 is moved to a
            // random height between 3000 and 8000 near X 950, Y 900. The player's trajectory is
            // cleared and the hit state set on every update of that period.
            if(frame<2.5f)
            {
                for(int a=0;a<4;a++)
                {
                    if(Game1.character[a].exists==true)
                    {
                        if(Game1.character[a].loc.Z<1000f)
                        {
                            Game1.character[a].loc.Z=3000f+Rand.GetRandomFloat(0f,5000f);
                            Game1.character[a].loc.X=950f+Rand.GetRandomFloat(-400f,400f);
                            Game1.character[a].loc.Y=900f+Rand.GetRandomFloat(-200f,200f);
                        }
                        
                        Game1.character[a].cAnim.SetAnimation("jhit");
                        Game1.character[a].traj=new Vector3();
                        Game1.character[a].state=1;
                    }
                }
            }
            
            // mult is the base speed in units per second, shared by the lights, the smashables,
            // the segments and the end-sequence push.
            float mult=500f;
            frame+=Game1.frameTime;

            // Clamping keeps the spawn wait at 40 seconds at most.
            if(smashableFrame>40f){smashableFrame=40f;}
            if(frame>30f)
            {
                smashableFrame-=Game1.frameTime;
                if(smashableFrame<0f)
                {
                    // No smashable is added while any character from slot 4 up is marked isBoat.
                    // Otherwise one is added half the time. Either way, the next attempt comes 30
                    // to 40 seconds later.
                    bool doBoat = false;
                    for (int a = 4; a < Game1.character.Length; a++)
                    {
                        if (Game1.character[a].exists == true)
                        {
                            if (Game1.character[a].isBoat == true)
                            {
                                doBoat = true;
                            }
                        }
                    }
                    smashableFrame = Rand.GetRandomFloat(0f,10f) + 30f;
                    if ((Rand.CoinToss(0.5f) == true && doBoat == false))
                    {
                        Game1.sMan.AddSmashable(new Vector3(3000f, Rand.GetRandomFloat(900f, 1100f), 0f), 25, -1);
                    }
                }
            }
            
            bool scrollFlag=Game1.map.mapScript.scrollFlag;

            // Below 400, mode becomes 1, which changes GetCharMove's result and turns barriers off
            // through GetNoBarriers.
            if(scrollLimLocX<400f)
            {
                mode=1;
            }
            
            if(scrollLimLocX>0f)
            {
                float moveLoc1 = mult;
                float moveLoc2 = mult * 0.2f;
                
                Game1.map.Map().MoveLights(mult*Game1.frameTime*1.4f,-2000f,6000f);
                
                // During a crash, at crashFrame 0.5 the main scroll runs at half speed (250) and
                // the slow lanes at 1.5 times their speed (150). Both return to normal as
                // crashFrame reaches 0, and the quake strength follows the same value.
                if(crashFrame>0f)
                {
                    crashFrame -= Game1.frameTime;
                    moveLoc1 *= 1f - crashFrame;
                    moveLoc2 *= 1f + crashFrame;
                    
                    QuakeManager.SetQuake(crashFrame);
                }
                
                for (int a = 0; a < Game1.sMan.smashable.Length; a++)
                {
                    if (Game1.sMan.smashable[a].exists == true)
                    {
                        Game1.sMan.smashable[a].loc.X -= Game1.frameTime * moveLoc1;
                        // A smashable that passes X 1580 is destroyed and triggers Crash.
                        if (Game1.sMan.smashable[a].loc.X < 1580f)
                        {
                            Game1.sMan.smashable[a].Destroy(-1, false);
                            Crash();
                        }
                    }
                }

                for (int a = 0; a < 3; a++)
                {
                    // Both flags reset for each layer, so segment order within a layer matters. A
                    // flag-46 segment, while scrollFlag is off, stops later segments with flag 47
                    // or the default case from moving. Flags 25 and 26 turn wrapping on and off
                    // for the default segments that follow them.
                    bool borderOn = false;
                    bool normalOn = true;
                    
                    for (int B = 0; B < Game1.Map().layer[a].seg.Length; B++)
                    {
                        if (Game1.Map().layer[a].seg[B] != null)
                        {
                            switch(Game1.textures[Game1.Map().layer[a].seg[B].texture].cell[Game1.Map().layer[a].seg[B].idx].flags)
                            {
                                case 47:
                                    if(normalOn==true)
                                    {
                                        Game1.Map().layer[a].seg[B].loc.X -= Game1.frameTime * moveLoc1;
                                        // With several flag-47 segments, the last one processed
                                        // sets the limit.
                                        scrollLimLocX = Game1.Map().layer[a].seg[B].loc.X;
                                    }
                                    break;
                                    
                                case 46:
                                    if(scrollFlag==false)
                                    {
                                        normalOn = false;
                                    }
                                    break;

                                case 25: 
                                    borderOn = true;
                                    break;
                                
                                case 62:
                                    // Flag 62 segments move right at 150 per second and jump back
                                    // 3900 once past 3000, so they cycle between -900 and 3000.
                                    Game1.Map().layer[a].seg[B].loc.X+=Game1.frameTime*moveLoc2*1.5f;
                                    if(Game1.Map().layer[a].seg[B].loc.X>3000f)
                                    {
                                        Game1.Map().layer[a].seg[B].loc.X-=3900f;
                                    }
                                    break;
                                
                                case 59:
                                case 60:
                                    // Flags 59 and 60 move right at 100 per second and jump back
                                    // 3900 once past X 3400.
                                    Game1.Map().layer[a].seg[B].loc.X+=Game1.frameTime*moveLoc2;
                                    if(Game1.Map().layer[a].seg[B].loc.X>3400f)
                                    {
                                        Game1.Map().layer[a].seg[B].loc.X-=3900f;
                                    }
                                    break;
                                    
                                case 26: 
                                    borderOn = false;
                                    break;

                                case 61:
                                    break;
                                    
                                default:
                                    if(normalOn==true)
                                    {
                                        Game1.Map().layer[a].seg[B].loc.X -= Game1.frameTime * moveLoc1;
                                        if (borderOn == true)
                                        {
                                            // Between a flag-25 and a flag-26 segment, a default
                                            // segment that passes -500 is moved 3900 ahead, so the
                                            // strip repeats.
                                            if (Game1.Map().layer[a].seg[B].loc.X < -500f)
                                            {
                                                Game1.Map().layer[a].seg[B].loc.X += 3900f;
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Once the limit is no longer positive, this end push replaces the scroll on every
                // update.
                MoveEverythingAtEnd(mult);
            }
            
            for(int a=0;a<Game1.lootMgr.loot.Length;a++)
            {
                if(Game1.lootMgr.loot[a].exists==true)
                {
                    // Loot is held near X 950. Anything beyond 1400 or short of 500 drifts back at
                    // 100 per second, and this also applies during the end push.
                    float locX = 950f;
                    float range = 450f;
                    
                    if(Game1.lootMgr.loot[a].loc.X>locX+range)
                    {
                        Game1.lootMgr.loot[a].loc.X-=Game1.frameTime*100f;
                    }
                    
                    if(Game1.lootMgr.loot[a].loc.X<locX-range)
                    {
                        Game1.lootMgr.loot[a].loc.X+=Game1.frameTime*100f;
                    }
                }
            }
            
            base.Update();
        }
        
        /// <summary>
        /// Pushes the world right at the given speed. It moves all particles except smash debris,
        /// plus body parts, loot and every present character. It moves lane segments at 1.2 times
        /// the speed and has a segment with flag 61 set off a crash once, when it crosses 1900.
        /// </summary>
        private void MoveEverythingAtEnd(float highhwaySpeed)
        {
            float laneSpeed = highhwaySpeed*1.2f;
            for(int a=0;a<Game1.pMan.particle.Length;a++)
            {
                if(Game1.pMan.particle[a].exists==true)
                {
                    switch(Game1.pMan.particle[a].type)
                    {
                        case ParticleCatalog.SMOKE_SMASH:
                        case ParticleCatalog.SMASH_BIT:
                            break;

                        default:
                            Game1.pMan.particle[a].loc.X+=Game1.frameTime*highhwaySpeed;
                            break;
                    }
                }
            }
            
            for (int a = 0; a < Game1.pMan.bodyPartMgr.bodyPart.Length; a++)
            {
                if (Game1.pMan.bodyPartMgr.bodyPart[a].exists == true)
                {
                    Game1.pMan.bodyPartMgr.bodyPart[a].loc.X+=Game1.frameTime*highhwaySpeed;
                }
            }

            for (int a = 0; a < Game1.lootMgr.loot.Length; a++)
            {
                if (Game1.lootMgr.loot[a].exists == true)
                {
                    Game1.lootMgr.loot[a].loc.X+=Game1.frameTime*highhwaySpeed;
                }
            }
            
            for (int a = 0; a < Game1.character.Length; a++)
            {
                if (Game1.character[a].exists == true)
                {
                    Game1.character[a].loc.X+=Game1.frameTime*highhwaySpeed;
                }
            }
            
            for (int a = 0; a < 3; a++)
            {
                for (int B = 0; B < Game1.Map().layer[a].seg.Length; B++)
                {
                    if (Game1.Map().layer[a].seg[B] != null)
                    {
                        switch(Game1.textures[Game1.Map().layer[a].seg[B].texture].cell[Game1.Map().layer[a].seg[B].idx].flags)
                        {
                            case 61:
                                // Keeping the X from before the move lets the crossing test fire
                                // only on the update where the segment passes 1900. That update
                                // plays the sound, clears both weapons of present players, starts
                                // a 2-second quake, and throws 50 debris and 30 smoke particles
                                // around the segment.
                                float checkStep=Game1.Map().layer[a].seg[B].loc.X;
                                Game1.Map().layer[a].seg[B].loc.X+=Game1.frameTime*highhwaySpeed;
                                float thresh=2000f;
                                thresh=1900f;
                                if(checkStep<thresh && Game1.Map().layer[a].seg[B].loc.X>=thresh)
                                {
                                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"moatwood");
                                    for(int C=0;C<4;C++)
                                    {
                                        if(Game1.character[C].exists==true)
                                        {
                                            Game1.character[C].weapon=-1;
                                            Game1.character[C].weapon2=-1;
                                        }
                                    }
                                    
                                    QuakeManager.SetQuake(2f);
                                    for(int C=0;C<50;C++)
                                    {
                                        Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT,new Vector3(Game1.Map().layer[a].seg[B].loc.X,Game1.Map().layer[a].seg[B].loc.Y,200f)+Rand.GetRandomVec3(-300f,300f,-50f,50f,0f,0f),Rand.GetRandomVec3(-5000f,0f,-100f,100f,500f,3000f),1.0f,Rand.GetRandomFloat(0f,6.28f),Rand.GetRandomInt(152,154),-1);
                                    }
                                    for(int C=0;C<30;C++)
                                    {
                                        Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH,new Vector3(Game1.Map().layer[a].seg[B].loc.X,Game1.Map().layer[a].seg[B].loc.Y,200f)+Rand.GetRandomVec3(-300f,300f,-50f,50f,0f,0f),Rand.GetRandomVec3(-5000f,0f,-100f,100f,500f,3000f),5f,Rand.GetRandomFloat(0f,6.28f),0,-1);
                                    }
                                }
                                break;
                                
                            case 62:
                                // Lanes wrap by 3900 as in Update, but here they move at 600 per
                                // second (500 * 1.2).
                                Game1.Map().layer[a].seg[B].loc.X+=Game1.frameTime*laneSpeed;
                                if(Game1.Map().layer[a].seg[B].loc.X>3000f)
                                {
                                    Game1.Map().layer[a].seg[B].loc.X-=3900f;
                                }
                                break;
                            
                            case 59:
                            case 60:
                                Game1.Map().layer[a].seg[B].loc.X+=Game1.frameTime*laneSpeed;
                                if(Game1.Map().layer[a].seg[B].loc.X>3400f)
                                {
                                    Game1.Map().layer[a].seg[B].loc.X-=3900f;
                                }
                                break;
                        }
                        
                    }
                }
            }
        }
        internal override bool GetBlackTrans()
        {
            return true;
        }

        /// <summary>
        /// Called from Update when a smashable passes the limit. It plays a sound, jolts the camera
        /// 50 to the right, slows time, starts a short quake and sets crashFrame to 0.5. It then
        /// launches characters, grounded weapon particles and grounded uncarried body parts upward
        /// with random trajectories.
        /// </summary>
        private void Crash()
        {
            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"moatwood");
            MapEdit.ScrollManager.scroll.X+=50f;
            Game1.slowTime=0.2f;
            QuakeManager.SetQuake(0.2f);
            crashFrame=0.5f;

            // Only characters that are present, in state 0, not dying, not in a teamup and not
            // boats are launched. Each launched character also gets its teamup state cleared and
            // its defib set inactive.
            for (int a = 0; a < Game1.character.Length; a++)
            {
                if (Game1.character[a].exists == true &&
                    Game1.character[a].state == 0 &&
                    Game1.character[a].dyingFrame <= 0f &&
                    Game1.character[a].IsTeamup()==false &&
                    Game1.character[a].isBoat==false)
                {
                    Game1.character[a].cAnim.SetAnimation("jhit",true);
                    Game1.character[a].traj=Rand.GetRandomVec3(-50f,1150f,0f,0f,500f,1500f);
                    Game1.character[a].state=1;
                    
                    if(Game1.character[a].charTeamup!=null)
                    {
                        Game1.character[a].charTeamup.state=0;
                    }
                    if(Game1.character[a].charDefib!=null)
                    {
                        Game1.character[a].charDefib.active=false;
                    }
                    
                }
            }
            
            for(int a=0;a<Game1.pMan.particle.Length;a++)
            {
                if(Game1.pMan.particle[a].exists==true &&
                    Game1.pMan.particle[a].type==ParticleCatalog.WEAPON &&
                    Game1.pMan.particle[a].grounded==true)
                {
                    Game1.pMan.particle[a].grounded=false;
                    Game1.pMan.particle[a].traj=Rand.GetRandomVec3(-50f,1150f,0f,0f,500f,1500f);
                }
            }
            
            for(int a=0;a<Game1.pMan.bodyPartMgr.bodyPart.Length;a++)
            {
                if(Game1.pMan.bodyPartMgr.bodyPart[a].exists==true && Game1.pMan.bodyPartMgr.bodyPart[a].grounded==true && Game1.pMan.bodyPartMgr.bodyPart[a].carried==false)
                {
                    Game1.pMan.bodyPartMgr.bodyPart[a].grounded=false;
                    Game1.pMan.bodyPartMgr.bodyPart[a].traj=Rand.GetRandomVec3(-50f,1150f,0f,0f,500f,1500f);
                    // Raising body parts to a height of at least 50 gets them clear of the ground
                    // before they fly.
                    if(Game1.pMan.bodyPartMgr.bodyPart[a].loc.Z<50f)
                    {
                        Game1.pMan.bodyPartMgr.bodyPart[a].loc.Z=50f;
                    }
                    Game1.pMan.bodyPartMgr.bodyPart[a].rDir=Rand.GetRandomFloat(-20f,20f);
                }
            }
        }
    }
}
