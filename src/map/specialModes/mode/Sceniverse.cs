/*
 * Plays a scripted scene on the scene map in which five characters in slots 4–8 orbit above a
 * glowing smashable (def 75) until no such smashable remains, which unlocks the current
 * playthrough's band for the players. Update advances frame every tick and steps mode 2 (orbit) →
 * 1 (release and fly off left) → 4 (floating debris, then a black transition to "opera").
 * SetGradients adds brightness and glows specific to each mode. The "sceneunlock" flag and the
 * achievement are granted once per Init, guarded by cheevearned.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin;
using CharlieWin.xdktools.achievements;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
	public class Sceniverse : SpecialMode
	{
		public override void Init()
		{
			this.mode = 0;
			this.frame = 0f;
			this.cheevearned = false;
			Game1.Clear();
			Game1.map.Read("map/data/scene.zax");
			Game1.player.LeftMapInit();
			Game1.map.transMgr.Clear();
			CharlieWin.sfx.Music.SetMusic(26);
			// Slots 4–8 receive the five characters, with slot 8 keeping the "charlie" default.
			// Each gets band playthrough + 1 and its default clothes. Playthroughs 0 and 1 then
			// put a named piece in clothing slot 0, while playthrough 2 empties slot 0 and gives
			// the slot-5 character a piece in clothing slot 1.
			for (int i = 4; i < 9; i++)
			{
				string charDef = "charlie";
				switch (i)
				{
				case 4:
					charDef = "lester";
					break;
				case 5:
					charDef = "tommy";
					break;
				case 6:
					charDef = "rex";
					break;
				case 7:
					charDef = "kelly";
					break;
				}
				Game1.character[i].Init(new Vector3(1000f, 500f, 500f), -1, charDef, CharlieWin.character.Character.Team.GoodGuys);
				Game1.character[i].SetBand(GameStateManager.playthrough + 1);
				Game1.character[i].SetDefaultClothes(false);
				int playthrough = GameStateManager.playthrough;
				if (playthrough != 0)
				{
					if (playthrough != 1)
					{
						if (playthrough == 2)
						{
							switch (i)
							{
							case 4:
								Game1.character[i].stats.clothes[0] = null;
								break;
							case 5:
								Game1.character[i].stats.clothes[0] = null;
								Game1.character[i].SetClothes(1, "Tommy's Tricorn", false);
								break;
							case 6:
								Game1.character[i].stats.clothes[0] = null;
								break;
							case 7:
								Game1.character[i].stats.clothes[0] = null;
								break;
							case 8:
								Game1.character[i].stats.clothes[0] = null;
								break;
							}
						}
					}
					else
					{
						switch (i)
						{
						case 4:
							Game1.character[i].SetClothes(0, "Lester's Jacket", false);
							break;
						case 5:
							Game1.character[i].SetClothes(0, "Tommy's Undershirt", false);
							break;
						case 6:
							Game1.character[i].SetClothes(0, "White Collar Rex", false);
							break;
						case 7:
							Game1.character[i].SetClothes(0, "Kelly's Hoodie", false);
							break;
						case 8:
							Game1.character[i].SetClothes(0, "Charlie's T-Shirt", false);
							break;
						}
					}
				}
				else
				{
					switch (i)
					{
					case 4:
						Game1.character[i].SetClothes(0, "Lester's Gear", false);
						break;
					case 5:
						Game1.character[i].SetClothes(0, "Tommy's Longsleeve", false);
						break;
					case 6:
						Game1.character[i].SetClothes(0, "Button Up Rex", false);
						break;
					case 7:
						Game1.character[i].SetClothes(0, "Kelly's Button Up", false);
						break;
					case 8:
						Game1.character[i].SetClothes(0, "Charlie's Button Up", false);
						break;
					}
				}
			}
			// This def-75 smashable is the only object mode 2 watches; once no such smashable
			// exists, the scene advances.
			Game1.sMan.AddSmashable(new Vector3(2500f, 900f, 0f), 75, 0);
			Game1.map.Map().weatherMgr.glowsMgr.active = true;
			this.mode = 2;
			base.Init();
		}

		/// <summary>
		/// Mode 2 opens with extra brite and gamma of 2 - frame, fading over two units, on top of a
		/// steady darkening. Each character and each remaining def-75 smashable gets glows. The
		/// smashable's pulse folds the fractional part of delta·5 into 0–0.5 and adds 0.75, so it
		/// swings between 0.75 and 1.25; for example, delta 0.1 gives 1.25.
		/// </summary>
		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{
			if (this.mode == 2)
			{
				if (base.frame < 2f)
				{
					mapFx.brite += 2f - base.frame;
					mapFx.gamma += 2f - base.frame;
				}
				mapFx.gamma -= 0.1f;
				mapFx.brite -= 0.2f;
				for (int i = 4; i < 9; i++)
				{
					Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(Game1.character[i].loc + new Vector3(0f, 0f, 80f), 0), 0.1f, 0.1f, 0.2f, 1f, -1f);
				}
				for (int j = 0; j < Game1.sMan.smashable.Length; j++)
				{
					if (Game1.sMan.smashable[j].exists && Game1.sMan.smashable[j].def == 75)
					{
						float pulse = Game1.Map().delta * 5f;
						pulse -= (float)((int)pulse);
						if (pulse > 0.5f)
						{
							pulse = 1f - pulse;
						}
						pulse += 0.75f;
						Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(Game1.sMan.smashable[j].loc + new Vector3(0f, 0f, 80f), 0), 0.1f * pulse, 0.1f * pulse, 0.2f * pulse, 1f, -1f);
						Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(Game1.sMan.smashable[j].loc, 0), 0.1f * pulse, 0.1f * pulse, 0.2f * pulse, 1f, -1f);
					}
				}
			}
			else if (this.mode == 1)
			{
				if (base.frame < 1f)
				{
					mapFx.brite += 1f - base.frame;
					mapFx.gamma += (1f - base.frame) * 0.2f;
				}
			}
			else if (this.mode == 4)
			{
				mapFx.brite += base.frame;
				mapFx.gamma += base.frame * 0.2f;
			}
			base.SetGradients(mapFx);
		}

		public override void Update()
		{
			// frame advances before the switch, and lastFrame lets a stage act once when frame
			// crosses a threshold.
			float lastFrame = base.frame;
			base.frame += Game1.frameTime;
			switch (this.mode)
			{
			case 2:
			{
				for (int i = 4; i < 9; i++)
				{
					// The five characters sit a fifth of a turn apart, and the ring turns once
					// every 10 units of frame on a 200-by-100 ellipse around (3000, 900, 300),
					// with a 50-unit height bob. Every tick each character's hp is set back to
					// maximum and its traj is reset upward.
					float angle = (float)i / 5f;
					angle += base.frame * 0.1f;
					angle *= MathHelper.TwoPi;
					Game1.character[i].hp = Game1.character[i].GetMaxHP();
					Game1.character[i].loc = new Vector3(3000f, 900f, 300f) + new Vector3((float)Math.Cos((double)angle), (float)Math.Sin((double)angle), (float)Math.Cos((double)(base.frame * 1.7f + (float)i))) * new Vector3(200f, 100f, 50f);
					Game1.character[i].cAnim.SetAnimation("jhit");
					Game1.character[i].traj = new Vector3(0f, 0f, 500f);
					Game1.character[i].ethereal = true;
					for (int j = 0; j < 10; j++)
					{
						// Ten ZAP particles stack in a column, one per 100 height units. Folding
						// j/10 around 0.5 makes the ends largest and the middle smallest; for
						// example, j 0 gives size 1.5 and j 5 gives 0.5.
						float size = (float)j / 10f;
						if (size > 0.5f)
						{
							size = 1f - size;
						}
						size = 0.5f - size;
						Game1.pMan.AddParticle(ParticleCatalog.ZAP, new Vector3(Game1.character[i].loc.X, Game1.character[i].loc.Y, ((float)j + Rand.GetRandomFloat(0f, 1f)) * 100f), default(Vector3), size * 2f + 0.5f, 0f, 0, -1);
					}
				}
				bool orbExists = false;
				for (int k = 0; k < Game1.sMan.smashable.Length; k++)
				{
					if (Game1.sMan.smashable[k].exists && Game1.sMan.smashable[k].def == 75)
					{
						orbExists = true;
					}
				}
				// Once no def-75 smashable exists, each player mapped from slots 0–3 gets the
				// current playthrough's band marked unlocked. GetBandUnlocked is called first when
				// that player's unlockedBand is still null.
				if (!orbExists)
				{
					Game1.player.SetFlags("sceneunlock");
					for (int l = 0; l < 4; l++)
					{
						CharlieWin.character.Character character = Game1.character[l];
						if (character.exists)
						{
							Player player = Game1.gamerPlayerMap.GetPlayer(character);
							if (player != null)
							{
								if (player.unlockedBand == null)
								{
									player.GetBandUnlocked(GameStateManager.playthrough);
								}
								player.unlockedBand[GameStateManager.playthrough] = true;
							}
						}
					}
					CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "glass");
					this.mode = 1;
					base.frame = 0f;
				}
				break;
			}
			case 1:
			{
				for (int m = 4; m < 9; m++)
				{
					Game1.character[m].hp = Game1.character[m].GetMaxHP();
				}
				// Any def-75 smashable still present in mode 1 is destroyed, with the same flag
				// and sound.
				for (int n = 0; n < Game1.sMan.smashable.Length; n++)
				{
					if (Game1.sMan.smashable[n].exists && Game1.sMan.smashable[n].def == 75)
					{
						Game1.player.SetFlags("sceneunlock");
						CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "glass");
						Game1.sMan.smashable[n].Destroy(-1, false);
					}
				}
				if (lastFrame < 2f && base.frame >= 2f)
				{
					for (int c = 4; c < 9; c++)
					{
						Game1.character[c].cAnim.SetAnimation("clothes");
					}
				}
				// After 3 units every character is made to move left. A character at X 2000 or
				// beyond, or one left of 2000 that is not yet in "fly", sets allAway false. A
				// flyer left of 2000 is pushed up and left, and its Z above 700 decides allAway.
				// Mode 4 begins only if allAway is still true when the loop ends.
				if (base.frame > 3f)
				{
					bool allAway = true;
					for (int c = 4; c < 9; c++)
					{
						Game1.character[c].hp = Game1.character[c].GetMaxHP();
						Game1.character[c].charKeys.keyLeft = true;
						if (Game1.character[c].loc.X < 2000f)
						{
							if (Game1.character[c].cAnim.animName == "fly")
							{
								Game1.character[c].traj = new Vector3(-300f, 0f, 300f);
								allAway = (Game1.character[c].loc.Z > 700f);
							}
							else
							{
								Game1.character[c].cAnim.SetAnimation("jump");
								allAway = false;
							}
						}
						else
						{
							allAway = false;
						}
					}
					if (allAway)
					{
						this.mode = 4;
						base.frame = 0f;
					}
				}
				break;
			}
			case 4:
			{
				// Smash debris is kept aloft: its upward trajectory is floored at 10 and its
				// horizontal motion is damped by 0.9 each tick.
				for (int p = 0; p < Game1.pMan.particle.Length; p++)
				{
					if (Game1.pMan.particle[p].exists && Game1.pMan.particle[p].type == ParticleCatalog.SMASH_BIT)
					{
						if (Game1.pMan.particle[p].traj.Z < 10f)
						{
							Game1.pMan.particle[p].traj.Z = 10f;
						}
						Game1.pMan.particle[p].traj.X = Game1.pMan.particle[p].traj.X * 0.9f;
						Game1.pMan.particle[p].traj.Y = Game1.pMan.particle[p].traj.Y * 0.9f;
					}
				}
				for (int c = 4; c < 9; c++)
				{
					Game1.character[c].traj = new Vector3(-300f, 0f, 300f);
				}
				// The transition starts only while none is running (trans 0), so it is not
				// restarted on every tick after 3 units.
				if (base.frame > 3f && Game1.map.transMgr.trans == 0)
				{
					Game1.map.transMgr.DoBlackTrans("opera");
				}
				break;
			}
			}
			// Entering mode 1 or 4 sets the flag and awards achievement 19 exactly once; Init
			// clears cheevearned.
			if ((this.mode == 1 || this.mode == 4) && !this.cheevearned)
			{
				this.cheevearned = true;
				Game1.player.SetFlags("sceneunlock");
				AchievementAwarder.AwardAll(19);
			}
			base.Update();
		}

		internal override bool IsTrip()
		{
			return true;
		}

		public const string BAND_UNLOCKED = "sceneunlock";

		private bool cheevearned;
	}
}
