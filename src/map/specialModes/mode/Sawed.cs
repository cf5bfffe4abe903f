/*
 * Runs a timed button-prompt minigame in which up to four players each saw at a fixed spot on the
 * sawed map, with a zombie held beside two of them. The mode value drives a fixed sequence: 3 is a
 * five-second fade-in, 0 is a five-second hold, 2 is the minigame itself, and 1 kills the mode and
 * switches the music. Each player's progress lives in a CharTrack array. Update advances it,
 * DrawFore renders it as a ring with a swinging button icon, and the four net methods copy a
 * successCount byte and a key byte per slot between host and clients.
 */
using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using System;

namespace CharlieWin.map.specialModes.mode
{
	public class Sawed : SpecialMode
	{
		/// <summary>
		/// Slot 4 is marked absent before SetLocs so that SetLocs initialises it as the zombie when
		/// a player with defIdx 0 is present. track must be allocated here because Update, DrawFore
		/// and the net methods index it for all four slots.
		/// </summary>
		public override void Init()
		{
			Game1.Clear();
			Game1.map.Read("map/data/sawed.zax");
			Game1.player.LeftMapInit();
			Game1.map.transMgr.Clear();
			this.mode = 3;
			this.frame = 0f;
			Game1.character[4].exists = false;
			this.SetLocs();
			this.track = new Sawed.CharTrack[4];
			for (int i = 0; i < 4; i++)
			{
				// CharTrack is a struct, so Init is called on the array element itself; calling it
				// on a copy would leave the stored entry unchanged.
				this.track[i].Init();
			}
			base.Init();
		}

		/// <summary>
		/// Writes eight bytes: successCount then key for slots 0–3 in order. HostNetReceive reads
		/// them back in the same order, so the two must change together. Both values fit a byte,
		/// because successCount is not raised past 20 and key is re-rolled from the four actions
		/// Update checks.
		/// </summary>
		internal override void ClientNetSend(PacketWriter writer)
		{
			for (int i = 0; i < 4; i++)
			{
				NetPacker.WriteByte(writer, this.track[i].successCount);
				NetPacker.WriteByte(writer, this.track[i].key);
			}
			base.ClientNetSend(writer);
		}

		/// <summary>
		/// Both bytes of every slot are read even when they are discarded, which keeps the reader
		/// aligned with the fixed layout. Only slots whose character exists and is remote are
		/// overwritten, so a locally controlled player's track is not replaced by client data.
		/// </summary>
		internal override void HostNetReceive(PacketReader reader)
		{
			for (int i = 0; i < 4; i++)
			{
				int successCount = NetPacker.ReadByte(reader);
				int key = NetPacker.ReadByte(reader);
				if (Game1.character[i].exists && Game1.character[i].charUpdate.IsRemoteCharacter())
				{
					this.track[i].successCount = successCount;
					this.track[i].key = key;
				}
			}
			base.HostNetReceive(reader);
		}

		/// <summary>
		/// Uses the same eight-byte layout as ClientNetSend, and ClientNetReceive mirrors it.
		/// </summary>
		internal override bool HostNetSend(PacketWriter writer)
		{
			for (int i = 0; i < 4; i++)
			{
				NetPacker.WriteByte(writer, this.track[i].successCount);
				NetPacker.WriteByte(writer, this.track[i].key);
			}
			return base.HostNetSend(writer);
		}

		/// <summary>
		/// Applies the same filter as HostNetReceive: each client keeps its own players' tracks and
		/// takes the host's values only for remote slots.
		/// </summary>
		internal override void ClientNetReceive(PacketReader reader)
		{
			for (int i = 0; i < 4; i++)
			{
				int successCount = NetPacker.ReadByte(reader);
				int key = NetPacker.ReadByte(reader);
				if (Game1.character[i].exists && Game1.character[i].charUpdate.IsRemoteCharacter())
				{
					this.track[i].successCount = successCount;
					this.track[i].key = key;
				}
			}
			base.ClientNetReceive(reader);
		}

