/*
 * Plays a fall-in sequence. The clock, `frame`, starts at 9000 and counts down as a height: every
 * existing player in slots 0–3 is held at that height with no velocity until it reaches 0, and
 * then they land. Once the clock passes 8000, Update checks whether the world map may be opened,
 * and if so starts the world-map exit transition from inside its player loop. UpdateScroll moves
 * the camera with the fall, and the brightness, gradient and music-volume getters fade from the
 * same clock. After landing, the clock keeps counting below zero, and mode 5 is selected once it
 * passes −1.
 */
using CharlieWin.sfx;
using CharlieWin.draw;
using Microsoft.Xna.Framework;
using CharlieWin.netplay;

namespace CharlieWin.map.specialModes.mode
{
    public class HellIn : SpecialMode
    {
        /// <summary>
        /// Sampled once, when the clock crosses 8000; while it is true, Update starts the world-map
        /// exit.
        /// </summary>
        private bool canWorldMap;

        public override void Init()
        {
            frame = 9000;
            canWorldMap = false;
            base.Init();
        }
        internal override float GetBurnBrite()
        {
            // Fade factor: 0 at 9000, rising to 1 at 1000 and held at 1 below that. At 5000 it is
            // (9000 − 5000) / 8000 = 0.5. GetGradientFactor and GetMusicVol use the same formula.
            if (frame < 1000) return 1;
            return (9000-frame) / 8000;
        }
        public override float GetGradientFactor()
        {
            if (frame < 1000) return 1;
            return (9000 - frame) / 8000;
        }
        public override void DrawMarkers()
        {
        }
        internal override void UpdateScroll()
        {
             MapEdit.ScrollManager.scroll.X = 1140;
             // Camera Y tracks the falling clock: −8100 at 9000, 900 at 0.
             MapEdit.ScrollManager.scroll.Y = 0 - frame + 200 + 700;
             Vector2 bLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(1000, 1280), 1);
             // If the world point (1000, 1280) appears above the bottom edge of the screen, scroll
             // Y is adjusted by that gap divided by zoom.
             if (bLoc.Y < MapEdit.ScrollManager.screenSize.Y)
            {
                MapEdit.ScrollManager.scroll.Y -= (MapEdit.ScrollManager.screenSize.Y - bLoc.Y) / MapEdit.ScrollManager.zoom;
             }
             MapEdit.ScrollManager.zoom = -8;
             // Same hold as in Update, so players are at the clock's height when the camera is
             // placed. Health is topped up to half of max, so 30 of 100 becomes 50.
             if (frame > 0)
             {
                 for (int i = 0; i < 4; i++)
                 {
                     if (Game1.character[i].exists)
                     {
                         Game1.character[i].loc.Z = frame;
                         Game1.character[i].traj = new Vector3();
                         if (Game1.character[i].hp < (Game1.character[i].GetMaxHP() / 2))
                         {
                             Game1.character[i].hp = Game1.character[i].GetMaxHP() / 2;
                         }
                     }
                 }
             }
            base.UpdateScroll();
        }
        internal override bool GetHideHUD()
        {
            return true;
        }
        public override int GetCharMove(int ID)
        {
            return 3;
        }
        internal override bool GetHideCharMarkers()
        {
            return true;
        }
        internal override bool CanJoin()
        {
            return false;
        }
        internal override float GetBright()
        {
            if (frame > 6000)
            {
                // Extra brightness while high: 2 at 9000, 1.5 at 7500, back to 1 at 6000.
                return (frame-6000) / 3000 + 1;
            }
            return 1;
        }
        public override bool CanShowInv(int ID)
        {
            return false;
        }
        public override float GetMusicVol()
        {
            if (frame < 1000) return 1;
            return (9000 - frame) / 8000;
        }
        public override bool IsAnimatedInvUse()
        {
            return false;
        }
        internal override bool GetBucketBlock()
        {
            return true;
        }
        public override void Update()
        {
            if (frame > 0)
            {
                float prvFrame = frame;
                // The clock falls 2500 per unit of frameTime, so 9000 takes 3.6 units.
                frame -= Game1.frameTime * 2500;
                if (frame < 8000 && prvFrame >= 8000)
                {
                    canWorldMap = Game1.worldMap.GetCanWorldMap();
                }
                for (int i = 0; i < 4; i++)
                {
                    if (!Game1.character[i].exists) continue;
                    Game1.character[i].loc.Z = frame;
                    Game1.character[i].traj = new Vector3();
                    // drawLoc is copied so players are drawn at the held height, and key state is
                    // still read for controlled players.
                    Game1.character[i].drawLoc = Game1.character[i].loc;
                    if (Game1.character[i].controlIdx > -1)
                    {
                        Game1.character[i].charKeys.Update(Game1.character[i].controlIdx);
                    }
                    // Runs only when the world map is available, no transition is running and this
                    // is not a network client; a host also flags the transition to be sent.
                    // transFrame is set both before and after DoExitTrans.
                    if (canWorldMap && Game1.map.transMgr.trans == 0 && !NetSession.IsClient())
                    {
                        if (NetSession.IsHost())
                        {
                            Game1.map.transMgr.SetNeedsSendWorldMapTrans(i);
                        }
                        Game1.menu.owner = i;
                        Game1.map.transMgr.transFrame = 2;
                        Game1.map.transMgr.DoExitTrans();
                        Game1.map.transMgr.transFrame = 2;

                    }
                }
                // Landing sets height 0, state 0, allows grabbing and forces the "hitland"
                // animation; clamping the clock to 0 sends the next tick into the else branch.
                if (frame <= 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (Game1.character[i].exists)
                        {
                            Game1.character[i].loc.Z = 0;
                            Game1.character[i].state = 0;
                            Game1.character[i].cAnim.canGrab = true;
                            Game1.character[i].cAnim.SetAnimation("hitland", true);
                        }
                    }
                    frame = 0;
                }
            }
            else
            {
                // Post-landing pause: the clock runs down from 0 at normal rate, and mode 5 is
                // selected once it drops below −1.
                frame -= Game1.frameTime;
                if (frame < -1)
                {
                                    SetMode(5);
                }
            }
            base.Update();
        }
    }
}
