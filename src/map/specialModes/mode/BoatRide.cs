/*
 * Plays a scripted ride scene in which one group of map pieces carries the four player characters
 * to the right while the background layer and all actors drift left. Init parks the carrying
 * segments, finds the actor to stop at, picks subtitles by culture and starts the music. Each
 * Update scrolls the scenery, moves the carrying segments and records their X in bX. DrawFore,
 * GetTunnelBrightAlpha and the mode switch all read bX. The scene ends in a black transition,
 * either when bX passes the stop actor (mode 2 to mode 1, then a fade) or at once when a player
 * presses the strong key.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.sfx;
using MapEdit;
using MapEdit.map;
using CharlieWin.map.specialModes;
using System.Text;
using CharlieWin.xdktools;

namespace CharlieWin.map.specialModes.mode
{
    public class BoatRide : SpecialMode
    {
        /// <summary>
        /// X of the last flag-61 segment on layer 1, rewritten every Update; subtitle choice,
        /// tunnel glow and the end of the ride are all measured against it.
        /// </summary>
        float bX;
        /// <summary>
        /// Actor slot whose X ends the ride once bX passes it.
        /// </summary>
        int mIdx;
        /// <summary>
        /// Null when no subtitles are to be drawn; otherwise six lines, one for each bX range
        /// tested in DrawFore.
        /// </summary>
        StringBuilder[] subString;

        public override void Init()
        {
            // Mode 2 is the ride and mode 1 the closing fade; Update and DrawFore branch on these
            // two values.
            mode = 2;
            bX = 0;
            mIdx = 0;
            int l = 1;
            MapEdit.map.Layer layer = Game1.Map().layer[l];
            // Layer 1 segments whose cell flags equal 61 are the ones Update moves right. Setting
            // them to X -500 here makes every run start from the same place.
            for (int s = 0; s < layer.seg.Length; s++)
            {
                Seg seg = layer.seg[s];
                if (seg != null)
                {
                    if (Game1.textures[seg.texture].cell[seg.idx].flags == 61)
                    {
                        seg.loc.X = -500;
                    }
                }
            }

            Music.SetMusic(Music.TRACK_EPIC);

            // Scans every live actor, so if several are named "mortimer" the last one wins; if
            // none is, mIdx stays 0 and the ride ends against slot 0.
            for (int n = 0; n < Game1.actorMgr.actor.Length; n++)
            {
                if (Game1.actorMgr.actor[n].exists == true)
                {
                    if (Game1.actorMgr.actor[n].mDef.name == "mortimer")
                    {
                        mIdx = n;
                    }
                }
            }

            string langCore = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // Only the culture's two-letter code matters: "en" gets no subtitle array, and every
            // other code takes the default branch with all six lines.
            switch (langCore)
            {
                default:
                    {
                        subString = new StringBuilder[]
                        {
                            new StringBuilder(CharlieText.boat_1),
                            new StringBuilder(CharlieText.boat_2),
                            new StringBuilder(CharlieText.boat_3),
                            new StringBuilder(CharlieText.boat_3_2),
                            new StringBuilder(CharlieText.boat_4),
                            new StringBuilder(CharlieText.boat_5),
                        };
                        break;
                    }
                case "en":
                    {
                        subString = null;
                        break;
                    }
            }

            base.Init();
        }

        internal override bool GetHideHUD()
        {
            return true;
        }
        public override int GetCharMove(int ID)
        {
            return CHAR_MOVE_LOCK;
        }

        internal override void UpdateScroll()
        {
            // Scroll Y and zoom are set to fixed values each frame, so the camera does not follow
            // the characters.
            ScrollManager.scroll.Y = 500;
            ScrollManager.zoom = -15;
        }

        internal override bool GetTunnelBright()
        {
            return true;
        }

        internal override float GetTunnelBrightAlpha(Vector2 loc)
        {
            // The glow falls off linearly to 0 at 800 units from bX and is randomly dimmed for a
            // flicker. For loc.X - bX = 400: (800 - 400) / 800 = 0.5, times a factor of 0.5 to 1
            // gives 0.25 to 0.5, and doubled gives 0.5 to 1.
            float dist = loc.X - bX;
            if (dist < 0) { dist = -dist; }
            if (dist < 800)
            {
                dist = 800 - dist;
                dist /= 800;
                dist *= Rand.GetRandomFloat(0.5f, 1);
                dist *= 2;
                // Doubling can push values near the boat above 1, so the result is clamped to an
                // alpha range of 0 to 1.
                if (dist > 1) { dist = 1; }
                return dist;
            }
            return 0;
        }

        internal override void DrawFore()
        {
            SpriteTools.BeginAlpha();

            if (subString != null)
            {
                int sub = -1;
                if (bX > 1100 && bX < 2000) { sub = 0; }
                if (bX > 2800 && bX < 4000) { sub = 1; }
                if (bX > 4800 && bX < 5700) { sub = 2; }
                if (bX > 5700 && bX < 6500) { sub = 3; }
                if (bX > 6700 && bX < 8400) { sub = 4; }
                if (bX > 8800 && bX < 9800) { sub = 5; }

                if (sub > -1)
                {
                    Vector2 loc = new Vector2(ScrollManager.screenSize.X / 2, ScrollManager.screenSize.Y - 80);
                    // A darkened sprite strip is drawn behind the subtitle, 80 pixels above the
                    // bottom and centred horizontally.
                    Game1.drawMgr.GetSpritesTexture().Draw(loc, 77, new Vector2(8, 1), 0, 0, 0, 0, 0.85f);
                    CharlieWin.text.Text.DrawText(subString[sub], loc, Color.White, 0.7f, CharlieWin.text.Text.ALIGN_CENTER);
                }
            }

            if (mode == 1)
            {
                // The black overlay's alpha is frame * 0.2, so it reaches 0.6 at frame 3, when
                // Update starts the transition.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0, 0, 0, frame * 0.2f));
            }

            SpriteTools.End();
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        public override void DrawMarkers()
        {
            // The skip prompt is hidden while a transition is running and on net clients, matching
            // the skip check in Update, which reads only local key input.
            if (Game1.map.transMgr.trans == 0 && CharlieWin.netplay.NetSession.IsClient() == false)
            {
                BottomRightMessage.DrawButton(BottomRightMessage.Button.Y, BottomRightMessage.Msg.Skip, 2, 1);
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
            // Scenery moves left at mod * frameMod = 25 units per second, while the carrying
            // segments move right at the full 125.
            float mod = 125;

            float frameMod = 0.2f;
            Layer layer = Game1.Map().layer[0];
            for (int s = 0; s < layer.seg.Length; s++)
            {
                Seg seg = layer.seg[s];
                if (seg != null)
                {
                    seg.loc.X -= mod * Game1.frameTime * frameMod;
                }
            }
            for (int n = 0; n < Game1.actorMgr.actor.Length; n++)
            {
                if (Game1.actorMgr.actor[n].exists == true)
                {
                    Game1.actorMgr.actor[n].loc.X -= mod * Game1.frameTime * frameMod;
                }
            }

            switch (mode)
            {
                // Mode 2 watches each local player's input and starts the ride-end transition
                // early when the strong key is pressed.
                case 2: // Move
                    {
                        for (int n = 0; n < 4; n++)
                        {
                            if (Game1.character[n].exists == true)
                            {
                                if (Game1.character[n].controlIdx > -1)
                                {
                                    Game1.character[n].charKeys.Update(Game1.character[n].controlIdx);
                                    if (Game1.character[n].charKeys.keyStrong)
                                    {
                                        // Checking that no transition is running keeps the same
                                        // transition from being started again on later frames or
                                        // by another player.
                                        if (Game1.map.transMgr.trans == 0)
                                        {
                                            Game1.map.transMgr.DoBlackTrans("castleboat3", true, 2);
                                        }
                                    }
                                }
                            }
                        }
                        // bX still holds last frame's value here. The stop actor drifts left at 25
                        // while the segments move right at 125, so the gap closes at 150 units per
                        // second.
                        if (bX > Game1.actorMgr.actor[mIdx].loc.X)
                        {
                            mode = 1;
                            // frame restarts at 0 so the fade overlay and the 3-second wait in
                            // mode 1 both count from the switch.
                            frame = 0;
                            Game1.actorMgr.actor[mIdx].SetAnim("tunnellook", Game1.clothes);
                        }
                        break;
                    }

                case 1: // Fade
                    {
                        frame += Game1.frameTime;
                        // After 3 seconds the same transition as the skip starts, but with last
                        // argument 0 instead of 2.
                        if (frame > 3)
                        {
                            if (Game1.map.transMgr.trans == 0)
                            {
                                Game1.map.transMgr.DoBlackTrans("castleboat3", true, 0);
                            }
                        }
                        break;
                    }
            }

            layer = Game1.Map().layer[1];
            for (int s = 0; s < layer.seg.Length; s++)
            {
                Seg seg = layer.seg[s];
                if (seg != null)
                {
                    if (Game1.textures[seg.texture].cell[seg.idx].flags == 61)
                    {
                        seg.loc.X += mod * Game1.frameTime;
                        // If more than one segment carries flag 61, bX and the character positions
                        // end up following the last one in the array.
                        bX = seg.loc.X;

                        for (int n = 0; n < 4; n++)
                        {
                            if (Game1.character[n].exists == true)
                            {
                                // Characters are placed in a fixed spread around the segment.
                                // Player 0 sits at +260 X and +0 Y; player 1 sits at about +168 X
                                // (cos 1 * 200 + 60) and about +42 Y (sin 1 * 50).
                                Game1.character[n].loc.X = seg.loc.X + (float)Math.Cos(n) * 200 + 60;
                                Game1.character[n].loc.Y = seg.loc.Y + (float)Math.Sin(n) * 50;
                                Game1.character[n].face = Character.FACE_RIGHT;
                            }
                        }
                    }
                }
            }



            base.Update();
        }

    }
}
