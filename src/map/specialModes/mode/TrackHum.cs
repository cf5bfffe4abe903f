/*
 * Runs a scripted band scene in the apartment map as a series of numbered modes, all timed by the
 * shared frame counter. Init loads the map, places seven characters and starts mode 3, an
 * eight-unit caption sequence. GoNormal then starts the track manager in mode 2, where each Update
 * reads its beat and pose signals to animate the band. Pose 14 triggers a white flash (modes 0 and
 * 1), and the map is shifted while the screen is white. When the track runs out, SetAux switches
 * to mode 4, a thirty-unit closing shot that ends in a black transition to another map. The
 * movedEverythingLeft flag pairs the layout shift with its undo, so each runs only from the
 * opposite state.
 */
using CharlieWin.sfx;
using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using static CharlieWin.SpriteTools;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.map.specialModes.guitar;
using CharlieWin.text;
using MapEdit;
using System;
using System.Text;

namespace CharlieWin.map.specialModes.mode
{
    public class TrackHum : SpecialMode
    {
        /// <summary>
        /// Slots in Game1.character used by the scene. Slots 0 to 3 get no role here; Update parks
        /// them every frame.
        /// </summary>
        private const int CHAR_CHARLIE = 4;
        private const int CHAR_LESTER = 5;
        private const int CHAR_TOMMY = 6;
        private const int CHAR_REX = 7;
        private const int CHAR_KELLY = 8;
        private const int CHAR_PAUL = 9;
        private const int CHAR_CROSS = 10;
        
        /// <summary>
        /// Seven caption lines built once in Init. Indices 0 to 4 and 6 appear in the mode 3
        /// caption sequence, and index 5 appears in the mode 4 closing shot.
        /// </summary>
        private StringBuilder[] text;
        
        /// <summary>
        /// True while the map and band are in the layout made by DoMoveEverythingLeft. Both move
        /// methods check it, so the shift and its undo never run twice in a row.
        /// </summary>
        public bool movedEverythingLeft;

        public override void Init()
        {
            text = new StringBuilder[]
                {
                    new StringBuilder(CharlieText.humline1),
                    new StringBuilder(CharlieText.humline2),
                    new StringBuilder(CharlieText.humline3),
                    new StringBuilder(CharlieText.humline4),
                    new StringBuilder(CharlieText.humline5),
                    new StringBuilder(CharlieText.humline6),
                    new StringBuilder(CharlieText.humline7),
                };
            
            // Mode 3 is the caption sequence; Update counts frame up to 8 before the track starts.
            mode = 3;
            frame = 0;

            movedEverythingLeft = false;
            
            Game1.Clear();

            Game1.map.Read("map/data/apartment.zax");
            Game1.player.LeftMapInit();
            Game1.map.transMgr.Clear();

            Music.SetMusic(-1);

            // Each character gets a fixed map position, a facing and a start animation. The Paul
            // and Cross coordinates here are the same ones DoMoveEverythingRight restores.
            Game1.character[CHAR_CHARLIE].Init(new Vector3(550, 860, 0), -1, "aptcharlie", Character.Team.GoodGuys);
            Game1.character[CHAR_CHARLIE].face = 1;
            Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("intro", true);

            Game1.character[CHAR_KELLY].Init(new Vector3(598, 812, 0), -1, "aptkelly", Character.Team.GoodGuys);
            Game1.character[CHAR_KELLY].face = 1;
            Game1.character[CHAR_KELLY].cAnim.SetAnimation("lsit", true);

            Game1.character[CHAR_LESTER].Init(new Vector3(861, 728, 0), -1, "aptlester", Character.Team.GoodGuys);
            Game1.character[CHAR_LESTER].face = 1;
            Game1.character[CHAR_LESTER].cAnim.SetAnimation("intro", true);

            Game1.character[CHAR_TOMMY].Init(new Vector3(2193, 852, 0), -1, "apttommy", Character.Team.GoodGuys);
            Game1.character[CHAR_TOMMY].face = 0;
            Game1.character[CHAR_TOMMY].cAnim.SetAnimation("idle", true);

            Game1.character[CHAR_REX].Init(new Vector3(2272, 938, 0), -1, "aptrex", Character.Team.GoodGuys);
            Game1.character[CHAR_REX].face = 0;
            Game1.character[CHAR_REX].cAnim.SetAnimation("idle", true);
            
            Game1.character[CHAR_PAUL].Init(new Vector3(1109, 727, 0), -1, "aptpaul", Character.Team.GoodGuys);
            Game1.character[CHAR_PAUL].face = 1;
            Game1.character[CHAR_PAUL].cAnim.SetAnimation("idle", true);

            Game1.character[CHAR_CROSS].Init(new Vector3(1280, 670, 0), -1, "aptpaul", Character.Team.GoodGuys);
            Game1.character[CHAR_CROSS].face = 1;
            Game1.character[CHAR_CROSS].cAnim.SetAnimation("cross", true);
            
            Sound.PlaySnd(Sound.Category.FX, "crimeface");
            
            base.Init();
        }
        
