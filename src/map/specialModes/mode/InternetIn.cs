/*
 * Plays a fall into the map. frame starts at 9000 and Update lowers it by 2500 per unit of
 * frameTime, so the fall lasts 3.6 units. UpdateScroll pins each present player at height Z equal
 * to frame and moves the camera with it. Burn, gradient, brightness, music volume and music filter
 * are all derived from frame. On landing, frame is clamped to 0 and players play hitland; on the
 * next update the manager switches to mode 77, set up as an Internet mode with playthrough 1.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class InternetIn : SpecialMode
    {
        /// <summary>
        /// Captured once, as frame passes 8000.
        /// </summary>
        bool canWorldMap;
        public override void Init()
        {
            frame = 9000;
            canWorldMap = false;
            base.Init();
        }

        internal override float GetBurnBrite()
        {
            // Rises linearly from 0 at frame 9000 to 1 at frame 1000 and stays at 1 below that;
            // frame 5000 gives 0.5.
            if (frame < 1000)
                return 1;
            return (9000 - frame) / 8000;
        }

        public override float GetGradientFactor()
        {
            // Same curve as GetBurnBrite.
            if (frame < 1000)
                return 1;
            return (9000 - frame) / 8000;
        }

        public override float GetMusicFilter()
        {
            // Rises from 0 at frame 9000 to 1 at frame 0; frame 4500 gives 0.5.
            if (frame <= 0)
                return 1;
            return (9000 - frame) / 9000;
        }

        public override void DrawMarkers()
        {
            
        }

        internal override void UpdateScroll()
        {
            // X stays fixed and Y follows the fall as 900 - frame. If world point (1000, 1280)
            // projects above the bottom edge, Y is corrected by that gap divided by the zoom in
            // effect before the next line sets it to -8.
            MapEdit.ScrollManager.scroll.X = 1140;
            MapEdit.ScrollManager.scroll.Y = -frame + 200 + 700;
            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(1000, 1280), 1f);
            if (screenLoc.Y < MapEdit.ScrollManager.screenSize.Y)
            {
                MapEdit.ScrollManager.scroll.Y -= (MapEdit.ScrollManager.screenSize.Y - screenLoc.Y) / MapEdit.ScrollManager.zoom;
            }
            MapEdit.ScrollManager.zoom = -8;
            // While falling, players are held at height frame with no motion, and hp is raised to
            // at least half of max.
            if (frame > 0)
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (Game1.character[i].exists)
                    {
                        Game1.character[i].loc.Z = frame;
                        Game1.character[i].traj = Vector3.Zero;
                        if (Game1.character[i].hp < Game1.character[i].GetMaxHP() / 2)
                            Game1.character[i].hp = Game1.character[i].GetMaxHP() / 2;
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
            // Starts at 2 when frame is 9000 and falls to 1 at frame 6000; frame 7500 gives 1.5.
            if (frame > 6000)
                return (frame - 6000) / 3000 + 1;
            return 1;
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        public override float GetMusicVol()
        {
            // Same curve as GetBurnBrite.
            if (frame < 1000)
                return 1;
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

        internal override int GetPlaythroughOnDoor()
        {
            return 1;
        }

        public override void Update()
        {
            // Set on every update.
            Game1.map.transMgr.canTransLeft = true;
            if (frame > 0)
            {
                float oldFrame = frame;
                frame -= Game1.frameTime * 2500;
                if (frame < 8000 && oldFrame >= 8000)
                {
                    canWorldMap = Game1.worldMap.GetCanWorldMap();
                }
                for (int i = 0; i < 4; ++i)
                {
                    // Players with Y above 1100 are drawn toward it at 300 units per time unit.
                    if (Game1.character[i].exists && Game1.character[i].loc.Y > 1100)
                        Game1.character[i].loc.Y -= 150 * Game1.frameTime * 2;
                }
                // The landing resets height and state and plays hitland with its second argument
                // true.
                if (frame <= 0)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        if (Game1.character[i].exists)
                        {
                            Game1.character[i].loc.Z = 0;
                            Game1.character[i].state = 0;
                            Game1.character[i].cAnim.SetAnimation("hitland", true);
                        }
                    }
                    frame = 0;
                }
            }
            else
            {
                // Landing leaves frame at exactly 0, so the first pass here makes it negative and
                // switches modes on that same update.
                frame -= Game1.frameTime;
                if (frame < 0)
                {
                    Game1.map.specialModeMgr.Init(77);
                    ((Internet)Game1.map.specialModeMgr.catalog.mode[77]).SetPlaythrough(1);
                }
            }
            base.Update();
        }
    }
}
