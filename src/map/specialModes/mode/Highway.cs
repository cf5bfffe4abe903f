/*
 * Runs a highway driving sequence in which player characters 0–3 ride cars while the scenery
 * scrolls past. Slots 4–7 hold a car prop for each player, and Update drives a state machine on
 * mode: 3 waits for everyone to board, 0 is a timed drive-in, 2 is driving, 1 is the exit set up
 * by Outit, and 4 is a camera pull-away during which the map is swapped. While highway is set,
 * every frame moves smashables, the first three map layers and the lights left by highhwaySpeed.
 * The host sends the speed, goal and flag, and clients read them back in the same order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using MapEdit.map;
using CharlieWin.particles;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.draw;
using CharlieWin.sfx;
using IniParser;

using CharlieWin.map;
using CharlieWin.map.bucket;
using CharlieWin.debug;

namespace CharlieWin.map.specialModes.mode {
    public class Highway : SpecialMode {
        /// <summary>
        /// While true, Update scrolls scenery and smashables every frame. Outit, SetHighway and the
        /// end of modes 0 and 3 set it, and the end of mode 1 clears it.
        /// </summary>
        public bool highway = false;
        /// <summary>
        /// Scroll speed in world units per second. Update moves highhwaySpeed toward
        /// highhwaySpeedGoal at 700 per second.
        /// </summary>
        public float highhwaySpeed, highhwaySpeedGoal;

        public override void Init() {
            highway = false;
            mode = 3;

            // Each existing player gets a car in slot player+4, laid out in a two-by-two grid.
            for (int i=0;i<4;i++) {
                if (Game1.character[i].exists) {
                    // Example: i=0 lands at (800, 590), i=1 at (800, 1090), i=2 at (1400, 590) and
                    // i=3 at (1400, 1090), because i/2 picks the column and i%2 the row.
                    Game1.character[i+4].Init(new Vector3(500 + (i / 2) * 600, 600 + (i % 2) * 500, 0) + new Vector3(300, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
                    Game1.character[i+4].cAnim.SetAnimation("car", true);	
                    Game1.character[i+4].face = 1;
                    Game1.character[i+4].SetBand(Game1.character[i].band);
                }
            }

            base.Init();
        }
        internal override bool CanJoin() { return false; }
        internal override Microsoft.Xna.Framework.Vector2 GetXActionVec(Character c) {
            // During a map transition the base result is used unchanged.
            if (Game1.map.transMgr.trans != 0) {
                return base.GetXActionVec(c);
            } else {
                // A player who has not boarded (inReady <= 0) and stands within 100 units in X and
                // 50 in Y of their car gets the car's screen position instead. This is the same
                // box that Update's mode 3 uses for boarding.
                if (Game1.character[c.ID + 4].exists && inReady[c.ID] <= 0) {
                    Vector3 diff = c.loc - Game1.character[c.ID + 4].loc;
                    if (diff.X > -100 && diff.X < 100 && diff.Y < 50 && diff.Y > -50) {
                        return MapEdit.ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc,0);
                    }
                }

                return base.GetXActionVec(c);
            }
        }
        public override void DrawMarkers() {
            if (Game1.map.transMgr.trans != 0 || DebugMgr.vidRecordMode || DebugCam.hideHud) { return; }

            // Markers are drawn only while boarding is still possible, one per player whose car
            // still exists.
            if (mode == 3) {
                for (int pNum=0;pNum<4;pNum++) {
                    if (Game1.character[pNum+4].exists && Game1.character[pNum].exists && inReady[pNum] <= 0) {
                        DrawCharMarker(pNum+4, pNum);
                    }
                }
            }

            base.DrawMarkers();
        }
        public override void Outit() {
            // Mode 1 counts frame down at twice real time, so frame = 3 gives 1.5 seconds of
            // driving before the cars are dropped off.
            frame = 3;
            mode = 1;
            highway = true;
            highhwaySpeed = 0;
            highhwaySpeedGoal = 0;

            base.Outit();
        }
        internal override void DrawBack() { 
            Game1.map.mapBack.Draw(0, 1f); 
        }
        internal override bool GetBlackTrans() { return true; }
        public override int GetCharMove(int ID) {
            // Only the drive-in (0) and exit (1) modes return 1; every other mode returns 0.
            if (mode == 0 || mode == 1) { return 1; }
            return 0;
        }
        internal override bool GetNoHealthBars() { return true; }
        internal override bool GetNoDamageNumbers() { return true; }
        internal override bool GetFriendlyFireBlock() { return true; }
        internal override void HostNetReceive(PacketReader reader) {
            // Reads what ClientNetSend writes: the base data, then the inReady block.
            base.HostNetReceive(reader);
            RecvInPre(reader);
            ClearPlusFours();
        }
        internal override bool HostNetSend(PacketWriter writer) {
            // The write order (base, speed, goal, flag, inReady) must match the read order in
            // ClientNetReceive exactly, or every later field is misread.
            base.HostNetSend(writer);
            writer.Write(highhwaySpeed);
            writer.Write(highhwaySpeedGoal);
            writer.Write(highway);

            SendInPre(writer);

            return false;
        }
        internal override bool NoBreakdowns() { return true; }
        internal override bool CanPotato() { return false; }
        internal override void ClientNetReceive(PacketReader reader) {
            base.ClientNetReceive(reader);
            // Read in the same order HostNetSend writes them.
            highhwaySpeed = reader.ReadSingle();
            highhwaySpeedGoal = reader.ReadSingle();
            highway = reader.ReadBoolean();

            RecvInPre(reader);
            ClearPlusFours();
        }
        internal override void ClientNetSend(PacketWriter writer) {
            base.ClientNetSend(writer);
            SendInPre(writer);
        }
        public override void Update() {
            if (highway) {
                // Example: with goal 800 and speed 0, the speed reaches 800 after about 1.14
                // seconds (800 / 700) and is then clamped so it does not overshoot.
                if (highhwaySpeed < highhwaySpeedGoal) {
                    highhwaySpeed += Game1.frameTime * 700;
                    if (highhwaySpeed > highhwaySpeedGoal) { highhwaySpeed = highhwaySpeedGoal; }
                }
                if (highhwaySpeed > highhwaySpeedGoal) {
                    highhwaySpeed -= Game1.frameTime * 700;
                    if (highhwaySpeed < highhwaySpeedGoal) { highhwaySpeed = highhwaySpeedGoal; }
                }

                // Lights move at 1.4 times the scenery speed. The two numbers are passed through
                // to MoveLights as they stand.
                Game1.map.Map().MoveLights(highhwaySpeed * Game1.frameTime * 1.4f, -2000, 6000);

                // Becomes true once a segment whose cell flag is 58 has been passed this frame. It
                // is reset on every Update and shared across all three layers.
                bool earlyUFOs = false;
                for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                    if (Game1.sMan.smashable[i].exists) {
                        Game1.sMan.smashable[i].loc.X -= highhwaySpeed * Game1.frameTime;
                        // Smashables that scroll more than 1000 units past the left edge are
                        // removed, freeing their slots for the spawner in mode 2.
                        if (Game1.sMan.smashable[i].loc.X < -1000) {
                            Game1.sMan.smashable[i].exists = false;
                        }
                    }
                }

                // For each of the first three layers, the ufos flag marks a run of segments
                // between a flag-25 cell and a flag-26 cell. That run wraps around instead of
                // scrolling away.
                for (int l = 0; l < 3; l++) {
                    bool ufos = false;
                    Layer layer = Game1.Map().layer[l];
                    for (int i = 0; i < layer.seg.Length; i++) {
                        Seg s = layer.seg[i];

                        float s2 = highhwaySpeed;
                        // While the goal is above 1000 and no flag-58 cell has been seen yet,
                        // layer 0 moves at 1/15 speed. Example: at speed 1500 its segments move
                        // only 100 units per second.
                        if (highhwaySpeedGoal > 1000 && l == 0 && !earlyUFOs) {
                            s2 = s2 / 15f;
                        }

                        if (s == null) { continue; }
                        // This check runs before the move, so the flag-58 segment itself already
                        // moves at full speed.
                        if (Game1.textures[s.texture].cell[s.idx].flags == 58) { earlyUFOs = true; }

                        s.loc.X -= Game1.frameTime * s2;

                        if (!ufos && Game1.textures[s.texture].cell[s.idx].flags == 25) { ufos = true; }
                        if (ufos) {
                            // The flag-26 segment is still inside the run, so it wraps too. Only
                            // the segments after it stop wrapping.
                            if (Game1.textures[s.texture].cell[s.idx].flags == 26) { ufos = false; }
                            // A wrapping segment that passes X = -500 jumps ahead 3900 units to
                            // re-enter on the right.
                            if (s.loc.X < -500) {
                                s.loc.X += 3900;
                            }
                        }
                    }
                }

                // Layer 2 of the transition's foreground map is scrolled at the same speed, so it
                // keeps pace with the current map during a transition.
                if (Game1.map.transMgr.pForeMap != null) {
                    Layer layer = Game1.map.transMgr.pForeMap.layer[2];
                    for (int i = 0; i < layer.seg.Length; i++) {
                        Seg s = layer.seg[i];
                        float s2 = highhwaySpeed;

                        if (s != null) {
                            s.loc.X -= Game1.frameTime * s2;
                            if (s.loc.X < -1000) { s = null; }
                        }
                    }
                }
            }

            // Mode state machine. frame is a timer whose direction and meaning depend on the mode.
            switch (mode) {
                case 2:
                    // Spawning stops once the goal reaches 1000 or more.
                    if (highhwaySpeedGoal >= 1000) { break; }
                    frame += Game1.frameTime;
                    // frame counts up, and each spawn pushes it back by 3–5 seconds, which sets a
                    // random gap between waves.
                    if (frame > 0) {
                        frame -= Rand.GetRandomFloat(3, 5);
                        if (Rand.CoinToss(0.5f)) {
                            // Obstacles enter at X 2500 on one of two rows, Y 550 or Y 1150,
                            // chosen by a coin toss.
                            Game1.sMan.AddSmashable(new Vector3(2500, 550, 0), Rand.GetRandomInt(2,5), -1);
                        } else {
                            Game1.sMan.AddSmashable(new Vector3(2500, 1150, 0), Rand.GetRandomInt(3, 5), -1);
                        }
                        if (Rand.CoinToss(0.5f)) {
                            // On half of the waves, eight extra smashables are scattered through
                            // the box from X 2500 to 3500 and Y 550 to 1150.
                            for (int i = 0; i < 8; i++) {
                                Game1.sMan.AddSmashable(Rand.GetRandomVec3(2500, 3500, 550, 1150, 0, 0), Rand.GetRandomInt(28, 30), -1);
                            }
                        }
                    }
                    break;
                case 3:
                    FixDeadChars();
                    // The speed is held at 0 so nothing scrolls while players are boarding.
                    highhwaySpeed = 0;
                    frame += Game1.frameTime;
                    if (frame > 1) { frame = 0; }
                    bool anyone = true;
                    // A missing car is rebuilt only for a player who has not boarded yet. Players
                    // in self-destruct mode get no car.
                    for (int pNum=0;pNum<4;pNum++) {
                        if (Game1.character[pNum].exists && !Game1.character[pNum].teamupEndSelfDestructMode) {
                            Game1.character[pNum + 4].ethereal = true;
                            if (inReady[pNum] <= 0 && !Game1.character[pNum+4].exists) {
                                Game1.character[pNum + 4].Init(new Vector3(500 + (pNum / 2) * 600, 600 + (pNum % 2) * 500, 0) + new Vector3(300, -10, 0), -1, Game1.character[pNum].monsterDef, Character.Team.GoodGuys);
                                Game1.character[pNum + 4].cAnim.SetAnimation("car", true);
                                Game1.character[pNum + 4].face = 1;
                            }
                        }
                    }

                    // No boarding is checked during a map transition, and mode 3 cannot finish
                    // then.
                    if (Game1.map.transMgr.trans != 0) {
                        break;
                    }
                    for (int i=0;i<4;i++) {
                        if (!Game1.character[i].exists) { continue; }
                        Game1.character[i + 4].ethereal = true;
                        if (inReady[i] <= 0) {
                            // An unboarded player keeps the drive from starting.
                            anyone = false;
                            Vector3 diff = Game1.character[i].loc - Game1.character[i + 4].loc;
                            // A player boards only when inside the car's box, pressing attack, and
                            // with both the teamup state and the character state at 0.
                            if (diff.X > -100 && diff.X < 100 && diff.Y < 50 && diff.Y > -50 && Game1.character[i].charKeys.keyAttack && Game1.character[i].charTeamup.state == 0 && Game1.character[i].state == 0) {
                                Game1.character[i].loc = Game1.character[i + 4].loc;
                                Game1.character[i].face = 1;
                                Game1.character[i + 4].exists = false;
                                Game1.character[i].cAnim.SetAnimation("cargetin", true);
                                Game1.character[i].weapon = -1;
                                Game1.character[i].weapon2 = -1;
                                // Boarding starts inReady at 0.5. It then counts up and needs to
                                // reach 1, so the get-in animation has 0.5 seconds to play.
                                inReady[i] = 0.5f;
                                // Once someone has boarded, transitioning out to the left is
                                // blocked.
                                Game1.map.transMgr.canTransLeft = false;
                            }
                        } else {
                            inReady[i] += Game1.frameTime;
                            if (inReady[i] < 1) {
                                anyone = false;
                            }
                        }
                    }
                    // The drive starts when every existing player has had inReady reach at least
                    // 1. If no players exist, it starts straight away.
                    if (anyone) {
                        Game1.map.mapScript.SetFlag("active");
                        Music.SetMusic("beats");
                        mode = 2;
                        // Driving always begins from speed 0 with goal 800, so the ramp in the
                        // highway block takes about 1.14 seconds.
                        highhwaySpeedGoal = 800;
                        highhwaySpeed = 0;
                        highway = true;
                        for (int i = 0; i < 4; i++) {
                            Game1.character[i + 4].exists = false;
                            if (Game1.character[i].exists) {
                                Game1.character[i].cAnim.SetAnimation("caridle", true);
                            }
                        }
                    }
                    break;
                case 0:
                    // The drive-in counts frame down at twice real time. The starting value is
                    // whatever frame holds when mode 0 is entered.
                    frame -= Game1.frameTime * 2f;
                    // Example: frame = 2 sets the player 300 units left of their car. At 0 the
                    // player sits exactly on it.
                    float add = frame * 150f;
                    for (int i = 0; i < 4; i++) {
                        if (Game1.character[i].exists) {
                            // A car is rebuilt if it is missing or was built from a different
                            // definition than its player's.
                            if (!Game1.character[i+4].exists || Game1.character[i+4].defIdx != Game1.character[i].defIdx) {
                                Game1.character[i+4].Init(new Vector3(500+i*100, 700+i*90, 0) + new Vector3(300, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
                                Game1.character[i + 4].cAnim.SetAnimation("car", true);
                                Game1.character[i + 4].face = 1;
                            }
                            if (Game1.character[i+4].exists) {
                                Game1.character[i + 4].cAnim.SetAnimation("car", true);
                            }
                            // The player is placed relative to the car, 10 units lower on screen
                            // and add units to its left.
                            Game1.character[i].loc = Game1.character[i+4].loc - new Vector3(add, -10, 0);
                        }
                    }

                    // When the countdown ends, the cars are hidden, each player switches to the
                    // idle-car animation, and driving starts at goal 800.
                    if (frame <= 0) {
                        highway = true;
                        for (int i = 0; i < 4; i++) {
                            Game1.character[i+4].exists = false;
                            if (Game1.character[i].exists) {
                                Game1.character[i].cAnim.SetAnimation("caridle", true);
                            }
                        }
                        
                        mode = 2;
                        highhwaySpeedGoal = 800;
                        highhwaySpeed = 0;
                    }
                    break;
                case 1:
                    frame -= Game1.frameTime * 2f;
                    if (frame <= 0) {
                        highway = false;
                        for (int i = 0; i < 4; i++) {
                            if (Game1.character[i].exists) {
                                // Each player's car is dropped at the player's position, 10 units
                                // up and on the ground (Z = 0), while the player plays the landing
                                // animation.
                                Game1.character[i + 4].Init(Game1.character[i].loc + new Vector3(0, -10, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
                                Game1.character[i + 4].cAnim.SetAnimation("car");
                                Game1.character[i + 4].loc.Z = 0;
                                Game1.character[i + 4].state = 0;
                                Game1.character[i + 4].face = 1;
                                Game1.character[i + 4].dyingFrame = 1;

                                Game1.character[i].cAnim.SetAnimation("land");
                                Game1.character[i].face = 1;
                            }
                        }
                        // Setting mode to 2 first means that if the mode keeps updating after
                        // Kill, it does not re-run the exit.
                        mode = 2;
                        Kill();
                    }
                    break;
                case 4:
                    float lastFrame = frame;
                    frame += Game1.frameTime;

                    // The swap fires only on the frame that crosses 3.5 seconds, so it runs once.
                    if (lastFrame < 3.5f && frame >= 3.5f) {
                        // Flips curMap between 0 and 1. This keeps the previous map in the other
                        // slot for SetGradients to blend from.
                        Game1.map.curMap = 1-Game1.map.curMap;

						IniParser.FileIniDataParser ini = new FileIniDataParser();
						IniParser.Model.IniData data = ini.ReadFile("Revamp_Configuration.ini");
						// The Gameplay/PaxDemoMode key in Revamp_Configuration.ini chooses which
						// map file is loaded.
						if(bool.Parse (data ["Gameplay"] ["PaxDemoMode"])){
							Game1.map.Read("map/data/demo3.zax");
						}else{
                        	Game1.map.Read("map/data/highway2.zax");
						}

                        // Resets the timer to exactly 3.5 after the load, so the blend in
                        // SetGradients and the zoom-back in UpdateScroll start from their
                        // beginning.
                        frame = 3.5f;
                        mode = 4;
                    }
                    // After 7 seconds the transition is over and normal driving resumes.
                    if (frame > 7) {
                        mode = 2;
                    }

                    break;

            }

            base.Update();
        }
        internal override void SetGradients(MapFX mapFx) { 
            if (mode == 4) {
                if (frame >= 3.5f) {
                    // The map blend runs over 3 seconds. Example: at frame 5, percent is 0.5, and
                    // from frame 6.5 on it stays at 1.
                    float percent = (frame - 3.5f) / 3f;
                    if (percent > 1) { percent = 1; }

                    Map m2 = Game1.map.map[1 - Game1.map.curMap];
                    // m2 is the map that was just left and m1 is the newly loaded one, so every
                    // value eases from m2 to m1.
                    Map m1 = Game1.map.map[Game1.map.curMap];

                    mapFx.tR = m2.lR + (m1.lR - m2.lR) * percent;
                    mapFx.tG = m2.lG + (m1.lG - m2.lG) * percent;
                    mapFx.tB = m2.lB + (m1.lB - m2.lB) * percent;   
                    mapFx.bR = m2.rR + (m1.rR - m2.rR) * percent;
                    mapFx.bG = m2.rG + (m1.rG - m2.rG) * percent;
                    mapFx.bB = m2.rB + (m1.rB - m2.rB) * percent;
                    mapFx.burnR = m2.burnR + (m1.burnR - m2.burnR) * percent;
                    mapFx.burnG = m2.burnG + (m1.burnG - m2.burnG) * percent;
                    mapFx.burnB = m2.burnB + (m1.burnB - m2.burnB) * percent;
                    mapFx.brite = m2.brite + (m1.brite - m2.brite) * percent;
                    mapFx.sat = m2.sat + (m1.sat - m2.sat) * percent;
                    mapFx.gamma = m2.gamma + (m1.gamma - m2.gamma) * percent;

                    mapFx.sat = 1 - (1 - mapFx.sat);
                    mapFx.brite = 1 - (1 - mapFx.brite) * 1;

                    mapFx.tR = 1 + mapFx.tR;
                    mapFx.tG = 1 + mapFx.tG;
                    mapFx.tB = 1+ mapFx.tB;
                    mapFx.bR = 1 + mapFx.bR;
                    mapFx.bG = 1 + mapFx.bG;
                    mapFx.bB = 1 + mapFx.bB;
                }

                // The burst strength follows a half sine over the 7-second transition. It is 0 at
                // frames 0 and 7 and peaks at 0.025 at frame 3.5, the moment of the map swap.
                FXDraw.SetBurst(new Vector2(3f, 0.5f), (float)Math.Sin(frame / 7f * Math.PI) * 0.025f);
            }

            base.SetGradients(mapFx); 
        }
        internal override bool GetGrindDraw() {
            // Grind drawing is on only for the first 5 seconds of mode 4.
            if (mode == 4 && frame < 5) { return true; }
            return false;
        }
        internal void InitAux() {
            // Starts mode 4. It records the current camera, targets Y -800 at zoom -6, and turns
            // off the rain.
            mode = 4;
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;
            destVec = new Vector2(MapEdit.ScrollManager.scroll.X, -800);
            destZoom = -6;
            Game1.Map().weatherMgr.rainMgr.active = false;
            frame = 0;
        }
        internal override void UpdateScroll() {
            if (mode == 4) {
                // Over frames 0–3 the camera eases to the target and holds there until 4. Over
                // 4–7, (7 - frame) / 3 runs the same ease backward, so the camera is back at
                // origVec at frame 7.
                if (frame < 3) {
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 3);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 3);
                } else if (frame < 4) {
                    MapEdit.ScrollManager.scroll = destVec;
                    MapEdit.ScrollManager.zoom = destZoom;
                } else  {
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((7-frame) / 3);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((7 - frame) / 3);
                }
            }
        }

        public override bool CanShowInv(int ID) {
            // Inventory is shown only while waiting to board, and only for a player who has not
            // boarded.
            if (mode == 3 && inReady[ID] <= 0) { return true; }
            return false;
        }
        public override bool IsAnimatedInvUse() {
            if (mode == 3) { return true; }
            return false;
        }

        /// <summary>
        /// Skips the boarding and drive-in and goes straight to driving with the given speed and
        /// goal.
        /// </summary>
        internal void SetHighway(float speed, float goal) {
            highhwaySpeed = speed;
            highhwaySpeedGoal = goal;
            highway = true;
            mode = 2;
        }
    }
}