        internal override bool GetHideHUD()
        {
            return true;
        }


        /// <summary>
        /// Camera endpoints are written before the base state, and ClientNetReceive must read them
        /// back in this same order.
        /// </summary>
        internal override bool HostNetSend(PacketWriter writer)
        {
            NetPacker.WriteVec2(writer, origVec);
            NetPacker.WriteVec2(writer, destVec);
            
            writer.Write(origZoom);
            writer.Write(destZoom);
            
            return base.HostNetSend(writer);
        }

        internal override void ClientNetReceive(PacketReader reader)
        {
            origVec = NetPacker.ReadVec2(reader);
            destVec = NetPacker.ReadVec2(reader);
            
            origZoom = reader.ReadSingle();
            destZoom = reader.ReadSingle();

            // Mode before the base read. Comparing it with the mode afterwards detects transitions
            // made by the host, so the client can run the matching local side effects.
            var lastmode = mode;
            
            base.ClientNetReceive(reader);

            // The host has left the caption sequence, so the client starts its own track manager
            // through GoNormal, which also resets frame to 0.
            if (mode == 2 && lastmode == 3)
            {
                GoNormal();
            }
            
            // Entering the closing shot ends the local track. SetAux is not called on this path,
            // so the layout undo happens in Update's mode 4 branch instead.
            if (mode == 4 && lastmode != 4)
            {
                Game1.map.specialModeMgr.trackMgr.End();
            }
        }
        
        
        
        public override bool CanShowInv(int ID)
        {
            return false;
        }

        /// <summary>
        /// Starts the track manager from position 0 and enters mode 2, the playing state handled by
        /// the default branch of Update. It is called from the mode 3 timeout and from
        /// ClientNetReceive.
        /// </summary>
        private void GoNormal()
        {
            Game1.map.specialModeMgr.trackMgr.Init(0);
            mode = 2;
            frame = 0;
        }

        public override void Pause()
        {
            // The track manager is only touched while it is active, so pausing during the captions
            // or the closing shot leaves it alone.
            if (Game1.map.specialModeMgr.trackMgr.active == true)
            {
                Game1.map.specialModeMgr.trackMgr.Pause();
            }

            base.Pause();
        }
        
        public override void EarlyEnd()
        {
            if (Game1.map.specialModeMgr.trackMgr.active == true)
            {
                Game1.map.specialModeMgr.trackMgr.guitarMgr.Stop();
            }

            // Ending early stops the guitar and ends the mode.
            base.EarlyEnd();
        }

        public override void Unpause()
        {
            if (Game1.map.specialModeMgr.trackMgr.active == true)
            {
                Game1.map.specialModeMgr.trackMgr.Resume();
            }
            
            base.Unpause();
        }

        /// <summary>
        /// Fades the music linearly over the last five units of the closing shot: frame 25 gives 1,
        /// 27.5 gives 0.5 and 30 gives 0. Every other state returns full volume.
        /// </summary>
        public override float GetMusicVol()
        {
            if (mode == 4 && frame > 25)
            {
                return (30 - frame) / 5.0f;
            }
            return 1;
        }
        
        public override void Update()
        {
            // Characters in slots 0 to 3 take no part in the scene. Every Update pins them at Y
            // 2000, away from the scene positions (Y 670 to 949), with the jmid animation.
            for (var i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists == true)
                {
                    Game1.character[i].loc.Y = 2000;
                    Game1.character[i].cAnim.SetAnimation("jmid");
                }
            }

