/*
 * Runs the tutorial hint bubbles shown above one player's character: a low-health heal prompt,
 * inventory, level-up, email, team-up and revive hints, plus a flashing bomb marker. The Show, Set
 * and reminder paths arm hints, and the Click and Kill methods dismiss them. Update must run each
 * frame to advance every countdown and its 0-to-1 pop-in value. Draw then renders the bomb marker
 * and at most one other bubble. Inventory, level-up and email hints wait for a quiet period
 * tracked by clearFrame and start in that order, and finding a healing item at low health clears
 * the inventory and level-up timers.
 */
using CharlieWin.character;
using CharlieWin.debug;
using CharlieWin.food;
using CharlieWin.map;
using FoodEdit.food;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Text;

namespace CharlieWin.player
{
    /// <summary>
    /// Holds hint state for the Player passed to the constructor; every timer below is in seconds
    /// of Game1.frameTime.
    /// </summary>
    public class PlayerTut
    {
        private Player p;

        private StringBuilder healString;
        private StringBuilder invString;
        private StringBuilder levupString;
        private StringBuilder defibString;

        /// <summary>
        /// Seconds until the inventory is scanned again for a healing item; UpdateHealVis resets it
        /// to 1 after each scan and HealClick zeros it.
        /// </summary>
        private float healCheckFrame;

        /// <summary>
        /// Result of the last heal scan; it keeps its value between scans unless an animation or
        /// failed condition clears it.
        /// </summary>
        private bool healVis;
        private float healVisFrame;
        /// <summary>
        /// Countdown armed at 10.5: above 10 the hint is waiting its turn, between 0 and 10 it is
        /// visible, at or below 0 it is off. levUpVis and emailVis follow the same scheme.
        /// </summary>
        private float invVis;
        /// <summary>
        /// Pop-in amount from 0 to 1 that sizes the bubble; icons appear only past 0.99. The other
        /// *VisFrame fields work the same way.
        /// </summary>
        private float invVisFrame;
        private float levUpVis;
        private float levUpVisFrame;
        private float emailVis;
        private float emailVisFrame;
        private float teamupVis;
        private float teamupVisFrame;
        /// <summary>
        /// Seconds with no living enemy, open menu, battle restriction or level transition; it
        /// stops growing once it reaches 1, and 0 means a blocker was seen this frame.
        /// </summary>
        private float clearFrame;
        /// <summary>
        /// Seconds of clear time with unspent level-up points while the hint is off; past 30 it
        /// re-arms the hint. emailReminder does the same for unread mail.
        /// </summary>
        private float levUpReminder;
        private float emailReminder;
        /// <summary>
        /// Revive bubble size from 0 to 1, used directly as its pop-in value.
        /// </summary>
        private float reviveVis;
        /// <summary>
        /// Phase looping from 0 to 1 once a second while the revive prompt applies; drives the glow
        /// and particle sweep.
        /// </summary>
        private float reviveVisFrame;

        /// <summary>
        /// Seconds left on the bomb warning; SetBomb sets it to 2.
        /// </summary>
        private float bombVis;
        private float bombVisFrame;
        /// <summary>
        /// World position the bomb marker is projected from; held fixed until the warning runs out.
        /// </summary>
        private Vector3 bombLoc;

        public PlayerTut(Player p)
        {
            this.p = p;
            healString = new StringBuilder(CharlieText.heal);
            invString = new StringBuilder(CharlieText.inventory);
            levupString = new StringBuilder(CharlieText.levelUp);
            defibString = new StringBuilder(CharlieText.defib);
        }

        /// <summary>
        /// Forces the heal scan to run on the next UpdateHealVis instead of waiting out the
        /// one-second interval.
        /// </summary>
        public void HealClick()
        {
            healCheckFrame = 0;
        }

        /// <summary>
        /// Arms only when the hint is off, so repeated calls while pending or showing don't restart
        /// it; 10.5 gives half a second of clear time before it appears, then ten seconds on
        /// screen.
        /// </summary>
        public void ShowInvVis()
        {
            if (invVis <= 0)
            {
                invVis = 10.5f;
            }
        }

        /// <summary>
        /// Same arming rule as ShowInvVis; also called by the 30-second reminder in Update.
        /// </summary>
        public void ShowLevUp()
        {
            if (levUpVis <= 0)
            {
                levUpVis = 10.5f;
            }
        }

