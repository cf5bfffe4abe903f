/*
 * Plays a timed boss-introduction effect. InitToastMgr must run before Init, which picks a toast
 * map, sets the countdown in frame to 3 and flags that a screenshot is needed. Prepare then copies
 * the scene into grayBackTarg. While Update counts frame down, Draw renders the copied scene
 * through a grading shader, a ring of dark streaks and a toast map pass into finalTarg. It then
 * composites that to the back buffer and draws boss characters and a second map pass over it. When
 * frame reaches 0, Update hands off by setting the boss-toast special mode's frame.
 */
using System;
using System.Text;
using MonsterEdit.monsters;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CharlieWin.draw.toast;
using ToastEdit.map;

namespace CharlieWin.draw
{
    public class BossToast
    {
        /// <summary>
        /// Seconds left in the effect: Init sets it to 3 and Update lowers it by frame time. Every
        /// timing in Draw is measured against this 3-second span.
        /// </summary>
        public float frame;
        RenderTarget2D grayBackTarg;
        Effect grayBackeffect;
        RenderTarget2D finalTarg;
        Effect tShirteffect;
        System.Text.StringBuilder[] toast;
        private ToastMgr toastMgr;
        /// <summary>
        /// Set by Init and cleared by Prepare; Draw renders nothing while it is true.
        /// </summary>
        public bool needsShot;
        public bool isPrepared;
        private GraphicsDevice gd;

        public string toastStr;

        Vector2[] blot = new Vector2[32];

