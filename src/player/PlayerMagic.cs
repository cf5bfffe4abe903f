/*
 * Tracks per-spell cooldown timers for a player and draws the four-slot magic ring around the
 * character. Update runs each frame: it decides whether the ring should open from the magic key or
 * the inventory row, drains the coolDown entries and eases rtFrame toward 1 or 0. Draw then reads
 * the same coolDown, coolMax and rtFrame values to draw the ring, the filling cooldown gauges and
 * a flash for spells that have just come off cooldown. coolDown is indexed by the spell id stored
 * in a character's specialSlot, not by slot position: above 1 means still cooling, 0 to 1 is the
 * post-ready flash, and 0 or less is idle. CanUseMP and UseMP let other code test and shorten the
 * remaining cooldowns.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.character;
using CharlieWin.debug;
using MapEdit;

namespace CharlieWin.player
{
	public class PlayerMagic
	{
		/// <summary>
		/// Open amount of the ring, kept between 0 and 1 by Update; Draw treats 0 as closed and
		/// scales the ring from this value.
		/// </summary>
		public float rtFrame;

		/// <summary>
		/// Owning player, read for its inventory state: active, selY, alpha, delta and
		/// editSpellMode.
		/// </summary>
		private Player p;

		/// <summary>
		/// Remaining cooldown per spell id; with eight entries, a specialSlot value must be below 8
		/// to index it.
		/// </summary>
		public float[] coolDown;

		/// <summary>
		/// Starting cooldown per spell id, used only as the divisor for the gauge fill in Draw; a
		/// value of 1 or less disables the gauge for that spell.
		/// </summary>
		public float[] coolMax;

		/// <summary>
		/// Time accumulated while no cooldown is running; drives the idle reminder in Update.
		/// </summary>
		private float reminder;

		public PlayerMagic(Player p)
		{
			this.p = p;
			coolDown = new float[8];
			coolMax = new float[8];
		}

		/// <summary>
		/// Call once per frame before Draw, since Draw reads the rtFrame and coolDown values set
		/// here.
		/// </summary>
		public void Update(Character me)
		{
			bool mActiveMagic = false;

			// The ring may open only while the magic key is held during one of these idle, run or
			// sprint animations; any other animation leaves it closed.
			if (me.charKeys.keyMagic)
			{
				switch (me.cAnim.animName)
				{
					case "idle":
					case "run":
					case "sprint":

					case "idlew":
					case "runw":
					case "sprintw":

					case "idlec":
					case "runc":
					case "sprintc":

					case "idlex":
					case "runx":
					case "sprintx":

					case "idleg":
					case "rung":
					case "sprintg":

					case "idles":
					case "runs":
					case "sprints":

					case "idler":
					case "runr":
					case "sprintr":

					case "idled":
					case "rund":
					case "sprintd":

					case "idlea":
					case "runa":
					case "sprinta":

					case "idlem":
					case "runm":
					case "sprintm":
                        mActiveMagic = true;
						break;
				}
            }
            bool hasCoolDown = false;

			bool inCharacterSelect = false;

			// The flag is set when any character from index 4 onward exists with a nonzero team;
			// it doubles the drain rate below and gates the idle reminder.
			for (int pnum = 4; pnum < Game1.character.Length; pnum++)
			{
				if (Game1.character[pnum].exists && Game1.character[pnum].team != 0)
				{
					inCharacterSelect = true;
					break;
				}
			}

			for (int j = 0; j < coolDown.Length; j++)
			{
				// In video record or god mode any cooldown above 3 is cut to 3, so at most 2 units
				// of gauge remain before the spell is ready.
				if ((DebugMgr.vidRecordMode || DebugMgr.godMode) && coolDown[j] > 3)
				{
					coolDown[j] = 3;
				}
				// Cooldowns drain by frameTime, or half that when the flag is clear; e.g. with
				// frameTime 0.016, a value of 3 takes about 125 frames to reach 1 with the flag
				// set and 250 without.
				if (coolDown[j] > 0)
				{
					if (inCharacterSelect)
					{
						coolDown[j] -= Game1.frameTime;
					}
					else
					{
						coolDown[j] -= Game1.frameTime * 0.5f;
					}
					hasCoolDown = true;
				}
			}

			// Any running cooldown, including a flash in progress, restarts the idle reminder
			// timer.
			if (hasCoolDown)
			{
				reminder = 0;
			}
			else
			{
				reminder += Game1.frameTime;
				// After more than 30 idle units: without the flag it checks again 5 units later,
				// and if the inventory can't be shown it waits another 30. Otherwise it sets every
				// cooldown to 1, so all of them drain through the 0-to-1 flash range and Draw
				// pulses the whole ring.
				if (reminder > 30)
				{
					if (!inCharacterSelect)
					{
						reminder -= 5;
					}
					else if (!Game1.map.specialModeMgr.CanShowInv(me))
					{
						reminder -= 30;
					}
					else
					{
						reminder = -100f;

						for (int j = 0; j < coolDown.Length; j++)
						{
							coolDown[j] = 1;
						}
					}
				}
			}

			// While the inventory is open, the key state is ignored and the ring opens only when
			// the inventory cursor is on row 6.
			if (p.inv.active)
			{
				mActiveMagic = (p.inv.selY == 6);
			}

			// rtFrame moves 10 per unit of frameTime, so a full open or close takes 0.1 units,
			// clamped at 0 and 1.
			if (mActiveMagic)
			{
				if (rtFrame < 1)
				{
					rtFrame += Game1.frameTime * 10;
					if (rtFrame > 1)
					{
						rtFrame = 1;
					}
				}
			}
			else
			{
				if (rtFrame > 0)
				{
					rtFrame -= Game1.frameTime * 10;
					if (rtFrame < 0)
					{
						rtFrame = 0;
					}
				}
			}
		}

		/// <summary>
		/// Draws slot i of character cID at loc as a tinted frame plus the spell icon from
		/// PlayerInk.GetRect. An empty slot (specialSlot below 0) draws nothing, and a spell with
		/// cooldown 1 or more is drawn at alpha 0.25.
		/// </summary>
		public void DrawMagicSlot(Vector2 loc, float size, int i, int cID)
		{
			Character c = Game1.character[cID];

			if (c.stats.specialSlot[i] > -1)
			{
				float a = coolDown[c.stats.specialSlot[i]] >= 1f ? 0.25f : 1;

				Color c1 = new Color(1, 1, 1, a);
				Color c2 = new Color(1f, 1f, 1f, a);
				// Tint per slot position, matching Draw: 0 blue, 1 yellow with a red icon, 2
				// green, 3 red.
				switch (i)
				{
					case 2:
						c1 = new Color(0f, 1f, 0f, a);
						c2 = new Color(0.25f, 0.5f, 0f, a);
						
						break;
					case 3:
						c1 = new Color(1f, 0f, 0f, a);
						c2 = new Color(0.4f, 0f, 0f, a);
						
						break;
					case 0:
						c1 = new Color(0.2f, 0.23f, 1f, a);
						c2 = new Color(0.25f, 0.5f, 1f, a);
						
						break;
					case 1:
						c1 = new Color(1f, 1f, 0f, a);
						c2 = new Color(1f, 0f, 0f, a);
						
						break;
				}
				// Frame cells form a 2x2 grid of 128-pixel cells at (768,384): slot 0 top left, 1
				// top right, 2 bottom left, 3 bottom right; the 64,64 origin centers each cell on
				// loc.
				SpriteTools.sprite.Draw(Game1.attribsTex, loc, new Rectangle(768 + (i % 2) * 128, 384 + (i / 2) * 128, 128, 128), c1, 0f, new Vector2(64f, 64f), size, SpriteEffects.None, 1f);
				Rectangle a2 = PlayerInk.GetRect(c, i);
				SpriteTools.sprite.Draw(Game1.attribsTex, loc, a2, c2, 0f, new Vector2(64f, 64f), size, SpriteEffects.None, 1f);
            }
		}

		/// <summary>
		/// HUD entry point: draws the ring at the character's screen position, with no highlight,
		/// only once the inventory has fully faded out.
		/// </summary>
		public void Draw(Character me)
		{
			if (p.inv.alpha <= 0)
			{
				Vector2 cVec = ScrollManager.GetScreenLoc(me.loc, 0);
				Draw(me, cVec, false, -1);
			}
		}

		/// <summary>
		/// Draws the ring around cVec; highlight selects a slot for the spinning marker, or -1 for
		/// none, and invActive hides the cooldown gauges and swaps the center button.
		/// </summary>
		public void Draw(Character me, Vector2 cVec, bool invActive, int highlight)
		{
			// When the inventory can be shown, the method continues even with the ring closed, so
			// the ready flash below can still draw.
			if ((!Game1.map.specialModeMgr.CanShowInv(me) && rtFrame <= 0) || DebugMgr.vidRecordMode ||
				DebugCam.hideHud)
			{
				return;
			}

			if (!invActive)
			{
				// anarchiMeter is the strongest flash among equipped slots whose cooldown lies in
				// (0,1). As a cooldown falls from 1, cm = 2*(1-cd) rises to 1.5 at 0.25, holds at
				// 1.5 down to 0.1, then falls as 15*cd; e.g. cd 0.9 gives 0.2 and cd 0.05 gives
				// 0.75. Color alpha saturates at 1.
				float anarchiMeter = 0;
				float cm;

				for (int i = 0; i < 4; i++)
				{
					if (me.stats.specialSlot[i] > -1 && coolDown[me.stats.specialSlot[i]] > 0 &&  coolDown[me.stats.specialSlot[i]] < 1)
					{
						cm = coolDown[me.stats.specialSlot[i]];
						cm = cm < 0.1f ? cm * 7.5f : (cm < 0.25f ? 0.75f : 1f - cm);
						cm *= 2f;
						
						if (cm > anarchiMeter)
						{
							anarchiMeter = cm;
						}
					}
				}
				// While any slot flashes, every equipped slot already below 1 is drawn at the
				// flash alpha, not only the one that has just become ready.
				for (int i = 0; i < 4; i++)
				{
					if ((me.stats.specialSlot[i] > -1 && 
						((coolDown[me.stats.specialSlot[i]] > 0 && coolDown[me.stats.specialSlot[i]] < 1) || 
						(anarchiMeter > 0))) && (coolDown[me.stats.specialSlot[i]] < 1))
					{
						float size = 1f;
						Color c1 = new Color(0f, 0f, 0f, 1f);
						Color c2 = Color.White;

						Vector2 pos = new Vector2();
                        float psize = size * 60;

						float a = coolDown[me.stats.specialSlot[i]];
						cm = a;
						cm = cm < 0.1f ? cm * 7.5f : (cm < 0.25f ? 0.75f : 1f - cm);
						cm *= 2f;
						// Slots sit 60 pixels from the center: 0 left, 1 up, 2 down, 3 right.
						switch (i)
						{
							case 2:
                                c2 = new Color(0f, 1f, 0f, anarchiMeter);
								c1 = new Color(0.25f, 0.5f, 0f, anarchiMeter);
								pos.Y += psize;
								break;
							case 3:
								c2 = new Color(1f, 0f, 0f, anarchiMeter);
								c1 = new Color(0.4f, 0f, 0f, anarchiMeter);
								pos.X += psize;
								break;
							case 0:
								c2 = new Color(0.2f, 0.23f, 1f, anarchiMeter);
								c1 = new Color(0.25f, 0.5f, 1f, anarchiMeter);
								pos.X -= psize;
								break;
							case 1:
								c2 = new Color(1f, 1f, 0f, anarchiMeter);
								c1 = new Color(1f, 0f, 0f, anarchiMeter);
								pos.Y -= psize;
								break;
						}
						SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
							new Rectangle(768 + (i % 2) * 128, 384 + (i / 2) * 128, 128, 128), c2,
							0f, new Vector2(64f, 64f), size * 0.6f, SpriteEffects.None, 1f);
                        if (me.stats.specialSlot[i] > -1)
                        {
                            Rectangle a2 = PlayerInk.GetRect(me, i);
                            SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
                                a2, c1,
                                0f, new Vector2(64f, 64f), size * 0.45f, SpriteEffects.None, 1f);
                            // For a slot that is itself flashing, three additive copies of the
                            // icon grow with a = cooldown - 0.25, floored at 0; e.g. cooldown 0.5
                            // gives scales 0.7, 1.45 and 2.45. The batch is restarted around them
                            // so only these three use additive blending, and later sprites return
                            // to alpha blending.
                            if (a > 0 && a < 1)
                            {
                                SpriteTools.End();
                                SpriteTools.BeginAdditive();
                                c1 = new Color(1, 1, 1, cm * 0.2f);
                                a -= 0.25f;
                                if (a < 0) a = 0;
                                SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
                                                    a2, c1,
                                                    0f, new Vector2(64f, 64f), size * 0.45f + a, SpriteEffects.None, 1f);
                                SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
                                                    a2, c1,
                                                    0f, new Vector2(64f, 64f), size * 0.45f + (a * 4), SpriteEffects.None, 1f);
                                SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
                                                    a2, c1,
                                                    0f, new Vector2(64f, 64f), size * 0.45f + (a * 8), SpriteEffects.None, 1f);
                                SpriteTools.End();
                                SpriteTools.BeginAlpha();

                            }
                        }
					}
				}
                // The center button fades with the same flash alpha.
                if (anarchiMeter > 0)
                {
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.AnarChi, cVec, new Color(1, 1, 1, anarchiMeter),
                                                0f, new Vector2(64f, 64f), 0.65f, SpriteEffects.None, 1f);
                }
			}

			// Everything past this point belongs to the open ring.
			if (rtFrame <= 0)
			{
				return;
			}

			float size2 = rtFrame;
			// dRTFrame overshoots as the ring opens: rtFrame 0.5 gives 1.2, while 1 gives about
			// 1.0, since sin(3.14) is near zero.
			float dRTFrame = size2 + ((float)Math.Sin(size2 * 3.14f)) * 0.7f;

			// The highlight marker is skipped in edit-spell mode; two copies of one sprite turn at
			// 2 and -1 times inv.delta, so they spin in opposite directions.
			if (highlight > -1 && !p.inv.editSpellMode)
			{
				for (int i = 0; i < 4; i++)
				{
					if (highlight == i)
					{
						Vector2 pos = new Vector2();
						float psize = dRTFrame * 60;
						// The vertical slots, 1 and 2, sit at 0.8 of the horizontal distance.
						switch (i)
						{
							case 2:
								psize *= 0.8f;
								pos.Y += psize;
								break;
							case 3:
								pos.X += psize;
								break;
							case 0:
								pos.X -= psize;
								break;
							case 1:
								psize *= 0.8f;
								pos.Y -= psize;
								break;
						}

						Game1.drawMgr.GetSpritesTexture().Draw(cVec + pos, 14, new Vector2(1f, 1f) * dRTFrame * 1.2f, 0f, 1f, 1f, 1f, 1f);

						Vector2 cOffset = new Vector2(67, 63);

						SpriteTools.sprite.Draw(Game1.attribsTex,
							cVec + pos,
							new Rectangle(1024, 512, 128, 128), new Color(1, 1, 1, 0.5f),
							p.inv.delta * 2,
							cOffset, dRTFrame * 0.85f, SpriteEffects.None, 1f);

						SpriteTools.sprite.Draw(Game1.attribsTex,
							cVec + pos,
							new Rectangle(1024, 512, 128, 128), new Color(1, 1, 1, 0.5f),
							-p.inv.delta,
							cOffset, dRTFrame * 0.85f, SpriteEffects.None, 1f);
					}
				}
			}

			for (int i = 0; i < 4; i++)
			{
				Color c1 = new Color(0f, 0f, 0f, 1f);
				Color c2 = new Color(1f, 1f, 1f, 0.9f);

				Vector2 pos = new Vector2();
				float psize = dRTFrame * 60;

                // Each slot is tied to a controller action shown as its button hint: 0
                // NormalAttack, 1 HeavyAttack, 2 JumpAccept, 3 GrabCancel.
                melvelinPort.InputAction joypadButton = melvelinPort.InputAction.JumpAccept;

				switch (i)
				{
					case 2:
						c2 = new Color(0f, 1f, 0f, 0.8f);
						c1 = new Color(0.25f, 0.5f, 0f, 1);

						psize *= 0.8f;
						pos.Y += psize;

                        joypadButton = melvelinPort.InputAction.JumpAccept;

						break;
					case 3:
						c2 = new Color(1f, 0f, 0f, 0.8f);
						c1 = new Color(0.4f, 0f, 0f, 1);

						pos.X += psize;

                        joypadButton = melvelinPort.InputAction.GrabCancel;

						break;
					case 0:
						c2 = new Color(0.2f, 0.23f, 1f, 0.8f);
						c1 = new Color(0.25f, 0.5f, 1, 1);

						pos.X -= psize;

                        joypadButton = melvelinPort.InputAction.NormalAttack;

						break;
					case 1:
						c2 = new Color(1f, 1f, 0f, 0.8f);
						c1 = new Color(1f, 0f, 0f, 1);

						psize *= 0.8f;
						pos.Y -= psize;

                        joypadButton = melvelinPort.InputAction.HeavyAttack;
						break;
				}

				// percent is the share of the cooldown still to run above 1,
				// (coolDown-1)/(coolMax-1); e.g. coolDown 3 with coolMax 5 gives 0.5. It stays 1,
				// drawn as ready, for spell id 8, when the spell isn't cooling, when coolMax is 1
				// or less, and while invActive.
				float percent = 1;
				if (me.stats.specialSlot[i] > -1)
				{
					if (me.stats.specialSlot[i] != 8 && coolDown[me.stats.specialSlot[i]] > 1 && !invActive && coolMax[me.stats.specialSlot[i]] > 1)
					{
						percent = (coolDown[me.stats.specialSlot[i]] - 1) / (coolMax[me.stats.specialSlot[i]] - 1);
					}
				}
				else
				{
					// Empty slots keep percent at 1 and draw only a faint dark frame.
					c2 = new Color(0, 0, 0, 0.2f);
				}

				if (percent < 1)
				{
					SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
						new Rectangle(768 + (i % 2) * 128, 384 + (i / 2) * 128, 128, 128), new Color(0, 0, 0, 0.2f),
						0f, new Vector2(64f, 64f), dRTFrame * 0.6f, SpriteEffects.None, 1f);

					float f = coolDown[me.stats.specialSlot[i]];

					// pr crops the top pr rows off the frame and icon, and the origin moves up by
					// pr so the remaining rows stay in place; percent 0.5 gives pr 64 and shows
					// only the bottom half, so the fill rises as the cooldown drains.
					int pr = (int)(percent * 128);

					SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
						new Rectangle(768 + (i % 2) * 128, 384 + (i / 2) * 128 + pr, 128, 128 - pr),
						new Color((int)c2.R, c2.G, c2.B, 100),
						0f, new Vector2(64f, 64f - pr), dRTFrame * 0.6f, SpriteEffects.None, 1f);

					Rectangle a2 = PlayerInk.GetRect(me, i);

					a2.Y += pr;
					a2.Height -= pr;

					SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
						a2, new Color((int)c1.R, c1.G, c1.B, 100),
						0f, new Vector2(64f, 64f - pr), dRTFrame * 0.45f, SpriteEffects.None, 1f);

					// Two flattened ellipses mark the fill level: their offset follows percent,
					// and their width, 0.3 + 0.5*sin(percent*pi), is widest (0.8) at half and
					// narrowest (0.3) at empty or full.
					SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos + new Vector2(0, ((percent - 0.5f) * dRTFrame) * 75),
						new Rectangle(1024, 512, 128, 128),
						new Color(c2.R / 2 + 150, c2.G / 2 + 150, c2.B / 2 + 150, 100),
						0f, new Vector2(64f, 64f), dRTFrame * new Vector2(0.3f + 0.5f * (float)Math.Sin(percent * 3.1415f), 0.075f), SpriteEffects.None, 1f);
					SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos + new Vector2(0, ((percent - 0.5f) * dRTFrame) * 55),
						new Rectangle(1024, 512, 128, 128),
						new Color(c1.R / 2 + 150, c1.G / 2 + 150, c1.B / 2 + 150, 100),
						0f, new Vector2(64f, 64f), dRTFrame * new Vector2(0.3f + 0.5f * (float)Math.Sin(percent * 3.1415f), 0.075f), SpriteEffects.None, 1f);

					// Ten faint particles are spaced at tenths, shifted by the current cooldown f
					// and wrapped into 0..1; e.g. j 3 with f 2.45 gives 0.75. Only those with pInc
					// above percent, which lie below the level line inside the fill, are drawn,
					// and they drift as f drains.
					for (int j = 0; j < 10; j++)
					{
						float pInc = j / 10f + f;
						pInc -= (int)pInc;
						if (pInc > percent)
						{
							SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos + new Vector2(0, ((pInc - 0.5f) * dRTFrame) * 55),
								new Rectangle(1024, 512, 128, 128),
								new Color(1, 1, 1, 0.2f),
								0f, new Vector2(64f, 64f), dRTFrame * new Vector2(0.3f + 0.5f * (float)Math.Sin(pInc * 3.1415f), 0.075f), SpriteEffects.None, 1f);
						}
					}
				}
				else
				{
					SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
						new Rectangle(768 + (i % 2) * 128, 384 + (i / 2) * 128, 128, 128), c2,
						0f, new Vector2(64f, 64f), dRTFrame * 0.6f, SpriteEffects.None, 1f);

					if (me.stats.specialSlot[i] > -1)
					{
						Rectangle a2 = PlayerInk.GetRect(me, i);
						SpriteTools.sprite.Draw(Game1.attribsTex, cVec + pos,
							a2, c1,
							0f, new Vector2(64f, 64f), dRTFrame * 0.45f, SpriteEffects.None, 1f);

                        // Button hints appear below each ready icon only when
                        // melvelinPort.RenderingKeyboard() is true and edit-spell mode is off.
                        if (melvelinPort.RenderingKeyboard() && !p.inv.editSpellMode)
                        {
                            melvelinPort.DrawButtonAttrib(joypadButton, cVec + pos + new Vector2(0, 32), Color.White,
                                                        0f, new Vector2(64f, 64f), dRTFrame * 0.45f, SpriteEffects.None, 1f);
                        }
					}
				}

				// In edit-spell mode each slot shows its action button; slot 2 keeps the
				// JumpAccept default.
				if (invActive && p.inv.editSpellMode)
				{
                    melvelinPort.InputAction a1 = melvelinPort.InputAction.JumpAccept;
					float sizePlus = 0.5f;
					switch (i)
					{
						case 0:
                            a1 = melvelinPort.InputAction.NormalAttack;
							break;
						case 1:
                            a1 = melvelinPort.InputAction.HeavyAttack;
							break;
						case 3:
                            a1 = melvelinPort.InputAction.GrabCancel;
							sizePlus *= 0.8f;
							break;
					}

					// spin is the fractional part of five cycles per 2*pi of inv.delta; in the
					// first tenth of each cycle the button grows by up to 0.1 and in the next
					// tenth shrinks back, e.g. spin 0.15 adds 0.05.
					float spin = (p.inv.delta / (float)(2 * Math.PI));
					spin *= 5;
					spin -= (int)spin;
					if (spin < 0.1f)
					{
						sizePlus += spin;
					}
					else if (spin < 0.2f)
					{
						sizePlus += (0.2f - spin);
					}

                    melvelinPort.DrawButtonAttrib(a1, cVec + pos,
                                                Color.White, 0f, new Vector2(64f, 64f), sizePlus, SpriteEffects.None, 1f);
				}
			}

			// The center shows JumpAccept in the inventory outside edit mode, and AnarChi on the
			// HUD, scaled with the opening ring.
			if (invActive)
			{
                if (!p.inv.editSpellMode)
                {
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.JumpAccept, cVec,
                                                new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.None, 1f);
                }
			}
			else
			{
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.AnarChi, cVec,
                                            new Color(1, 1, 1, dRTFrame), 0f, new Vector2(64f, 64f), dRTFrame * 0.55f, SpriteEffects.None, 1f);
			}
		}

		/// <summary>
		/// Returns true when the spell in any equipped slot is still cooling above 1.
		/// </summary>
		internal bool CanUseMP(Character me)
		{
			for (int i = 0; i < 4; i++)
			{
				if (me.stats.specialSlot[i] > -1 && coolDown[me.stats.specialSlot[i]] > 1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Takes amt off every cooling spell, not only equipped ones, and stops each at 1 so none
		/// enters the flash range from here; e.g. 2.5 minus 1 gives 1.5, while 2.5 minus 2 clamps
		/// to 1.
		/// </summary>
		internal void UseMP(Character me, float amt)
		{
			for (int i = 0; i < coolDown.Length; i++)
			{
				if (coolDown[i] > 1)
				{
					coolDown[i] -= amt;
					if (coolDown[i] < 1)
					{
						coolDown[i] = 1;
					}
				}
			}
		}
	}
}