		internal override bool GetGrindDraw()
		{
			return this.mode == 3;
		}

		/// <summary>
		/// Places each existing player in slots 0–3 at a fixed point chosen by defIdx, facing 1 and
		/// playing the looping "saw" animation. defIdx 0 also spawns or reuses the zombie in slot
		/// 4, and defIdx 4 does the same for slot 5; both zombies are forced to "vic" and face 0.
		/// Update calls this every tick in modes 3 and 0, and the animation-name checks stop those
		/// repeated calls from restarting animations that are already running.
		/// </summary>
		private void SetLocs()
		{
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists)
				{
					switch (Game1.character[i].defIdx)
					{
					case 0:
					{
						Game1.character[i].loc = new Vector3(605f, 755f, 0f);
						if (!Game1.character[4].exists)
						{
							Game1.character[4].Init(new Vector3(659f, 790f, 0f), -1, "zombie", CharlieWin.character.Character.Team.GoodGuys);
						}
						if (Game1.character[4].cAnim.animName != "vic")
						{
							Game1.character[4].cAnim.SetAnimation("vic");
						}
						Game1.character[4].face = 0;
						break;
					}
					case 1:
						Game1.character[i].loc = new Vector3(464f, 938f, 0f);
						break;
					case 2:
						Game1.character[i].loc = new Vector3(772f, 680f, 0f);
						break;
					case 3:
						Game1.character[i].loc = new Vector3(733f, 1111f, 0f);
						break;
					case 4:
					{
						Game1.character[i].loc = new Vector3(805f, 805f, 0f);
						if (!Game1.character[5].exists)
						{
							Game1.character[5].Init(new Vector3(719f, 790f, 0f), -1, "zombie", CharlieWin.character.Character.Team.GoodGuys);
						}
						if (Game1.character[5].cAnim.animName != "vic")
						{
							Game1.character[5].cAnim.SetAnimation("vic");
						}
						Game1.character[5].face = 0;
						break;
					}
					}
					Game1.character[i].face = 1;
					if (Game1.character[i].cAnim.animName != "saw")
					{
						Game1.character[i].cAnim.SetAnimation("saw", true);
					}
				}
			}
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		/// <summary>
		/// The HUD stays hidden through the fade-in (3) and the hold (0) and appears only once the
		/// minigame starts.
		/// </summary>
		internal override bool GetHideHUD()
		{
			return this.mode == 3 || this.mode == 0;
		}

		public override bool IsAnimatedInvUse()
		{
			return false;
		}

		internal override bool CanJoin()
		{
			return false;
		}

		/// <summary>
		/// In mode 2 the intensity is frame clamped to 1, so the effect ramps in over the first
		/// unit. frame is advanced here as well as in Update. A flash is added only while
		/// (int)frame / 2 % 5 is 0, that is for frame in [0,2), [10,12) and so on, and its shape
		/// follows the fractional part of frame. Example: frame 10.15 gives a flicker of 0.15,
		/// which falls in the middle band and adds the full 0.2 to brite.
		/// </summary>
		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{
			int currentMode = this.mode;
			if (currentMode == 2)
			{
				float intensity = base.frame;
				if (intensity > 1f)
				{
					intensity = 1f;
				}
				QuakeManager.SetQuake(intensity * 0.025f);
				base.frame += Game1.frameTime;
				Game1.Map().gamma = 0f;
				float flicker = base.frame * 1f;
				flicker -= (float)((int)flicker);
				if ((int)base.frame / 2 % 5 == 0)
				{
					float flash = 0.2f;
					if (flicker < 0.1f)
					{
						mapFx.brite += flicker * flash;
					}
					else if (flicker < 0.2f)
					{
						mapFx.brite += flash;
					}
					else if (flicker < 0.3f)
					{
						mapFx.brite += (0.4f - flicker) * flash;
					}
				}
				// Adds a burst at a point jittered up to 0.1 from screen centre, then lowers gamma
				// and raises brite in proportion to intensity.
				CharlieWin.draw.FXDraw.SetBurst(new Vector2(0.5f, 0.5f) + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 0.1f, 0.05f);
				mapFx.gamma -= intensity * 0.1f;
				mapFx.brite += intensity * 0.2f;
			}
			base.SetGradients(mapFx);
		}