            switch (mode)
            {
                case 3:
                    // Each sound cue fires once, on the update where frame crosses its threshold,
                    // by comparing the values before and after the step. The six times match the
                    // six moments captions start fading in within DrawMarkers.
                    var oldFrame = frame;
                    
                    frame += Game1.frameTime;

                    if (oldFrame < 1 && frame >= 1)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    
                    if (oldFrame < 2 && frame >= 2)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    
                    if (oldFrame < 4 && frame >= 4)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    
                    if (oldFrame < 4.5 && frame >= 4.5)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    
                    if (oldFrame < 5 && frame >= 5)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    
                    if (oldFrame < 5.5 && frame >= 5.5)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    
                    // By frame 8 all captions have faded out, and the track begins.
                    if (frame > 8)
                    {
                        GoNormal();
                    }
                    break;
                case 4:
                    var oldFrame2 = frame;

                    // On a client switched into mode 4 by ClientNetReceive, SetAux never runs, so
                    // this is where a still-applied layout shift gets undone.
                    if (movedEverythingLeft == true)
                    {
                        DoMoveEverythingRight();
                    }
                    
                    frame += Game1.frameTime;
                    
                    // One-off events of the closing shot, each fired on the update that crosses
                    // its time.
                    if (oldFrame2 < 10 && frame >= 10)
                    {
                        Game1.character[CHAR_PAUL].cAnim.SetAnimation("sadstand");
                    }
                    
                    if (oldFrame2 < 15 && frame >= 15)
                    {
                        Game1.character[CHAR_CROSS].cAnim.SetAnimation("crossfall");
                    }

                    // Plays the bass cue each time frame passes a whole number from 15 up to 24.
                    // The crossings at 15, 16 … 24 give ten plays; the crossing at 25 fails frame
                    // < 25.
                    if (frame >= 15 && frame < 25)
                    {
                        if ((int) oldFrame2 != (int)frame)
                        {
                            Sound.PlaySnd(Sound.Category.FX, "bass");
                        }
                    }
                    
                    // At 30 the black overlay in DrawMarkers is opaque and GetMusicVol has reached
                    // 0, so the mode ends and jumps to street2 with an instant black transition.
                    if (frame > 30)
                    {
                        Music.SetMusic(-1);
                        Kill();
                        Game1.map.transMgr.InstantBlackTrans("street2");
                    }
                    
                    break;
                default:
                    // Modes 0, 1 and 2 all land here. This guard ensures the shift is applied in
                    // mode 1 even if mode 1 was set without the mode 0 branch below running.
                    if (mode == 1 && movedEverythingLeft == false)
                    {
                        DoMoveEverythingLeft();
                    }
                    
                    frame += Game1.frameTime;
                    // The track manager advances once per update in modes 0 to 2. UpdatePoses and
                    // the beat checks below then consume its signals.
                    Game1.map.specialModeMgr.trackMgr.Update();
                    
                    var track = Game1.map.specialModeMgr.trackMgr;

                    UpdatePoses(track);

                    // Mode 0 is the white flash started by pose 14. Frame gets a second frameTime
                    // here, so it advances at double rate: the threshold of 2 is reached after
                    // about one unit of frameTime, and the overlay alpha frame*4 is already fully
                    // white from frame 0.25.
                    if (mode == 0)
                    {
                        frame += Game1.frameTime;

                        if (frame > 2)
                        {
                            // The map shift happens while the screen is fully white; mode 1 then
                            // fades the white back out.
                            mode = 1;
                            frame = 0;
                            if (movedEverythingLeft == false)
                            {
                                DoMoveEverythingLeft();
                            }
                        }
                    }
                    
                    // Mode 1 also advances at double rate. Its overlay alpha (0.5-frame)*4 stays
                    // opaque until frame 0.25 and reaches 0 at 0.5, when play resumes in mode 2
                    // with frame set to 1.
                    if (mode == 1)
                    {
                        frame += Game1.frameTime;
                        
                        if (frame > 0.5f)
                        {
                            mode = 2;
                            frame = 1;
                        }
                    }

                    // A value above -1 in a charBeatSignal slot means a beat landed for that slot
                    // this update. Slot 2 drives CHAR_CHARLIE: before pose 12 it randomly picks
                    // vox1 or vox2, and from pose 12 on it randomly picks one of three svox
                    // animations. The svox pick is skipped while getup is playing, so that pose
                    // animation is not cut off.
                    if (track.charBeatSignal[2] > -1)
                    {
                        if (track.curPose < 12)
                        {
                            if (Rand.CoinToss(0.5f) == true)
                            {
                                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("vox1", true);
                            }
                            else
                            {
                                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("vox2", true);
                            }
                        }
                        else if (Game1.character[CHAR_CHARLIE].cAnim.animName != "getup")
                        {
                            if (Rand.CoinToss(0.33f) == true)
                            {
                                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox1", true);
                            }
                            else if (Rand.CoinToss(0.5f) == true)
                            {
                                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox2", true);
                            }
                            else
                            {
                                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("svox3", true);
                            }
                        }
                    }

                    // Slot 5 restarts Kelly's tambohit animation on every beat, with no pose
                    // conditions.
                    if (track.charBeatSignal[5] > -1)
                    {
                        Game1.character[CHAR_KELLY].cAnim.SetAnimation("tambohit", true);
                    }

                    // Slot 3 drives Lester, and the animation depends on whether curPose is below
                    // 13, exactly 13 or above. Each branch skips the beat while a pose animation
                    // from UpdatePoses is playing (gitout below 13, getup or switch from 13 on).
                    // For whole-number beats, (curBeat/2)%2 alternates the two strums every two
                    // beats: beats 0-1 give the first, 2-3 the second.
                    if (track.charBeatSignal[3] > -1)
                    {
                        if (track.curPose < 13)
                        {
                            if (Game1.character[CHAR_LESTER].cAnim.animName != "gitout")
                            {
                                if ((track.curBeat/2) % 2 == 0)
                                {
                                    Game1.character[CHAR_LESTER].cAnim.SetAnimation("strum1", true);
                                }
                                else
                                {
                                    Game1.character[CHAR_LESTER].cAnim.SetAnimation("strum2", true);
                                }
                            }
                        }
                        else if (track.curPose == 13)
                        {
                            if (Game1.character[CHAR_LESTER].cAnim.animName != "getup" && Game1.character[CHAR_LESTER].cAnim.animName != "switch")
                            {
                                if ((track.curBeat/2) % 2 == 0)
                                {
                                    Game1.character[CHAR_LESTER].cAnim.SetAnimation("sstrum1", true);
                                }
                                else
                                {
                                    Game1.character[CHAR_LESTER].cAnim.SetAnimation("sstrum2", true);
                                }
                            }
                        }
                        else
                        {
                            if (Game1.character[CHAR_LESTER].cAnim.animName != "getup" && Game1.character[CHAR_LESTER].cAnim.animName != "switch")
                            {
                                Game1.character[CHAR_LESTER].cAnim.SetAnimation("estrum", true);
                            }
                        }
                    }
                    
                    // Slot 4 restarts Tommy's bass animation on every beat, with no pose
                    // conditions.
                    if (track.charBeatSignal[4] > -1)
                    {
                        Game1.character[CHAR_TOMMY].cAnim.SetAnimation("bass", true);
                    }
                    
                    // Slot 1 drives Rex, and its value picks the drum: 0 gives crash, 2 gives
                    // snare, and any other non-negative value gives tom.
                    if (track.charBeatSignal[1] > -1)
                    {
                        switch (track.charBeatSignal[1])
                        {
                            case 0:
                                Game1.character[CHAR_REX].cAnim.SetAnimation("crash", true);
                                break;
                            case 2:
                                Game1.character[CHAR_REX].cAnim.SetAnimation("snare", true);
                                break;
                            default:
                                Game1.character[CHAR_REX].cAnim.SetAnimation("tom", true);
                                break;
                        }
                    }
                    
                    // Once the track has no time left, it is ended and the closing shot starts.
                    // DrawMarkers has already faded the screen to white over the track's last
                    // unit.
                    if (track.GetTimeLeft() <= 0)
                    {
                        track.End();
                        SetAux();
                    }
                    break;
            }
            