        /// <summary>
        /// Same arming rule as ShowInvVis; also called by the unread-email reminder in Update.
        /// </summary>
        public void ShowEmail()
        {
            if (emailVis <= 0)
            {
                emailVis = 10.5f;
            }
        }

        /// <summary>
        /// Zeroing the timer hides the hint; its pop-in value then shrinks to 0 over about 0.1 s in
        /// Update.
        /// </summary>
        public void InvClick()
        {
            invVis = 0;
        }

        /// <summary>
        /// Hides the level-up hint the same way InvClick hides the inventory hint.
        /// </summary>
        public void LevUpClick()
        {
            levUpVis = 0;
        }

        /// <summary>
        /// Blockers are checked first so clearFrame is current when the timers below decide whether
        /// to count down; Draw only reads the fields advanced here.
        /// </summary>
        internal void Update(Character me)
        {
            bool canShowInv = Game1.map.specialModeMgr.CanShowInv(me);

            // clearFrame grows only while below 1, so it settles at or just above 1 until a
            // blocker below resets it.
            if (clearFrame < 1)
            {
                clearFrame += Game1.frameTime;
            }

            //an enemy is alive
            for (int i = 4; i < Game1.character.Length; i++)
            {
                // Slots from 4 up are checked, so the first four slots never block; one living
                // non-GoodGuys character is enough to reset clearFrame.
                if (Game1.character[i].exists && Game1.character[i].team != Character.Team.GoodGuys && Game1.character[i].hp > 0)
                {
                    clearFrame = 0;
                    break;
                }
            }

            if (!Game1.map.specialModeMgr.CanShowInv(me))
            {
                clearFrame = 0;
            }

            //opened a menu
            if (p.inv.active || p.squiddlus.active || p.camPhone.active || p.email.active || p.levUp.active || p.buy.Shopping())
            {
                clearFrame = 0;
            }

            //battle
            if (!canShowInv)
            {
                clearFrame = 0;
            }

            //switching levels
            if (Game1.map.transMgr.trans != 0)
            {
                clearFrame = 0;
            }

            // On a blocked frame every hint that has fully popped in is dismissed, while hints
            // that are still pending or still growing keep their timers.
            if (clearFrame == 0)
            {
                if (invVisFrame >= 1)
                {
                    invVis = 0;
                }
                if (levUpVisFrame >= 1)
                {
                    levUpVis = 0;
                }
                if (emailVisFrame >= 1)
                {
                    emailVis = 0;
                }
            }

            // While the defib prompt applies, reviveVisFrame wraps back by 1 each second and
            // reviveVis grows to full in 0.1 s.
            if (CheckDefib(me))
            {
                reviveVisFrame += Game1.frameTime;
                if (reviveVisFrame > 1)
                {
                    reviveVisFrame--;
                }
                if (reviveVis < 1)
                {
                    reviveVis += Game1.frameTime * 10;
                    if (reviveVis > 1)
                    {
                        reviveVis = 1;
                    }
                }
            }
            else
            {
                if (reviveVis > 0)
                {
                    reviveVis -= Game1.frameTime * 10;
                    if (reviveVis < 1)
                    {
                        reviveVis = 0;
                    }
                }
            }

            // Below a quarter of max HP, for example under 25 of 100, the heal scan runs;
            // otherwise the heal hint is turned off at once.
            if (me.hp < me.GetMaxHP() * 0.25f)
            {
                UpdateHealVis(me, p, canShowInv);
            }
            else
            {
                healVis = false;
            }
            if (healVis)
            {
                healVisFrame += Game1.frameTime * 10;
                if (healVisFrame > 1)
                {
                    healVisFrame = 1;
                }
            }
            else
            {
                healVisFrame -= Game1.frameTime * 10;
                if (healVisFrame < 0)
                {
                    healVisFrame = 0;
                }
            }

            //inventory
            if (invVis > 10)
            {
                //when first seeing it, do not clear yet
                if (clearFrame >= 1)
                {
                    // The pending half second only elapses in clear time; armed at 10.5 during a
                    // fight the timer holds there, then reaches 10 half a second after the area
                    // clears.
                    invVis -= Game1.frameTime;
                }
            }
            else if (invVis > 0)
            {
                invVis -= Game1.frameTime;
            }
            // The bubble grows only inside the visible window and only starts growing in clear
            // time; once started it keeps growing even if clearFrame drops below 1.
            if (invVis > 0 && invVis < 10)
            {
                if (invVisFrame > 0 || clearFrame >= 1)
                {
                    invVisFrame += Game1.frameTime * 10;
                    if (invVisFrame > 1)
                    {
                        invVisFrame = 1;
                    }
                }
            }
            else
            {
                invVisFrame -= Game1.frameTime * 10;
                if (invVisFrame < 0)
                {
                    invVisFrame = 0;
                }
            }

            //level up
            if (levUpVis > 10)
            {
                // While pending, the level-up timer also waits for the inventory timer to be off
                // and the inventory to be closed, so it doesn't start counting down alongside the
                // inventory hint.
                levUpReminder = 0;
                if (invVis <= 0 && !p.inv.active && clearFrame >= 1)
                {
                    levUpVis -= Game1.frameTime;
                }
            }
            else if (levUpVis > 0)
            {
                levUpVis -= Game1.frameTime;
            }

            // The bomb timer counts down whether or not the area is clear.
            if (bombVis > 0)
            {
                bombVis -= Game1.frameTime;
            }

            if (levUpVis > 0 && levUpVis < 10)
            {
                levUpVisFrame += Game1.frameTime * 10;
                if (levUpVisFrame > 1)
                {
                    levUpVisFrame = 1;
                }
            }
            else
            {
                levUpVisFrame -= Game1.frameTime * 10;
                if (levUpVisFrame < 0)
                {
                    levUpVisFrame = 0;
                }
            }

            if (emailVis > 10)
            {
                // The email timer additionally waits for the level-up timer to be off, giving the
                // order inventory, then level-up, then email.
                emailReminder = 0;
                if (invVis <= 0 && levUpVis <= 0 && !p.inv.active && clearFrame >= 1)
                {
                    emailVis -= Game1.frameTime;
                }
            }
            else if (emailVis > 0)
            {
                emailVis -= Game1.frameTime;
                if (emailVis <= 0)
                {
                    // Letting the email hint run out its visible window marks the mail as read;
                    // EmailClick zeros the timer directly and skips this.
                    p.email.unread = false;
                }
            }

            if (emailVis > 0 && emailVis < 10)
            {
                emailVisFrame += Game1.frameTime * 10;
                if (emailVisFrame > 1)
                {
                    emailVisFrame = 1;
                }
            }
            else
            {
                emailVisFrame -= Game1.frameTime * 10;
                if (emailVisFrame < 0)
                {
                    emailVisFrame = 0;
                }
            }

            if (bombVis > 0)
            {
                bombVisFrame += Game1.frameTime * 10;
                if (bombVisFrame > 1)
                {
                    bombVisFrame = 1;
                }
            }
            else
            {
                bombVisFrame -= Game1.frameTime * 10;
                if (bombVisFrame < 0)
                {
                    bombVisFrame = 0;
                }
            }

            // Reminders accumulate only in clear time and only while their own hint is off; any
            // other case resets them.
            if (clearFrame >= 1)
            {
                if (levUpVis <= 0)
                {
                    // A level-up reminder applies only if points remain, the level-up screen is
                    // closed and at least one of the four stats is below this cap; 30 s of that
                    // calls ShowLevUp, arming 10.5.
                    int levdStatMax = CharStats.GetLevdStatMax(p.squiddlus.level);
                    if (p.levUp.points > 0 && !p.levUp.active
                          && (me.stats.stat[0] < levdStatMax || me.stats.stat[1] < levdStatMax || me.stats.stat[2] < levdStatMax || me.stats.stat[3] < levdStatMax))
                    {
                        levUpReminder += Game1.frameTime;
                        if (levUpReminder > 30)
                        {
                            levUpReminder = 0;
                            ShowLevUp();
                        }
                    }
                    else
                    {
                        levUpReminder = 0;
                    }
                }
                else
                {
                    levUpReminder = 0;
                }
                if (emailVis <= 0)
                {
                    // Unread mail with the email screen closed builds the reminder; after 30 s
                    // ShowEmail re-arms the hint.
                    if (p.email.unread && !p.email.active)
                    {
                        emailReminder += Game1.frameTime;
                        if (emailReminder > 30)
                        {
                            emailReminder = 0;
                            ShowEmail();
                        }
                    }
                    else
                    {
                        emailReminder = 0;
                    }
                }
                else
                {
                    emailReminder = 0;
                }
            }

            if (teamupVis > 0)
            {
                // The team-up hint has no pending phase and no clear-time gate; it counts straight
                // down from the value SetTeamupHelp gives.
                teamupVis -= Game1.frameTime;
            }
            if (teamupVis > 0)
            {
                teamupVisFrame += Game1.frameTime * 10;
                if (teamupVisFrame > 1)
                {
                    teamupVisFrame = 1;
                }
            }
            else
            {
                teamupVisFrame -= Game1.frameTime * 10;
                if (teamupVisFrame < 0)
                {
                    teamupVisFrame = 0;
                }
            }
        }

