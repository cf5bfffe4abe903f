/*
 * Stages a cutscene in which the character in slot 10 ("singerist", good guys) walks up to a
 * "fatty" bad guy in slot 11, grabs it, carries it to a fixed spot and attacks while holding it.
 * Both characters are driven by writing their key states each update, with their AI jobs pinned.
 * The camera follows the singer, kept from showing past the map's right edge. Running men are
 * spawned at fixed times, and other AI characters are updated here and made ethereal. DrawFore
 * shows timed foreground sprite tiles, and the mode ends at frame 12 by removing the singer and
 * calling Kill.
 */
using System;
using CharlieWin.character;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode {
    public class SingerSlam : SpecialMode {
        /// <summary>
        /// Fixed character slots that Init overwrites, replacing whatever occupied them.
        /// </summary>
        private const int SINGER_IDX = 10;
        private const int ZOMBIE_IDX = 11;
        private Vector3 bossStart;

        /// <summary>
        /// AI is blocked until frame 9, the same window in which GetCharMove returns 3.
        /// </summary>
        internal override bool GetBlockAI() {
            return frame < 9;
        }

        internal override bool GetCinemaBars() {
            return true;
        }

        public override void Init() {
            frame = 0;
            // Only the origin is captured here; the destination is recomputed from the singer's
            // position on every UpdateScroll call.
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;

            Game1.character[SINGER_IDX].Init(new Vector3(2900, 750, 0), -1, "singerist", Character.Team.GoodGuys);
            Game1.character[ZOMBIE_IDX].Init(new Vector3(4000, 850, 0), -1, "fatty", Character.Team.BadGuys);

            base.Init();
        }

        internal override bool GetGrindDraw() {
            return frame > 7 && frame < 11;
        }

        internal override bool GetBucketBlock() {
            return true;
        }

        public override bool CanShowInv(int ID) {
            return false;
        }

        internal override void UpdateScroll() {
            float end = 12;
            // The destination tracks the singer's X minus its toffset and sits 200 above its Y, so
            // the camera follows it while it moves.
            destVec.X = Game1.character[SINGER_IDX].loc.X - Game1.character[SINGER_IDX].toffset;
            destVec.Y = Game1.character[SINGER_IDX].loc.Y - 200;
            destZoom = -10;
            // The camera eases to the singer over frames 0–2, holds until end-2, then eases back
            // over the last two units using (end-frame)/2, so frame 11 gives 0.5. After frame 12
            // it snaps to the origin.
            if (frame < 2) {
                MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2);
                MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
            } else if (frame < end - 2) {
                MapEdit.ScrollManager.scroll = destVec;
                MapEdit.ScrollManager.zoom = destZoom;
            } else if (frame < end) {
                MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((end - frame) / 2);
                MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((end - frame) / 2);
            } else {
                MapEdit.ScrollManager.scroll = origVec;
            }

            // Finds where the map's bottom-right corner (size times 1280 on each axis) lands on
            // screen at depth layer 0. If that corner is left of the screen's right edge, scroll
            // moves left by the pixel gap divided by cannedDepth[0]. For example, a corner 100
            // pixels short of the edge shifts scroll by 100/cannedDepth[0], so the view stops at
            // the map's right border.
            float mapW = Game1.Map().xSize * 1280;
            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(mapW, Game1.Map().ySize * 1280), 0);
            if (screenLoc.X < MapEdit.ScrollManager.screenSize.X) {
                MapEdit.ScrollManager.scroll.X -= (MapEdit.ScrollManager.screenSize.X - screenLoc.X) / MapEdit.ScrollManager.cannedDepth[0];
            }
        }

        public override bool IsAnimatedInvUse() {
            return false;
        }

        public override int GetCharMove(int ID) {
            if (frame < 9) {
                return 3;
            } else
                return 0;
        }

        public override void Update() {
            float prevFrame = frame;
            frame += Game1.frameTime;

            // Each running man is spawned once, on the update that crosses frames 1, 1.5, 3, 6 and
            // 8.
            if (prevFrame <= 1 && frame > 1) {
                map.bucket.Bucket.MakeRunningMan();
            }

            if (prevFrame <= 1.5f && frame > 1.5f) {
                map.bucket.Bucket.MakeRunningMan();
            }

            if (prevFrame <= 3 && frame > 3) {
                map.bucket.Bucket.MakeRunningMan();
            }

            if (prevFrame <= 6 && frame > 6) {
                map.bucket.Bucket.MakeRunningMan();
            }

            if (prevFrame <= 8 && frame > 8) {
                map.bucket.Bucket.MakeRunningMan();
            }

            if (prevFrame <= 3 && frame > 3) {
                sfx.Music.SetMusic(21);
            }

            // Both scripted characters have their AI job pinned to 0 with jobFrame 1 on every
            // update, so any job their AI picks is overwritten before it can progress.
            if (Game1.character[SINGER_IDX].charAI != null) {
                Game1.character[SINGER_IDX].charAI.job = 0;
                Game1.character[SINGER_IDX].charAI.jobFrame = 1;
            }
            if (Game1.character[ZOMBIE_IDX].charAI != null) {
                Game1.character[ZOMBIE_IDX].charAI.job = 0;
                Game1.character[ZOMBIE_IDX].charAI.jobFrame = 1;
            }

            // no blocking damage
            Game1.character[ZOMBIE_IDX].charKeys.keyBlock = true;

            // can't touch this
            for (int i = 4; i < Game1.character.Length; i++) {
                if (i != SINGER_IDX && i != ZOMBIE_IDX && Game1.character[i].exists && Game1.character[i].charAI != null) {
                    Game1.character[i].charAI.Update();
                    Game1.character[i].ethereal = true;
                }
            }

            // Approach phase before frame 5. If the singer has already grabbed something, frame
            // jumps to 5 to enter the forced-grab step and the grab animation plays. Otherwise the
            // singer walks right until within 200 units of the zombie's X and down until within 10
            // units of its Y.
            if (frame < 5) {
                if (Game1.character[SINGER_IDX].grabbing > -1) {
                    frame = 5;
                    Game1.character[SINGER_IDX].cAnim.SetAnimation("grab");
                } else {
                    Game1.character[ZOMBIE_IDX].face = 0;
                    if (Game1.character[SINGER_IDX].loc.X < Game1.character[ZOMBIE_IDX].loc.X - 200) {
                        Game1.character[SINGER_IDX].charKeys.keyRight = true;
                    }
                    if (Game1.character[SINGER_IDX].loc.Y < Game1.character[ZOMBIE_IDX].loc.Y - 10) {
                        Game1.character[SINGER_IDX].charKeys.keyDown = true;
                    }
                    // Once keyRight is not set, the singer attacks before frame 4 and tries to
                    // grab from frame 4 to 5.
                    if (!Game1.character[SINGER_IDX].charKeys.keyRight) {
                        if (frame < 4) {
                            Game1.character[SINGER_IDX].charKeys.keyAttack = true;
                        } else {
                            Game1.character[SINGER_IDX].charKeys.keyGrab = true;
                        }
                    }
                }
            } else if (frame < 5.5f) {
                // grab just in case
                Game1.character[SINGER_IDX].grabbing = ZOMBIE_IDX;
                // Between frames 5 and 5.5, the grab link is written on both sides on every
                // update, so the carry phase starts with the pair attached even if the grab input
                // missed.
                Game1.character[ZOMBIE_IDX].grabbedBy = SINGER_IDX;
            } else {
                // Carry phase: the singer walks left until X ≤ 3550 and up until Y ≤ 522, then
                // attacks only while it is still holding something.
                if (Game1.character[SINGER_IDX].loc.X > 3550) {
                    Game1.character[SINGER_IDX].charKeys.keyLeft = true;
                }
                if (Game1.character[SINGER_IDX].loc.Y > 522) {
                    Game1.character[SINGER_IDX].charKeys.keyUp = true;
                }
                
                if (!Game1.character[SINGER_IDX].charKeys.keyLeft && !Game1.character[SINGER_IDX].charKeys.keyUp) {
                    if (Game1.character[SINGER_IDX].grabbing > -1) {
                        Game1.character[SINGER_IDX].charKeys.keyAttack = true;
                    }
                }
            }

            if (prevFrame < 9.25f && frame >= 9.25f) {
                Game1.character[SINGER_IDX].cAnim.SetAnimation("yeah");
            }

            if (prevFrame < 9.5f && frame >= 9.5f) {
                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "levup");
            }

            // The singer is removed before Kill, so it does not remain once the mode ends.
            if (frame > 12) {
                Game1.character[SINGER_IDX].exists = false;
                Kill();
            }
            base.Update();
        }

        internal override void DrawFore() {
            SpriteTools.BeginAlpha();
            // Eight sprite elements, each visible only inside its own msgStart–msgEnd window.
            // Positions are relative to screen centre, offset ±72 in X, and pushed 64 lower for
            // the second row.
            for (int i = 0; i < 8; i++) {
                float msgStart = 3;
                float msgEnd = 7;
                int srcTile = 105;
                float xOffset = 0;
                float yOffset = 0;
                float intScale = 1;
                float scale = 1;
                switch (i) {
                    case 0: {
                            msgStart = 3.25f;
                            msgEnd = 7;
                            srcTile = 105;
                            xOffset = -72;
                            intScale = (6 - frame) / 3;
                            break;
                        }
                    case 1: {
                            msgStart = 3.35f;
                            msgEnd = 7;
                            srcTile = 107;
                            xOffset = -72;
                            yOffset = 64;
                            intScale = (6 - frame) / 3;
                            break;
                        }
                    case 2: {
                            msgStart = 3.75f;
                            msgEnd = 7;
                            srcTile = 105;
                            xOffset = 0;
                            intScale = (6.5f - frame) / 3;
                            break;
                        }
                    case 3: {
                            msgStart = 3.85f;
                            msgEnd = 7;
                            srcTile = 107;
                            xOffset = 0;
                            yOffset = 64;
                            intScale = (6.5f - frame) / 3;
                            break;
                        }
                    case 4: {
                            msgStart = 4.2f;
                            msgEnd = 7;
                            srcTile = 104;
                            xOffset = 72;
                            break;
                        }
                    case 5: {
                            msgStart = 4.4f;
                            msgEnd = 7;
                            srcTile = 108;
                            xOffset = 72;
                            yOffset = 64;
                            break;
                        }
                    case 6: {
                            msgStart = 7.5f;
                            msgEnd = 11;
                            srcTile = 106;
                            xOffset = 0;
                            break;
                        }
                    case 7: {
                            msgStart = 9.5f;
                            msgEnd = 11;
                            srcTile = 108;
                            xOffset = 0;
                            yOffset = 64;
                            scale = 3;
                            break;
                        }
                }
                if (frame > msgStart && frame < msgEnd) {
                    float a = 1;
                    // Alpha a fades in over the first 0.1 units and out over the last 0.1. Element
                    // 0 (start 3.25) at frame 3.30 gets a = 0.5.
                    if (frame < msgStart + 0.1f) {
                        a = (frame - msgStart) * 10;
                    }
                    if (frame > msgEnd - 0.1f) {
                        a = (msgEnd - frame) * 10;
                    }

                    float scRot = 0;
                    scRot += a;
                    // scRot = a + sin(a*3.14)*0.7 overshoots and settles, which gives a pop-in
                    // size. a = 0.5 gives 1.2, and a = 1 returns to about 1.
                    scRot += (float)Math.Sin(a * 3.14f) * 0.7f;

                    // intScale is capped at 1 and drops to 0 for elements 0–3 at frame 6 or 6.5,
                    // hiding them before msgEnd 7. Element 0 at frame 5 gets (6-5)/3 ≈ 0.33.
                    if (intScale > 1) {
                        intScale = 1;
                    }
                    if (intScale > 0) {
                        if (yOffset > 32) {
                            // Second-row elements (yOffset 64) draw tile 14 first at the same
                            // position and size, underneath their own tile.
                            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.screenSize / 2 + new Vector2(xOffset, 64 + yOffset), 14, new Vector2(1, 1) * 0.7f * scRot * scale, 0, 1, 1, 1, intScale);
                        }
                        Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.screenSize / 2 + new Vector2(xOffset, 64 + yOffset), srcTile, new Vector2(1, 1) * 0.7f * scRot * scale, 0, 1, 1, 1, intScale);
                    }
                }
            }
            SpriteTools.End();
        }

        internal override bool GetHideHUD() {
            return true;
        }
    }
}