            base.Update();
        }

        /// <summary>
        /// Shifts the whole map left by the X of a marker: the first layer-1 segment whose texture
        /// cell flags equal 46 and whose X is positive. For example, a marker at X 1500 moves every
        /// segment and smashable 1500 left, Paul from 1109 to -391 and Cross from 1280 to -220. It
        /// then puts Kelly at (1200, 800) and Charlie 200 to her left at X 1000.
        /// </summary>
        private void DoMoveEverythingLeft()
        {
            var layer = Game1.Map().layer[1];

            for (var i = 0; i < layer.seg.Length; i++)
            {
                var seg = layer.seg[i];
                if (seg != null && Game1.textures[seg.texture].cell[seg.idx].flags == 46 && seg.loc.X > 0)
                {
                    var x = seg.loc.X;
                    MoveEverythingLeft(x);
                    // MoveEverythingLeft also moved the marker to 0. Restoring its X keeps it
                    // matching the search, so DoMoveEverythingRight finds it again and shifts back
                    // by the same amount.
                    seg.loc.X = x;
                    Game1.character[CHAR_PAUL].loc.X -= x;
                    Game1.character[CHAR_CROSS].loc.X -= x;
                    Game1.character[CHAR_KELLY].loc = new Vector3(1200, 800, 0);
                    Game1.character[CHAR_KELLY].cAnim.SetAnimation("tambo");
                    Game1.character[CHAR_CHARLIE].loc.X = Game1.character[CHAR_KELLY].loc.X - 200;
                    break;
                }
            }

            // Set even when no marker is found, so mode 1 does not repeat the search every update.
            movedEverythingLeft = true;
        }

