/*
 * Shows a full-screen upsell menu page: a black cover, a slideshow of seven pictures loaded on a
 * background thread, a title, and a row of messages that scrolls left and wraps around.
 * SelectedDraw starts ThreadedLoad the first time it runs with nothing loaded. SelectedUpdate
 * advances the slideshow clock, fades the pictures in once isLoaded is set and scrolls the text.
 * Unload frees the pictures so a later draw loads them again, and it shares the Content lock with
 * the loader thread. Init must be called before the first draw, because the loader locks and loads
 * through Content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Text;
using System.Threading;
using CharlieWin.xdktools;
using CharlieWin.sfx;
using CharlieWin.text;
using CharlieWin.netplay;

namespace CharlieWin.menu.levels
{
    public class Upsell : MenuLevel
    {
		/// <summary>
		/// Number of pictures in the slideshow, loaded as gfx/upsell/upsell1 through upsell7; frame
		/// indexes wrap modulo this count.
		/// </summary>
		private const int TOTAL_IMAGES = 7;

        float vFrame;
        public bool transOut;
        public bool quitOut;
        /// <summary>
        /// Messages drawn in one scrolling row at scale 0.7; messageLoc holds the current x
        /// position of each, by the same index.
        /// </summary>
        StringBuilder[] message = { new StringBuilder(CharlieText.upsell1),
                                    new StringBuilder(CharlieText.upsell2),
                                    new StringBuilder(CharlieText.upsell3),
                                    new StringBuilder(CharlieText.upsell4),
                                    new StringBuilder(CharlieText.upsell5),
                                    new StringBuilder(CharlieText.upsell6)};
        ContentManager Content;
        Texture2D[] image;
        /// <summary>
        /// Slideshow clock, advanced by Game1.realTime each update and never reset; each picture
        /// holds for 3 units of it.
        /// </summary>
        float prog = 0f;
        /// <summary>
        /// isLoaded and isLoading are written by both the loader thread and the menu code; while
        /// either is true, SelectedDraw starts no new loader.
        /// </summary>
        bool isLoaded = false;
        bool isLoading = false;
        /// <summary>
        /// Fade-in factor for the slideshow, reset to 0 by the loader and raised toward 1 in
        /// SelectedUpdate once loading has finished.
        /// </summary>
        float loadAlpha = 0f;

        float[] messageLoc;
        
        public Upsell()
            : base()
        {
            item = new MenuItem[] {
                new MenuItem(0, "")};
            title = new StringBuilder(CharlieText.unlockthefullgame);
            off = new Vector2(-50, 150);

            this.image = new Texture2D[TOTAL_IMAGES];
            this.messageLoc = new float[message.Length];
            
            // Lays the messages end to end from x = 0: each starts where the previous one's width
            // at scale 0.7 ends, so widths 200 and 300 give positions 0, 200 and 500.
            for (int i = 1; i < messageLoc.Length; i++)
            {
                this.messageLoc[i] = this.messageLoc[i - 1] + CharlieWin.text.Text.GetStringSpace(message[i - 1],0.7f);
            }
            this.hijackDraw = true;
        }

        public void Init(GameServiceContainer gameServiceContainer)
        {
            // A separate content manager lets the slideshow pictures be unloaded on their own
            // without unloading other content.
            this.Content = new ContentManager(gameServiceContainer, "Content");
        }

        public override void SelectedDraw(float alpha)
        {
            // Black cover over the whole screen at the menu's alpha, drawn first so everything
            // after it sits on top.
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0, 0, 0, alpha));

            if (!this.isLoaded && !this.isLoading)
            {
                this.isLoading = true;
                Thread thread = new Thread(new ThreadStart(this.ThreadedLoad));
                thread.Start();
            }            

            if (this.isLoaded)
            {
                // Each picture lasts 3 units of prog; frame picks the picture and transition is
                // the 0..1 fraction through its period. For prog = 11.7, frame = 3 and transition
                // = 0.9.
                int frame = (int)(prog / 3);
                float transition = (prog - frame * 3) / 3;
                SpriteTools.sprite.Draw(image[frame%TOTAL_IMAGES], new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, alpha * this.loadAlpha));
                // In the last quarter of each period the next picture fades in over the current
                // one, its alpha rising from 0 to 1; at transition 0.9 it is (0.9 - 0.75) * 4 =
                // 0.6.
                if (transition > 3 / 4f)
                {
                    SpriteTools.sprite.Draw(image[(frame+1)%TOTAL_IMAGES], new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, (transition-3/4f)*4*alpha * this.loadAlpha));
                }
            }
            // Draws sprite 77 as wide bands at y 100, at y 150 and 120 above the bottom edge, at
            // 60% of the menu alpha.
            Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X/2, 100),77, new Vector2(16, 1), 0, 0, 0, 0, alpha * 0.6f);
            Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X/2, 150), 77, new Vector2(16, 1), 0, 0, 0, 0, alpha * 0.6f);
            Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(MapEdit.ScrollManager.screenSize.X/2, MapEdit.ScrollManager.screenSize.Y - 120), 77, new Vector2(16, 1), 0, 0, 0, 0, alpha * 0.6f);
            DrawTitle(MapEdit.ScrollManager.screenSize.X/2);
            float spacing = 0;
            for (int i = 0; i < message.Length; i++)
            {
                spacing+=CharlieWin.text.Text.GetStringSpace(message[i],0.7f);
            }
            for (int i = 0; i < message.Length; i++)
            {
                CharlieWin.text.Text.DrawText(message[i], new Vector2(this.messageLoc[i], 150), new Color(1f, 1f, 1f, alpha), 0.7f, 0);
                // Sprite 157 follows each message, placed by the message's width measured at scale
                // 0.63 rather than the 0.7 it is drawn at.
                Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(this.messageLoc[i] + CharlieWin.text.Text.GetStringSpace(this.message[i], 0.63f), 150), 157, new Vector2(1, 1)*0.25f, 0, 1, 1, 1, 1);
            }
            base.SelectedDraw(alpha);
        }

        private void ThreadedLoad()
        {
            // Runs on the worker thread started by SelectedDraw.
            this.loadAlpha = 0f;
            for (int i = 0; i < TOTAL_IMAGES; i++)
            {
                // Each load holds the Content lock, so Unload cannot unload the manager in the
                // middle of a load.
                lock (this.Content)
                {
                    image[i] = Content.Load<Texture2D>("gfx/upsell/upsell" + (i + 1).ToString());
                }
            }
            isLoaded = true;
            isLoading = false;
            // If the menu's current level is no longer 9 when loading ends, the pictures are
            // released at once and isLoaded is cleared, so the next draw starts a fresh load.
            if (Game1.menu.curLev != 9)
            {
                lock (Content)
                {
                    Content.Unload();
                    isLoaded = false;
                }
            }
        }

        public override void SelectedUpdate()
        {
            prog += Game1.realTime;
            // The fade-in gains Game1.frameTime each update and is clamped at 1.
            if (this.isLoaded && this.loadAlpha < 1f)
            {
                this.loadAlpha += Game1.frameTime;
                if (this.loadAlpha > 1f)
                {
                    this.loadAlpha = 1f;
                }
            }
            for (int i = 0; i < messageLoc.Length; i++)
            {
                // Every message moves left by 50 times frameTime per update.
                messageLoc[i] -= Game1.frameTime*50;
                // Once a message is fully past the left edge, it is moved to just after the
                // message before it in the cycle, so the row repeats; with six messages, message 0
                // follows message 5 because (0 + 6 - 1) % 6 = 5.
                if (messageLoc[i] < -CharlieWin.text.Text.GetStringSpace(message[i],0.7f))
                {
                    messageLoc[i] = messageLoc[(i + messageLoc.Length-1) % messageLoc.Length] + CharlieWin.text.Text.GetStringSpace(message[(i + messageLoc.Length - 1) % messageLoc.Length],0.7f);
                }
            }
            // When the trial check reports false, quitOut is cleared and the menu leaves this
            // page: goal transition 3 during play, otherwise level transition 4. This repeats on
            // every update while the check stays false.
            if (!GuideStuff.GetTrial())
            {
                quitOut = false;
                if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
                    Game1.menu.DoGoalTrans(3);
                else
                    Game1.menu.DoLevelTrans(4);
            }
            base.SelectedUpdate();
        }

        public override void Select(int o)
        {
            // Does nothing while the guide is showing; base.Select still runs either way.
            if (GuideStuff.GuideNotVisible())
            {
                try
                {
                    Microsoft.Xna.Framework.GamerServices.SignedInGamer s = GuideStuff.GetSignedInGamerAtIndex(o);
                    // With no signed-in gamer at index o, only the sign-in message is shown.
                    if (s == null)
                    {
                        Game1.menu.messageMgr.AddMsg(CharlieText.sorry, new string[] { CharlieText.must_be_signed_in_xbl_1, CharlieText.must_be_signed_in_xbl_2});
                    }
                    else
                    {
                        try
                        {
                            // Turns off simulated trial mode; if this throws, the same sign-in
                            // message is shown instead.
                            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false;
                        }
                        catch
                        {
                            Game1.menu.messageMgr.AddMsg(CharlieText.sorry, new string[] { CharlieText.must_be_signed_in_xbl_1, CharlieText.must_be_signed_in_xbl_2});
                        }
                    }
                }
                catch (Exception)
                { }
            }
            base.Select(o);
        }

        public override void DrawBottomRightButtons()
        {
            BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.UnlockFullGame, 2);
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Cancel, 0);
        }

        public void Unload()
        {
            // Unloads only after loading has finished; while a load is still running isLoaded is
            // false, so the loader's own level check decides whether to unload.
            if (this.isLoaded)
            {
                lock (this.Content)
                {
                    this.Content.Unload();
                    this.isLoaded = false;
                    this.isLoading = false;
                }
            }
        }

        public override void Cancel(int o)
        {
            // During play, transOut picks goal transition 2 over level transition 0; outside play,
            // quitOut picks goal transition 0 over level transition 4.
            if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
            {
                if (this.transOut)
                {
                    Game1.menu.DoGoalTrans(2);
                }
                else
                    Game1.menu.DoLevelTrans(0);
            }
            else
            {
                if (this.quitOut)
                    Game1.menu.DoGoalTrans(0);
                else
                    Game1.menu.DoLevelTrans(4);
            }
            base.Cancel(o);
        }
    }
}
