/*
 * Keeps a queue of modal on-screen messages. Callers push a title and body lines, and every
 * message whose alpha is above zero is drawn, but only the head of the list is updated, reads
 * input and gets removed. Each frame Update fades the shared backdrop in and advances the head's
 * own fade. Depending on the head's canRetryStorage and checkForDisconnect codes, it also watches
 * sign-in and storage state, rewrites its text, or maps local players' button presses to storage,
 * achievement and purchase actions. A message closes by clearing its active flag, fading to zero
 * alpha and being removed, and the next one is then promoted with a short spinner delay. Msg holds
 * the per-message state and draws either a spinner or its text and button prompts, using the
 * rotation that the manager keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.xdktools;
using CharlieWin.text;
using MapEdit;
using Microsoft.Xna.Framework.GamerServices;
using System.Text;

namespace CharlieWin.menu.msgs
{
    public class MessageMgr
    {
        /// <summary>
        /// Ordered queue. Index 0 is the only entry that is updated, takes input and can be
        /// removed; later entries wait at alpha 0 until they reach the head.
        /// </summary>
        List<Msg> messageList;

        /// <summary>
        /// Backdrop opacity for the dimming rectangle and background sprites in Draw. It rises by
        /// frameTime*10 while any message exists, and while the last message is closing it copies
        /// that message's alpha so the dimming fades out with it.
        /// </summary>
        float alpha;

        /// <summary>
        /// Spinner angle in radians, read by Msg.Draw. Update advances it by real time and wraps it
        /// just under 2π so it stays small.
        /// </summary>
        public float rotation;

        public MessageMgr()
        {
            // create list of messages
            messageList = new List<Msg>();
        }

        /// <summary>
        /// The shorter overloads all forward to the full AddMsg, filling in no clearing, not weak,
        /// no disconnect check (0), no retry mode (0) and altControl -1.
        /// </summary>
        public void AddMsg(string title, string[] msg)
        {
            AddMsg(title, msg, false, false, 0, 0, -1);
        }

        public void AddMsg(string title, string[] msg, bool clear, bool weak)
        {
            AddMsg(title, msg, clear, weak, 0, 0, -1);
        }

        public void AddMsg(string title, string[] msg, bool clear, bool weak, int checkForDisconnect)
        {
            AddMsg(title, msg, clear, weak, checkForDisconnect, 0, -1);
        }

        public void AddMsg(string title, string[] msg, bool clear, bool weak, int checkForDisconnect, int canRetryStorage)
        {
            AddMsg(title, msg, clear, weak, checkForDisconnect, canRetryStorage, -1);
        }

        /// <summary>
        /// Add a new message to the manager
        /// </summary>
        /// <param name="title">The title of the message (giant text)</param>
        /// <param name="msg">The body of the message (smaller)</param>
        /// <param name="clear">Should this message be cleared?</param>
        /// <param name="weak">This message is weak, so if theres another, this is automatically cleared</param>
        public void AddMsg(string title, string[] msg, bool clear, bool weak, int checkForDisconnect, int canRetryStorage, int altControl)
        {
            // Clearing drops every queued message, including the one on screen, so the new message
            // lands in an empty list and becomes the active head.
            if (clear == true)
            {
                messageList.Clear();
            }

            // The game is paused when gameState is 2 and not already paused. This happens before
            // the duplicate check below, so it runs even when the message is then discarded.
            if (GameStateManager.gameState == 2 && !GameStateManager.pause)
            {
                GameStateManager.Pause(-1, false);
            }

            // create a new message and add to list
            Msg newMsg = new Msg();
            newMsg.title = new StringBuilder(title);
            newMsg.message = new StringBuilder[msg.Length];
            if (weak == true)
            {
                newMsg.weak = true;
            }
            newMsg.checkForDisconnect = checkForDisconnect;
            newMsg.canRetryStorage = canRetryStorage;
            // An initFrame of 2 keeps the spinner up and input blocked until Update has subtracted
            // 2 worth of Game1.realTime from it.
            newMsg.initFrame = 2f;
            newMsg.autoTimeOut = 0;
            newMsg.altControllerControl = altControl;

            // Each body string is wrapped in its own StringBuilder. An empty msg array gives a
            // message with a title and no body lines.
            for (int i = 0; i < msg.Length; i++)
            {
                newMsg.message[i] = new StringBuilder(msg[i]);
            }


            // Only a message added to an empty list starts active. Any other message stays
            // inactive at alpha 0 until Update promotes it. The duplicate check compares titles
            // with the head only: a second "Sorry" is dropped while "Sorry" is on screen, but a
            // repeated title further back in the queue, or the same title with different body text
            // behind another head, is still added.
            if (messageList.Count <= 0)
            {
                newMsg.active = true;

            }
            else if (messageList[0].title.ToString() == title)
            {
                // so we won't add identical messages...
                return;
            }

            messageList.Add(newMsg);

            // The sound plays only for messages actually queued, because the duplicate case
            // returns before reaching this line.
            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "sword1");
        }

        /// <summary>
        /// Check to see if we should update the message managers.
        /// </summary>
        public bool GetActive()
        {
            // Reports whether the manager has anything to show. In gameState 3 it returns false
            // even with queued messages, which matches Update doing nothing in that state.
            int gameState = GameStateManager.gameState;

            if (gameState == 3)
            {
                return false;
            }

            if (messageList.Count > 0)
            {
                return true;
            }
            return false;
        }

        public void Update()
        {
            int gameState = GameStateManager.gameState;

            // In gameState 3 nothing advances: no fades, timers, input or removal. Messages wait
            // until the state changes.
            if (gameState == 3)
            {
                return;
            }

            if (messageList.Count > 0)
            {
                // spin messages
                rotation += Game1.realTime;
                // Wrapping subtracts rather than resets, so for example 6.30 becomes 0.02 and the
                // spin stays continuous.
                if (rotation > 6.28f)
                {
                    rotation -= 6.28f;
                }

                if (alpha < 1)
                {
                    // No clamp is applied, so the backdrop alpha can step slightly past 1 (0.95
                    // plus a 0.016 frameTime gives 1.11).
                    alpha += Game1.frameTime * 10;
                }

                // update current message
                messageList[0].Update();
                messageList[0].autoTimeOut += Game1.realTime;

                // A weak head gives way as soon as anything else is queued. Zeroing its alpha with
                // active false sends it straight into the removal branch below in this same frame,
                // so the next message is promoted at once.
                if (messageList[0].weak
                    && messageList.Count > 1)
                {
                    messageList[0].active = false;
                    messageList[0].alpha = 0;
                }

                // initFrame counts down in real time. Once it is at or below zero, Msg.Draw shows
                // the text instead of the spinner and the input block below can run.
                if (messageList[0].initFrame > 0)
                {
                    messageList[0].initFrame -= Game1.realTime;
                }

                // A sign-in prompt closes itself once the main player's slot has a signed-in
                // gamer, so signing in through the Guide dismisses it without a button press. The
                // mainPlayerIndex > -1 test keeps the lookup off an unset index.
                if (messageList[0].canRetryStorage == Msg.RETRY_SIGN_IN
                    && Game1.mainPlayerIndex > -1
                    && GuideStuff.GetSignedInGamerAtIndex(Game1.mainPlayerIndex) != null)
                {
                    messageList[0].active = false;
                }

                // In end-level storage retry mode, once gameState is 0 and the menu's curLev is 8,
                // each local player allowed to dismiss error messages has their store reset, and
                // the message closes without input.
                if (messageList[0].canRetryStorage == Msg.RETRY_STORAGE_ENDLEVEL
                    && GameStateManager.gameState == 0
                    && Game1.menu.curLev == 8)
                {
                    // needs another endlevel
                    for (int p = 0; p < 4; p++)
                    {
                        Player player = Game1.player.GetLocalPlayer(p);

                        if (player.GetCanDismissErrorMessages() == true)
                        {
                            player.store.Reset();
                        }
                    }

                    messageList[0].active = false;
                }

                // Only local players allowed to dismiss error messages are examined, and slots
                // with no signed-in gamer are skipped. When an examined gamer is signed in but not
                // to Live, the head's title and body are replaced with the offline text for its
                // check code.
                if (messageList[0].checkForDisconnect > 0)
                {
                    for (int p = 0; p < 4; p++)
                    {
                        Player player = Game1.player.GetLocalPlayer(p);

                        if (player.GetCanDismissErrorMessages() == false)
                        {
                            continue;
                        }

                        // get signed in gamer
                        SignedInGamer check = GuideStuff.GetSignedInGamerAtIndex(p);

                        if (check != null)
                        {
                            if (check.IsSignedInToLive == false)
                            {
                                // not signed in to live

                                // edit message
                                switch (messageList[0].checkForDisconnect)
                                {
                                    case Msg.CHECK_FOR_DISCONNECT_GAME_ENDED:
                                        messageList[0].title = new StringBuilder(CharlieText.gameended);
                                        messageList[0].message = new StringBuilder[4] {
                                            new StringBuilder(CharlieText.disconnectedfromxboxlive),
                                            new StringBuilder(""),
                                            new StringBuilder(CharlieText.returning_to_main_1),
                                            new StringBuilder(CharlieText.returning_to_main_2),
                                        };
                                        break;
                                    case Msg.CHECK_FOR_DISCONNECT_GAMERCARD:
                                        messageList[0].title = new StringBuilder(CharlieText.cant_view_gamercard);
                                        messageList[0].message = new StringBuilder[4] {
                                            new StringBuilder(CharlieText.disconnectedfromxboxlive),
                                            new StringBuilder(""),
                                            new StringBuilder(CharlieText.must_be_signed_in_xbl_1),
                                            new StringBuilder(CharlieText.must_be_signed_in_xbl_2),
                                        };
                                        break;
                                    case Msg.CHECK_FOR_DISCONNECT_CANTCREATE:
                                        messageList[0].title = new StringBuilder(CharlieText.canthostgame);
                                        messageList[0].message = new StringBuilder[5] {
                                            new StringBuilder(CharlieText.checkxboxlive1),
                                            new StringBuilder(CharlieText.checkxboxlive2),
                                            new StringBuilder(""),
                                            new StringBuilder(CharlieText.returning_to_main_1),
                                            new StringBuilder(CharlieText.returning_to_main_2),
                                        };
                                        break;
                                }

                                // stop doing this
                                messageList[0].checkForDisconnect = Msg.CHECK_FOR_DISCONNECT_NONE;
                            }
                        }
                    }
                }

                // Input is read only when the head is active, fully faded in and past its spinner
                // delay. An inactive head is fading out through Msg.Update and is removed once its
                // alpha reaches zero.
                if (messageList[0].active == true
                    && messageList[0].alpha >= 1)
                {
                    if (messageList[0].initFrame <= 0)
                    {
                        // check for key/button presses
                        for (int p = 0; p < 4; p++)
                        {
                            Player player = Game1.player.GetLocalPlayer(p);

                            if (player.GetCanDismissErrorMessages() == false)
                            {
                                continue;
                            }

                            // Sign-in mode: A opens the Guide sign-in panel (one pane, not
                            // online-only) unless the Guide is already showing, and leaves this
                            // message up so the auto-close check above can dismiss it. Back
                            // cancels.
                            if (messageList[0].canRetryStorage == Msg.RETRY_SIGN_IN)
                            {
                                if (player.keyA == true)
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowSignIn(1, false);
                                    }
                                }
                                else if (player.keyBack == true)
                                {
                                    messageList[0].active = false;
                                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                }
                            }
                            else if (messageList[0].canRetryStorage > 0)
                            {
                                // Upsell mode: Back closes. The unlock key runs the purchase path
                                // only while the Guide is hidden, and it does not close the
                                // upsell. Any "sorry" message it raises is queued behind it
                                // through Game1.menu.messageMgr.
                                if (messageList[0].canRetryStorage == Msg.RETRY_UPSELL_ACHIEVOS)
                                {
                                    // can retry achievements unlock
                                    if (player.keyBack == true)
                                    {
                                        // cancel
                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                    }
                                    else if (player.keyUnlock == true)
                                    {
                                        // purchase
                                        int pIndex = player.ID;

                                        // Checking the gamer first separates three outcomes: no
                                        // signed-in gamer, a gamer allowed to purchase content,
                                        // and a gamer without that privilege. Each failure case
                                        // queues its own explanation.
                                        if (GuideStuff.GuideNotVisible())
                                        {
                                            SignedInGamer gamer = GuideStuff.GetSignedInGamerAtIndex(pIndex);
                                            if (gamer == null)
                                            {
                                                // sign-in
                                                Game1.menu.messageMgr.AddMsg(CharlieText.sorry, new string[2]
                                                { CharlieText.must_be_signed_in_xbl_1, CharlieText.must_be_signed_in_xbl_2 });
                                            }
                                            else if (gamer.Privileges.AllowPurchaseContent)
                                            {
                                                // Turning off simulated trial mode is tried inside a
                                                // try block. If it throws, the sign-in explanation
                                                // is queued instead.
                                                try
                                                {
                                                    // turn off trial mode alright
                                                    Guide.SimulateTrialMode = false;
                                                }
                                                catch (Exception)
                                                {
                                                    Game1.menu.messageMgr.AddMsg(CharlieText.sorry, new string[2]
                                                    { CharlieText.must_be_signed_in_xbl_1, CharlieText.must_be_signed_in_xbl_2 });
                                                }
                                            }
                                            else
                                            {
                                                // cant purchase content
                                                Game1.menu.messageMgr.AddMsg(CharlieText.sorry, new string[3]
                                                { CharlieText.must_be_signed_in_feature_1, CharlieText.must_be_signed_in_feature_2, CharlieText.must_be_signed_in_feature_3 });
                                            }
                                        }
                                    }
                                }
                                else if (messageList[0].canRetryStorage == Msg.RETRY_ACHIEVOS)
                                {

                                    // can retry unlocking these achievements
                                    if (player.keyBack == true)
                                    {
                                        // cancel
                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                    }
                                    else if (player.keyY == true)
                                    {
                                        // retry
                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                        Game1.player.RetryAllAchievements(); // retry all achievements
                                    }
                                }
                                else if (messageList[0].canRetryStorage == Msg.RETRY_STORAGE_ENDLEVEL)
                                {
                                    // can retry storage load
                                    if (player.keyA == true)
                                    {
                                    }
                                    else if (player.keyBack == true)
                                    {
                                        // cancel, continue with nothing loaded
                                        player.store.Abandon();

                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                    }
                                    else if (player.keyY == true)
                                    {
                                        // confirm storage device change and retry
                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                        player.store.GetDevice(false);
                                    }
                                }
                                else if (messageList[0].canRetryStorage == Msg.RETRY_STORAGE_CONFIRM_REWRITE)
                                {
                                    // can retry storage load
                                    if (player.keyA == true)
                                    {
                                        // confirm rewrite
                                        player.store.Confirm();

                                        // overwrite!
                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                    }
                                    else if (player.keyBack == true)
                                    {
                                        // cancel rewrite
                                        player.store.NoConfirm();

                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                    }
                                }
                                else if (messageList[0].canRetryStorage == Msg.RETRY_STORAGE_WRITE)
                                {
                                    // canot load, but needs writing to see if device can be written
                                    if (player.keyA == true)
                                    {
                                        // try a write
                                        messageList[0].active = false;
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                        Game1.player.WritePlayers();
                                    }
                                }
                            }
                            else
                            {
                                // A plain message closes on A. The close takes effect as a
                                // fade-out over the following frames, not as an immediate removal.
                                if (player.keyA == true)
                                {
                                    messageList[0].active = false;
                                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "block");
                                }
                                else if (melvelinPort.IsUserConnected(p))
                                {
                                    if (melvelinPort.GetInputDigital(p, melvelinPort.InputAction.JumpAccept) == true)
                                    {
                                        messageList[0].active = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (messageList[0].alpha <= 0)
                {
                    // remove if inactive
                    messageList.Remove(messageList[0]);

                    if (messageList.Count > 0)
                    {
                        messageList[0].active = true;

                        messageList[0].initFrame = 0.1f;
                    }
                }
            }

            // With several messages queued, the backdrop stays up between them. Only when the last
            // one is closing does the backdrop copy its alpha and fade out alongside it.
            if (messageList.Count == 1
                && !messageList[0].active)
            {
                alpha = messageList[0].alpha;
            }
        }

        /// <summary>
        /// When messages exist, Draw covers the screen in black at 90% of the backdrop alpha and
        /// adds two centred background sprites at one-eighth alpha. It then draws every message
        /// with positive alpha in queue order. With an empty queue nothing is drawn.
        /// </summary>
        public void Draw()
        {
            if (messageList.Count > 0)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0, 0, 0, alpha * 0.9f));
                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.screenSize / 2, 14, new Vector2(1, 1) * 4.5f, 0, 0, 0, 0, alpha * 0.125f);
                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.screenSize / 2, 157, new Vector2(1, 1) * 3f, 0, 1, 1, 1, alpha * 0.125f);

                for (int m = 0; m < messageList.Count; m++)
                {
                    if (messageList[m].alpha > 0)
                    {
                        messageList[m].Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Raises the head's spinner delay to at least 0.5 and never lowers it: 0.2 becomes 0.5,
        /// while 1.5 is left alone. Input stays blocked for at least that long.
        /// </summary>
        internal void ResetFrame()
        {
            if (messageList.Count > 0
                && messageList[0].initFrame < 0.5f)
            {
                messageList[0].initFrame = 0.5f;
            }
        }

        /// <summary>
        /// Drops every message at once with no fade-out. The backdrop alpha keeps its current value
        /// and is picked up from there by the next message.
        /// </summary>
        internal void Kill()
        {
            messageList.Clear();
        }
    }

    /// <summary>
    /// Per-message state. canRetryStorage picks the input handling in MessageMgr.Update and the
    /// button prompts in Draw, and checkForDisconnect picks which offline text replaces the
    /// message.
    /// </summary>
    public class Msg
    {
        /// <summary>
        /// MessageMgr.Update treats any value above 0 here as a retry mode, and 0 as a plain
        /// message closed with A.
        /// </summary>
        public const int RETRY_STORAGE_NONE = 0;        // no retry if storage fails
        public const int RETRY_STORAGE_ENDLEVEL = 1;    // retry because endlevel before initial storage load
        public const int RETRY_STORAGE_CONFIRM_REWRITE = 2; // retry because attempting overwrite error
        public const int RETRY_STORAGE_WRITE = 3;       // initial load - need to try a write (trial mode)
        public const int RETRY_ACHIEVOS = 4;            // retry because of achievement write error
        public const int RETRY_SIGN_IN = 5;             // retry because of achievement write error due to sign-in
        public const int RETRY_UPSELL_ACHIEVOS = 6;     // retry because of achievement upsell

        /// <summary>
        /// Any nonzero value makes MessageMgr.Update watch the local players' Live sign-in. The
        /// value is set back to NONE after the text has been rewritten.
        /// </summary>
        public const int CHECK_FOR_DISCONNECT_NONE = 0;         // dont check
        public const int CHECK_FOR_DISCONNECT_GAME_ENDED = 1;   // check for xbl
        public const int CHECK_FOR_DISCONNECT_CANTCREATE = 2;   // check for xbl
        public const int CHECK_FOR_DISCONNECT_GAMERCARD = 3;   // check for xbl

        public StringBuilder title;
        public StringBuilder[] message;
        /// <summary>
        /// Fade level, starting at 0. A full fade in or out needs frameTime to sum to about 0.1.
        /// </summary>
        public float alpha;
        /// <summary>
        /// Clearing this flag is how every handler closes a message. The manager then lets it fade
        /// out and removes it once alpha reaches zero.
        /// </summary>
        public bool active;
        /// <summary>
        /// Set by AddMsg. While such a message is the head, it is dropped as soon as another
        /// message is queued.
        /// </summary>
        public bool weak;
        public int canRetryStorage;

        public int checkForDisconnect;

        public int altControllerControl = -1;

        /// <summary>
        /// while positive, a spinner is shown instead of the message
        /// </summary>
        public float initFrame;

        /// <summary>
        /// time to automatically go back without feedback
        /// </summary>
        public float autoTimeOut;

        /// <summary>
        /// Moves alpha toward 1 while active and toward 0 otherwise, by frameTime*10 per call, with
        /// no clamping. A step can overshoot (0.95 to 1.11, or 0.05 to -0.05), which is why the
        /// manager tests &gt;= 1 and &lt;= 0.
        /// </summary>
        public void Update()
        {
            if (active == true)
            {
                if (alpha < 1)
                {
                    alpha += Game1.frameTime * 10;
                }
            }
            else if (alpha > 0)
            {
                alpha -= Game1.frameTime * 10;
            }
        }

        /// <summary>
        /// While initFrame is positive, two centred sprites spin at the manager's shared rotation.
        /// Otherwise the title is drawn at 27% of screen height, and body lines start at 41% and
        /// are spaced 34 pixels apart, so line index 2 sits at 0.41*height + 68.
        /// </summary>
        public void Draw()
        {
            if (initFrame > 0)
            {
                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.screenSize / 2, 14, new Vector2(1, 1) * 0.9f, Game1.menu.messageMgr.rotation, 0, 0, 0, alpha);
                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.screenSize / 2, 1, new Vector2(1, 1) * 0.6f, Game1.menu.messageMgr.rotation, 1, 1, 1, alpha);
            }
            else
            {
                DrawQuadrants(SpriteTools.sprite);

                Text.DrawText(title, new Vector2(ScrollManager.screenSize.X / 2, ScrollManager.screenSize.Y * 0.27f), new Color(1, 0.9f, 0.8f, alpha), 1, 1);

                for (int l = 0; l < message.Length; l++)
                {
                    Text.DrawText(message[l], new Vector2(ScrollManager.screenSize.X / 2, ScrollManager.screenSize.Y * 0.41f + l * 34), new Color(1, 1, 1, alpha), 0.75f,
                        1);
                }

                // Button prompts appear only once the message is fully faded in, the same
                // condition MessageMgr.Update needs before it reads input.
                if (alpha >= 1)
                {
                    // Each retry mode gets its own prompt set. NONE and STORAGE_WRITE share a
                    // single A/Close prompt, and a code outside 0 to 6 shows no prompt at all.
                    switch (canRetryStorage)
                    {
                        case Msg.RETRY_UPSELL_ACHIEVOS:
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2, 1);
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Close, 0, 1);
                            break;
                        case Msg.RETRY_ACHIEVOS:
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Close, 1, 1);
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.Y, BottomRightMessage.Msg.Retry, 0, 1);
                            break;
                        case Msg.RETRY_STORAGE_CONFIRM_REWRITE:
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Cancel, 1, 1);
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 0, 1);
                            break;
                        case Msg.RETRY_STORAGE_ENDLEVEL:
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.ContinueWithoutSaving, 0, 1);
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.Y, BottomRightMessage.Msg.SelectStorageDevice, 1, 1);
                            break;
                        case Msg.RETRY_STORAGE_NONE:
                        case Msg.RETRY_STORAGE_WRITE:
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Close, 0, 1);
                            break;
                        case Msg.RETRY_SIGN_IN:
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Cancel, 1, 1);
                            BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.SignIn, 0, 1);
                            break;
                    }
                }
            }
        }


        void DrawQuadrants(SpriteBatch sprite)
        {
        }
    }
}
