/*
 * Plays a short ending sequence driven by a frame timer that Update advances. The other hooks read
 * that timer: the camera pans toward and above the boss with growing shake, the map darkens, and a
 * black overlay fades in. Once the timer passes 3, the exit transition to the next map begins.
 * Init must run first, because it zeroes the timer and records the camera origin that UpdateScroll
 * interpolates from.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using CharlieWin.sfx;
using CharlieWin.map.bucket;
using MapEdit.map;
using MapEdit;
using CharlieWin.character;

namespace CharlieWin.map.specialModes.mode
{
    public class TrialEnd : SpecialMode
    {
        StringBuilder[] stuff;
        override internal bool GetBlockAI() { return true;}
        public override bool CanShowInv(int ID) { return false;}
        public override void Init()
        {
            frame = 0;
            stuff = new StringBuilder[] { new StringBuilder("Thanks for playing!"), new StringBuilder("Punk rock post-apocalypse in 2012!"), new StringBuilder("www.gamedeveloper.example") };

            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;
            base.Init();
        }
        public override bool IsAnimatedInvUse() { return false; }
        override internal bool GetBucketBlock() { return true; }
        override internal void UpdateScroll()
        {
            // Starts at 4 to skip the player slots. If several bosses exist, the last one found
            // sets the target, and the target rises 250 units per unit of frame.
            for (int i = 4; i < Game1.character.Length; i++)
            {
                if ( Game1.character[i].exists && Game1.character[i].boss)
                {
                    destVec = new Vector2(Game1.character[i].loc.X, Game1.character[i].loc.Y - frame * 250);
                    destZoom = -6;
                }
            }

            // Pan progress reaches 1 at frame 5 and stays there; for example, frame 2 gives 0.4 of
            // the way from origin to target.
            float prog = frame / 5;
            if (prog > 1) { prog = 1; }
            ScrollManager.scroll = origVec + (destVec - origVec) * prog;
            ScrollManager.zoom = origZoom + (destZoom - origZoom) * prog;

            // The random offset is scaled by frame * 5, so the shake grows as the sequence runs.
            ScrollManager.scroll += Rand.GetRandomVec2(-1, 1, -1, 1) * frame * 5;
            base.UpdateScroll();
        }
        override internal void SetGradients(MapEdit.map.MapFX mapFx)
        {
            mapFx.brite -= frame * 0.01f;
            mapFx.gamma -= frame * 0.01f;
            base.SetGradients(mapFx);
        }
        override internal bool GetHideCharMarkers() { return true;}
        override internal void DrawFore()
        {
            if (frame > 1)
            {
                SpriteTools.BeginAlpha();
                // Overlay alpha is (frame - 1) * 0.25, which gives 0.25 at frame 2 and 0.5 at
                // frame 3.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X , (int)ScrollManager.screenSize.Y), new Color(0, 0, 0, (frame-1) * 0.25f));
                SpriteTools.End();
            }
        }
        public override int GetCharMove(int ID) {
            if (frame > 3)
            {
                return 3;
            }
            return 0;
        }
        public override void Update()
        {
            float oldFrame = frame;
            frame += Game1.frameTime;

            // True each time frame * 3 crosses a whole number, once per third of a unit of frame,
            // and each time there is a 40% chance of a running man.
            if ((int)(oldFrame * 3) != (int)(frame * 3))
            {
                if (Rand.CoinToss(0.4f))
                {
                    Bucket.MakeRunningMan();
                }
            }

            // Runs on every update after frame 3 until the transition manager reports trans 5.
            if (frame > 3 && Game1.map.transMgr.trans != 5)
            {
                Game1.map.transMgr.DoExitTrans();
                Game1.map.transMgr.nextMap = "trialendmap";

            }
            base.Update();
        }
        override internal bool GetHideHUD() { return true; }
    }
}
