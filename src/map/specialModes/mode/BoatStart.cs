/*
 * Holds the players until they have landed and then carries them and one set of map segments to
 * the right, ending in a black transition. MODE_PRE waits at least 2 seconds and then until no
 * existing player is airborne. MODE_NORMAL shakes the screen at 1 second, ramps speed up and moves
 * the MOAT-flagged layer 1 segments and the players by the same amount each frame. It also writes
 * collision cells under the players. The overridden getters read mode and frame so that movement,
 * barriers, HUD, markers and joining follow the phase.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.sfx;
using MapEdit.map;
using CharlieWin.map.specialModes;

namespace CharlieWin.map.specialModes.mode
{
    public class BoatStart : SpecialMode
    {
        /// <summary>
        /// Horizontal speed in units per second, shared by the moving segments and the players; it
        /// is reset to 0 on entering MODE_NORMAL.
        /// </summary>
        float speed;

        public override void Init()
        {
            // MODE_PRE is the wait, during which joining is allowed. MODE_NORMAL is the movement,
            // during which barriers are off and the HUD hides after 2 seconds.
            mode = MODE_PRE;
            frame = 0;
            speed = 0;
            base.Init();
        }

        public override int GetCharMove(int ID)
        {
            // While the boat moves, player input is locked and Update sets positions directly;
            // during the wait, movement is left alone.
            if (mode == MODE_NORMAL)
            {
                return CHAR_MOVE_LOCK;
            }
            return CHAR_MOVE_NONE;
        }

        internal override bool GetNoBarriers()
        {
            if (mode == MODE_NORMAL) {
                return true;
            }
            return false;
        }

        internal override bool GetHideHUD()
        {
            if (mode == MODE_NORMAL && frame > 2) {
                return true;
            }
            return false;
        }

        internal override bool GetHideCharMarkers()
        {
            if (mode == MODE_PRE)
            {
                return false;
            }
            return true;
        }

        internal override bool CanJoin()
        {
            if (mode == MODE_PRE)
            {
                return true;
            }
            return false;
        }

        public override void Update()
        {
            switch (mode)
            {
                case MODE_PRE: // Wait for fall
                    {
                        // The first 2 seconds pass without checking anyone, giving falling players
                        // time to start their fall.
                        if (frame < 2)
                        {
                            frame += Game1.frameTime;
                        }
                        else
                        {
                            // anyAirborne is true while any player is still airborne (Z > 128)
                            // or in STATE_AIR. The boat only leaves when no player is.
                            bool anyAirborne = false;
                            for (int n = 0; n < 4; n++)
                            {
                                if (Game1.character[n].exists == true)
                                {
                                    if (Game1.character[n].loc.Z > 128 || Game1.character[n].state == Character.STATE_AIR)
                                    {
                                        anyAirborne = true;
                                    }
                                }
                            }

                            if (anyAirborne == false)
                            {
                                // frame is reset so that the 1-second quake and the HUD hiding
                                // after 2 seconds are timed from the moment of departure.
                                mode = MODE_NORMAL;
                                frame = 0;
                                speed = 0;
                            }
                        }
                        break;
                    }

                case MODE_NORMAL: // Move forward
                    {
                        float prevFrame = frame;
                        frame += Game1.frameTime;

                        // Comparing prevFrame with frame fires the quake on exactly one frame, the
                        // one that crosses 1 second.
                        if (prevFrame < 1 && frame >= 1)
                        {
                            QuakeManager.SetQuake(0.2f);
                        }

                        // Speed grows by 50 per second from the 1-second mark and is capped at
                        // 200. It therefore reaches full speed 4 seconds later, at frame 5.
                        if (frame > 1 && speed < 200)
                        {
                            speed += Game1.frameTime * 50;
                            if (speed > 200) { speed = 200; }
                        }

                        for (int n = 0; n < 4; n++)
                        {
                            if (Game1.character[n].exists == true)
                            {
                                // Trajectory X and Y are zeroed every frame, so the only
                                // horizontal movement players get here is the shared speed *
                                // frameTime step below.
                                Game1.character[n].traj.X = 0;
                                Game1.character[n].traj.Y = 0;
                            }
                        }

                        if (speed > 0)
                        {
                            float prevLoc = 0;

                            Layer layer = Game1.Map().layer[1];
                            for (int s = 0; s < layer.seg.Length; s++)
                            {
                                Seg seg = layer.seg[s];
                                if (seg != null)
                                {
                                    if (Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_MOAT)
                                    {
                                        // prevLoc ends up holding the X of the last boat segment
                                        // found. It stays 0 if no segment has MAP_FLAGS_MOAT, and then
                                        // the exit check never fires.
                                        seg.loc.X += speed * Game1.frameTime;

                                        prevLoc = seg.loc.X;
                                    }
                                }
                            }

                            for (int n = 0; n < 4; n++)
                            {
                                if (Game1.character[n].exists == true)
                                {
                                    // Players get the same step as the segments, so their offset
                                    // from the boat stays the same.
                                    Game1.character[n].loc.X += speed * Game1.frameTime;

                                    // Each collision cell is 128 units, so one map screen (1280)
                                    // is 10 cells. Each player's cell is marked COL_LEV_2 as they pass.
                                    int i = (int)(Game1.character[n].loc.X / 128.0f);
                                    int j = (int)(Game1.character[n].loc.Y / 128.0f);
                                    // Only the column is range-checked against the map width in
                                    // cells; j is used as computed.
                                    if (i < Game1.Map().xSize * 10)
                                    {
                                        Game1.Map().col[i, j] = MapEdit.map.Map.COL_LEV_2;
                                    }
                                }
                            }

                            // Exit fires when the last boat segment comes within 900 units of the
                            // right edge. For xSize 3: 3 * 1280 - 900 = 2940.
                            if(prevLoc > Game1.Map().xSize * 1280 - 900)
                            {
                                // The transition is started only while none is running, since the
                                // check repeats every frame past the threshold.
                                if (Game1.map.transMgr.trans == TransitionMgr.TRANS_NONE)
                                {
                                    Game1.map.transMgr.DoBlackTrans("castleboat2", true, 0);
                                }
                            }

                        }

                        break;
                    }
            }
            base.Update();
        }
    }
}