        public BossToast(GraphicsDevice gd, ContentManager Content)
        {
            grayBackTarg = new RenderTarget2D(gd, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
            finalTarg = new RenderTarget2D(gd, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
            grayBackeffect = Content.Load<Effect>("fx/toast");
            tShirteffect = Content.Load<Effect>("fx/tshirt");
            this.gd=gd;
        }

        /// <summary>
        /// True only in the final half second, the same window in which Draw fades the composite
        /// out with alpha = frame * 2.
        /// </summary>
        public bool FrameOut()
        {
            return frame > 0f && frame < 0.5f;
        }

        /// <summary>
        /// Must run before Init, Draw or Update, all of which read toastMgr.toasts.
        /// </summary>
        public void InitToastMgr()
        {
            toastMgr = new ToastMgr();
            toastMgr.ReadToasts();
        }

        public void Init(MonsterDef mDef)
        { 
            for(int i=0;i<blot.Length;i++)
            {
                blot[i] = Rand.GetRandomVec2(-400,400,-200,200);
            }
            toast = new StringBuilder[]{new StringBuilder(mDef.toastLine[0]),new StringBuilder(mDef.toastLine[1])};

            frame = 3f;
            needsShot = true;
            isPrepared = false;

            // A monster without its own toast map falls back to the "bossmonster" entry, so Draw
            // and Update need that key to exist.
            if (toastMgr.toasts.ContainsKey(mDef.name))
            {
                toastStr = mDef.name;
            }
            else
            {
                toastStr = "bossmonster";
            }

            sfx.Sound.PlaySnd(sfx.Sound.Category.FX, mDef.entrance);
        }

        public void Draw()
        {
            gd.SetRenderTarget(finalTarg);

            ToastMap toastMap = toastMgr.toasts[toastStr];

            Vector2 loc = Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_BOSSTOAST].destVec;
            // Prepare clears needsShot once the scene is captured; until then nothing is drawn
            // into finalTarg.
            if (needsShot)
            {

            }
            else
            {
                float cam = 0f;
                if (frame > 3f - 0.05f)
                {
                    cam = frame - (3f - 0.05f);
                }

                // Brightness flash for the first 0.2 s: at frame 3 it is (3 - 2.8) * 3 = 0.6,
                // falling linearly to 0 at frame 2.8.
                float brite = 0f;
                if (frame > 3f - 0.2f)
                {
                    brite = (frame - (3f - 0.2f)) * 3f;
                }

                // Saturation drops from 1 to 0 over the first 1/7 s. At frame 2.9 it is 1 - 0.1 *
                // 7 = 0.3, and below about frame 2.857 it is clamped at 0.
                float sat = 3f-frame;
                sat *= 7f;
                sat = 1f - sat;
                if (sat < 0f)
                {
                    sat = 0f;
                }


                // Backdrop opacity stays 1 until the last 0.1 s, then follows frame, e.g. 0.5 at
                // frame 0.05.
                float alpha = 1f;
                if (frame < 0.1f)
                {
                    alpha = frame / 0.1f;
                }
                float burn = 0f;
                // Burn ramps from 0 to 1 over the first 1/9 s and then holds at 1.
                burn = (3f - frame) * 9f;
                if (burn > 1f)
                {
                    burn = 1f;
                }


                // The final 0.1 s adds a random brightness flicker. At frame 0.05 the term is 0.05
                // times a value between 10 and 20, giving 0.5 to 1.0.
                if (frame < 0.1f)
                {
                    brite += (0.1f - frame) * Rand.GetRandomFloat(10f, 20f);
                    cam += (0.1f - frame) * 0.2f;
                }
                grayBackeffect.Parameters["sat"].SetValue(sat);
                grayBackeffect.Parameters["a"].SetValue(alpha);
                grayBackeffect.Parameters["brite"].SetValue(brite);
                grayBackeffect.Parameters["burn"].SetValue(burn);

                // Zoom moves from -10 to -9.4 over the effect. Scroll sits on the mode's
                // destination plus a small random shake and a rightward drift that reaches 30
                // units at frame 0.
                MapEdit.ScrollManager.zoom = -10f + ((3f - frame) * 0.2f);
                MapEdit.ScrollManager.scroll = loc + Rand.GetRandomVec2(-1,1,-1,1)+ new Vector2((3f - frame) * 10f, 0);

                // Runs after zoom and scroll are set and before GetScreenLoc and cannedDepth are
                // read below.
                MapEdit.ScrollManager.UpdateCannedValues();

                SpriteTools.BeginAlpha(grayBackeffect);
                // The copied scene is drawn about the screen center with a rotation growing to
                // 0.003 radians by the end.
                SpriteTools.sprite.Draw(grayBackTarg, MapEdit.ScrollManager.GetScreenLoc(loc, 4), new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), Color.White, (3f-frame) * 0.001f, new Vector2(MapEdit.ScrollManager.screenSize.X / 2f, 
                    MapEdit.ScrollManager.screenSize.Y / 2f), MapEdit.ScrollManager.cannedDepth[4]*1.402f, SpriteEffects.None, 1f);
                SpriteTools.End();

                SpriteTools.BeginAlpha();

                // A ring of 256 black streaks sits on a 600-unit radius around the point 30 units
                // left of loc. Each is rotated by its own angle f * 2π, so its X-stretched axis
                // points outward, and the sprite index cycles 9 to 13 via i % 5.
                for (int i = 0; i < 256; i++)
                {
                    float f = i / 256f;
                    Vector2 sloc=MapEdit.ScrollManager.GetScreenLoc(loc + new Vector2(-30f, 0), 1);
                    int spr = 9;
                    spr += i % 5;
                    SheetEdit.TextureSheet.XTexture tex = Game1.drawMgr.GetSpritesTexture();
                    Vector2 ori = tex.GetSpriteOrigin(spr);
                    Rectangle spriteRect = tex.GetSpriteRect(spr);

                    sloc += new Vector2((float)Math.Cos(f * 2f * Math.PI), (float)Math.Sin(f * 2f * Math.PI)) * 600f;
                    SpriteTools.sprite.Draw(
                        tex.GetTexture(),
                        sloc,
                       spriteRect,
                        new Color(0,0,0, 1f),
                        f * 2f * (float)Math.PI, new Vector2(ori.X - spriteRect.X, ori.Y - spriteRect.Y), new Vector2(5f, 0.1f), SpriteEffects.None, 1f);
                }
                SpriteTools.End();

                //draw map
                Vector2 origSc = MapEdit.ScrollManager.scroll;
                
                SpriteTools.BeginAlpha();
                // Scroll is rebased relative to loc with a fixed (640, 360) offset only for this
                // map pass. It is restored right after, so later drawing sees the shaking camera
                // again.
                MapEdit.ScrollManager.scroll = (MapEdit.ScrollManager.scroll -loc) + new Vector2(640, 360);
                toastMap.Draw(Game1.textures, false);
                SpriteTools.End();
                MapEdit.ScrollManager.scroll = origSc;


                // Switches back to the back buffer so finalTarg is no longer bound while it is
                // drawn as a texture.
                gd.SetRenderTarget(null);

                tShirteffect.Parameters["brite"].SetValue(toastMap.brite);
                tShirteffect.Parameters["contrast"].SetValue(toastMap.contrast);
                tShirteffect.Parameters["tR"].SetValue(toastMap.tR);
                tShirteffect.Parameters["tG"].SetValue(toastMap.tG);
                tShirteffect.Parameters["tB"].SetValue(toastMap.tB);
                tShirteffect.Parameters["bR"].SetValue(toastMap.bR);
                tShirteffect.Parameters["bG"].SetValue(toastMap.bG);
                tShirteffect.Parameters["bB"].SetValue(toastMap.bB);
             
                
                // Reused for the composite: full opacity until the last 0.5 s, then frame * 2,
                // e.g. 0.5 at frame 0.25.
                alpha = 1f;
                if (frame < 0.5f)
                {
                    alpha = frame * 2f;
                }
                tShirteffect.Parameters["alpha"].SetValue(alpha);
                SpriteTools.BeginOpaque(tShirteffect);
             
               SpriteTools.sprite.Draw(finalTarg, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), Color.White);
               SpriteTools.End();


               SpriteTools.BeginAlpha();

               //draw the characters atop the last effect at lowest z
               for (int i = 4; i < Game1.character.Length; i++)
               {
                   // Only characters from index 4 on that exist and are flagged boss, miniboss or
                   // doll are redrawn above the composite.
                   if (Game1.character[i].exists && (Game1.character[i].boss || Game1.character[i].miniboss||Game1.character[i].doll))
                   {
                       Vector3 oldLoc = Game1.character[i].loc;
                       
                       // Eight copies offset 6 units at 45° steps are drawn with 0 as the
                       // argument, then one at the true location with 1. loc is reset before each
                       // offset so offsets do not accumulate, and it is restored so the character
                       // ends where it was.
                       for (int j = 0; j < 8; j++)
                       {
                           Game1.character[i].loc = oldLoc;
                           Game1.character[i].loc += new Vector3((float)Math.Cos(j * Math.PI / 4f), (float)Math.Sin(j * Math.PI / 4f), 0) * 6f;

                           Game1.character[i].Draw(0f);
                       }
                       Game1.character[i].loc = oldLoc;
                       Game1.character[i].Draw(1f);

                   }
               }

               // A second toast map pass with true, rebased the same way, lands above the
               // characters.
               origSc = MapEdit.ScrollManager.scroll;
               
                MapEdit.ScrollManager.scroll = (MapEdit.ScrollManager.scroll - loc) + new Vector2(640, 360);
                toastMap.Draw(Game1.textures, true);
                MapEdit.ScrollManager.scroll = origSc;

                // White overlay for the first 0.2 s with opacity (frame - 2.8) * 4, from 0.8 at
                // frame 3 down to 0 at 2.8.
                if (frame > 3f-0.2f)
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),new Color( 1f,1f,1f,(frame - (3f - 0.2f)) * 4f));
                }

                SpriteTools.End();
            }

        }

        public void Update()
        {
            // Each Update call with frame at or below 0 sets the boss-toast mode's frame to 8.
            frame -= Game1.frameTime;

            toastMgr.toasts[toastStr].Update();

            if (frame <= 0f)
            {
                Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_BOSSTOAST].frame = 8f;
            }

        }

        public bool IsActive()
        {
            return frame > 0f;
        }

        /// <summary>
        /// Clears grayBackTarg to transparent black and copies mainTarg into it at screen size.
        /// grayBackTarg remains the bound render target afterwards.
        /// </summary>
        internal void Prepare(GraphicsDevice gd,RenderTarget2D mainTarg)
        {
            gd.SetRenderTarget(grayBackTarg);
            gd.Clear(new Color(0f, 0f, 0f, 0f));
            SpriteTools.BeginAlpha();
            SpriteTools.sprite.Draw(mainTarg, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), Color.White);
            SpriteTools.End();
            needsShot = false;
            isPrepared = true;
        }
    }
}
