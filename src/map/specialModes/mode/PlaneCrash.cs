/*
 * Plays a scripted plane-crash intro, then removes itself. Init places the players and puts the
 * four scripted characters in slots 8 to 11 into a crashed pose. Update runs one frame clock:
 * players swoop in on brooms until frame 5, the scripted characters get up between 8 and 14 and
 * run right from 15 to 16, and at frame 20 they are removed and Kill ends the mode. Every update
 * also keeps fire, smoke and glow going at fixed points and plays a sound. The camera
 * (UpdateScroll), desaturation (SetGradients), music filter and opening white flash (DrawFore) are
 * keyed to the same clock. Many UI and input gates switch on mode 0, which the class itself never
 * changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.map.bucket;
using CharlieWin.menu;
using CharlieWin.sfx;
using MapEdit;
using MapEdit.map;

namespace CharlieWin.map.specialModes.mode
{
    public class PlaneCrash : SpecialMode
    {
        /// <summary>
        /// Indices into Game1.character for the four scripted characters. Init's loop over 8 to 11
        /// relies on these being contiguous.
        /// </summary>
        public const int CHAR_MORTIMER = 8;
        public const int CHAR_TEPES = 9;
        public const int CHAR_CIRCE = 10;
        public const int CHAR_BAAL = 11;

        internal override bool GetBlockAI()
        {
            return true;
        }

        public override void Init()
        {
            frame = 0;
            mode = 0;

            // These start positions last only until the first Update. While frame is below 5,
            // Update rewrites each player's loc.
            for (int n = 0; n < 4; n++)
            {
                if (Game1.character[n].exists)
                {
                    switch (n)
                    {
                        case 0:
                            Game1.character[n].loc = new Vector3(545, 800, 2000);
                            break;
                        case 1:
                            Game1.character[n].loc = new Vector3(960, 970, 2000);
                            break;
                        case 2:
                            Game1.character[n].loc = new Vector3(1270, 850, 2000);
                            break;
                        case 3:
                            Game1.character[n].loc = new Vector3(1500, 960, 2000);
                            break;
                    }
                    // Gives each player a random facing.
                    Game1.character[n].face = Rand.GetRandomInt(0, 2);
                }
            }

            Game1.character[CHAR_MORTIMER].Init(new Vector3(2777, 827, 0), -1, "mortimer", CharlieWin.character.Character.Team.BadGuys);
            Game1.character[CHAR_TEPES].Init(new Vector3(3036, 934, 0), -1, "tepes", CharlieWin.character.Character.Team.BadGuys);
            Game1.character[CHAR_CIRCE].Init(new Vector3(3188, 854, 0), -1, "circe", CharlieWin.character.Character.Team.BadGuys);
            Game1.character[CHAR_BAAL].Init(new Vector3(3408, 973, 0), -1, "baal", CharlieWin.character.Character.Team.BadGuys);

            // Random starting key and a fixed facing for each scripted character. All four start
            // in the "hurtcrash" animation.
            for (int n = 8; n < 12; n++)
            {
                Game1.character[n].cAnim.key = Rand.GetRandomInt(0, 20);
                Game1.character[n].face = 0;
                Game1.character[n].cAnim.SetAnimation("hurtcrash");
            }


            Music.SetMusic(24);

            base.Init();
        }

        public override bool IsAnimatedInvUse()
        {

            // Every gate that checks mode 0 stays on for the whole script, because the class ends
            // it with Kill at frame 20 rather than by changing mode.
            if (mode == 0)
                return false;


            return true;
        }

        internal override bool GetBucketBlock()
        {
            if (mode == 0)
                return true;

            return false;
        }

        public override bool CanShowInv(int ID)
        {
            if (mode == 0)
                return false;

            return true;
        }

        internal override bool CanJoin()
        {
            if (mode == 0)
                return false;

            return true;
        }

        internal override void SetGradients(MapFX mapFx)
        {
            float prg = 0;
            if (mode == 0)
            {
                // Desaturation starts only after frame 5, when the camera starts its pan. It eases
                // in from 5 to 8, holds from 8 to 18 and eases out from 18 to 20, cutting
                // saturation by up to 0.5.
                if (frame > 5)
                {
                    // The same target as UpdateScroll, so destVec is set whichever of the two runs
                    // first in a tick.
                    destVec.X = 3036;
                    destVec.Y = 640;
                    destZoom = -10;

                    // satToWhite
                    if (frame < 8)
                        prg = Trig.GetCosProg((frame - 5) / (8 - 5));
                    else if (frame < 18)
                        prg = 1;
                    else if (frame < 20)
                        prg = Trig.GetCosProg((20 - frame) / (20 - 18));

                    mapFx.sat -= prg * 0.5f;
                }
            }


        }

        internal override void UpdateScroll()
        {
            if (mode != 0)
                return;

            // Up to frame 5, origVec and origZoom track the live camera; the last values before 5
            // become the start of the pan. After 5 the camera eases onto (3036, 640) at zoom -10,
            // holds until 18, and eases back by 20.
            if (frame > 5)
            {
                destVec.X = 3036;
                destVec.Y = 640;
                destZoom = -10;

                if (frame < 8)
                {
                    // Weight GetCosProg((frame-5)/3); at frame 6.5 the argument is 0.5.
                    ScrollManager.scroll = origVec + ((destVec - origVec) * Trig.GetCosProg((frame - 5) / (8 - 5)));
                    ScrollManager.zoom = origZoom + ((destZoom - origZoom) * Trig.GetCosProg((frame - 5) / (8 - 5)));
                }
                else if (frame < 18)
                {
                    ScrollManager.scroll = destVec;
                    ScrollManager.zoom = destZoom;
                }
                else if (frame < 20)
                {
                    ScrollManager.scroll = origVec + ((destVec - origVec) * Trig.GetCosProg((20 - frame) / (20 - 18)));
                    ScrollManager.zoom = origZoom + ((destZoom - origZoom) * Trig.GetCosProg((20 - frame) / (20 - 18)));
                }
                else
                {
                    // From frame 20 on, only the scroll position is snapped back to origVec.
                    ScrollManager.scroll = origVec;
                }
            } else {
                origVec.Y = ScrollManager.scroll.Y;
                origVec.X = ScrollManager.scroll.X;
                origZoom = ScrollManager.zoom;
            }



        }

        internal override bool GetCinemaBars()
        {
            if (mode == 0)
                return true;

            return false;
        }

        public override float GetMusicFilter()
        {
            if (mode == 0)
            {
                // The filter opens linearly over the first 5 frame units; for example, frame 2.5
                // returns 0.5.
                if (frame < 5)
                    return frame / 5;

                return 1;
            }

            return 1;
        }

        internal override bool GetGrindDraw()
        {
            if (mode == 0 && frame > 5)
                return true;

            return false;
        }

        public override int GetCharMove(int ID)
        {
            // Slots 0 to 3 are players and get 3; the scripted characters in 8 to 11 get 0.
            if (ID < 4)
                return 3;
            else
                return 0;
        }

        public override void Update()
        {

            float oldFrame = frame;
            frame += Game1.frameTime;

            // SHIP ENGINE
            Vector3 loc = new Vector3(2650, 550, 0);
            // Glows are added anew on every update at three fixed world points, the middle one
            // jittered. GetScreenLoc maps them to the screen.
            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc, 1f), 0.5f, 0.25f, 0.1f, 1f, -1);

            loc = new Vector3(3067, 623, 0) + Rand.GetRandomVec3(0, 200, 0, 50, 0, 0);
            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc, 1f), 0.5f, 0.25f, 0.1f, 1f, -1);

            loc = new Vector3(3457, 544, 0);
            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc, 1f), 0.5f, 0.25f, 0.1f, 1f, -1);


            // Fire and smoke particles are emitted on every update, not on a timer, so their count
            // scales with the update rate.
            loc = new Vector3(2650, 550, 0) + Rand.GetRandomVec3(0, 50, 0, 50, 0, 0);
            Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE, loc, Rand.GetRandomVec3(0, 300, -50, 50, 0, 800), Rand.GetRandomFloat(0.5f, 1f), 0, 0, -1);

            loc = new Vector3(3067, 623, 0) + Rand.GetRandomVec3(0, 200, 0, 50, 0, 0);
            Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE, loc, Rand.GetRandomVec3(0, 300, -50, 50, 0, 800), Rand.GetRandomFloat(0.5f, 2f), 0, 0, -1);

            loc = new Vector3(3167, 500, 0) + Rand.GetRandomVec3(-200, 10, 0, 50, 0, 0);
            Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.SMOKE, loc, Rand.GetRandomVec3(0, 300, -50, 50, 0, 800), Rand.GetRandomFloat(0.5f, 3f), 0, 0, -1);

            loc = new Vector3(3457, 544, 0);
            Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE, loc, Rand.GetRandomVec3(0, 300, -50, 50, 0, 800), Rand.GetRandomFloat(0.5f, 1f), 0, 0, -1);

            Sound.PlaySpre(4);

            if (mode == 0)
            {

                // charleave
                if (frame < 3)
                {
                    origVec = ScrollManager.scroll;
                }
                // Players fly in along a line: X is offset by -(5-frame)*300 and Z by
                // (5-frame)*300+50. At frame 0 that is -1500 and +1550; at frame 4 it is -300 and
                // +350. traj is zeroed so only this script moves them.
                if(frame < 5){
                    for(int n = 0; n<4; n++){
                        if (Game1.character[n].exists)
                        {
                            switch (n)
                            {
                                case 0:
                                    Game1.character[n].loc = new Vector3(945, 800, 0);
                                    break;
                                case 1:
                                    Game1.character[n].loc = new Vector3(960, 970, 0);
                                    break;
                                case 2:
                                    Game1.character[n].loc = new Vector3(1270, 850, 0);
                                    break;
                                case 3:
                                    Game1.character[n].loc = new Vector3(1500, 960, 0);
                                    break;
                            }
                            Game1.character[n].loc.X -= (5f-frame)*300;
                            Game1.character[n].loc.Z += (5 - frame) * 300+50;
                            Game1.character[n].traj = new Vector3();
                            Game1.character[n].cAnim.SetAnimation("broomidle");
                        }
                    }
                }
                // Once, as frame crosses 5, each player switches from broomidle to the fly
                // animation and gets the broom weapon.
                if (oldFrame < 5 && frame >= 5)
                {
                    for (int n = 0; n < 4; n++)
                    {
                        if (Game1.character[n].exists)
                        {
                            Game1.character[n].cAnim.SetAnimation("fly");
                            Game1.character[n].SetWeapon(Game1.weapons.GetWeapon("broom"), -1, -1, -1);
                        }
                    }
                }


                // bg

                if ((int)(frame * 2) != (int)(oldFrame * 2))
                {
                    Vector2 TL = ScrollManager.GetRealLoc(new Vector2(0, 0), 1);
                    Vector2 BL = ScrollManager.GetRealLoc(ScrollManager.screenSize, 1);
                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.SHIPSPRAY, Rand.GetRandomVec3(TL.X, BL.X, BL.Y, BL.Y, 1000, 1000),
                                             Rand.GetRandomVec3(-500, 500, 0, 0, 0, 2000), 1f, 0f, -1, -1);
                }

                // charlieraze
                if (oldFrame < 8 && frame >= 8)
                {
                    Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("hurtup");
                }
                if (oldFrame < 13 && frame >= 13)
                {
                    Game1.character[CHAR_CIRCE].cAnim.SetAnimation("hurtup");
                }
                if (oldFrame < 13.5 && frame >= 13.5)
                {
                    Game1.character[CHAR_TEPES].cAnim.SetAnimation("hurtup");
                }
                if (oldFrame < 14 && frame >= 14)
                {
                    Game1.character[CHAR_BAAL].cAnim.SetAnimation("hurtup");
                }
                // These blocks fire on every update past their threshold, reapplying the run
                // animation, a rightward trajectory of 300 and a right facing. Order of departure:
                // Circe at 15, Tepes at 15.33, Baal at 15.75, Mortimer at 16.
                if (frame > 16)
                {
                    Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("hurtrun");
                    Game1.character[CHAR_MORTIMER].traj.X = 300;
                    Game1.character[CHAR_MORTIMER].face = Character.FACE_RIGHT;
                }
                if (frame > 15)
                {
                    Game1.character[CHAR_CIRCE].cAnim.SetAnimation("hurtrun");
                    Game1.character[CHAR_CIRCE].traj.X = 300;
                    Game1.character[CHAR_CIRCE].face = Character.FACE_RIGHT;
                }
                if (frame > 15.33f)
                {
                    Game1.character[CHAR_TEPES].cAnim.SetAnimation("hurtrun");
                    Game1.character[CHAR_TEPES].traj.X = 300;
                    Game1.character[CHAR_TEPES].face = Character.FACE_RIGHT;
                }
                if (frame > 15.75f)
                {
                    Game1.character[CHAR_BAAL].cAnim.SetAnimation("hurtrun");
                    Game1.character[CHAR_BAAL].traj.X = 300;
                    Game1.character[CHAR_BAAL].face = Character.FACE_RIGHT;
                }


                // At frame 20 all four scripted characters stop existing and the mode ends itself.
                if(frame >= 20){
                    Game1.character[CHAR_MORTIMER].exists = false;
                    Game1.character[CHAR_CIRCE].exists = false;
                    Game1.character[CHAR_BAAL].exists = false;
                    Game1.character[CHAR_TEPES].exists = false;

                    Kill();
                }
            
            }

            base.Update();
        }

        internal override void DrawFore()
        {
            // The opening flash lasts 2 frame units. The additive full-screen quad uses colour
            // 2-frame, which is clamped to white until frame 1 and then fades (frame 1.5 gives
            // 0.5). At 0 it adds nothing.
            if (mode == 0 && frame < 2)
            {
                // satToWhite
                FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.49f, 0.51f), (2 - frame) * 0.5f);
                SpriteTools.BeginAdditive();
                float col = (2 - frame) * 1f;
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)(ScrollManager.screenSize.X), (int)(ScrollManager.screenSize.Y)), new Color(col, col, col, 1f));
                SpriteTools.End();
            }

        }

        internal override bool GetHideHUD()
        {
            if (mode == 0)
                return true;

            return false;
        }
    }
}