        private void UpdateHealVis(Character me, Player p, bool canShowInv)
        {
            // Repeats the quarter-HP test and also needs canShowInv and an expired quick-heal
            // cooldown; any failure turns the hint off immediately.
            if (me.hp < me.GetMaxHP() * 0.25f & canShowInv && me.charUpdate.quickHPCooldown <= 0)
            {
                // The scan runs once the countdown drops below zero, normally once a second.
                healCheckFrame -= Game1.frameTime;
                if (healCheckFrame < 0)
                {
                    switch (me.cAnim.animName)
                    {
                        case "food":
                        case "drink":
                            // While eating or drinking the hint is off and the countdown stays
                            // negative, so the scan runs again next frame.
                            healVis = false;
                            break;
                        default:
                            healCheckFrame = 1;
                            //default to false
                            healVis = false;

                            //look for a pure healing item
                            for (int i = 0; i < p.inv.invLoot.Length; i++)
                            {
                                if (p.inv.invLoot[i].food != null)
                                {
                                    Food food = p.inv.invLoot[i].food;
                                    // A healing item here has strength, speed, defense and anarchi
                                    // all zero and positive hp; finding one zeroes the inventory
                                    // and level-up timers so those hints give way.
                                    if (food.strength == 0 && food.speed == 0 && food.defense == 0
                                        && food.anarchi == 0 && food.hp > 0)
                                    {
                                        healVis = true;
                                        invVis = 0;
                                        levUpVis = 0;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else
            {
                healVis = false;
            }

            if (healVis)
            {
                // Either of these animations clears healVis, which then stays off until a later
                // scan sets it again.
                switch (me.cAnim.animName)
                {
                    case "bittenrun":
                    case "grabbedstomped":
                        healVis = false;
                        break;
                }
            }
        }

        private bool CheckDefib(Character me)
        {
            bool result = false;
            // Applies only outside ring mode, to a character with hp at or below zero lying on the
            // ground in the hitland animation.
            if (!Game1.map.specialModeMgr.IsRingMode() && me.hp <= 0 && me.state == Character.STATE_GROUND && me.cAnim.animName == "hitland")
            {
                // Outside highway mode any other existing character among the first four slots
                // makes the prompt apply; on the highway the result stays false because the next
                // loop can only clear it.
                if (!Game1.map.specialModeMgr.IsHighway())
                {
                    for (int i = 0; i < 4; i++)
                    {
                        //a partner exists
                        if (Game1.character[i].exists && !(i == me.ID))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                // A partner already defibbing this character, or marked as near it, cancels the
                // prompt.
                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists && !(i == me.ID))
                    {
                        //partner is already defibbing you
                        if (Game1.character[i].charDefib.active && Game1.character[i].charDefib.targ == me.ID)
                        {
                            result = false;
                            break;
                        }
                        //partner is near you
                        if (Game1.character[i].charDefib.near == me.ID)
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the Show methods, this restarts the two-second hint even while it is showing.
        /// </summary>
        internal void SetTeamupHelp()
        {
            teamupVis = 2;
        }

        /// <summary>
        /// While a warning is counting down new calls are ignored, so the marker stays at the first
        /// location for its full two seconds.
        /// </summary>
        internal void SetBomb(Vector3 loc)
        {
            if (bombVis <= 0)
            {
                bombLoc = loc;
                bombVis = 2f;
            }
        }

        /// <summary>
        /// The bomb marker is drawn alongside; the rest form a priority chain of revive, heal,
        /// inventory, level-up, email, team-up. Heal also needs healVis, so during its fade-out the
        /// chain falls through to the next hint.
        /// </summary>
        internal void Draw(Character me)
        {
            if (DebugMgr.vidRecordMode || DebugCam.hideHud) { return; }

            // scale sizes the bubbles, while iScale sizes icons and their offsets inside them.
            float scale = 0.6f;
            float iScale = 0.8f;

            if (bombVisFrame > 0)
            {
                DrawBombVis(scale, iScale);
            }

            if (reviveVis > 0)
            {
                DrawReviveVis(me, scale, iScale);
            }
            else if (healVis && healVisFrame > 0)
            {
                DrawHealVis(me, scale, iScale);
            }
            else if (invVisFrame > 0)
            {
                DrawInvVis(me, scale, iScale);
            }
            else if (levUpVisFrame > 0)
            {
                DrawLevupVis(me, scale, iScale);
            }
            else if (emailVisFrame > 0)
            {
                DrawEmailVis(me, scale, iScale);
            }
            else if (teamupVisFrame > 0)
            {
                DrawTeamupVis(me, scale, iScale);
            }
        }

        private void DrawBombVis(float scale, float iScale)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(bombLoc, 0);
            float bubbleScale = bombVisFrame;
            // Pop-in value plus a sine bump overshoots then settles: 0.5 gives 0.5 + 0.7 = 1.2,
            // and 1 gives about 1.
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * 3.14f) * 0.7f;
            // The tint flips every third of a second: when (int)(bombVis*3) is even, green and
            // blue drop to 0.4. For example bombVis 1.9 gives 5.7, truncated to 5, odd, so white.
            float visible = (int)(bombVis * 3f) % 2 == 0 ? 0.4f : 1;
            // spark is the part of the fraction of bombVis*3 above 0.9, so 0 to 0.1; as the timer
            // falls it spikes at the start of each third-second step, enlarging and tilting the
            // marker, with tilt direction following the tint.
            float spark = bombVis * 3f;
            spark -= (int)spark;
            spark -= 0.9f;
            if (spark < 0) { spark = 0; }
            SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc, new Rectangle(448, 256, 128, 128), new Color(1f, visible, visible, 0.8f), 0 + spark * (visible == 1 ? 1 : -1) * 0.15f, new Vector2(64, 64), 1 * bScaling + spark, SpriteEffects.None, 1);
        }

        private void DrawTeamupVis(Character me, float scale, float iScale)
        {
            // The bubble is anchored 400 world units above the character on the negative Y axis.
            Vector2 screenLoc = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -400, 0), 1);
            Rectangle size = new Rectangle();
            float bubbleScale = teamupVisFrame;
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * 3.14f) * 0.7f;
            // Only the width is scaled, to half of the pop-in size; the height is passed as zero.
            Vector2 size2 = new Vector2(bScaling, bScaling) * scale;
            size2.X *= 0.50f;
            size2.Y = 0;
            // DrawBubble returns the bubble rectangle and replaces screenLoc through its out
            // parameter; the icons below are placed from that new point.
            size = InvFunc.DrawBubble(2, screenLoc, out screenLoc, size2, false);
            // A small horizontally flipped sprite is placed just off the bubble's bottom-left
            // corner.
            SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(size.X + 8, size.Bottom + 15), new Rectangle(384, 576, 64, 64), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), 0.5f, SpriteEffects.FlipHorizontally, 1);
            // Buttons appear only when fully grown, AnarChi at -20 and Block at +20 times iScale.
            if (bubbleScale > 0.99f)
            {
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.AnarChi, screenLoc + new Vector2(-20, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 64), 0.5f * iScale, SpriteEffects.None, 1);
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Block, screenLoc + new Vector2(20, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 64), 0.5f * iScale, SpriteEffects.None, 1);
            }
        }