        /// <summary>
        /// poseSignal values 11 to 14 trigger one-off animation changes. curPose, checked with
        /// &gt;=, drives the ongoing walk of Tommy and Rex.
        /// </summary>
        private void UpdatePoses(TrackMgr trackMgr)
        {
            // Paul and Cross are forced to face 1 every update, overriding any facing set
            // elsewhere.
            Game1.character[CHAR_PAUL].face = 1;
            Game1.character[CHAR_CROSS].face = 1;
            
            if (trackMgr.poseSignal == 11)
            {
                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("pad");
                Game1.character[CHAR_KELLY].cAnim.SetAnimation("sit");
            }
            
            if (trackMgr.poseSignal == 12)
            {
                Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("getup");
                Game1.character[CHAR_LESTER].cAnim.SetAnimation("gitout");
                Game1.character[CHAR_KELLY].cAnim.SetAnimation("sithappy");
                Game1.character[CHAR_PAUL].cAnim.SetAnimation("gitout");
            }
            
            if (trackMgr.poseSignal == 13)
            {
                Game1.character[CHAR_LESTER].cAnim.SetAnimation("getup");
                Game1.character[CHAR_LESTER].traj = new Vector3(500, 100, 0);
                Game1.character[CHAR_PAUL].cAnim.SetAnimation("gitback");
            }
            
            if (trackMgr.poseSignal == 14)
            {
                Game1.character[CHAR_LESTER].cAnim.SetAnimation("switch");
            }
            
            // From pose 13 on, Tommy and Rex walk toward new spots every update; MoveChar stops
            // acting once they arrive.
            if (trackMgr.curPose >= 13)
            {
                MoveChar(CHAR_TOMMY, new Vector2(1007, 949));
                MoveChar(CHAR_REX, new Vector2(724, 847));
            }

            // Pose 14 also starts the white flash by entering mode 0 with frame reset. Update
            // handles mode 0 in the same pass, right after this call returns.
            if (trackMgr.poseSignal == 14)
            {
                mode = 0;
                frame = 0;
                
                Sound.PlaySnd(Sound.Category.FX, "fade");
            }
        }

        /// <summary>
        /// Starts the closing shot. It sets the trackhum flag on the player, undoes the layout
        /// shift, and records the current camera. UpdateScroll later replaces origVec with a fixed
        /// point but keeps this origZoom as the starting zoom.
        /// </summary>
        private void SetAux()
        {
            Game1.player.SetFlags("trackhum");
            
            mode = 4;
            frame = 0;

            if (movedEverythingLeft == true)
            {
                DoMoveEverythingRight();
            }

            Game1.character[CHAR_PAUL].cAnim.SetAnimation("clouds");
            
            Music.SetMusic(16);
            
            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;
        }
        
