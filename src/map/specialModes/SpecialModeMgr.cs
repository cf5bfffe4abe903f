/*
 * Routes each query and action about the running special mode to one entry of an indexed catalog,
 * using mode as the index and -1 as "no mode". Most methods return a fixed default when mode is -1
 * (false, true, 1f, 0 or -1 depending on the method) and otherwise delegate to the catalog entry.
 * Some methods test specific indices and cast that entry to a concrete mode type. Update runs the
 * active entry each frame and ramps two fade values, one for cinema bars and one for grind
 * drawing. Init starts a mode only on a non-client, and clients take the index from the host
 * through the paired net send and receive methods.
 */
using CharlieWin;
using CharlieWin.netplay;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using Microsoft.Xna.Framework.Net;

using static CharlieWin.SpriteTools;
using CharlieWin.map.bucket;

using CharlieWin.character;
using CharlieWin.particles;
using CharlieWin.map.specialModes.guitar;


namespace CharlieWin.map.specialModes
{
    public class SpecialModeMgr
    {
        /// <summary>
        /// Index into catalog.mode of the running mode; -1 means none, and each guarded accessor
        /// below falls back to its default in that case.
        /// </summary>
        public int mode = -1;

        public SpecialModeCatalog catalog;

        /// <summary>
        /// Fade amount for the top and bottom black bars. It moves toward 1 while the mode asks for
        /// bars and toward 0 otherwise, and DrawCinemaBars uses it directly as the bars' alpha.
        /// </summary>
        float cinemaBarsFrame;

        public TrackMgr trackMgr;
        /// <summary>
        /// Public fade value ramped in Update by the same rule as cinemaBarsFrame, but driven by
        /// the mode's GetGrindDraw.
        /// </summary>
        public float grindFrame;

        /// <summary>
        /// Set by Init when running as host so the mode change can be announced; nothing in this
        /// class clears it.
        /// </summary>
        public bool needsSendNetInit;
        public int needsSendNetKill;

        public SpecialModeMgr()
        {
            // One catalog is built per manager and reused; entries are re-initialised through
            // their Init rather than recreated.
            catalog = new SpecialModeCatalog();
            trackMgr = new TrackMgr();
        }

        public void Update()
        {
            if (mode > -1)
            {
                // On a non-client, input for characters from index 4 upward is cleared every frame
                // while a mode runs, so only the first four characters keep their keys.
                if (!NetSession.IsClient())
                    for (int q = 4; q < Game1.character.Length; q++)
                        Game1.character[q].charKeys.Clear();
                catalog.mode[mode].Update();
            }
            if (GetGrindDraw())
            {
                // The ramp checks before stepping, so it can overshoot by up to one frameTime: at
                // 0.95 with a frameTime of 0.1 it ends at 1.05, and it can likewise dip below 0 on
                // the way down.
                if (grindFrame < 1f)
                    grindFrame += Game1.frameTime;
            }
            else
            {
                if (grindFrame > 0f)
                    grindFrame -= Game1.frameTime;
            }

            // Cinema bars fade the same way; DrawCinemaBars draws only while the value is above 0.
            if (GetCinemaBars())
            {
                if (cinemaBarsFrame < 1f)
                    cinemaBarsFrame += Game1.frameTime;
            }
            else
            {
                if (cinemaBarsFrame > 0f)
                    cinemaBarsFrame -= Game1.frameTime;
            }
        }

        private bool GetCinemaBars()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetCinemaBars();
        }

