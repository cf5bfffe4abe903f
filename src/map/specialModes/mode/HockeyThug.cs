/*
 * Plays a scripted cutscene in which character slot 10 enters grabbing slot 11, is thrown through
 * the air, and crashes down. Init sets up the pair and mode 0. For the first 13 seconds the
 * grabber walks left while UpdateScroll follows it with the camera, and Update spawns running men
 * at fixed times. Update then launches the grabber as a flying bad guy, removes the grabbed
 * character, and switches to mode 2. Mode 2 reacts to the landing with a quake and smoke, applies
 * slow motion and a screen burst, and ends the mode after 3 seconds. AI stays blocked while frame
 * is below 9, a check that applies again after mode 2 resets frame.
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

using CharlieWin.map.bucket;
using CharlieWin.debug;

namespace CharlieWin.map.specialModes.mode {
    public class HockeyThug : SpecialMode {
        const int HOCKEY_IDX = 10;
        const int DUDER_IDX = 11;

        Vector3 bossStart;
        float waitFrame = 0;

        /// <summary>
        /// The grabber's state on the previous Update, used to detect the frame on which it lands.
        /// </summary>
        int hockeyState = 0;

        internal override bool GetBlockAI() { return frame < 9; }
        internal override bool GetCinemaBars() { return true; }

        public override void Init() {
            frame = 0; 
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;

            waitFrame = 0;
            // The grabber starts far right at X 7900 and the grabbed character at X 4000. grabbing
            // and grabbedBy are set on both sides so the pair is linked in both directions.
            Game1.character[HOCKEY_IDX].Init(new Vector3(7900, 750, 0), -1, "elitehockey", Character.Team.GoodGuys);
            Game1.character[DUDER_IDX].Init(new Vector3(4000, 850, 0), -1, "faceguy", Character.Team.BadGuys);
            Game1.character[HOCKEY_IDX].grabbing = DUDER_IDX;
            Game1.character[DUDER_IDX].grabbedBy = HOCKEY_IDX;
            Game1.character[HOCKEY_IDX].cAnim.SetAnimation("grab", true);
            mode = 0;
            base.Init();
        }

        internal override bool GetBucketBlock() { return true; }
        internal override bool GetGrindDraw() {
            return true;
        }

        internal override void UpdateScroll() {
            if (mode == 0) {
                // Mode 0 timeline: over frames 0–2 the camera eases in on the grabber and holds
                // until frame 10. Update switches to mode 2 at frame 13, so the 5-second ease-back
                // is cut off after 3 seconds.
                float mult = 15;
                destVec.X = Game1.character[HOCKEY_IDX].loc.X - Game1.character[HOCKEY_IDX].toffset;
                // Aims 200 units above the grabber and subtracts its height Z, so the camera
                // follows it on screen.
                destVec.Y = Game1.character[HOCKEY_IDX].loc.Y - 200 - Game1.character[HOCKEY_IDX].loc.Z;
                destZoom = -10; 

                if (frame < 2) {
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
                } else if (frame < mult - 5) {
                    MapEdit.ScrollManager.scroll = destVec;
                    MapEdit.ScrollManager.zoom = destZoom;
                } else if (frame < mult) {
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((mult - frame) / 5);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((mult - frame) / 5);
                    for (int i = 0; i < Game1.pMan.particle.Length; i++) {
                        // During the ease-back, the camera is also pulled toward each FACE
                        // particle, with the particle first kept at X 600 or more.
                        if (Game1.pMan.particle[i].exists && Game1.pMan.particle[i].type == ParticleCatalog.FACE) {
                            if (Game1.pMan.particle[i].loc.X < 600) {
                                Game1.pMan.particle[i].loc.X = 600;
                            }
                            Vector2 particleLoc = new Vector2(Game1.pMan.particle[i].loc.X, Game1.pMan.particle[i].loc.Y - Game1.pMan.particle[i].loc.Z);
                            // Example: at frame 12.5, (15 - 12.5) / 5 = 0.5, and sin(0.5π) × 2 =
                            // 2, which is clamped to 1, giving a full pull. At frame 10 the value
                            // is 0. With several FACE particles, each pull starts from the
                            // previous result.
                            float howFar = (float)Math.Sin((mult-frame) / 5 * Math.PI);
                            howFar *= 2;
                            if (howFar > 1) { howFar = 1; }
                            MapEdit.ScrollManager.scroll = (particleLoc - MapEdit.ScrollManager.scroll) * howFar + MapEdit.ScrollManager.scroll;
                        }
                    }
                } else {
                    MapEdit.ScrollManager.scroll = origVec;
                }

                // Keeps the camera inside the map's width of xSize × 1280. A gap found in screen
                // space is divided by cannedDepth[0] to convert it to scroll units.
                float maxScroll = Game1.Map().xSize * 1280;
                Vector2 maxScreenLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(maxScroll, Game1.Map().ySize * 1280), 0);
                if (maxScreenLoc.X < MapEdit.ScrollManager.screenSize.X) {
                    MapEdit.ScrollManager.scroll.X -= (MapEdit.ScrollManager.screenSize.X-maxScreenLoc.X) / MapEdit.ScrollManager.cannedDepth[0];
                }
                Vector2 minScreenLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(0,0), 0);
                if (minScreenLoc.X > 0) {
                    MapEdit.ScrollManager.scroll.X += minScreenLoc.X / MapEdit.ScrollManager.cannedDepth[0];
                }
            } else if (mode == 2) {
                // Mode 2: over 1 second the camera eases onto the grabber, holds until frame 2,
                // and eases back by frame 3. The quake offset is added on top.
                if (frame < 1) {
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame/1);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame/1);
                } else if (frame < 2) {
                    MapEdit.ScrollManager.scroll = destVec;
                    MapEdit.ScrollManager.zoom = destZoom;
                } else if (frame < 3) { 
					MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((3-frame) / 1); 
					MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((3 - frame) / 1); 
                }

                MapEdit.ScrollManager.scroll += QuakeManager.GetQuakeVec();
            }
        }
        public override bool IsAnimatedInvUse() {
            return false;
        }
        public override int GetCharMove(int ID) {
            // Returns 3 while frame is below 9, the same window in which GetBlockAI is true.
            if (frame < 9) { return 3; }
            return 0;
        }
        public override void Update() {
            float lastFrame = frame;
            frame += Game1.frameTime;
            if (mode == 0) {
                // Each of the five crossings (1, 1.5, 3, 6 and 8 seconds) compares the previous
                // frame with the current one, so each running man spawns exactly once.
                if (lastFrame <= 1 && frame > 1) {
                    Bucket.MakeRunningMan();
                }
                if (lastFrame <= 1.5f && frame > 1.5f) {
                    Bucket.MakeRunningMan();
                }
                if (lastFrame <= 3 && frame > 3) {
                    Bucket.MakeRunningMan();
                }
                if (lastFrame <= 6 && frame > 6) {
                    Bucket.MakeRunningMan();
                }
                if (lastFrame <= 8 && frame > 8) {
                    Bucket.MakeRunningMan();
                }

                // Resetting job and jobFrame every frame keeps both scripted characters' AI from
                // taking over.
                if(Game1.character[HOCKEY_IDX].charAI != null){
                    Game1.character[HOCKEY_IDX].charAI.job = 0;
                    Game1.character[HOCKEY_IDX].charAI.jobFrame = 1;
                }
                if(Game1.character[DUDER_IDX].charAI != null){
                    Game1.character[DUDER_IDX].charAI.job = 0;
                    Game1.character[DUDER_IDX].charAI.jobFrame = 1;
                }
                Game1.character[DUDER_IDX].charKeys.keyBlock = true;

                // Characters from slot 4 up, other than the scripted pair, still have their AI
                // updated here and are made ethereal.
                for (int i = 4; i < Game1.character.Length; i++) {
                    if (i != HOCKEY_IDX && i != DUDER_IDX && Game1.character[i].exists  && Game1.character[i].charAI != null) {
                        Game1.character[i].charAI.Update();
                        Game1.character[i].ethereal = true;
                    }
                }

                // The grabber walks left until it reaches X 6800. One second after it stops, it
                // starts the grab-slice animation once.
                if (Game1.character[HOCKEY_IDX].loc.X > 6800) {
                    Game1.character[HOCKEY_IDX].charKeys.keyLeft = true;
                } else {
                    float startWaitFrame = waitFrame;
                    waitFrame += Game1.frameTime;
                    if (waitFrame > 1 && startWaitFrame <= 1) {
                        Game1.character[HOCKEY_IDX].cAnim.SetAnimation("grabslice");
                    }
                }

                if (frame > 13) {
                    // At 13 seconds the grabber is moved 1000 units up at X 2700, sent flying left
                    // at 1200 units per second with state 1, and switched to the bad guys.
                    Game1.character[HOCKEY_IDX].loc = new Vector3(2700, 800, 1000);
                    Game1.character[HOCKEY_IDX].traj = new Vector3(-1200, 0, 0);
                    Game1.character[HOCKEY_IDX].cAnim.SetAnimation("fly");
                    Game1.character[HOCKEY_IDX].state = 1;
                    Game1.character[HOCKEY_IDX].team = Character.Team.BadGuys;
                    Game1.character[HOCKEY_IDX].charAI.jobFrame = -1;
                    Game1.character[DUDER_IDX].exists = false;
                    Game1.character[HOCKEY_IDX].charVox.Scream();
                    Sound.PlaySnd(Sound.Category.FX, "bass");
                    Sound.PlaySnd(Sound.Category.FX, "throw");

                    // The current camera becomes the start of mode 2's ease, and frame restarts at
                    // 0.
                    origVec = MapEdit.ScrollManager.scroll;
                    origZoom = MapEdit.ScrollManager.zoom;
                    mode = 2;
                    frame = 0;
                }


            } else if (mode == 2) {
                // A change from state 1 to 0 marks the landing. It triggers a quake, an explosion
                // sound and 30 smoke puffs spread 600 units in X and 300 in Y.
                if (hockeyState == 1 && Game1.character[HOCKEY_IDX].state == 0) {
                    QuakeManager.SetQuake(0.5f);
                    Sound.PlaySnd(Sound.Category.FX, "explode");
                    for (int n = 0; n < 30; n++) {
                        Game1.pMan.AddParticle(ParticleCatalog.SMOKE, Game1.character[HOCKEY_IDX].loc + Rand.GetRandomVec3(-600,600,-300,300,0,0), new Vector3(), Rand.GetRandomFloat(3,5f), 0, 0, HOCKEY_IDX);
                    }
                }
                hockeyState = Game1.character[HOCKEY_IDX].state;

                if (frame < 1) {
                    // Combined with the normal increment above, frame rises about seven times
                    // faster until it reaches 1, which takes roughly a seventh of a second.
                    frame += Game1.frameTime * 6;
                    if (frame >  1) { frame = 1; }
                }

                destVec = new Vector2(Game1.character[HOCKEY_IDX].loc.X, Game1.character[HOCKEY_IDX].loc.Y - Game1.character[HOCKEY_IDX].loc.Z - 100);
                destZoom = -8;
                // Slow motion is on only between frames 1.1 and 1.4.
                if (frame > 1.1f && frame < 1.4f) {
                    Game1.slowTime = 1;
                } else {
                    Game1.slowTime = 0;
                }

                // Burst strength: frame × 0.2 below 1, (3 - frame) × 0.2 between 1 and 2, and 0.2
                // after that. Example: 0.4 just after frame 1, falling to 0.2 by frame 2.
                float strength = (frame < 1 ? frame : frame < 2 ? 3 - frame : 1) * 0.2f;
                FXDraw.SetBurst(new Vector2(0.5f, 0.5f), strength);
                if (frame > 3) {
                    Kill();
                }
            }

            base.Update();
        }
        internal override void DrawFore() {
        }
        internal override bool GetHideHUD() { return true; }
    }
}