        /// <summary>
        /// Reverses DoMoveEverythingLeft by finding the same marker and shifting by -x, which moves
        /// every segment and smashable right. Paul and Cross return to their Init positions, and
        /// the five band members are removed with exists = false. The flag clears even if no marker
        /// is found.
        /// </summary>
        private void DoMoveEverythingRight()
        {
            var layer = Game1.Map().layer[1];

            for (var i = 0; i < layer.seg.Length; i++)
            {
                var seg = layer.seg[i];
                if (seg != null && Game1.textures[seg.texture].cell[seg.idx].flags == 46 && seg.loc.X > 0)
                {
                    float x = seg.loc.X;
                    MoveEverythingLeft(-x);
                    seg.loc.X = x;
                    Game1.character[CHAR_PAUL].loc = new Vector3(1109, 727, 0);
                    Game1.character[CHAR_CROSS].loc = new Vector3(1280, 670, 0);
                    Game1.character[CHAR_CHARLIE].exists = false;
                    Game1.character[CHAR_LESTER].exists = false;
                    Game1.character[CHAR_TOMMY].exists = false;
                    Game1.character[CHAR_REX].exists = false;
                    Game1.character[CHAR_KELLY].exists = false;
                    break;
                }
            }

            movedEverythingLeft = false;
        }
        
        /// <summary>
        /// Subtracts w from the X of every non-null segment in layers 0 to 2 and every existing
        /// smashable; a negative w moves them right. Characters are not moved here; callers adjust
        /// them themselves.
        /// </summary>
        private void MoveEverythingLeft(float w)
        {
            for (var j = 0; j < 3; j++)
            {
                var layer = Game1.Map().layer[j];

                for (var i = 0; i < layer.seg.Length; i++)
                {
                    var seg = layer.seg[i];
                    if (seg != null)
                    {
                        seg.loc.X -= w;
                    }
                }
            }
            
            for (var i = 0; i < Game1.sMan.smashable.Length; i++)
            {
                if (Game1.sMan.smashable[i].exists == true)
                {
                   Game1.sMan.smashable[i].loc.X -= w;
                }
            }
        }

        /// <summary>
        /// Walks character c toward v at 500 per unit of frameTime. It moves only leftwards in X,
        /// and up or down in Y with a ±10 tolerance; a character already left of v.X keeps its X.
        /// It plays irun facing 0 while moving and switches to getout facing 1 on the arrival
        /// update. For example, Tommy travels 1186 units, from X 2193 to 1007, in about 2.4 units
        /// of time; after arrival the outer test fails and nothing changes.
        /// </summary>
        private void MoveChar(int c, Vector2 v)
        {
            if (Game1.character[c].loc.X > v.X || Game1.character[c].loc.Y < v.Y - 10 || Game1.character[c].loc.Y > v.Y + 10)
            {
                Game1.character[c].cAnim.SetAnimation("irun");
                Game1.character[c].face = 0;
                if (Game1.character[c].loc.X > v.X)
                {
                    Game1.character[c].loc.X -= 500 * Game1.frameTime;
                }
                
                if (Game1.character[c].loc.Y < v.Y - 10)
                {
                    Game1.character[c].loc.Y += 500 * Game1.frameTime;
                }
                
                if (Game1.character[c].loc.Y > v.Y + 10)
                {
                    Game1.character[c].loc.Y -= 500 * Game1.frameTime;
                }

                if (Game1.character[c].loc.X <= v.X && Game1.character[c].loc.Y >= v.Y - 10 && Game1.character[c].loc.Y <= v.Y + 10)
                {
                    Game1.character[c].cAnim.SetAnimation("getout");
                    Game1.character[c].face = 1;
                }
            }
        }
        
        public override int GetCharMove(int ID)
        {
            return 0;
        }