        private bool GetGrindDraw()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetGrindDraw();
        }

        public bool ClientCanSmash()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetClientCanSmash();
        }

        public bool GetTunnelBright()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetTunnelBright();
        }

        /// <summary>
        /// Defaults to full alpha 1f with no mode, while the boolean GetTunnelBright defaults to
        /// false.
        /// </summary>
        public float GetTunnelBrightAlpha(Vector2 loc)
        {
            if (mode == -1)
                return 1f;
            return catalog.mode[mode].GetTunnelBrightAlpha(loc);
        }

        public bool GetSlowDown()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetSlowDown();
        }
        /// <summary>
        /// Only index 84 is read, by casting its catalog entry to Home; any other mode, including
        /// -1, yields -1.
        /// </summary>
        public int GetHome()
        {
            if (mode == 84)
                return ((mode.Home)catalog.mode[84]).houseIdx;
            return -1;
        }

        public bool GetHideHUD()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetHideHUD();
        }

        public bool GetHomeDoors()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetHomeDoors();
        }

        /// <summary>
        /// The catalog entry is initialised before mode is switched, so the entry has been set up
        /// by the time Update first runs it. Clients ignore this call entirely and enter modes
        /// through ReceiveHostInit or ClientNetReceive.
        /// </summary>
        public void Init(int mode)
        {
            if (!NetSession.IsClient())
            {
                catalog.mode[mode].Init();
                this.mode = mode;
                if (NetSession.IsHost())
                    needsSendNetInit = true;
            }
        }

        public int GetPlaythroughOnDoor()
        {
            if (mode == -1)
                return -1;
            return catalog.mode[mode].GetPlaythroughOnDoor();
        }

        public float GetMusicFilter()
        {
            if (mode == -1)
                return 1f;
            return catalog.mode[mode].GetMusicFilter();
        }

        public int GetCamSpecial()
        {
            if (mode == -1)
                return 0;
            return catalog.mode[mode].GetCamSpecial();
        }
        /// <summary>
        /// Calls the given entry's Outit and then makes that index the current mode, so mode stays
        /// set rather than returning to -1.
        /// </summary>
        public void Outit(int mode)
        {
            catalog.mode[mode].Outit();
            this.mode = mode;
        }

        /// <summary>
        /// Clears the mode index without calling the entry's Outit; Reset below does the same.
        /// </summary>
        internal void Kill()
        {
            this.mode = -1;
        }

        /// <summary>
        /// Checks run in order and the first failing one returns false: the mode's own veto, a
        /// negative hp (exactly 0 still passes), an active defib, post screen mode 0, then the map
        /// transition state.
        /// </summary>
        internal bool CanShowInv(Character me)
        {
            if (mode != -1)
            {
                if (!catalog.mode[mode].CanShowInv(me.ID))
                    return false;
            }
            
            if (me.hp < 0f)
                return false;
            if (me.charDefib != null)
            {
                if (me.charDefib.active)
                    return false;
            }

            if (Game1.map.postScreen.active)
                if (Game1.map.postScreen.mode == 0)
                    return false;

            // Transitions 3 to 5 and 8 to 14 always block. Transitions 6 and 1 block only when the
            // transition manager reports this character moving left or right respectively. Any
            // other value, such as 2 or 7, falls through to true.
            if (Game1.map.transMgr.trans != 0)
            {
                switch (Game1.map.transMgr.trans)
                {
                    case 3:
                    case 4:
                    case 5:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                        return false;
                    case 6:
                        if (Game1.map.transMgr.GetMoveLeft(me))
                            return false;
                        break;
                    case 1:
                        if (Game1.map.transMgr.GetMoveRight(me))
                            return false;                        
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// With no mode the default is true, the opposite of most boolean accessors here.
        /// </summary>
        internal bool IsAnimatedInvUse()
        {
            if (mode != -1)
                return catalog.mode[mode].IsAnimatedInvUse();
            return true;
        }

        internal void Reset()
        {
            this.mode = -1;
        }

        /// <summary>
        /// Index 0 is cast to Highway and reports its highway flag; other modes give false.
        /// </summary>
        public bool IsHighway()
        {
            if (mode == 0)
                return ((mode.Highway)catalog.mode[mode]).highway;
            return false;
        }

        public void DrawMarkers()
        {
            if (mode != -1)
                catalog.mode[mode].DrawMarkers();
        }

        public void Pause()
        {
            if (mode != -1)
                catalog.mode[mode].Pause();
        }

        

        public bool GetAuxDraw()
        {
            if (mode != -1)
                return catalog.mode[mode].GetAuxDraw();
            return false;
        }

        public void AuxDraw(RenderTarget2D rTarg, GraphicsDevice gd)
        {
            if (mode != -1)
                catalog.mode[mode].AuxDraw(rTarg, gd);
        }

        public void AuxPrepare(RenderTarget2D rTarg, GraphicsDevice gd)
        {
            if (mode != -1)
                catalog.mode[mode].AuxPrepare(rTarg, gd);
        }

        public int GetOthello()
        {
            if (mode != -1)
                return catalog.mode[mode].GetOthelloMode();
            return 0;
        }

        public void EarlyEnd()
        {
            if (mode != -1)
                catalog.mode[mode].EarlyEnd();
        }

        public void Unpause()
        {
            if (mode != -1)
                catalog.mode[mode].Unpause();
        }

        public float GetBurnBrite()
        {
            if (mode != -1)
                return catalog.mode[mode].GetBurnBrite();
            return 1f;
        }

        public float GetGradientFactor()
        {
            if (mode != -1)
                return catalog.mode[mode].GetGradientFactor();
            return 1f;
        }

        public bool GetNoFloor(Character c)
        {
            if (mode != -1)
                return catalog.mode[mode].GetNoFloor(c);
            return false;
        }

        /// <summary>
        /// Only indices 0 and 6 have a speed, read from the Highway or Brooms entry; every other
        /// value, including -1, yields 0f.
        /// </summary>
        public float HighwaySpeed()
        {
            switch (mode)
            {
                case 0:
                    return ((mode.Highway)catalog.mode[mode]).highhwaySpeed;
                case 6:
                    return ((mode.Brooms)catalog.mode[mode]).broomSpeed;
            }
            return 0f;
        }

        /// <summary>
        /// This accessor and the two that follow default to true when mode is -1, so a mode entry
        /// only has to return false to opt out.
        /// </summary>
        public bool LootDropOk()
        {
            if (mode == -1)
                return true;
            return catalog.mode[mode].LootDropOk();
        }

        public bool NoBreakdowns()
        {
            if (mode == -1)
                return true;
            return catalog.mode[mode].NoBreakdowns();
        }

        public bool MoneyDropOk()
        {
            if (mode == -1)
                return true;
            return catalog.mode[mode].MoneyDropOk();
        }

        /// <summary>
        /// Switches to index 0 directly and configures the Highway entry, bypassing Init:
        /// needsSendNetInit is not set and the client check is skipped.
        /// </summary>
        internal void SetHighway(float speed, float goal)
        {
            mode = 0;
            ((mode.Highway)catalog.mode[mode]).SetHighway(speed, goal);
        }

        /// <summary>
        /// Same pattern as SetHighway, using index 6 and the Brooms entry.
        /// </summary>
        internal void SetBrooms(float speed, float goal)
        {
            mode = 6;
            ((mode.Brooms)catalog.mode[mode]).SetBrooms(speed, goal);
        }

        /// <summary>
        /// Casts the current entry to Brooms, so mode 6 has to be active or the cast throws. It
        /// then gives the reverse idle animation to each of the first four characters that exist
        /// and have hp of at least 0.
        /// </summary>
        internal void SetReverseBrooms()
        {
            ((mode.Brooms)catalog.mode[mode]).reverse = true;
            for (int c = 0; c < 4; c++)
                if (Game1.character[c].exists && Game1.character[c].hp >= 0f)
                    Game1.character[c].cAnim.SetAnimation("rbroomidle");
        }

        public int GetSpecialCharMove(int ID)
        {
            if (mode == -1)
                return 0;
            return catalog.mode[mode].GetCharMove(ID);
        }

        public bool GetNoSprintOrJump()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetNoSprintOrJump();
        }

        public bool IsKidnapping()
        {
            return mode == 1;
        }

        internal void UpdateScroll()
        {
            if (mode != -1)
                catalog.mode[mode].UpdateScroll();
        }

        /// <summary>
        /// Index 11 is cast to Funleashed, and its KillDozering result is returned as the driving
        /// flag.
        /// </summary>
        internal bool GetDozerDriving()
        {
            if (mode == 11)
                return ((mode.Funleashed)catalog.mode[mode]).KillDozering();
            return false;
        }

        internal bool GetOpenCeiling()
        {
            if (mode != -1)
                return catalog.mode[mode].GetOpenCeiling();
            return false;
        }

        /// <summary>
        /// The mode supplies an offset that is added to the map's own ceiling; with no mode the map
        /// ceiling is used unchanged.
        /// </summary>
        internal float GetCeilingHeight()
        {
            if (mode != -1)
                return catalog.mode[mode].GetCeilingHeight() + Game1.map.GetCeiling();
            return Game1.map.GetCeiling();
        }

        internal void DrawFore()
        {
            if (mode != -1)
                catalog.mode[mode].DrawFore();
        }

        /// <summary>
        /// Draws two 60-pixel black strips across the full screen width, one at the top and one at
        /// the bottom. cinemaBarsFrame is the alpha, so the strips fade in and out with the ramp in
        /// Update.
        /// </summary>
        internal void DrawCinemaBars()
        {
            if (cinemaBarsFrame > 0f)
            {
                sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, 60), new Color(0f, 0f, 0f, cinemaBarsFrame));
                sprite.Draw(Game1.nullTex, new Rectangle(0, (int)ScrollManager.screenSize.Y - 60, (int)ScrollManager.screenSize.X, 60), new Color(0f, 0f, 0f, cinemaBarsFrame));
            }
        }

        internal bool GetBucketBlocked()
        {
            if (mode != -1)
                return catalog.mode[mode].GetBucketBlock();
            return false;
        }

        internal bool GetAIBlocked()
        {
            if (mode != -1)
                return catalog.mode[mode].GetBlockAI();
            return false;
        }

        internal float GetBright()
        {
            if (mode != -1)
                return catalog.mode[mode].GetBright();
            return 1f;
        }

        internal bool IsBrooms()
        {
            if (mode == 6)
            {
                return ((mode.Brooms)catalog.mode[mode]).broomActive;
            }
            return false;
        }

        /// <summary>
        /// IDs outside 0 to 3 return false before inReady is indexed. Mode 6 draws a broom while
        /// that character's inReady is positive. Mode 81 draws for every valid ID while its inner
        /// mode is 0 and its frame is below 5.
        /// </summary>
        internal bool GetBroomDraw(int ID)
        {
            if (ID >= 4)
                return false;
            if (ID < 0)
                return false;
            if (mode == 6)
            {
                return catalog.mode[mode].inReady[ID] > 0f;
            }
            if (mode == 81)
            {
                if (catalog.mode[mode].mode == 0)
                    return catalog.mode[mode].frame < 5f;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Uses the same range guard as GetBroomDraw; only mode 7 draws carts, based on each
        /// character's inReady.
        /// </summary>
        internal bool GetCartDraw(int ID)
        {
            if (ID >= 4)
                return false;
            if (ID < 0)
                return false;
            if (mode == 7)
            {
                return catalog.mode[mode].inReady[ID] > 0f;
            }
            return false;
        }

        internal bool IsSharkShooter()
        {
            if (mode == 25)
                return true;
            return false;
        }

        internal bool IsMoat()
        {
            if (mode == 15)
                return true;
            return false;
        }

        /// <summary>
        /// Mode 13 counts as active in every inner mode except 3.
        /// </summary>
        internal bool IsBirdemic()
        {
            if (mode == 13)
            {
                return (catalog.mode[mode].mode != 3);
            }
            return false;
        }

        internal bool IsFunleashed()
        {
            if (mode == 11)
            {
                return ((mode.Funleashed)catalog.mode[mode]).Throwing();
            }
            return false;
        }

        internal bool IsEvilMode()
        {
            if (mode == 62)
                return true;
            return false;
        }

        internal bool IsHotelMode()
        {
            if (mode == 63)
                return true;
            return false;
        }

        internal bool IsPlusFourCharFocus()
        {
            if (mode != -1)
                return catalog.mode[mode].IsPlusFourCharFocus();
            return false;
        }

        internal bool GetLipSync()
        {
            if (mode != -1)
            {
                return catalog.mode[mode].GetLipSync();
            }
            return false;
        }

        internal float GetLipSyncFrame()
        {
            if (mode != -1)
            {
                return catalog.mode[mode].GetLipSyncFrame();
            }
            return 0f;
        }

        internal int GetLipSyncIdx()
        {
            if (mode != -1)
            {
                return catalog.mode[mode].GetLipSyncIdx();
            }
            return -1;
        }

        /// <summary>
        /// Incline progress comes from cartFrame in mode 7 or surfFrame in mode 16, and is 0f
        /// otherwise.
        /// </summary>
        internal float InclineFrame()
        {
            if (mode == 7)
                return ((mode.ShoppingCarts)catalog.mode[mode]).cartFrame;
            if (mode == 16)
                return ((mode.Surf)catalog.mode[mode]).surfFrame;
            return 0f;
        }

        internal bool GetNoBarriers()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetNoBarriers();
        }

        /// <summary>
        /// The vertical offset grows linearly with distance from x = 817 and is scaled by .415 and
        /// the incline progress. With x = 917 and a frame of 1 the result is 100 * .415 = 41.5; at
        /// x = 717 it is -41.5, and at frame 0 it is 0.
        /// </summary>
        internal float InclineDifY(float x)
        {
            if (mode == 7)
                return (x - 817f) * .415f * ((mode.ShoppingCarts)catalog.mode[mode]).cartFrame;
            if (mode == 16)
                return (x - 817f) * .415f * ((mode.Surf)catalog.mode[mode]).surfFrame;
            return 0f;
        }

        internal bool GetBlackTrans()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetBlackTrans();
        }

        internal bool GetNoHealthBars()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetNoHealthBars();
        }

        internal bool GetNoDamageNumbers()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetNoDamageNumbers();
        }

        internal bool IsCarts()
        {
            if (mode == 7)
                return ((mode.ShoppingCarts)catalog.mode[mode]).cartsActive;
            return false;
        }

        internal bool IsSurf()
        {
            if (mode == 16)
                return true;
            return false;
        }

        /// <summary>
        /// Mode 7 counts as an incline only while its carts are active, whereas mode 16 always
        /// does; this combines IsCarts and IsSurf.
        /// </summary>
        internal bool IsIncline()
        {
            if (mode == 7)
                return ((mode.ShoppingCarts)catalog.mode[mode]).cartsActive;
            if (mode == 16)
                return true;
            return false;
        }

        /// <summary>
        /// Mode 8 counts as skating only in its inner mode 2.
        /// </summary>
        internal bool IsSkate()
        {
            if (mode == 8)
                return (catalog.mode[mode].mode == 2);
            return false;
        }

        internal bool IsReverseBrooms()
        {
            if (mode == 6)
                return ((mode.Brooms)catalog.mode[mode]).reverse;
            return false;
        }

        internal bool GetBroomDown()
        {
            if (mode != 6)
                return false;
            return ((mode.Brooms)catalog.mode[6]).GetBroomDown();
        }

        /// <summary>
        /// Reads the Brooms entry at index 6 regardless of the current mode, so it returns whatever
        /// that entry holds even when mode 6 is not running.
        /// </summary>
        internal float GetBroomsElev()
        {
            return ((mode.Brooms)catalog.mode[6]).GetElev();
        }

        /// <summary>
        /// Likewise reads index 13 as Birdemic regardless of the current mode.
        /// </summary>
        internal float GetBirdemicElev()
        {
            return ((mode.Birdemic)catalog.mode[13]).GetElev();
        }

        /// <summary>
        /// With a mode running, that mode does the whole background draw. Without one, the map
        /// background is drawn only when its index is not negative. BaseDrawBack below performs
        /// that fallback on its own.
        /// </summary>
        internal void DrawBack()
        {
            if (mode != -1)
                catalog.mode[mode].DrawBack();
            else
                if (Game1.map.background > -1)
                    Game1.map.mapBack.Draw(Game1.map.background, 1f);
        }

        internal void BaseDrawBack()
        {
            if (Game1.map.background > -1)
                Game1.map.mapBack.Draw(Game1.map.background, 1f);
        }

        internal bool GetNoGroundBlood()
        {
            if (mode != -1)
                return catalog.mode[mode].GetNoGroundBlood();
            return false;
        }

        internal bool GetFriendlyFireblock()
        {
            if (mode != -1)
                return catalog.mode[mode].GetFriendlyFireBlock();
            return false;
        }

        internal bool GetFloorIsLava()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetFloorIsLava();
        }

        internal float GetMusicVol()
        {
            if (mode == -1)
                return 1f;
            return catalog.mode[mode].GetMusicVol();
        }

        internal bool GetBlockBucketEndBurst()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetBlockBucketEndBurst();
        }

        /// <summary>
        /// Ignores the current mode and casts entry p to SharkShooter, so p has to index a
        /// SharkShooter entry.
        /// </summary>
        internal void SetShooter(int ID, CharKeys charKeys, int p)
        {
            ((mode.SharkShooter)catalog.mode[p]).SetKeys(ID, charKeys);
        }

        public void FastForward()
        {
            if (mode != -1)
                catalog.mode[mode].FastForward();
        }

        internal bool GetNoToasts()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetNoToasts();
        }

        /// <summary>
        /// (-1, -1) is the no-vector result when no mode runs.
        /// </summary>
        internal Vector2 GetXActionVec(Character c)
        {
            if (mode == -1)
                return new Vector2(-1f, -1f);
            return catalog.mode[mode].GetXActionVec(c);
        }

        /// <summary>
        /// Only mode 14 receives the end scroll; every other mode ignores it.
        /// </summary>
        internal void UpdateGoalEndScroll(Vector2 gScroll)
        {
            if (mode == 14)
            {
                catalog.mode[mode].UpdateEndScroll(gScroll);
            }
        }

        /// <summary>
        /// Scans every collision cell, xSize * 10 columns by 10 rows, and turns each cell holding 2
        /// into 0; other values are kept. The current mode does not affect this.
        /// </summary>
        internal void ClearPits()
        {
            MapEdit.map.Map map = Game1.Map();
            for (int xxx = 0; xxx < map.xSize * 10; xxx++)
            {
                for (int yyy = 0; yyy < 10; yyy++)
                {
                    if (map.col[xxx, yyy] == 2)
                    {
                        map.col[xxx, yyy] = 0;
                    }
                }
            }
        }

        internal bool GetForcedDolls()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetForcedDolls();
        }

        internal bool GetForcedNoDolls()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].GetNoForcedDolls();
        }



        internal float GetLayerBrite(int l)
        {
            if (mode == -1)
                return 1f;
            return catalog.mode[mode].GetLayerBrite(l);
        }

        internal void SetGradients(MapEdit.map.MapFX mapFx)
        {
            if (mode != -1)
                catalog.mode[mode].SetGradients(mapFx);
        }

        internal bool GetHideCharMarkers()
        {
            if (mode != -1)
                return catalog.mode[mode].GetHideCharMarkers();
            return false;
        }

        internal bool CanJoin()
        {
            if (mode != -1)
                return catalog.mode[mode].CanJoin();
            return true;
        }

        internal bool IsRingMode()
        {
            if (mode != -1)
                return catalog.mode[mode].GetRingMode();
            return false;
        }

        internal void GrinderDrop(Particle p)
        {
            if (mode != -1)
                catalog.mode[mode].GrinderDrop(p);
        }

        internal bool IsTrip()
        {
            if (mode != -1)
                return catalog.mode[mode].IsTrip();
            return false;
        }

        internal float GetGravity()
        {
            if (mode != -1)
                return catalog.mode[mode].GetGravity();
            return 1f;
        }

        internal float GetFriction()
        {
            if (mode != -1)
                return catalog.mode[mode].GetFriction();
            return 1f;
        }

        internal bool OverrideWaitForRight()
        {
            if (mode != -1)
                return catalog.mode[mode].OverrideWaitForRight();
            return false;
        }

        internal void SetTints()
        {
            if (mode != -1)
                catalog.mode[mode].SetTints();
        }

        internal bool NoMonsterFriendlyFire()
        {
            if (mode != -1)
                return catalog.mode[mode].NoMonsterFriendlyFire();
            return false;
        }

        internal float GetAuxFilter()
        {
            if (mode == -1)
                return 1f;
            return catalog.mode[mode].GetAuxFilter();
        }

        /// <summary>
        /// True while the bars are still visible, including during their fade-out after the mode
        /// has stopped asking for them.
        /// </summary>
        internal bool IsCinemaBars()
        {
            return cinemaBarsFrame > 0f;
        }

        /// <summary>
        /// Returns gScroll unchanged when no mode runs; a mode may return a different scroll
        /// target.
        /// </summary>
        internal Vector2 GetUpdatedGScroll(Vector2 gScroll)
        {
            if (mode == -1)
                return gScroll;
            return catalog.mode[mode].GetUpdatedGScroll(gScroll);
        }

        internal bool NoSmashAdd()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].NoSmashAdd();
        }

        internal bool IsAgua()
        {
            if (mode == -1)
                return false;
            return catalog.mode[mode].IsAgua();
        }

        internal bool GetCanTransition()
        {
            if (mode == -1)
                return true;
            return catalog.mode[mode].GetCanTransition();
        }



        /// <summary>
        /// Writes the byte 9 followed by the mode index as a single byte, which ReceiveHostInit
        /// reads back.
        /// </summary>
        internal void SendHostInit(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, 9);
            NetPacker.WriteByte(writer, (byte)mode);
        }

        /// <summary>
        /// Bounds check against the catalog array, used by the receive paths before they index it
        /// with a value taken from the network.
        /// </summary>
        private bool IsModeIndex(int idx)
        {
            return idx >= 0 && idx < catalog.mode.Length;
        }

        /// <summary>
        /// An index outside the catalog is dropped. Otherwise the entry is initialised and becomes
        /// current, without the client check that Init applies.
        /// </summary>
        internal void ReceiveHostInit(PacketReader reader)
        {
            int modeFrom = NetPacker.ReadByte(reader);
            if (!IsModeIndex(modeFrom))
                return;
            catalog.mode[modeFrom].Init();
            this.mode = modeFrom;
        }

        /// <summary>
        /// The mode is read as a signed byte so that -1 can arrive, and any other out-of-range
        /// value drops the packet before further fields are read. A changed index is initialised
        /// once. The mode payload is read only when a mode runs, followed by the music state, in
        /// the same order HostNetSend writes them.
        /// </summary>
        internal void ClientNetReceive(PacketReader reader)
        {
            int modeFrom = NetPacker.ReadSByte(reader);
            if (modeFrom != -1 && !IsModeIndex(modeFrom))
                return;
            if (modeFrom != mode)
            {
                if(modeFrom != -1)
                    catalog.mode[modeFrom].Init();
                mode = modeFrom;
            }
            if (modeFrom != -1)
                catalog.mode[mode].ClientNetReceive(reader);
            CharlieWin.sfx.Music.ClientNetReceive(reader);
        }

        /// <summary>
        /// Reads a mode index and triggers a one-off event for indices 64, 40 and 13; other indices
        /// are read and ignored. The current mode is not changed.
        /// </summary>
        public void ClientReceiveKill(PacketReader reader)
        {
            int modeFrom = NetPacker.ReadByte(reader);
            switch (modeFrom)
            {
                case 64:
                    catalog.mode[modeFrom].FastForward();
                    break;
                case 40:
                    ((mode.ChurchKiller)catalog.mode[modeFrom]).NextLevelTrans();
                    break;
                case 13:
                    ((mode.Birdemic)catalog.mode[modeFrom]).EndCrossbow();
                    break;
            }
        }

        /// <summary>
        /// Writes the byte 10, the mode as a signed byte, the mode's payload when one runs, and
        /// then the music state. The return value is the mode's own HostNetSend result, or false
        /// when no mode runs.
        /// </summary>
        internal bool HostNetSend(PacketWriter writer)
        {
            bool sendServer = false;
            NetPacker.WriteByte(writer, 10);
            NetPacker.WriteSByte(writer, mode);
            
            if (mode != -1)
                sendServer = catalog.mode[mode].HostNetSend(writer);
            CharlieWin.sfx.Music.HostNetSend(writer);
            return sendServer;
        }

        /// <summary>
        /// Writes the byte 11 and the current mode, then the entry's payload. Because it indexes
        /// the catalog directly, it needs a running mode.
        /// </summary>
        internal void ClientNetSend(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, 11);
            NetPacker.WriteSByte(writer, mode);
            catalog.mode[mode].ClientNetSend(writer);
        }

        /// <summary>
        /// Reads a signed byte, and -1 or any out-of-range index drops the packet. Otherwise the
        /// payload goes to the index that was sent, whatever the current mode is.
        /// </summary>
        internal void HostNetReceive(PacketReader reader)
        {
            int modeFrom = NetPacker.ReadSByte(reader);
            if (!IsModeIndex(modeFrom))
                return;
            catalog.mode[modeFrom].HostNetReceive(reader);
        }

        internal bool CanPotato()
        {
            if (mode == -1)
                return true;
            return catalog.mode[mode].CanPotato();
        }
    }
}