        private void DrawEmailVis(Character me, float scale, float iScale)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -400, 0), 1);
            Rectangle size = new Rectangle();
            float bubbleScale = emailVisFrame;
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * 3.14f) * 0.7f;
            Vector2 size2 = new Vector2(bScaling, bScaling) * scale;
            size2.X *= 0.7f;
            size2.Y = 0;
            size = InvFunc.DrawBubble(2, screenLoc, out screenLoc, size2, false);
            SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(size.X + 8, size.Bottom + 15), new Rectangle(384, 576, 64, 64), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), 0.5f * iScale, SpriteEffects.FlipHorizontally, 1);
            // With xOff -24 the squiddlus frame sits at x 28 and the Email button at x -39, both
            // times iScale.
            if (bubbleScale > 0.99f)
            {
                float xOff = -24;
                Game1.textures["squiddlus"].Draw(screenLoc + new Vector2(52 + xOff, 0) * iScale,
                    11, new Vector2(1f, 1f) * 0.7f * iScale, 0, 0, 0, 0, 0.9f);
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Email, screenLoc + new Vector2(-15 + xOff, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 64), 0.45f * iScale, SpriteEffects.None, 1);
            }
        }

        private void DrawLevupVis(Character me, float scale, float iScale)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -400, 0), 1);
            Rectangle size = new Rectangle();
            float bubbleScale = levUpVisFrame;
            // Same overshoot curve as the other bubbles; Math.PI and 3.14 give almost the same
            // result here.
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * Math.PI) * 0.7f;
            Vector2 size2 = new Vector2(bScaling, bScaling) * scale;
            size2.X *= 0.7f;
            size2.Y = 0;
            size = InvFunc.DrawBubble(2, screenLoc, out screenLoc, size2, false);
            SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(size.X + 8, size.Bottom + 15), new Rectangle(384, 576, 64, 64), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), 0.5f * iScale, SpriteEffects.FlipHorizontally, 1);
            if (bubbleScale > 0.99f)
            {
                float xOff = -24;
                // toggle is the fractional part of levUpVis, so it cycles once a second and, as
                // the timer falls, runs from 1 down to 0.
                float toggle = levUpVis * 1 - (int)(levUpVis * 1);
                // Two passes: the first is unshifted with a last argument of 0.35, the second
                // shifted by (2,2) with 1; boost makes the first pass's color arguments zero.
                for (int j = 0; j < 2; j++)
                {
                    float boost = j;
                    //glow/white
                    if (toggle > 0.5f)
                    {
                        // The upper half of each second draws sprite 173, growing past 0.9 by up
                        // to 0.1 × 3.25 = 0.325 extra scale; its vertical offset term is
                        // multiplied by 0.
                        Game1.drawMgr.GetSpritesTexture().Draw(screenLoc + new Vector2(52 + xOff, (toggle > 0.4f ? toggle - 0.4f : 0) * 0) * iScale + (j == 0 ? new Vector2() : new Vector2(2, 2)),
                            173, new Vector2(1f, 1f) * 0.7f * iScale * (1 + (toggle > 0.9f ? toggle - 0.9f : 0) * 3.25f), 0, 0.2f * boost, 1f * boost, 0.2f * boost, 1.0f * (j == 0 ? 0.35f : 1));
                    }
                    else
                    {
                        // The lower half draws squiddlus frame 2; between 0.4 and 0.5 it rises and
                        // grows, for example 0.45 gives an offset of -0.25 and a scale factor of
                        // 1.1625.
                        Game1.textures["squiddlus"].Draw(screenLoc + new Vector2(52 + xOff, (toggle > 0.4f ? toggle - 0.4f : 0) * -5) * iScale + (j == 0 ? new Vector2() : new Vector2(2, 2)),
                            2, new Vector2(1f, 1f) * 0.4f * iScale * (1 + (toggle > 0.4f ? toggle - 0.4f : 0) * 3.25f), 0, 0 * boost, 0 * boost, 0 * boost, 1.0f * (j == 0 ? 0.35f : 1));
                    }
                }
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Releveler, screenLoc + new Vector2(-15 + xOff, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 64), 0.45f * iScale, SpriteEffects.None, 1);
            }
        }

        private void DrawInvVis(Character me, float scale, float iScale)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -400, 0), 1);
            Rectangle size = new Rectangle();
            float bubbleScale = invVisFrame;
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * 3.14f) * 0.7f;
            Vector2 size2 = new Vector2(bScaling, bScaling) * scale;
            size2.X *= 0.7f;
            size2.Y = 0;
            size = InvFunc.DrawBubble(2, screenLoc, out screenLoc, size2, false);
            SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(size.X + 8, size.Bottom + 15), new Rectangle(384, 576, 64, 64), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), 0.5f * iScale, SpriteEffects.FlipHorizontally, 1);
            if (bubbleScale > 0.99f)
            {
                float xOff = -24;
                // toggle cycles 1.5 times a second and is remapped to a short pulse: 1 below 0.8,
                // rising to 1.2 at 0.9, back to 1 at 1; for example 0.85 gives 1.1.
                float toggle = invVis * 1.5f - (int)(invVis * 1.5f);
                toggle = toggle < 0.8f ? 1 : toggle < 0.9f ? 1 + (toggle - 0.8f) * 2 : 1 + (1 - toggle) * 2;
                Game1.drawMgr.GetSpritesTexture().Draw(screenLoc + new Vector2(52 + xOff, (2)) * iScale,
                    155, new Vector2(1f, 1f) * iScale * 0.35f * toggle, 0, 1, 1, 1, 1);
                // A fainter, larger copy at 0.2 alpha and 0.6 scale sits behind the solid
                // 0.5-scale button.
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Inventory, screenLoc + new Vector2(-12 + xOff, 0) * iScale, new Color(0, 0, 0, 0.2f), 0, new Vector2(64, 32), 0.6f * iScale, SpriteEffects.None, 1);
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Inventory, screenLoc + new Vector2(-12 + xOff, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 32), 0.5f * iScale, SpriteEffects.None, 1);
            }
        }

        private void DrawHealVis(Character me, float scale, float iScale)
        {
            // Looks up the Player mapped to the character instead of using the field, and draws
            // nothing if none is found or healFoodIdx is negative.
            Player p = Game1.gamerPlayerMap.GetPlayer(me);
            if (p == null || p.healFoodIdx <= -1)
            {
                return;
            }

            Vector2 screenLoc = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -400, 0), 1);
            Rectangle size = new Rectangle();
            float bubbleScale = healVisFrame;
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * 3.14f) * 0.7f;
            Vector2 size2 = new Vector2(bScaling, bScaling) * scale;
            size2.X *= 0.7f;
            size2.Y = 0;
            size = InvFunc.DrawBubble(2, screenLoc, out screenLoc, size2, false);
            SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(size.X + 8, size.Bottom + 15), new Rectangle(384, 576, 64, 64), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), 0.5f * iScale, SpriteEffects.FlipHorizontally, 1);
            if (bubbleScale > 0.99f)
            {
                float xOff = -24;
                float toggle = invVis * 1.5f - (int)(invVis * 1.5f);
                toggle = toggle < 0.8f ? 1 : toggle < 0.9f ? 1 + (toggle - 0.8f) * 2 : 1 + (1 - toggle) * 2;
                // The food icon is drawn only if that inventory slot still holds food.
                if (p.healFoodIdx > -1 && p.inv.invLoot[p.healFoodIdx].food != null)
                {
                    GameFoodDraw.DrawFood(screenLoc + new Vector2(52 + xOff, (2)) * iScale * toggle,
                    0.25f, p.inv.invLoot[p.healFoodIdx].food, 1);
                }
                // A red-tinted sprite is drawn at the same point as the UseHealthItem button,
                // beneath it.
                SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc + new Vector2(-4 + xOff, 0) * iScale, new Rectangle(384, 640, 128, 128), new Color(1f, 0f, 0f, 1f), 0, new Vector2(64, 64), 0.5f * iScale, SpriteEffects.None, 1);
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.UseHealthItem, screenLoc + new Vector2(-4 + xOff, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 32), 0.5f * iScale, SpriteEffects.None, 1);
            }
        }

        private void DrawReviveVis(Character me, float scale, float iScale)
        {
            // Anchored 200 units above the character, lower than the other bubbles.
            Vector2 screenLoc = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -200, 0), 1);
            Rectangle size = new Rectangle();
            float bubbleScale = reviveVis;
            float bScaling = bubbleScale + (float)Math.Sin(bubbleScale * 3.14f) * 0.7f;
            Vector2 size2 = new Vector2(bScaling, bScaling) * scale;
            size2.X *= 0.7f;
            size2.Y = 0;
            size = InvFunc.DrawBubble(2, screenLoc, out screenLoc, size2, false);
            SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(size.X + 8, size.Bottom + 15), new Rectangle(384, 576, 64, 64), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(), 0.5f, SpriteEffects.FlipHorizontally, 1);
            if (bubbleScale > 0.99f)
            {
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.GrabCancel, screenLoc + new Vector2(-32, 0) * iScale, new Color(0, 0, 0, 1), 0, new Vector2(64, 64), 0.5f * iScale, SpriteEffects.None, 1);
                // The fraction of reviveVisFrame*1.5 maps to 0 below 0.7, rises to 0.3 at 0.85 and
                // falls back to 0 at 1; the sine then puts glow between 0.55 and 1.45, e.g. 0.3
                // with sine 1 gives 1.45.
                float glow = reviveVisFrame * 1.5f - (int)(reviveVisFrame * 1.5f);
                glow = glow < 0.7f ? 0 : glow < 0.85f ? (glow - 0.7f) * 2 : (1 - glow) * 2;
                glow = 1 + (float)Math.Sin(reviveVisFrame * 3f + 0.95f) * glow * 1.5f;
                Game1.drawMgr.GetSpritesTexture().Draw(screenLoc + new Vector2(32, 0) * iScale,
                    97, new Vector2(1f, 1f) * iScale * glow * 0.45f, 0, 1, 0, 0, 1);

                //boom particles
                float radi = 7 / 2f;
                // Sixteen segments spaced radi = 3.5 apart span x from -28 to 24.5; the xOff table
                // displaces segment height and with yOff sets each segment's angle and length,
                // both scaled by glow.
                for (float i = 0; i < 8 * 2; i++)
                {
                    float xOff = 0;
                    float yOff = 0;
                    switch ((int)i)
                    {
                        case 6:
                            xOff = -5;
                            break;
                        case 7:
                            xOff = -10;
                            break;
                        case 8:
                            xOff = 10;
                            break;
                        case 9:
                            xOff = 5;
                            break;
                    }
                    switch ((int)i)
                    {
                        case 5:
                            yOff = -5;
                            break;
                        case 6:
                            yOff = -10;
                            break;
                        case 7:
                            yOff = 10;
                            break;
                        case 8:
                            yOff = 5;
                            break;
                    }
                    xOff *= glow;
                    yOff *= glow;
                    float ang = Trig.GetAngle(new Vector2(radi, yOff), new Vector2(0, xOff));
                    // Segments within a third of the phase light up: at phase 0.5, segment 8 gets
                    // vis 1 and segment 4 gets 1 - 0.25 × 3 = 0.25.
                    float vis = reviveVisFrame - i / 8 / 2;
                    float dist = Trig.GetDist(new Vector2(0, xOff), new Vector2(radi, yOff));
                    if (vis < 0) { vis = -vis; }
                    vis = 1 - vis * 3f;
                    // Each segment is the 1-pixel nullTex stretched to dist by 1 at half alpha,
                    // with its angle jittered by up to 0.1 each frame.
                    SpriteTools.sprite.Draw(Game1.nullTex, screenLoc + new Vector2(32, 0) * iScale + new Vector2(-8 * radi + i * radi, xOff), new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 0.5f), ang + Rand.GetRandomFloat(-0.1f, 0.1f), new Vector2(0, 0.5f), new Vector2(dist, 1), SpriteEffects.None, 1);
                    if (vis > 0)
                    {
                        // A 5-pixel-thick overlay with alpha vis marks the lit segments.
                        SpriteTools.sprite.Draw(Game1.nullTex, screenLoc + new Vector2(32, 0) * iScale + new Vector2(-8 * radi + i * radi, xOff), new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, vis), ang + Rand.GetRandomFloat(-0.1f, 0.1f), new Vector2(0, 0.5f), new Vector2(dist, 5), SpriteEffects.None, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Zeroing the timer lets the team-up bubble shrink away in Update.
        /// </summary>
        internal void KillTeamupHelp()
        {
            teamupVis = 0;
        }

        /// <summary>
        /// Hides the email hint without clearing unread, unlike letting it time out.
        /// </summary>
        internal void EmailClick()
        {
            emailVis = 0;
        }

        /// <summary>
        /// Zeros pop-in values and the heal and revive state but not the countdown timers or
        /// clearFrame, so a hint still inside its visible window can pop in again on a later
        /// Update.
        /// </summary>
        internal void KillAll()
        {
            bombVisFrame = 0;
            reviveVis = 0;
            healVisFrame = 0;
            healVis = false;
            invVisFrame = 0;
            levUpVisFrame = 0;
            emailVisFrame = 0;
            teamupVisFrame = 0;
        }
    }
}
