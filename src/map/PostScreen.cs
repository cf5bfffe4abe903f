/*
 * Shows the end-of-round text banner in one of four modes (post-round results, ready, fight or
 * obliterated), driven by a timer, frame, that runs from 0 until it passes 10. Init picks the mode
 * and resets the timer; in post mode it also starts each mapped player's own post screen and may
 * scatter heart pickups. Update advances the timer in a mode-specific way and clears active once
 * it passes 10. Draw reads the same timer to fade, zoom and flash a strip cut from the shared text
 * texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using System.Text;
using CharlieWin.sfx;
using MapEdit;
using CharlieWin.text;
using CharlieWin.particles;

namespace CharlieWin.map
{
    public class PostScreen
    {
        /// <summary>
        /// Draw uses the mode to pick the source row as 320 + mode * 128, so post is row 320, ready
        /// 448 and fight 576; obliterated overrides this to 832.
        /// </summary>
        public const int MODE_POST = 0;
        public const int MODE_READY = 1;
        public const int MODE_FIGHT = 2;
        public const int MODE_OBLITERATED = 3;
        public bool active = false;
        public int mode;
        public int phase = 0;
        public float frame = 0;
        public StringBuilder killsStr = new StringBuilder(CharlieText.kills);
        public StringBuilder damageStr = new StringBuilder(CharlieText.damage);
        public StringBuilder cashStr = new StringBuilder(CharlieText.cash);
        public StringBuilder followersStr = new StringBuilder(CharlieText.followers);
        /// <summary>
        /// Set only when the host enters obliterated mode; nothing in this class clears it.
        /// </summary>
        public bool needsNetSend = false;

        public void Init(int mode)
        {
            if (mode == PostScreen.MODE_OBLITERATED && netplay.NetSession.IsHost())
                needsNetSend = true;
            active = true;
            frame = 0;
            this.mode = mode;
            // Ready, fight and obliterated stop here, so only post mode starts per-player screens
            // and drops loot.
            if (mode != PostScreen.MODE_POST)
                return;
            for (int i = 0; i < 4; i++)
            {
                // The null-conditional skips any of the four characters with no mapped player.
                Game1.gamerPlayerMap.GetPlayer(Game1.character[i])?.postScreen.StartShow();
            }
            if (!Game1.map.specialModeMgr.LootDropOk())
                return;
            // The two screen corners, converted to world coordinates, bound the random drop
            // positions.
            Vector2 at1 = ScrollManager.GetRealLoc(new Vector2(), 0);
            Vector2 at2 = ScrollManager.GetRealLoc(ScrollManager.screenSize, 0);
            int drops = 0;
            // At most 25 random tries, so a screen full of collision cannot loop forever; since
            // drops is checked before each try, up to five drops can land.
            for (int index = 0; index < 25 && drops <= 4; ++index)
            {
                Vector3 dropLoc = Rand.GetRandomVec3(at1.X, at2.X, at1.Y, at2.Y, 0.0f, 0.0f);
                // Each drop sits 10 above the ground, and spots that hit collision are rejected
                // without counting.
                dropLoc.Z = Game1.Map().GetGround(dropLoc) + 10f;
                if (!Game1.Map().TestCol(dropLoc))
                {
                    Game1.pMan.AddParticle(ParticleCatalog.HEART, dropLoc, new Vector3(), 0.0f, 0.0f, 0, -1);
                    ++drops;
                }
            }
        }

        public void Update()
        {
            // The previous value lets each threshold below fire only on the update that crosses
            // it.
            float f = frame;
            frame += Game1.realTime;
            switch (mode)
            {
                case PostScreen.MODE_POST:
                    // Holds the timer at 5 until every player's post screen is complete, except in
                    // ring mode.
                    if (frame > 5 && !Game1.map.specialModeMgr.IsRingMode() && !Game1.player.AllPostScreensComplete())
                        frame = 5;
                    if (f < 1.0f && frame >= 1.0f)
                        Sound.PlaySnd(Sound.Category.FX, "oldjail"); //KA-CLICK on reveal
                    Game1.player.UpdatePostScreens();
                    if (frame > 10)
                    {
                        active = false;
                        // Player post screens are reset only after the banner has finished.
                        Game1.player.ResetPostScreens();
                    }
                    break;
                case PostScreen.MODE_READY:
                case PostScreen.MODE_FIGHT:
                    // Ready and fight also gain half of frameTime each update on top of realTime.
                    frame += Game1.frameTime * 0.5f;
                    // Jumps from just past 3 straight to 9, e.g. 3.2 becomes 9, so the banner
                    // holds about 3 units and then fades from 9 to 10.
                    if (frame > 3 && frame < 8.5f)
                        frame = 9;
                    if (frame > 10)
                        active = false;
                    break;
                case PostScreen.MODE_OBLITERATED:
                    // Slow time is triggered once, when the timer crosses 0.1.
                    if (f < 0.1f && frame >= 0.1f)
                        Game1.slowTime = 5;
                    if (frame > 10)
                        active = false;
                    // grindFrame ramps from 0 to 1 as frame goes from 0.1 to 1.1, then stays
                    // clamped at 1.
                    Game1.map.specialModeMgr.grindFrame = Math.Min(GetObliteratedVal(), 1.0f);
                    break;
            }
        }

        internal float GetObliteratedVal()
        {
            // Returns 0 when inactive, in another mode, or at or before 0.1; for example, frame
            // 0.6 gives 0.5.
            return (this.active && this.mode == PostScreen.MODE_OBLITERATED && frame > 0.1f) ? frame - 0.1f : 0;
        }

        internal void Draw()
        {
            float uAlpha = 1;
            float uScale = 1;
            // Zooms in while fading in: at frame 0 the scale is 4 and alpha 0; at 0.5 the scale is
            // 2.5 and alpha 0.5.
            if (frame < 1)
            {
                uScale += (1 - frame) * 3;
                uAlpha = frame;
            }
            // Fades out over the last half unit: 9.75 gives 0.5 and 10 gives 0.
            if (frame > 9.5f)
                uAlpha = (10 - frame) * 2;
            Vector2 screenMid = ScrollManager.screenSize / 2 - new Vector2(0, 160);
            Rectangle mySourceRectangle = new Rectangle(512, 320 + mode * 128, 512, 128);
            float scale = 1;
            if (mode == MODE_OBLITERATED)
            {
                //source row of the text
                mySourceRectangle.Y = 832;
                //center vertically
                screenMid.Y = ScrollManager.screenSize.Y / 2;
                //make text oversized
                scale = 2;
            }
            if (frame > 1f && frame < 9.7f)
            {
                //flash behind the text
                float brightness = 1.0f;
                // Brightness ramps from 0 to 1 between 1.0 and 1.2 and back down between 9.5 and
                // 9.7.
                if (frame < 1.2f)
                    brightness = (frame - 1.0f) * 5;
                if (frame > 9.5f)
                    brightness = (9.7f - frame) * 5;
                // Sixteen sprites are spread over 300 pixels starting 180 left of centre, cycling
                // sprite indices 2 to 8.
                for (int i = 0; i < 16; i++)
                    Game1.drawMgr.GetSpritesTexture().Draw(screenMid + new Vector2(-180 + i / 16.0f * 300, 0), i % 7 + 2, new Vector2(2, 1) * scale, 0, 0, 0, 0, brightness);
            }
            for (int i = 0; i < 10; i++)
            {
                // Ten copies sit on an ellipse whose horizontal radius is 30 + (1 - uAlpha) *
                // 1000. At full alpha they are black and tight behind the text; during fades they
                // spread out and redden, capped at 0.5.
                float carAlpha = (1 - uAlpha) * 5;
                if (carAlpha > 0.5f)
                    carAlpha = 0.5f;
                float red = carAlpha;
                float alpha = uAlpha;

                if (mode == MODE_OBLITERATED)
                {
                    red = 0;
                    alpha *= 0.5f;
                }
                SpriteTools.sprite.Draw(Text.texture, screenMid + new Vector2((float)Math.Cos((i / 10.0f) * (Math.PI * 2)), (float)Math.Sin((i / 10.0f) * (Math.PI * 2))) * new Vector2(30 + (1 - uAlpha) * 1000, 10),
                    new Rectangle?(mySourceRectangle), new Color(red, 0.0f, 0.0f, alpha),
                    0.0f, new Vector2(256, 64), (1 + uScale) / 2 * scale, SpriteEffects.None, 1.0f);
            }
            // The origin of (256, 64) centres the 512 by 128 strip on screenMid.
            SpriteTools.sprite.Draw(Text.texture, screenMid, new Rectangle?(mySourceRectangle), new Color(1.0f, 1.0f, 1.0f, uAlpha),
                0.0f, new Vector2(256, 64), uScale * scale, SpriteEffects.None, 1.0f);
            // From frame 5 a black overlay darkens the screen by (frame - 5) * 0.5 and is fully
            // opaque at 7.
            if (mode == MODE_OBLITERATED && frame > 5)
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0, 0, 0, (frame - 5) * 0.5f));
        }
    }
}