        /// <summary>
        /// Sets a base camera every update, then overrides it by state. Modes 3 and 4 skip the
        /// pose-14 orbit.
        /// </summary>
        internal override void UpdateScroll()
        {
            ScrollManager.scroll = new Vector2(1000, 800);
            ScrollManager.zoom = -12;
            
            if (mode != 3 && mode != 4)
            {
                var track = Game1.map.specialModeMgr.trackMgr;

                // From pose 14 the camera circles (1100, 800) on an ellipse with radii 100 and 50,
                // one lap per 4π ≈ 12.6 frame units. Random shake, zoom jitter and a burst effect
                // are added on top.
                if (track.curPose >= 14)
                {
                    ScrollManager.scroll = new Vector2(1100, 800) +
                                                  new Vector2((float)Math.Cos(frame * 0.5f),
                                                      (float)Math.Sin(frame * 0.5f)) * new Vector2(100, 50);
                    ScrollManager.scroll += Rand.GetRandomVec2(-2, 2, -2, 2);
                
                    ScrollManager.zoom += Rand.GetRandomFloat(-0.1f, 0.1f);
                
                    FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.1f);
                }
            }

            // Closing shot: the camera pans linearly from (1000, 700) to (1109, 527) and zooms
            // from origZoom to -9 over 30 units. At frame 15 the scroll is (1054.5, 613.5).
            if (mode == 4)
            {
                origVec = new Vector2(1000, 700);
                ScrollManager.scroll = origVec + (new Vector2(1109, 527) - origVec) * (frame / 30);
                ScrollManager.zoom = origZoom + (-9 - origZoom) * (frame / 30);

                // Residual quake below 0.05 is zeroed before its offset is added.
                if (QuakeManager.quake < 0.05f)
                {
                    QuakeManager.quake = 0;
                }
                
                ScrollManager.scroll += QuakeManager.GetQuakeVec();
                
                // After frame 15, zoom jitter grows with m, which reaches its cap of 1 at frame
                // 16.
                if (frame > 15)
                {
                    var m = frame - 15;
                    if (m > 1)
                    {
                        m = 1;
                    }
                    ScrollManager.zoom += Rand.GetRandomFloat(-1, 1) * m * 0.1f;
                    FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.1f * m);
                }
            }
            
            base.UpdateScroll();
        }

        internal override void DrawFore()
        {
        }

        /// <summary>
        /// Draws full-screen overlays, captions and the track display for the current mode. In mode
        /// 3 the screen fades in from white over the first unit. Captions then appear at 1, 2, 4,
        /// 4.5, 5 and 5.5, each fading in over 0.1 with alpha (frame-start)*10, and all fade out
        /// together between 7.9 and 8. For example, at frame 4.55 text[6] has alpha 0.5.
        /// </summary>
        public override void DrawMarkers()
        {
            if (mode == 3)
            {
                if (frame < 1)
                {
                    sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1.0f, 1.0f, 1.0f, 1-frame));
                }

                if (frame > 1 && frame < 8)
                {
                    var color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (frame < 1.1f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (frame - 1) * 10);
                    }
                    
                    if (frame > 7.9f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (8 - frame) * 10);
                    }
                    
                    // The first two lines sit below screen centre; the later ones are anchored
                    // above characters through their screen positions.
                    Text.DrawText(text[0], ScrollManager.screenSize / 2 + new Vector2(0, 200), color, 1, 1);
                }
                
                if (frame > 2 && frame < 8)
                {
                    var color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (frame < 2.1f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (frame - 2) * 10);
                    }
                    
                    if (frame > 7.9f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (8 - frame) * 10);
                    }
                    
                    Text.DrawText(text[1], ScrollManager.screenSize / 2 + new Vector2(0, 240), color, 1, 1);
                }
                
                if (frame > 4 && frame < 8)
                {
                    var color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (frame < 4.1f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (frame - 4) * 10);
                    }
                    
                    if (frame > 7.9f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (8 - frame) * 10);
                    }
                    
                    Text.DrawText(text[2], ScrollManager.GetScreenLoc(Game1.character[CHAR_CHARLIE].loc, 0) + new Vector2(-100, -150), color, 1, 1);
                }
                
                if (frame > 4.5 && frame < 8)
                {
                    var color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (frame < 4.6f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (frame - 4.5f) * 10);
                    }
                    
                    if (frame > 7.9f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (8 - frame) * 10);
                    }
                    
                    Text.DrawText(text[6], ScrollManager.GetScreenLoc(Game1.character[CHAR_KELLY].loc, 0) + new Vector2(0, -200), color, 1, 1);
                }
                
                if (frame > 5 && frame < 8)
                {
                    var color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (frame < 5.1f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (frame - 5) * 10);
                    }
                    
                    if (frame > 7.9f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (8 - frame) * 10);
                    }
                    
                    Text.DrawText(text[3], ScrollManager.GetScreenLoc(Game1.character[CHAR_LESTER].loc, 0) + new Vector2(0, -220), color, 1, 1);
                }
                
                if (frame > 5.5 && frame < 8)
                {
                    var color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (frame < 5.6f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (frame - 5.5f) * 10);
                    }
                    
                    if (frame > 7.9f)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f, (8 - frame) * 10);
                    }
                    
                    Text.DrawText(text[4], ScrollManager.GetScreenLoc(Game1.character[CHAR_PAUL].loc, 0) + new Vector2(0, -220), color, 1, 1);
                }
            }
            else if (mode == 0)
            {
                // The mode 0 overlay reaches full white at frame 0.25 and stays there, since the
                // float Color constructor clamps alpha to 1.
                sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1.0f, 1.0f, 1.0f, frame * 4));
            }
            else if (mode == 1)
            {
                sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1.0f, 1.0f, 1.0f, (0.5f-frame) * 4));
            }
            else if (mode == 4)
            {
                // Mode 4 starts fully white, continuing the fade from the end of the track, and
                // clears over the first unit. From frame 20 it darkens to opaque black at 30.
                if (frame < 1)
                {
                    sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1.0f, 1.0f, 1.0f, 1-frame));
                }
                
                if (frame > 20)
                {
                    sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0.0f, 0.0f, 0.0f, (frame-20)/10));
                }
            }
            
            var track = Game1.map.specialModeMgr.trackMgr;
            
            if (mode == 2)
            {
                var timeLeft = track.GetTimeLeft();
                
                // Fades to white over the last unit of the track; for example, timeLeft 0.25 gives
                // alpha 0.75.
                if (timeLeft < 1)
                {
                    sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1.0f, 1.0f, 1.0f, 1-timeLeft));
                }

                // From pose 14, brightness is set to 0.7 on beats not divisible by 4. This method
                // sets no other brightness in mode 2.
                if (track.curPose >= 14 && track.curBeat % 4 != 0)
                {
                    Game1.Map().brite = 0.7f;
                }
            }

            if (mode == 4)
            {
                Game1.Map().brite = 0.55f;

                // After frame 15, m ramps from 0 to 1 over five units (reaching 1 at frame 20). It
                // scales random drops in brightness and saturation, while gamma and the three burn
                // channels drift with frame-15. For example, at frame 25 each burn channel is
                // -5.25.
                if (frame > 15)
                {
                    var m = frame - 15;
                    m *= 0.2f;
                    if (m > 1)
                    {
                        m = 1;
                    }

                    Game1.Map().brite = 0.55f;
                    MapEdit.map.Map map = Game1.Map();
                    map.brite = 0.55f - Rand.GetRandomFloat(0.9f, 1.0f) * m * 0.025f;
                    map.sat = 0.34f - Rand.GetRandomFloat(0.9f, 1.0f) * m;
                    map.gamma = 0.32f + Rand.GetRandomFloat(0.9f, 1.0f) * (frame - 15) * 0.001f;
                    map.burnR = (frame - 15) * -0.525f;
                    map.burnG = (frame - 15) * -0.525f;
                    map.burnB = (frame - 15) * -0.525f;
                }
                
                // The closing caption fades in from 20 to 21 and out from 29 to 30. It is drawn
                // after the black overlay, so it stays on top of it.
                if (frame > 20)
                {
                    var f = 1.0f;
                    if (frame < 21)
                    {
                        f = frame - 20;
                    }

                    if (frame > 29)
                    {
                        f = 30 - frame;
                    }
                    
                    Text.DrawText(text[5], ScrollManager.screenSize / 2, new Color(1.0f, 1.0f, 1.0f, f), 1.0f, 1);
                }
            }
            else if (mode != 3)
            {
                // The track display is drawn in modes 0, 1 and 2 only.
                track.Draw();
            }

            base.DrawMarkers();
        }
    }
}
