/*
 * Runs the camera and movement for a boss entrance of up to two bosses, then hands off to the next
 * special mode. MakeBoss fills a free non-player character slot and records it in idx. The host
 * sends idx over the network as two signed bytes, and clients read them. Update times everything
 * from frame: the bosses run in for 2 seconds and the first boss plays "activate". During this,
 * bosses cannot die or drop below half HP. After 10 seconds control passes to club, agua, a
 * tepes/circe follow-up, or the mode ends. UpdateScroll eases the camera to the bosses and back on
 * the same timeline.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.sfx;
using MapEdit.map;
using CharlieWin.map.specialModes;
using Microsoft.Xna.Framework.Net;

namespace CharlieWin.map.specialModes.mode
{
    public class BossToast : SpecialMode
    {
        /// <summary>
        /// Character slots of up to two bosses, -1 when unused. Slot 0 is the boss whose animation
        /// drives the timing.
        /// </summary>
        int[] idx;
        /// <summary>
        /// Spawn location of the most recently made boss, taken before the second boss's offset;
        /// the run-in goal in Update is measured from it.
        /// </summary>
        Vector3 bossStart;
        public bool activated;
        public bool clubMode;
        public bool aguaMode;

        internal override bool GetBlockAI()
        {
            // AI, character movement and the HUD are all held off until frame 9, one second before
            // the hand-off at 10.
            return frame < 9;
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        public override void Init()
        {
            frame = 0;
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;
            // Both slots start at -1, so the first MakeBoss fills idx[0]. MakeBoss and
            // ClientNetReceive call Init when idx is null, so either can run before Init.
            idx = new int[2] { -1, -1 };
            clubMode = false;
            aguaMode = false;
            activated = false;
            base.Init();
        }

        internal override bool IsAgua()
        {
            return aguaMode;
        }

        internal void SetClubMode()
        {
            clubMode = true;
        }

        internal void SetAguaMode()
        {
            aguaMode = true;
        }

        internal override void SetGradients(MapFX mapFx)
        {
            if (clubMode == true)
            {
                // In club mode the club mode's state is forced to mode 2 and frame 20 and updated
                // once, so its gradients are set as at that fixed point rather than by its own
                // timeline.
                Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].mode = 2;
                Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].frame = 20;
                Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].Update();
                Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].SetGradients(mapFx);
            }

            base.SetGradients(mapFx);
        }

        internal override bool HostNetSend(PacketWriter writer)
        {
            // Each index is sent as a signed byte, so slot numbers must lie between -128 and 127
            // to arrive unchanged.
            NetPacker.WriteSByte(writer, (sbyte)idx[0]);
            NetPacker.WriteSByte(writer, (sbyte)idx[1]);
            // The packet holds the two indexes written above.
            return false;
        }

        internal override void ClientNetReceive(PacketReader reader)
        {
            if (idx == null)
            {
                Init();
            }

            idx[0] = NetPacker.ReadSByte(reader);
            idx[1] = NetPacker.ReadSByte(reader);
        }

        public void MakeBoss(string boss)
        {
            if (idx == null)
            {
                Init();
            }

            // Slots 0 to 3 are the players, so the search starts at 4 and takes the first slot not
            // in use. If every slot is taken, no boss is made.
            for (int i = 4; i < Game1.character.Length; i++)
            {
                if (Game1.character[i].exists == false)
                {
                    Vector2 loc = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize, 0);
                    // The boss appears 200 units right of the screen location returned for
                    // screenSize, at Y 900, on the bad guys' team.
                    Game1.character[i].Init(new Vector3(loc.X + 200, 900, 0), -1, boss, CharlieWin.character.Character.Team.BadGuys);
                    Game1.character[i].flags = boss;
                    bossStart = Game1.character[i].loc;
                    if (idx[0] == -1)
                    {
                        idx[0] = i;
                    }
                    else
                    {
                        idx[1] = i;
                        // A second boss is pushed 800 right and 200 down from the first so the two
                        // do not overlap.
                        Game1.character[i].loc += new Vector3(800, 200, 0);
                    }

                    break;
                }
            }
        }

        internal override bool GetBucketBlock()
        {
            return true;
        }

        internal override bool CanJoin()
        {
            return false;
        }

        internal override void UpdateScroll()
        {
            if (idx[0] > -1)
            {
                Vector3 avgLoc = Game1.character[idx[0]].loc;
                if (idx[1] > -1)
                {
                    // With two bosses the camera aims at the midpoint of their locations.
                    avgLoc = (Game1.character[idx[1]].loc + avgLoc) / 2;
                }

                destVec.X = avgLoc.X - Game1.character[idx[0]].toffset;
                destVec.Y = avgLoc.Y - 200;

                destZoom = -10;

                if (aguaMode == true)
                {
                    destZoom = -12;
                    destVec.Y -= 100;
                }

                if (frame < 2)
                {
                    // Frames 0 to 2 ease the camera in from its starting position, frames 2 to 8
                    // hold it, and frames 8 to 10 ease it back. At frame 9 the argument is (10 -
                    // 9) / 2 = 0.5, the same as at frame 1, so the way out mirrors the way in.
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
                }
                else if (frame < 8)
                {
                    MapEdit.ScrollManager.scroll = destVec;
                    MapEdit.ScrollManager.zoom = destZoom;
                }
                else if (frame < 10)
                {
                    MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((10 - frame) / 2);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((10 - frame) / 2);
                }
                else
                {
                    MapEdit.ScrollManager.scroll = origVec;
                }

                float mapW = Game1.Map().xSize * 1280;
                // r is the screen position of the map's far corner. If it is left of the screen's
                // right edge, the view has passed the map's edge, and scroll X is pulled back by
                // that gap divided by the BACK depth factor.
                Vector2 r = MapEdit.ScrollManager.GetScreenLoc(new Vector2(mapW, Game1.Map().ySize * 1280), 0);
                if (r.X < MapEdit.ScrollManager.screenSize.X)
                {
                    MapEdit.ScrollManager.scroll.X -= (MapEdit.ScrollManager.screenSize.X - r.X) / MapEdit.ScrollManager.cannedDepth[(int)MapEdit.ScrollManager.BACK];
                }
            }
        }

        public override bool IsAnimatedInvUse()
        {
            return false;
        }

        public override int GetCharMove(int ID)
        {
            if (frame < 9)
            {
                return CHAR_MOVE_LOCK;
            }

            return CHAR_MOVE_NONE;
        }

        public override void Update()
        {
            float prevFrame = frame;
            frame += Game1.frameTime;

            for (int n = 0; n < idx.Length; n++)
            {
                if (idx[n] > -1)
                {
                    // While this mode runs, each boss's HP is kept at half its maximum or more,
                    // and any dying countdown is cancelled, so the boss cannot be killed during
                    // the entrance.
                    if (Game1.character[idx[n]].hp < Game1.character[idx[n]].GetMaxHP() / 2)
                    {
                        Game1.character[idx[n]].hp = Game1.character[idx[n]].GetMaxHP() / 2;
                    }

                    if (Game1.character[idx[n]].dyingFrame > 0)
                    {
                        Game1.character[idx[n]].dyingFrame = 0;
                    }

                    if (Game1.character[idx[n]].charAI != null)
                    {
                        Game1.character[idx[n]].charAI.job = CharlieWin.ai.AI.JOB_WALK_ATTACK;
                        Game1.character[idx[n]].charAI.jobFrame = 1;
                    }

                    if (frame < 2)
                    {
                        // Each boss is pushed left at 180 units per second from bossStart, with
                        // the second boss 300 further right. For example, with bossStart.X 1000,
                        // frame 1 and n = 1: 1000 - 180 + 300 = 1120. A boss right of its goal is
                        // snapped back to it.
                        float goalX = bossStart.X - frame * 180 + n * 300;
                        Game1.character[idx[n]].charKeys.keyLeft = true;
                        Game1.character[idx[n]].cAnim.SetAnimation("run");
                        Game1.character[idx[n]].face = Character.FACE_LEFT;
                        if (Game1.character[idx[n]].loc.X > goalX)
                        {
                            Game1.character[idx[n]].loc.X = goalX;
                        }
                        // Y is pinned each frame, 120 lower per boss index.
                        Game1.character[idx[n]].loc.Y = bossStart.Y + n * 120;
                    }

                    if (n == 0) // Only show the real boss
                    {
                        if (prevFrame < 2 && frame > 2)
                        {
                            Game1.character[idx[n]].cAnim.SetAnimation("activate", true);
                        }

                        if (frame > 4 && frame < 8)
                        {
                            // Once the first boss's "activate" animation has ended, frame jumps to
                            // 8, which cuts the camera hold short and goes straight to the
                            // ease-out.
                            if (Game1.character[idx[n]].cAnim.animName != "activate")
                            {
                                frame = 8;
                            }
                        }
                    }

                    // After frame 10, club mode is checked first, then agua, then the boss's
                    // monsterDef. Only when none of these match does the mode end itself.
                    if (frame > 10)
                    {
                        if (clubMode == true)
                        {
                            Game1.map.specialModeMgr.mode = SpecialModeCatalog.MODE_CLUB;
                        }
                        else if (aguaMode == true)
                        {
                            Game1.map.specialModeMgr.mode = SpecialModeCatalog.MODE_AGUA;
                        }
                        else if (Game1.character[idx[n]].monsterDef == "tepes2" || Game1.character[idx[n]].monsterDef == "circe2")
                        {
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_TEPES_CIRCE_HURT_SADS);
                        }
                        else
                        {
                            Kill();
                        }
                    }
                }
            }

            base.Update();
        }

        internal override float GetLayerBrite(int l)
        {
            if (clubMode == true)
            {
                // Layer brightness comes from the club or agua mode when one is set, so the
                // lighting matches the mode that Update will hand over to.
                return Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].GetLayerBrite(l);
            }
            else if (aguaMode == true)
            {
                return Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_AGUA].GetLayerBrite(l);
            }

            return base.GetLayerBrite(l);
        }

        internal override void DrawFore()
        {
        }

        internal override bool GetHideHUD()
        {
            return frame < 9;
        }
    }
}
