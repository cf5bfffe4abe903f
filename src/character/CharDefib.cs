using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace CharlieWin.character
{
    /// <summary>
    /// Drives one character's use of the defib paddles on a knocked-down teammate. Flow: approach
    /// the target (STATE_INIT), hold position while the "defib" animation runs (STATE_GO), then
    /// slide back (STATE_OUTIT). It also owns the on-screen prompt fade and the flag that asks for
    /// a network send.
    /// </summary>
    public class CharDefib
    {
        private const int STATE_INIT = 0;
        private const int STATE_GO = 1;
        private const int STATE_OUTIT = 2;

        public const int DRAW_CUE_NONE = 0;
        public const int DRAW_CUE_LEFT = 1;
        public const int DRAW_CUE_RIGHT = 2;
        public const int DRAW_CUE_CLICK = 3;
        public const int DRAW_CUE_B = 4;

        public Character c;
        public bool active;
        public int targ;

        public Vector3 pLoc, defibLoc;
        private float prog;
        public int defibCount;

        public int drawGoalCue;
        private int drawCue;
        private int state;
        public int near;

        private float drawFrame, drawAlpha;

        public bool needsSendDefib;
        public int needsSendDefibTarg;

        public float countDown;

        public CharDefib(Character c)
        {
            this.c = c;
        }

        /// <summary>
        /// Picks the first other slot (0-3) whose character is downed and inside a 120x80 box
        /// centred on them. If grab is held while in an idle, run or sprint animation, it starts
        /// the revive. near stays -1 while active or in ring mode, so no prompt is drawn then.
        /// </summary>
        public void CheckNear()
        {
            near = -1;

            if (active)
                return;

            if (Game1.map.specialModeMgr.IsRingMode())
            {
                drawCue = DRAW_CUE_NONE;
                return;
            }

            for (int i = 0; i < 4; i++)
            {
                if (i == c.ID || !Game1.character[i].exists)
                    continue;

                // A live character is skipped unless a dying animation is still playing; hp below
                // zero or a positive dyingFrame counts as downed.
                if (Game1.character[i].hp >= 0 && Game1.character[i].dyingFrame <= 0)
                    continue;

                // Only a target lying on the ground ("hitland") or already being shocked
                // ("paddled") can be revived. This also lets a revive resume after a shock
                // restarts the target's animation.
                switch (Game1.character[i].cAnim.animName)
                {
                    case "hitland":
                    case "paddled":
                        break;

                    default:
                        continue;
                }

                bool noDefib = false;

                // Two rescuers must never work on the same target, so a target already claimed by
                // another active defib is passed over.
                for (int j = 0; j < 4; j++)
                {
                    if (j == i || j == c.ID || !Game1.character[j].exists || !Game1.character[j].charDefib.active)
                        continue;

                    if (Game1.character[j].charDefib.targ == i)
                        noDefib = true;
                }

                if (noDefib)
                    continue;

                if (c.loc.X > Game1.character[i].loc.X - 60 &&
                    c.loc.X < Game1.character[i].loc.X + 60 &&
                    c.loc.Y > Game1.character[i].loc.Y - 40 &&
                    c.loc.Y < Game1.character[i].loc.Y + 40)
                {
                    near = i;
                    drawGoalCue = DRAW_CUE_B;

                    if (c.charKeys.keyGrab)
                    {
                        switch (c.cAnim.animName)
                        {
                            case "idle":
							case "run":
							case "idlew":
							case "runw":
							case "idlec":
							case "runc":
							case "idlex":
							case "runx":
							case "idleg":
							case "rung":
							case "idled":
							case "idlea":
							case "rund":
							case "runa":
							case "idles":
							case "runs":
							case "idler":
							case "runr":
							case "sprint":
							case "sprintw":
							case "sprintc":
							case "sprintx":
							case "sprintg":
							case "sprintd":
							case "sprinta":
							case "sprints":
							case "sprintr":
                                {
                                    Activate(i);
                                    break;
                                }
                        }
                    }

                    // Stops at the first match even if grab did nothing, so the prompt points at
                    // one target only.
                    break;
                }
            }

            if (near == -1)
                drawGoalCue = DRAW_CUE_NONE;
        }

        /// <summary>
        /// Starts a revive on slot targ. The rescuer's start position is stored in pLoc so it can
        /// be restored when the revive ends or is cut short.
        /// </summary>
        public void Activate(int targ)
        {
            if (active)
                return;

            this.targ = targ;

            // Makes the downed target ethereal for the whole revive. Update keeps setting this
            // every frame until the target's hp is above zero.
            Game1.character[targ].ethereal = true;

            c.cAnim.SetAnimation("defib", true);
            drawGoalCue = DRAW_CUE_NONE;

            pLoc = c.loc;
            // defibLoc sits 40 units above the target. The per-character offsets below move it
            // further by defIdx, so the paddles line up with that body. Facing flips only X. For
            // example, rex facing 1 ends at, Y-180.55 from the target's location.
            defibLoc = Game1.character[targ].loc + new Vector3(0, -40, 0);

            float mod = Game1.character[targ].face == 1 ? 1 : -1;

            // Only definitions 0-4 have offsets; any other defIdx uses the plain 40-unit lift.
            switch (Game1.character[targ].defIdx)
            {
                case 0: // charlie
                    defibLoc.X -= 48.31f * mod;
                    defibLoc.Y -= 4.39f * 1;
                    break;

                case 1: // lester
                    defibLoc.X -= 79.06f * mod;
                    defibLoc.Y -= 4.39f * 1;
                    break;

                case 2: // tommy
                    defibLoc.X -= 79.06f * mod;
                    defibLoc.Y -= 32.21f * 1;
                    break;

                case 3: // rex
                    defibLoc.X -= 128.84f * mod;
                    defibLoc.Y -= 140.55f * 1;
                    break;

                case 4: // kelly
                    defibLoc.X -= 48.31f * mod;
                    defibLoc.Y -= 4.39f * 1;
                    break;
            }

            state = STATE_INIT;

            prog = 0;
            defibCount = 0;

            active = true;
            // Seconds allowed in STATE_GO before a local player is pulled out automatically.
            countDown = 10;
        }

        public void Draw(Player p)
        {
            // The prompt anchor is 100 pixels above the character. It is clamped 250 px from each
            // side edge and 200 px from the bottom, so the side icons placed ±100 px stay on
            // screen.
            Vector2 pos = MapEdit.ScrollManager.GetScreenLoc(c.loc) + new Vector2(0, -100);

            if (pos.X > MapEdit.ScrollManager.screenSize.X - 250)
                pos.X = MapEdit.ScrollManager.screenSize.X - 250;
			
            if (pos.X < 250)
                pos.X = 250;
			
            if (pos.Y > MapEdit.ScrollManager.screenSize.Y - 200)
                pos.Y = MapEdit.ScrollManager.screenSize.Y - 200;

            // While a counter window is open, that prompt replaces the defib cue. Alpha ramps up
            // over the first 0.2 and down over the last 0.2, then gets a sine overshoot; for
            // example, counterFrame 0.9 gives 0.5 + sin(1.57)*0.7 ≈ 1.2.
            if (c.charUpdate.counterFrame > 0)
            {
                bool drawMagic = c.stats.HasMagic(1);

                if (c.ID < 4)
                {
                    if (p.magic.coolDown[1] > 1)
                        drawMagic = false;
                }

                float counterA = 1;

                if (c.charUpdate.counterFrame > 0.8f)
                    counterA = (1 - c.charUpdate.counterFrame) * 5;

                if (c.charUpdate.counterFrame < 0.2f)
                    counterA = c.charUpdate.counterFrame * 5;

                counterA += (float)Math.Sin(counterA * 3.14f) * 0.7f;

                pos += new Vector2(c.face == 1 ? 1 : -1, -1) * 100;

                Game1.drawMgr.GetSpritesTexture().Draw(pos, 14, new Vector2(3, 2), 0, 1, 1, 1, counterA);

                if (drawMagic)
                {
                    // Alternates between the two button icons every tenth of counterFrame: 0.0-0.1
                    // shows Magic, 0.1-0.2 shows NormalAttack, and so on.
                    int magicCue = ((int)(c.charUpdate.counterFrame * 10) % 2) * 128;

                    melvelinPort.DrawButtonAttrib(magicCue == 0 ? melvelinPort.InputAction.AnarChi : melvelinPort.InputAction.NormalAttack, pos, new Color(1, 1, 1, 1), 0, new Vector2(64, 64), counterA, SpriteEffects.None, 1);
                }
                else
                {
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, pos, new Color(1, 1, 1, 1), 0, new Vector2(64, 64), counterA, SpriteEffects.None, 1);
                }

                return;
            }

            if (drawCue == DRAW_CUE_NONE || drawAlpha <= 0)
                return;

            // frame is the fractional part of drawFrame*4, so the cue bounces four times per
            // drawFrame cycle. Above 0.8 it folds back down; for example, 0.9 becomes 0.4.
            float frame = drawFrame * 4;
            frame -= (int)frame;

            if (frame > 0.8f)
                frame = (1 - frame) * 4;

            float mag = drawAlpha;
            mag += (float)Math.Sin(drawAlpha * 3.14f) * 0.7f;

            // Switches on the goal cue, while the alpha check above uses drawCue. During a
            // fade-out the goal is NONE, so nothing matches and the fading cue is not drawn.
            switch (drawGoalCue)
            {
                case DRAW_CUE_RIGHT:
                    {
                        if (melvelinPort.RenderingKeyboard())
                        {
                            for (int i = 0; i < 32; i++)
                            {
                                Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(-100, 0), Rand.GetRandomInt(47, 52), new Vector2(1, 1) * (0.7f + frame * 0.4f) * 2 * mag, Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1, 1, 1);
                                Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(100, 0), Rand.GetRandomInt(47, 52), new Vector2(1, 1) * (0.7f + frame * 0.4f) * 2 * mag, Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1, 1, 1);
                            }

							melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Move_UP, pos + new Vector2(-100, frame * -10), Color.Black, 0, new Vector2(64, 64), 0.7f * mag, SpriteEffects.None, 1);
							melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Look_DOWN, pos + new Vector2(100, frame * -10), Color.Black, 0, new Vector2(64, 64), 0.7f * mag, SpriteEffects.None, 1);
                        }
                        else
                        {
                            SpriteTools.sprite.Draw(Game1.attribsTex, pos + new Vector2(-100, -20 -frame * 30), new Rectangle(896, 128, 128, 128), Color.White, 0, new Vector2(64, 64), 0.75f * mag, SpriteEffects.None, 1);
                            SpriteTools.sprite.Draw(Game1.attribsTex, pos + new Vector2(100, 20 + frame * 30), new Rectangle(768, 128, 128, 128), Color.White, 0, new Vector2(64, 64), 0.75f * mag, SpriteEffects.None, 1);

                            Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(-100, frame * -10), 91, new Vector2(1, 1) * 0.7f * mag, 0, 1, 1, 1, 1);
                            Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(100, frame * 10), 149, new Vector2(1, 1) * 0.7f * mag, 0, 1, 1, 1, 1);
                        }

                        break;
                    }
                case DRAW_CUE_LEFT:
                    {
                        if (melvelinPort.RenderingKeyboard())
                        {
                            for (int i = 0; i < 32; i++)
                            {
                                Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(-100, 0), Rand.GetRandomInt(47, 52), new Vector2(1, 1) * (0.7f + frame * 0.4f) * 2 * mag, Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1, 1, 1);
                                Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(100, 0), Rand.GetRandomInt(47, 52), new Vector2(1, 1) * (0.7f + frame * 0.4f) * 2 * mag, Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1, 1, 1);
                            }

							melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Move_DOWN, pos + new Vector2(-100, frame * -10), Color.Black, 0, new Vector2(64, 64), 0.7f * mag, SpriteEffects.None, 1);
							melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.Look_UP, pos + new Vector2(100, frame * -10), Color.Black, 0, new Vector2(64, 64), 0.7f * mag, SpriteEffects.None, 1);
                        }
                        else
                        {
                            SpriteTools.sprite.Draw(Game1.attribsTex, pos + new Vector2(-100, 20 + frame * 30), new Rectangle(768, 128, 128, 128), Color.White, 0, new Vector2(64, 64), 0.75f * mag, SpriteEffects.None, 1);
                            SpriteTools.sprite.Draw(Game1.attribsTex, pos + new Vector2(100, -20 -frame * 30), new Rectangle(896, 128, 128, 128), Color.White, 0, new Vector2(64, 64), 0.75f * mag, SpriteEffects.None, 1);

                            Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(-100, frame * 10), 91, new Vector2(1, 1) * 0.7f * mag, 0, 1, 1, 1, 1);
                            Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(100, frame * -10), 149, new Vector2(1, 1) * 0.7f * mag, 0, 1, 1, 1, 1);
                        }

                        break;
                    }


                case DRAW_CUE_CLICK:
                    {
                        for (int i = 0; i < 32; i++)
                        {
                            Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(-100, 0), Rand.GetRandomInt(47, 52), new Vector2(1, 1) * (0.7f + frame * 0.4f) * 2 * mag, Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1, 1, 1);
                            Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(100, 0), Rand.GetRandomInt(47, 52), new Vector2(1, 1) * (0.7f + frame * 0.4f) * 2 * mag, Rand.GetRandomFloat(0, MathHelper.TwoPi), 1, 1, 1, 1);
                        }

						melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.DefibLeft, pos + new Vector2(-100, frame * -10), Color.Black, 0, new Vector2(64, 64), (0.7f + frame * 0.1f) * mag, SpriteEffects.None, 1);
						melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.DefibRight, pos + new Vector2(100, frame * -10), Color.Black, 0, new Vector2(64, 64), (0.7f + frame * 0.1f) * mag, SpriteEffects.None, 1);

                        break;
                    }
                
                case DRAW_CUE_B:
                    {
                        if (near > -1)
						{
							melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.GrabCancel, MapEdit.ScrollManager.GetScreenLoc(Game1.character[near].loc) + new Vector2(0, -100), Color.White, 0, new Vector2(64, 64), 0.5f, SpriteEffects.None, 1);
						}

                        break;
                    }
            }
        }

        /// <summary>
        /// A remote peer reports that this character is defibbing netTarg. The index is
        /// range-checked because it comes off the wire. Activate's approach is skipped: the state
        /// goes straight to STATE_GO and pLoc is the current location, so defibLoc keeps whatever
        /// value it last had.
        /// </summary>
        public void NetRead(PacketReader reader)
        {
            int netTarg = netplay.NetPacker.ReadSByte(reader);

            if (netTarg < 0 || netTarg >= Game1.character.Length)
                return;

            active = true;

            targ = netTarg;

            state = STATE_GO;

            prog = 0;

            pLoc = c.loc;
        }

        public void Update(Player p)
        {
            // The cue fades in or out at 10 units per second, which takes about 0.1 s. Changing to
            // another cue restarts the fade from zero.
            if (drawGoalCue != DRAW_CUE_NONE)
            {
                if (drawCue != drawGoalCue)
                {
                    drawCue = drawGoalCue;
                    drawAlpha = 0;
                }

                if (drawAlpha < 1)
                {
                    drawAlpha += Game1.frameTime * 10;

                    if (drawAlpha > 1)
                        drawAlpha = 1;
                }
            }
            else
            {
                if (drawAlpha > 0)
                {
                    drawAlpha -= Game1.frameTime * 10;

                    if (drawAlpha < 0)
                        drawAlpha = 0;
                }
            }

            if (!active)
            {
                CheckNear();

                if (near > -1)
                {
                    drawFrame += Game1.frameTime;

                    if (drawFrame > 1)
                        drawFrame = 0;
                }
                
                return;
            }

            drawFrame += Game1.frameTime;

            if (drawFrame > 1)
                drawFrame = 0;

            Game1.character[targ].ethereal = true;

            if (Game1.character[targ].hp > 0)
            {
                Game1.character[targ].ethereal = false;
            }

            switch (state)
            {
                case STATE_INIT:
                    {
                        // Linear move from pLoc to defibLoc at rate 5, which takes about 0.2 s. It
                        // ends by snapping exactly onto defibLoc.
                        c.loc = pLoc + (defibLoc - pLoc) * prog;

                        prog += Game1.frameTime * 5;

                        if (prog > 1)
                        {
                            c.loc = defibLoc;

                            state = STATE_GO;
                            prog = 0;
                        }
 
                        break;
                    }
                case STATE_GO:
                    {
                        // Leaving the "defib" animation or the target getting up cancels the
                        // revive and snaps the rescuer back to pLoc, so no back-off slide plays.
                        if (c.cAnim.animName != "defib")
                        {
                            active = false;
                            c.loc = pLoc;
                        }

                        switch (Game1.character[targ].cAnim.animName)
                        {
                            case "hitland":
                            case "paddled":
                                break;

                            default:
                                active = false;
                                c.loc = pLoc;
                                break;
                        }

                        countDown -= Game1.frameTime;

                        if (countDown <= 0)
                        {
                            // Only the local owner times out; remote copies wait for the owner's
                            // own state to arrive.
                            if (!p.remote)
                            {
                            	state = STATE_OUTIT;
                            	prog = 0;
                            
                            	c.cAnim.SetAnimation("land");
                            }
                        }

                        break;
                    }
                case STATE_OUTIT:
                    {
                        // The reverse of STATE_INIT: slide from defibLoc back to pLoc over about
                        // 0.2 s, then clear active.
                        c.loc = pLoc + (defibLoc - pLoc) * (1 - prog);

                        prog += Game1.frameTime * 5;

                        if (prog > 1)
                        {
                            c.loc = pLoc;

                            active = false;
                            prog = 0;
                        }

                        break;
                    }
            }
        }

        internal void AllDone()
        {
            state = STATE_OUTIT;
        }

        /// <summary>
        /// One shock from the paddle animation. On the third shock the target gets back 35% of max
        /// HP. The revive is queued for sending only when a network session is active. The count is
        /// not capped, so shocks after the third repeat the heal and unlock.
        /// </summary>
        internal void Defib()
        {
            defibCount++;

            QuakeManager.SetQuake(0.1f);

            Game1.character[targ].cAnim.SetAnimation("paddled", true);
            Game1.character[targ].ethereal = true;
            // Clears any running dying timer so CheckNear judges this target by hp alone.
            Game1.character[targ].dyingFrame = 0;
            
            if (defibCount >= 3)
            {
                Game1.gamerPlayerMap.GetPlayer(c)?.achievements.achievement[2].Unlock(false);

                Game1.pMan.MakeHeartGlows(Game1.character[targ]);

                Game1.character[targ].hp = Game1.character[targ].GetMaxHP() * 0.35f;

                if (netplay.NetSession.IsActive())
                {
                    needsSendDefib = true;
                    needsSendDefibTarg = targ;
                }
            }
        }
    }
}