		/// <summary>
		/// Modes run 3 → 0 → 2 → 1, and each stage resets frame to 0 when it ends. Only mode 2
		/// waits on the players rather than on the clock.
		/// </summary>
		public override void Update()
		{
			switch (this.mode)
			{
			case 1:
				Game1.Map().gamma = 0f;
				base.Kill();
				CharlieWin.sfx.Music.SetMusic(17);
				break;
			case 2:
			{
				float intensity = base.frame;
				if (intensity > 1f)
				{
					intensity = 1f;
				}
				QuakeManager.SetQuake(intensity * 0.25f);
				// Each time frame·15 crosses a whole number and Rand.CoinToss(0.1f) passes, frame
				// is pulled back by up to 1. This makes the clamped quake intensity stutter
				// instead of holding steady at full strength.
				float lastFrame = base.frame;
				base.frame += Game1.frameTime;
				Game1.Map().gamma = 0f;
				if ((int)(lastFrame * 15f) != (int)(base.frame * 15f) && Rand.CoinToss(0.1f))
				{
					base.frame -= Rand.GetRandomFloat(0f, 1f);
				}
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists && !this.track[i].IsDone())
					{
						this.track[i].Update();
						// offset is the angle between the swinging button icon, which sits at
						// cos(prog)·π/2, and the target marker at targ; DrawFore draws both at
						// these same angles. Example: prog 0 with targ 0.5 puts the icon at π/2,
						// so offset is about 1.07, outside the ±0.75 window.
						float offset = (float)Math.Cos((double)this.track[i].prog) * 1.5707964f - this.track[i].targ;
						// Pressing any of the four action keys counts as an attempt. It succeeds
						// only inside the window and only if the pressed key matches track.key (0
						// jump, 1 grab, 2 attack, 3 strong); a wrong key or a mistimed press calls
						// Fail.
						if (Game1.character[i].charKeys.keyJump || Game1.character[i].charKeys.keyGrab || Game1.character[i].charKeys.keyAttack || Game1.character[i].charKeys.keyStrong)
						{
							bool hit = false;
							if (offset > -0.75f && offset < 0.75f)
							{
								switch (this.track[i].key)
								{
								case 0:
									if (Game1.character[i].charKeys.keyJump)
									{
										hit = true;
									}
									break;
								case 1:
									if (Game1.character[i].charKeys.keyGrab)
									{
										hit = true;
									}
									break;
								case 2:
									if (Game1.character[i].charKeys.keyAttack)
									{
										hit = true;
									}
									break;
								case 3:
									if (Game1.character[i].charKeys.keyStrong)
									{
										hit = true;
									}
									break;
								}
							}
							if (hit)
							{
								this.track[i].Success();
							}
							else
							{
								this.track[i].Fail();
							}
						}
						// On the tick a track becomes done, the player switches to "sawkey" and
						// the zombie paired with them in SetLocs gets dyingFrame 1: slot 4 for
						// defIdx 0, slot 5 for defIdx 4.
						if (this.track[i].IsDone())
						{
							Game1.character[i].cAnim.SetAnimation("sawkey", true);
							int defIdx = Game1.character[i].defIdx;
							if (defIdx != 0)
							{
								if (defIdx == 4)
								{
									Game1.character[CHAR_K_VIC].dyingFrame = 1f;
								}
							}
							else
							{
								Game1.character[4].dyingFrame = 1f;
							}
						}
					}
				}
				// The stage ends only when every existing player is done and none is still showing
				// "sawkey", so the finishing animation plays out first. Only a non-client moves
				// the mode on to 1.
				bool allDone = true;
				for (int j = 0; j < 4; j++)
				{
					if (Game1.character[j].exists)
					{
						if (!this.track[j].IsDone())
						{
							allDone = false;
						}
						else if (Game1.character[j].cAnim.animName == "sawkey")
						{
							allDone = false;
						}
					}
				}
				if (allDone && !NetSession.IsClient())
				{
					this.mode = 1;
					base.frame = 0f;
				}
				break;
			}
			case 3:
				this.SetLocs();
				for (int k = 0; k < 4; k++)
				{
					if (Game1.character[k].exists)
					{
						// Sets each present player's cAnim.key to 0 on every tick of the fade-in.
						Game1.character[k].cAnim.key = 0;
					}
				}
				// Modes 3 and 0 each last until frame passes 5; leaving mode 3 starts music 18.
				base.frame += Game1.frameTime;
				if (base.frame > 5f)
				{
					this.mode = 0;
					base.frame = 0f;
					CharlieWin.sfx.Music.SetMusic(18);
				}
				break;
			case 0:
				this.SetLocs();
				base.frame += Game1.frameTime;
				if (base.frame > 5f)
				{
					this.mode = 2;
					base.frame = 0f;
				}
				break;
			}
			base.Update();
		}

		internal override bool GetFriendlyFireBlock()
		{
			return true;
		}

		/// <summary>
		/// In mode 3 a black full-screen quad is drawn with alpha 5 - frame. XNA clamps float
		/// colour channels to 1, so the screen stays fully black until frame 4 and then fades over
		/// the last unit; for example, frame 4.5 gives alpha 0.5.
		/// </summary>
		internal override void DrawFore()
		{
			int currentMode = this.mode;
			if (currentMode != 2)
			{
				if (currentMode == 3)
				{
					if (this.frame < 5f)
					{
						SpriteTools.BeginAlpha();
						SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, 5f - this.frame));
						SpriteTools.End();
					}
				}
			}
			else
			{
				SpriteTools.BeginAlpha();
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists && !this.track[i].IsDone())
					{
						// Each player's ring is centred on their screen position plus an offset
						// chosen by defIdx, and defIdx also sets the base angle. Both the offsets
						// and the 100-unit radius are scaled by cannedDepth[0].
						Vector2 center = MapEdit.ScrollManager.GetScreenLoc(Game1.character[i].loc, 0);
						float baseAngle = 0.7853982f;
						int defIdx = Game1.character[i].defIdx;
						if (defIdx != 0)
						{
							if (defIdx != 1)
							{
								if (defIdx != 2)
								{
									if (defIdx != 3)
									{
										if (defIdx == 4)
										{
											baseAngle = 1.25f;
											center += new Vector2(110f, -50f) * MapEdit.ScrollManager.cannedDepth[0];
										}
									}
									else
									{
										baseAngle = 2.5f;
										center += new Vector2(-120f, -60f) * MapEdit.ScrollManager.cannedDepth[0];
									}
								}
								else
								{
									baseAngle = 0f;
									center += new Vector2(250f, -160f) * MapEdit.ScrollManager.cannedDepth[0];
								}
							}
							else
							{
								baseAngle = MathHelper.Pi;
								center += new Vector2(-50f, -160f) * MapEdit.ScrollManager.cannedDepth[0];
							}
						}
						else
						{
							baseAngle = 1f;
							center += new Vector2(110f, -50f) * MapEdit.ScrollManager.cannedDepth[0];
						}
						float angle = baseAngle + this.track[i].targ;
						Vector2 pos = center + new Vector2((float)Math.Cos((double)angle), (float)Math.Sin((double)angle)) * new Vector2(100f, 100f) * MapEdit.ScrollManager.cannedDepth[0];
						// The target marker is drawn twice, spinning at prog·3 and prog·6. While
						// failFrame is positive it is tinted 1 - failFrame·6 and jittered by up to
						// failFrame·16 on each axis; for example, failFrame 0.1 gives a tint of
						// 0.4 and up to 1.6 of jitter.
						for (int j = 0; j < 2; j++)
						{
							float tint = (this.track[i].failFrame > 0f) ? (1f - this.track[i].failFrame * 6f) : 1f;
							Game1.drawMgr.GetSpritesTexture().Draw(pos + ((this.track[i].failFrame > 0f) ? (Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * this.track[i].failFrame * 16f) : default(Vector2)), 1, new Vector2(1f, 1f) * 0.5f, this.track[i].prog * 3f * (float)(j + 1), 1f, tint, tint, 1f);
						}
						// The button icon swings across baseAngle ± π/2 as prog advances and shows
						// the action matching track.key. Any key outside 0–3 draws the jump
						// prompt.
						angle = (float)Math.Cos((double)this.track[i].prog) * 1.5707964f + baseAngle;
						pos = center + new Vector2((float)Math.Cos((double)angle), (float)Math.Sin((double)angle)) * new Vector2(100f, 100f) * MapEdit.ScrollManager.cannedDepth[0];
						int key = this.track[i].key;
						melvelinPort.InputAction button;
						switch (key)
						{
						case 0:
							button = melvelinPort.InputAction.JumpAccept;
							break;
						case 1:
							button = melvelinPort.InputAction.GrabCancel;
							break;
						case 2:
							button = melvelinPort.InputAction.NormalAttack;
							break;
						case 3:
							button = melvelinPort.InputAction.HeavyAttack;
							break;
						default:
							button = melvelinPort.InputAction.JumpAccept;
							break;
						}
						melvelinPort.DrawButtonAttrib(button, pos, Color.White, 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.None, 1f);
					}
				}
				SpriteTools.End();
			}
			base.DrawFore();
		}

		private const int CHAR_VIC = 4;

		private const int CHAR_K_VIC = 5;

		private Sawed.CharTrack[] track;

		/// <summary>
		/// Holds one player's minigame state: prog is the phase of the swinging icon, targ the
		/// target angle, key the required action, successCount the hits so far and failFrame the
		/// time left on the fail shake.
		/// </summary>
		private struct CharTrack
		{
			public void Init()
			{
				this.successCount = 0;
				this.prog = 0f;
				this.speed = 1f;
				this.targ = 0f;
				this.key = 0;
				this.failFrame = 0f;
			}

			/// <summary>
			/// Speed is rebuilt every tick as 3 plus 0.1 per success, capped at 5; for example, 10
			/// successes give 4 radians of prog per unit of frameTime. prog is pulled back by 2π
			/// whenever it passes 2π, and failFrame counts down once it is positive.
			/// </summary>
			internal void Update()
			{
				this.speed = 3f;
				this.speed += (float)this.successCount * 0.1f;
				if (this.speed > 5f)
				{
					this.speed = 5f;
				}
				this.prog += this.speed * Game1.frameTime;
				if (this.prog > MathHelper.TwoPi)
				{
					this.prog -= MathHelper.TwoPi;
				}
				if (this.failFrame > 0f)
				{
					this.failFrame -= Game1.frameTime;
				}
			}

			/// <summary>
			/// A hit draws a new target in [-π/2, π/2] and a new key, and counts toward the 20 that
			/// IsDone requires.
			/// </summary>
			internal void Success()
			{
				CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "hit");
				this.targ = Rand.GetRandomFloat(-1f, 1f) * 1.5707963705062866f;
				this.key = Rand.GetRandomInt(0, 4);
				this.successCount++;
			}

			internal bool IsDone()
			{
				return this.successCount >= 20;
			}

			/// <summary>
			/// A miss leaves successCount unchanged, starts the 0.5 shake timer, and re-rolls the
			/// target and key.
			/// </summary>
			internal void Fail()
			{
				CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "thud");
				this.failFrame = 0.5f;
				this.targ = Rand.GetRandomFloat(-1f, 1f) * 1.5707963705062866f;
				this.key = Rand.GetRandomInt(0, 4);
			}

			private const int MAX = 20;

			public int successCount;

			public float prog;

			public float speed;

			public int key;

			public float targ;

			public float failFrame;
		}
	}
}
