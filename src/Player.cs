/*
 * Tracks one controller slot's input, HUD and saved progress. Each frame, Update turns
 * melvelinPort input into one-frame key flags and handles pause, disconnect and idle detection.
 * GameUpdate then ticks the shop, inventory, magic and phone helper objects for the controlled
 * Character, and GameDraw and Draw render their panels and the state-dependent HUD. Twenty
 * RosterChar slots, indexed by character definition plus band times five, hold per-character data.
 * Write and Read serialize those slots, five scores and achievements in one fixed order ending
 * with a "sane" marker. Flags and completed maps are stored with the current playthrough string as
 * a prefix.
 */
using CharlieXBLA.xdktools;
using CharlieWin.achievements;
using CharlieWin.character;
using CharlieWin.debug;
using CharlieWin.food;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.netplay;
using CharlieWin.player;
using CharlieWin.player.inv;
using CharlieWin.player.squiddlus;
using CharlieWin.settings;
using CharlieWin.text;
using CharlieWin.xdktools;
using ClothesEdit.clothes;
using IniParser;
using IniParser.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using SheetEdit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using xCharEdit.Character;

namespace CharlieWin
{
	public class Player
	{
		public const int VERSION = 5143132;

		/// <summary>
		/// Values held in state. NetWrite sends state as a single byte, so every state value must
		/// fit in a byte.
		/// </summary>
		public const int PLAYERSTATE_NONE = 0;

		public const int PLAYERSTATE_PRESS_START = 1;

		public const int PLAYERSTATE_SELECT_CHARACTER = 2;

		public const int PLAYERSTATE_PLAYING = 3;

		public const int PLAYERSTATE_CONTINUE = 4;

		public const int PLAYERSTATE_SELECTEDCHARACTER = 5;

		public const int PLAYERSTATE_ENTER_INITIALS = 6;

		public const int PLAYERSTATE_ENTER_INITIALS_DONE = 7;

		public const int PLAYERSTATE_CANT_JOIN = 8;

		public const int PLAYERSTATE_GETTING_DEVICE = 9;

		public const int PLAYERSTATE_REMOTE_PLAYING = 10;

		private const float SCREEN_SAVER_TIMEOUT = 600f;

		public int ID;

		public int coins;

		/// <summary>
		/// Animation index of the character definition's "portrait" animation, found by SetIcon. It
		/// stays 0 until a match is found, and DrawIcon plays it.
		/// </summary>
		private int iconAnim;

		public bool remote;

		public int initialsCursor;

		private int[] initials;

		/// <summary>
		/// One of the PLAYERSTATE_ values. It picks the HUD branch in Draw, how PauseConfirm is
		/// read in Update, and whether IsDeadState reports alive.
		/// </summary>
		public int state;

		public int charIdx;

		public int bandIdx;

		/// <summary>
		/// Move-stick value from the previous Update. Stick directions fire only on the frame the
		/// stick crosses the 0.3 threshold.
		/// </summary>
		private Vector2 pls;

		/// <summary>
		/// Look-stick value from the previous Update, used for the same threshold-crossing test on
		/// the right-stick flags.
		/// </summary>
		private Vector2 prs;

		/// <summary>
		/// Drives the HUD pulse phases. In the continue state its whole part is the countdown and
		/// its fraction drives the prompt growth.
		/// </summary>
		public float frame;

		public float idleTime;

		/// <summary>
		/// Shared by all players and wrapped into the range 0 to 6.28 by UberUpdate, so blink and
		/// icon cycles stay in step across HUD columns.
		/// </summary>
		public static float uberFrame;

		public long score;

		/// <summary>
		/// Lazily built cache with one entry per band. Null means not yet computed; GetBandUnlocked
		/// fills it on first use.
		/// </summary>
		public bool[] unlockedBand;

		public Store store;

		public float rtFrame;

		public List<string> completedMaps;

		public List<string> flags;

		/// <summary>
		/// The key fields are rebuilt from scratch in every Update. Plain flags are true only on
		/// the press or crossing frame; the Hold fields stay true while the input is held.
		/// </summary>
		public bool keyA;

		public bool keyCoin;

		public bool keyBack;

		public bool keyLeft;

		public bool keyRight;

		public bool keyUp;

		public bool keyDown;

		public bool keyHoldUp;

		public bool keyHoldDown;

		public bool keyRSUp;

		public bool keyRSDown;

		public bool keyRSLeft;

		public bool keyRSRight;

		public bool keyY;

		public bool keyUnlock;

		public bool keyLeftShoulder;

		public bool keyRightShoulder;

		public bool keyLeftTrigger;

		public bool keyRightTrigger;

		public bool keyClickRS;

		public bool keyClickLS;

		public bool keyLeftTrigHold;

		public bool keyDpadUpHold;

		/// <summary>
		/// Counts down by real time in Update and is clamped at zero. Its current value is passed
		/// to SetUserVibration every frame.
		/// </summary>
		public float rumble;

		public PlayerBuy buy;

		public PlayerSell sell;

		public PlayerPickup pickup;

		public PlayerMagic magic;

		public PlayerInk ink;

		public PlayerTut tut;

		public PlayerSquiddlus squiddlus;

		public PlayerCamPhone camPhone;

		public PlayerInv inv;

		public PlayerLevUp levUp;

		public PlayerEmail email;

		public PlayerPostScreen postScreen;

		public PlayerNetFunctions net;

		public PlayerAchievements achievements;

		/// <summary>
		/// Session statistics. CopyDataFromOtherPlayer merges them by maximum, and Write and Read
		/// store them in the order brains, damage, food, hocked, looted.
		/// </summary>
		public long score_damage;

		public long score_hocked;

		public long score_brains;

		public long score_food;

		public long score_looted;

		/// <summary>
		/// Inventory slot of the heal item shown on the HUD, refreshed by UpdateHealthItem. A value
		/// of -1 hides the food icon.
		/// </summary>
		public int healFoodIdx = -1;

		/// <summary>
		/// Slot i belongs to band i / 5 and character definition i % 5, matching GetRosterIdx. For
		/// example, defIdx 2 in band 1 is slot 7.
		/// </summary>
		private RosterChar[] rosterChar = new RosterChar[4 * 5];

		public float cash;

		/// <summary>
		/// Seconds left on the "can't open" X popup. It is set to 0.6 by SetCantBringUpInv and
		/// ticked down by GameUpdate, or by Update while in menus.
		/// </summary>
		public float cantBringupInvFrame = 0f;

		/// <summary>
		/// Seconds left on the inventory-full popup, set to 0.6 by SetInvLimit. While positive,
		/// GameDraw shows DrawInvLimit instead of the lone X.
		/// </summary>
		public float invLimitFrame;

		/// <summary>
		/// Count-over-capacity text such as "8/8", captured when SetInvLimit fires. It does not
		/// change while the popup is showing.
		/// </summary>
		private StringBuilder invLimStr;

		/// <summary>
		/// Every helper object receives this Player as a back-reference. Roster slots get their
		/// band from i / 5. unlockedBand starts null so the first GetBandUnlocked call builds it.
		/// </summary>
		public Player(int ID)
		{
			this.ID = ID;
			initials = new int[3];
			buy = new PlayerBuy(this);
			sell = new PlayerSell(this);
			inv = new PlayerInv(this);
			pickup = new PlayerPickup(this);
			store = new Store(this);
			magic = new PlayerMagic(this);
			ink = new PlayerInk(this);
			tut = new PlayerTut(this);
			squiddlus = new PlayerSquiddlus(this);
			camPhone = new PlayerCamPhone(this);
			levUp = new PlayerLevUp(this);
			email = new PlayerEmail(this);
			postScreen = new PlayerPostScreen(this);
			net = new PlayerNetFunctions(this);
			unlockedBand = null;
			achievements = new PlayerAchievements(this);
			flags = new List<string>();
			completedMaps = new List<string>();
			cantBringupInvFrame = 0f;
			for (int i = 0; i < rosterChar.Length; i++)
			{
				rosterChar[i] = new RosterChar(this, i, i / 5);
			}
		}

		/// <summary>
		/// Later checks override earlier ones. Shopping (270) beats phone-style panels (160), which
		/// beat the inventory (350). With the inventory open while shopping, the result is 270. A
		/// result of -1 means no panel, or a remote player.
		/// </summary>
		public float GetInvWidth()
		{
			float result = -1f;
			if (remote)
			{
				return -1f;
			}
			if (inv.active)
			{
				result = 350f;
			}
			if (camPhone.active || email.active || squiddlus.active || levUp.active)
			{
				result = 160f;
			}
			if (buy.Shopping())
			{
				result = 270f;
			}
			return result;
		}

		/// <summary>
		/// Returns the larger of the buy and sell values; when they are equal, the sell value is
		/// returned.
		/// </summary>
		public float ShoppingVal()
		{
			if (buy.ShoppingVal() > sell.ShoppingVal())
			{
				return buy.ShoppingVal();
			}
			return sell.ShoppingVal();
		}

		/// <summary>
		/// Static and advanced by frameTime on every call, so it must run once per frame, not once
		/// per player. Wrapping subtracts 6.28, so 6.30 becomes 0.02 and the phase stays
		/// continuous.
		/// </summary>
		public static void UberUpdate()
		{
			uberFrame += Game1.frameTime;
			if (uberFrame > 6.28f)
			{
				uberFrame -= 6.28f;
			}
		}

		/// <summary>
		/// Runs each helper's Update for the controlled character, then counts down both popup
		/// timers. The timers may dip slightly below zero, which the draw code treats as off.
		/// </summary>
		public void GameUpdate(Character me)
		{
			buy.Update(me);
			sell.Update(me);
			ink.Update(me);
			inv.Update(me);
			pickup.Update(me);
			magic.Update(me);
			tut.Update(me);
			squiddlus.Update(me);
			camPhone.Update(me);
			levUp.Update(me);
			email.Update(me);
			if (cantBringupInvFrame > 0f)
			{
				cantBringupInvFrame -= Game1.frameTime;
			}
			if (invLimitFrame > 0f)
			{
				invLimitFrame -= Game1.frameTime;
			}
		}

		/// <summary>
		/// Maps charIdx 0 to 4 to monster definition names; any other value falls back to
		/// "charlie".
		/// </summary>
		public string GetMonsterdefFromIdx()
		{
			switch (charIdx)
			{
			default:
				return "charlie";

			case 0:
				return "charlie";

			case 1:
				return "lester";

			case 2:
				return "tommy";

			case 3:
				return "rex";

			case 4:
				return "kelly";
			}
		}

		/// <summary>
		/// Reads Revamp_Configuration.ini on every call. bool.Parse throws if the cheat value is
		/// missing or is not "true" or "false". Without the cheat, the result is true when any of
		/// bands 0 to 2 is unlocked.
		/// </summary>
		public bool GetAnyBandUnlocked()
		{
			FileIniDataParser fileIniDataParser = new FileIniDataParser();
			IniData iniData = fileIniDataParser.ReadFile("Revamp_Configuration.ini");
			string data = iniData["Cheats"]["allBandsUnlocked"];
			if (bool.Parse(data))
			{
				return true;
			}
			if (!GetBandUnlocked(0) && !GetBandUnlocked(1))
			{
				return GetBandUnlocked(2);
			}
			return true;
		}

		/// <summary>
		/// Valid bands are 0 to 2, and negative bands count as unlocked. The cheat value only
		/// matters while the cache is being built. After that, results come from unlockedBand until
		/// it is set back to null.
		/// </summary>
		public bool GetBandUnlocked(int band)
		{
			FileIniDataParser fileIniDataParser = new FileIniDataParser();
			IniData iniData = fileIniDataParser.ReadFile("Revamp_Configuration.ini");
			string data = iniData["Cheats"]["allBandsUnlocked"];
			bool allBandsCheat = bool.Parse(data);
			if (band < 0)
			{
				return true;
			}
			if (unlockedBand == null)
			{
				unlockedBand = new bool[3];
				for (int i = 0; i < 3; i++)
				{
					bool sceneUnlocked = false;
					// Band i is unlocked when any roster slot carries playthrough i's
					// "sceneunlock" flag, which is the same prefixed form SetFlag produces.
					string unlockFlag = GameStateManager.playthroughStr[i] + "sceneunlock";
					for (int j = 0; j < rosterChar.Length; j++)
					{
						if (rosterChar[j].flags != null && rosterChar[j].flags.Contains(unlockFlag))
						{
							sceneUnlocked = true;
							break;
						}
					}
					if (allBandsCheat)
					{
						unlockedBand[i] = true;
					}
					else
					{
						unlockedBand[i] = sceneUnlocked;
					}
				}
			}
			return unlockedBand[band];
		}

		/// <summary>
		/// The 0.6 s duration matches the ramp in DrawCantBringUpX, which grows over the first 0.1
		/// s and shrinks over the last 0.1 s.
		/// </summary>
		public void SetCantBringUpInv()
		{
			cantBringupInvFrame = 0.6f;
		}

		/// <summary>
		/// Also takes a snapshot of the count text, because the popup does not recompute it while
		/// showing.
		/// </summary>
		public void SetInvLimit()
		{
			invLimitFrame = 0.6f;
			invLimStr = new StringBuilder(inv.GetItemCount() + "/" + inv.GetMaxSpace());
		}

		public void GameDrawTut(Character me)
		{
			tut.Draw(me);
		}

		/// <summary>
		/// Remote players skip the local panels but still see the popups. The inventory-full popup
		/// takes precedence, and DrawInvLimit draws the X itself when both timers run.
		/// </summary>
		public void GameDraw(Character me)
		{
			if (!remote)
			{
				inv.Draw(me);
				buy.Draw(me);
				ink.Draw(me);
				pickup.Draw(me);
				sell.Draw(me);
				magic.Draw(me);
				squiddlus.Draw(me);
				camPhone.Draw(me);
				levUp.Draw(me);
				email.Draw(me);
			}
			if (invLimitFrame > 0f)
			{
				DrawInvLimit(me);
			}
			else if (cantBringupInvFrame > 0f)
			{
				DrawCantBringUpX(me);
			}
			if (DebugMgr.showWaterMark)
			{
				Text.DrawText(new StringBuilder(DebugMgr.watermark), new Vector2(25f, 750f), Color.White, 0.5f, 0);
			}
		}

		/// <summary>
		/// The popup lasts 0.6 s, counted down from SetInvLimit. Scale ramps 0→1 over the first 0.1
		/// s (frame 0.6→0.5) and 1→0 over the last 0.1 s. The sine term adds overshoot: at ramp =
		/// 0.5, scale ≈ 0.5 + 0.7 = 1.2.
		/// </summary>
		private void DrawInvLimit(Character me)
		{
			float ramp = 1f;
			if (invLimitFrame < 0.1f)
			{
				ramp = invLimitFrame * 10f;
			}
			if (invLimitFrame > 0.5f)
			{
				ramp = (0.6f - invLimitFrame) * 10f;
			}
			float scale = ramp + (float)Math.Sin(ramp * 3.14f) * 0.7f;
			Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(me.loc, 0);
			screenLoc.Y -= 100f;
			Game1.drawMgr.GetSpritesTexture().Draw(screenLoc, 14, new Vector2(3f, 3f) * scale * 0.5f, 0f, 0f, 0f, 0f, scale);
			Game1.drawMgr.GetSpritesTexture().Draw(screenLoc, 155, new Vector2(1f, 1f) * scale * 0.5f, 0f, 1f, 1f, 1f, scale);
			if (cantBringupInvFrame > 0f)
			{
				DrawCantBringUpX(me);
			}
			Game1.drawMgr.GetSpritesTexture().Draw(screenLoc, 14, new Vector2(3f, 1f) * scale * 0.7f, 0f, 0f, 0f, 0f, scale);
			Text.DrawText(invLimStr, screenLoc, Color.White, scale * 0.5f, 1);
		}

		/// <summary>
		/// Uses the same ramp as DrawInvLimit. At 0.55 s left, ramp is 0.5, so scale is about 1.2
		/// and the X draws at about 1.14, 100 px above the character.
		/// </summary>
		private void DrawCantBringUpX(Character me)
		{
			float ramp = 1f;
			if (cantBringupInvFrame < 0.1f)
			{
				ramp = cantBringupInvFrame * 10f;
			}
			if (cantBringupInvFrame > 0.5f)
			{
				ramp = (0.6f - cantBringupInvFrame) * 10f;
			}
			float scale = ramp + (float)Math.Sin(ramp * 3.14f) * 0.7f;
			SpriteTools.sprite.Draw(Game1.attribsTex, MapEdit.ScrollManager.GetScreenLoc(me.loc, 0) + new Vector2(0f, -100f), new Rectangle(1024, 0, 128, 128), Color.White, 0f, new Vector2(64f, 64f), scale * 0.95f, SpriteEffects.None, 1f);
		}

		/// <summary>
		/// Order matters. Keys are cleared before input is read, so every flag reflects only this
		/// frame. The stick values are saved last, so next frame compares against this one.
		/// </summary>
		public void Update()
		{
			// DropOut locks the same store object around the threaded save, so the store update
			// and the save do not overlap.
			lock (store)
			{
				store.Update();
			}
			ClearKeys();
			rumble -= Game1.realTime;
			if (rumble < 0f)
			{
				rumble = 0f;
			}
			melvelinPort.SetUserVibration(ID, rumble);
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.JumpAccept))
			{
				keyA = true;
			}
			if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.NotTwitter))
			{
				keyDpadUpHold = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.NormalAttack))
			{
				keyUnlock = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.HeavyAttack))
			{
				keyY = true;
			}
			// In menus, PauseConfirm acts as accept for every slot, even one without a character.
			if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU && melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.PauseConfirm))
			{
				keyA = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.GrabCancel))
			{
				keyBack = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.UseCooldownItem))
			{
				keyLeftShoulder = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.UseHealthItem))
			{
				keyRightShoulder = true;
			}
			// A non-null gamer means this slot controls a character. Then PauseConfirm toggles
			// pause instead of acting as accept during play.
			Character playerGamer = Game1.gamerPlayerMap.GetPlayerGamer(this);
			if (playerGamer != null)
			{
				if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.PauseConfirm))
				{
					// While debug stepping, the press advances one step and does nothing else.
					if (DebugMgr.stepEnabled && DebugMgr.stepping)
					{
						DebugMgr.step = true;
					}
					else if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
					{
						switch (state)
						{
						case PLAYERSTATE_PLAYING:
							// Unpause needs no active message box and an expired pauseFrame. Pause
							// needs an expired unpauseFrame. A press inside either cooldown is
							// ignored.
							if (GameStateManager.pause)
							{
								if (!Game1.menu.messageMgr.GetActive() && GameStateManager.pauseFrame <= 0f)
								{
									GameStateManager.Unpause();
								}
							}
							else if (GameStateManager.unpauseFrame <= 0f)
							{
								GameStateManager.Pause(ID, false);
							}
							break;
						// In the other states, such as continue or selecting, PauseConfirm acts as
						// accept.
						default:
							keyA = true;
							break;
						}
					}
				}
				// An open system guide pauses a running game with owner -1, meaning no single
				// player owns the pause.
				if (!GuideStuff.GuideNotVisible() && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING && !GameStateManager.pause)
				{
					GameStateManager.Pause(-1, true);
				}
				// A lost controller pauses the game and queues the reconnect message. The message
				// is added only when none is active, so it is not stacked every frame.
				if (!melvelinPort.IsUserConnected(ID) && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
				{
					if (!GameStateManager.pause)
					{
						GameStateManager.Pause(ID, false);
					}
					if (!Game1.menu.messageMgr.GetActive())
					{
						Game1.menu.messageMgr.AddMsg(CharlieText.controller_disconnected, new string[] { CharlieText.reconnect_controller });
					}
				}
			}
			else if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING && !GameStateManager.pause && melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.PauseConfirm))
			{
				keyA = true;
			}
			Vector2 moveStick = melvelinPort.GetInputStick(ID, melvelinPort.InputAction.Move);
			Vector2 lookStick = melvelinPort.GetInputStick(ID, melvelinPort.InputAction.Look);
			// Edge detection: going from -0.2 to -0.5 fires keyLeft, but going from -0.5 to -0.6
			// does not, because the previous value was already past -0.3.
			if (moveStick.X < -0.3f && pls.X >= -0.3f)
			{
				keyLeft = true;
			}
			if (moveStick.X > 0.3f && pls.X <= 0.3f)
			{
				keyRight = true;
			}
			// Releveler and Email clicks feed the same left and right flags as the stick, so
			// consumers cannot tell them apart.
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Releveler))
			{
				keyLeft = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Email))
			{
				keyRight = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Block))
			{
				keyLeftTrigger = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.AnarChi))
			{
				keyRightTrigger = true;
			}
			if (melvelinPort.GetInputDigital(ID, melvelinPort.InputAction.Block))
			{
				keyLeftTrigHold = true;
			}
			// A negative Y is down. The crossing flags fire once, while keyHoldDown and keyHoldUp
			// below stay true every frame the stick is past 0.3.
			if (moveStick.Y < -0.3f && pls.Y >= -0.3f)
			{
				keyDown = true;
			}
			if (moveStick.Y > 0.3f && pls.Y <= 0.3f)
			{
				keyUp = true;
			}
			if (moveStick.Y < -0.3f)
			{
				keyHoldDown = true;
			}
			if (moveStick.Y > 0.3f)
			{
				keyHoldUp = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.NotTwitter))
			{
				keyUp = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.Camera))
			{
				keyDown = true;
			}
			// The same threshold-crossing test, applied to the look stick against its previous
			// value.
			if (lookStick.Y > 0.3f && prs.Y <= 0.3f)
			{
				keyRSUp = true;
			}
			if (lookStick.Y < -0.3f && prs.Y >= -0.3f)
			{
				keyRSDown = true;
			}
			if (lookStick.X > 0.3f && prs.X <= 0.3f)
			{
				keyRSRight = true;
			}
			if (lookStick.X < -0.3f && prs.X >= -0.3f)
			{
				keyRSLeft = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.DefibRight))
			{
				keyClickRS = true;
			}
			if (melvelinPort.GetInputClicked(ID, melvelinPort.InputAction.DefibLeft))
			{
				keyClickLS = true;
			}
			// While paused, a slot without a character loses all input gathered this frame.
			if (playerGamer == null && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING && GameStateManager.pause)
			{
				ClearKeys();
			}
			// In menus this timer is counted down here. Draw's can't-join icon reads it: it fades
			// in while the value is above 0.9 and fades out below 0.1.
			if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU && cantBringupInvFrame > 0f)
			{
				cantBringupInvFrame -= Game1.frameTime;
			}
			// prevIdleTime keeps the previous idle time so the 600 s screen-saver threshold triggers
			// SetIdle or Resume once, on the crossing frame. Input resets the timer only after 1 s
			// of idleness.
			float prevIdleTime = idleTime;
			idleTime += Game1.realTime;
			// Hold flags and right-stick flags are not in this list, so they never reset the idle
			// timer.
			if (idleTime > 1f && (keyLeft || keyRight || keyUp || keyDown || keyA || keyBack || keyY || keyLeftShoulder || keyLeftTrigHold || keyLeftTrigger || keyRight || keyRightShoulder || keyRightTrigger || keyUnlock))
			{
				idleTime = 0f;
			}
			if (idleTime > 600f && prevIdleTime <= 600f)
			{
				PresenceMgr.SetIdle(this);
			}
			if (idleTime < 600f && prevIdleTime >= 600f)
			{
				PresenceMgr.Resume(this);
			}
			// Stored after all the edge checks so the next Update compares against this frame's
			// stick values.
			pls = moveStick;
			prs = lookStick;
			achievements.Update();
		}

		/// <summary>
		/// Called at the start of each Update and again for characterless slots during pause.
		/// </summary>
		private void ClearKeys()
		{
			keyA = false;
			keyY = false;
			keyBack = false;
			keyUnlock = false;
			keyLeft = false;
			keyRight = false;
			keyUp = false;
			keyDown = false;
			keyHoldDown = false;
			keyHoldUp = false;
			keyClickLS = false;
			keyClickRS = false;
			keyRSUp = false;
			keyRSDown = false;
			keyRSLeft = false;
			keyRSRight = false;
			keyLeftTrigHold = false;
			keyLeftShoulder = false;
			keyRightShoulder = false;
			keyDpadUpHold = false;
			keyLeftTrigger = false;
			keyRightTrigger = false;
		}

		/// <summary>
		/// Any state other than playing counts as dead. While playing, the player is dead once
		/// dyingFrame passes 2 or the character no longer exists.
		/// </summary>
		public bool IsDeadState(Character me)
		{
			if (state == PLAYERSTATE_PLAYING)
			{
				if (!(me.dyingFrame > 2f) && me.exists)
				{
					return false;
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// drawIdx picks the HUD column and cID the character. The column x is 0.148 times the
		/// width plus drawIdx times 0.211 times the width. At a width of 1280, drawIdx 2 gives
		/// about 189 + 540 = 730.
		/// </summary>
		public void Draw(int drawIdx, int cID)
		{
			Vector2 hudLoc = default(Vector2);
			if (DebugMgr.vidRecordMode || DebugCam.hideHud)
			{
				return;
			}
			// Draws the can't-join X over the first character slot among 0 to 3 that is free, then
			// returns. Those slots sit at offsets -1.5 to 1.5 times 0.234 of the width around the
			// screen centre.
			if (state == PLAYERSTATE_CANT_JOIN && GameStateManager.gameState != GameStateManager.GAMESTATE_ENDGAME)
			{
				for (int i = 0; i < 4; i++)
				{
					if (!Game1.character[i].exists)
					{
						hudLoc.X = MapEdit.ScrollManager.screenSize.X / 2f + (-1.5f + (float)i) * (MapEdit.ScrollManager.screenSize.X * 0.234f);
						hudLoc.Y = 80f;
						float xScale = 1f;
						if (cantBringupInvFrame > 0.9f)
						{
							xScale = (1f - cantBringupInvFrame) * 10f;
						}
						if (cantBringupInvFrame < 0.1f)
						{
							xScale = cantBringupInvFrame * 10f;
						}
						SpriteTools.sprite.Draw(Game1.attribsTex, hudLoc, new Rectangle(1024, 0, 128, 128), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), 0.7f * xScale, SpriteEffects.None, 1f);
						return;
					}
				}
			}
			// No HUD for a negative cID, a mode that hides the HUD, the endgame, or while the post
			// screen's obliterated value is positive.
			if (cID < 0 || Game1.map.specialModeMgr.GetHideHUD() || GameStateManager.gameState == GameStateManager.GAMESTATE_ENDGAME || Game1.map.postScreen.GetObliteratedVal() > 0f)
			{
				return;
			}
			hudLoc.X = 0.148f * MapEdit.ScrollManager.screenSize.X + (float)drawIdx * 0.211f * MapEdit.ScrollManager.screenSize.X;
			hudLoc.Y = 80f;
			SheetEdit.TextureSheet.XTexture spritesTexture = Game1.drawMgr.GetSpritesTexture();
			// Cosine mapped into 0.75 to 1.0 for the brightness pulse. Adding cID offsets the
			// phase so the columns do not pulse together.
			float pulse = (float)Math.Cos(4f * frame + (float)cID);
			pulse = pulse / 8f + 0.875f;
			switch (state)
			{
			case PLAYERSTATE_NONE:
				if (GameStateManager.gameState != GameStateManager.GAMESTATE_ENDGAME)
				{
					DrawInterface(hudLoc + new Vector2(-30f, 0f), 16, 1f, new Color(pulse, pulse, pulse, 1f));
					int iconIdx = 31;
					// Each uberFrame cycle splits into 30 steps that repeat every 15. Steps 0 and
					// 2 show cell 32, step 1 shows cell 33, and the rest show cell 31, giving a
					// brief flicker twice per cycle.
					switch ((int)(uberFrame / 6.28f * 30f) % 15)
					{
					case 0:
					case 2:
						iconIdx = 32;
						break;
					case 1:
						iconIdx = 33;
						break;
					}
					DrawInterface(hudLoc + new Vector2(60f, -20f), iconIdx, 0.6f, new Color(pulse, pulse, pulse, 1f));
				}
				break;
			case PLAYERSTATE_GETTING_DEVICE:
				Game1.drawMgr.GetSpritesTexture().Draw(hudLoc + new Vector2(0f, 20f), 1, new Vector2(1f, 1f), uberFrame);
				break;
			case PLAYERSTATE_PRESS_START:
				if (GameStateManager.gameState != GameStateManager.GAMESTATE_ENDGAME)
				{
					// The cosine is floored at 0.3, then mapped so the scale runs from 1.05 up to
					// about 1.17.
					float pressScale = (float)Math.Cos(8f * frame + (float)cID);
					if (pressScale < 0.3f)
					{
						pressScale = 0.3f;
					}
					pressScale = 1f + pressScale / 6f;
					DrawInterface(hudLoc, 15, pressScale, Color.White);
				}
				break;
			case PLAYERSTATE_SELECT_CHARACTER:
			{
				// Ten bobs per uberFrame cycle. In the 0.8 to 0.9 part of each tenth, arrowBob
				// rises from 0 to 1, then falls back. At phase 0.85 the bob is 0.5, moving each
				// arrow 2.5 px outward.
				float blinkPhase = uberFrame / 6.28f;
				blinkPhase *= 10f;
				blinkPhase -= (int)blinkPhase;
				float arrowBob = 0f;
				if (blinkPhase > 0.9f)
				{
					arrowBob = (1f - blinkPhase) * 10f;
				}
				else if (blinkPhase > 0.8f)
				{
					arrowBob = (blinkPhase - 0.8f) * 10f;
				}
				SpriteTools.sprite.Draw(Game1.attribsTex, hudLoc + new Vector2(0f, 50f + arrowBob * 5f), new Rectangle(768, 128, 128, 128), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.None, 1f);
				SpriteTools.sprite.Draw(Game1.attribsTex, hudLoc + new Vector2(0f, -20f - arrowBob * 5f), new Rectangle(768, 128, 128, 128), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.FlipVertically, 1f);
				((CharSelect)Game1.menu.level[Menu.LEVEL_CHAR_SELECT]).DrawText(hudLoc + new Vector2(20f, 5f), cID);
				DrawIcon(hudLoc + new Vector2(-20f, 15f), Game1.character[cID], 0.5f, level: false);
				break;
			}
			case PLAYERSTATE_SELECTEDCHARACTER:
				DrawInterface(hudLoc + new Vector2(-50f, 0f), 17 + cID, 1f, Color.White);
				// charIdx 4 uses cell 96 because 21 + 4 would be 25, the cell the playing HUD
				// draws as the health bar.
				DrawInterface(hudLoc + new Vector2(50f, 0f), (charIdx != 4) ? (21 + charIdx) : 96, 1f, Color.White);
				break;
			case PLAYERSTATE_PLAYING:
			case PLAYERSTATE_REMOTE_PLAYING:
			{
				// Shows the voice icon if any talking gamer maps to this player. Remote players
				// are matched through GetNetPlayerID, and local ones through GetLocalNetPlayerID.
				if (NetSession.IsHost() || NetSession.IsClient())
				{
					bool talking = false;
					foreach (NetworkGamer allGamer in NetSession.session.AllGamers)
					{
						if (!allGamer.IsTalking)
						{
							continue;
						}
						if (remote)
						{
							if (Game1.gamerPlayerMap.GetNetPlayerID(allGamer.Id) == ID)
							{
								talking = true;
							}
						}
						else if (Game1.gamerPlayerMap.GetLocalNetPlayerID(allGamer.Id) == ID)
						{
							talking = true;
						}
					}
					if (talking)
					{
						Game1.drawMgr.GetSpritesTexture().Draw(hudLoc + new Vector2(-45f, 21f), 170, new Vector2(1f, 1f) * 0.75f, 2.5f);
					}
					if (DebugMgr.showThrottleStuff)
					{
						Text.DrawScore(NetSession.netGame.GetRoundTrip(cID), hudLoc + new Vector2(0f, 120f), Color.White, 0.5f, Text.ALIGN_LEFT);
						Text.DrawScore(NetSession.netGame.GetDataSpeed(cID), hudLoc + new Vector2(50f, 120f), Color.Lime, 0.5f, Text.ALIGN_LEFT);
						Text.DrawScore(NetSession.netGame.GetLatestByteCount(cID), hudLoc + new Vector2(0f, 140f), Color.White, 0.5f, Text.ALIGN_LEFT);
					}
				}
				// Below 1/8 health the bar flashes on alternate twentieths of an uberFrame unit.
				// Below 1/4 it flashes on one tenth-step in four. At zero health it does not
				// flash.
				float hpRatio = Game1.character[cID].hp / Game1.character[cID].GetMaxHP();
				float flash = 0f;
				if (hpRatio > 0f)
				{
					if (hpRatio < 0.125f)
					{
						if ((int)(uberFrame * 20f) % 2 == 0)
						{
							flash = 1f;
						}
					}
					else if (hpRatio < 0.25f && (int)(uberFrame * 10f) % 4 == 0)
					{
						flash = 1f;
					}
				}
				// Full health fills 92% of the cell width. With a 200 px cell at half health, 0.46
				// × 200 = 92 px of the source rectangle is drawn.
				hpRatio *= 0.92f;
				DrawInterface(hudLoc + new Vector2(55f, 0f), 25, new Vector2(0.8f, 0.7f), new Color(0.5f + flash, flash * 0.1f, flash * 0.1f, 0.5f));
				// The origin is made relative to the trimmed source rectangle so the bar stays
				// anchored at its left edge.
				SpriteTools.sprite.Draw(spritesTexture.GetTexture(), hudLoc + new Vector2(55f, 0f), new Rectangle(spritesTexture.cell[25].srcRect.X, spritesTexture.cell[25].srcRect.Y, (int)((float)spritesTexture.cell[25].srcRect.Width * hpRatio), spritesTexture.cell[25].srcRect.Height), new Color(1f, flash, flash, 1f), 0f, spritesTexture.cell[25].origin - new Vector2(spritesTexture.cell[25].srcRect.X, spritesTexture.cell[25].srcRect.Y), new Vector2(0.8f, 0.8f), SpriteEffects.None, 1f);
				DrawIcon(hudLoc + new Vector2(-30f, 0f), Game1.character[cID], 0.7f, level: true);
				melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.AnarChi, hudLoc + new Vector2(12f, 32f), new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), 0.315f, SpriteEffects.None, 1f);
				// Cash is passed in hundredths, so 12.5 becomes 1250. The black copy, offset by 1
				// px, is a drop shadow.
				Text.DrawPrice((int)(cash * 100f), hudLoc + new Vector2(111f, 51f), Color.Black, 0.45f);
				Text.DrawPrice((int)(cash * 100f), hudLoc + new Vector2(110f, 50f), Color.White, 0.45f);
				if (NetSession.IsActive() && Game1.gamerPlayerMap.charID[drawIdx].gamerTag != null)
				{
					Text.DrawText(Game1.gamerPlayerMap.charID[drawIdx].gamerTag, hudLoc + new Vector2(26f, -24f), new Color(1f, 1f, 1f, 1f), 0.35f, 0, 190f);
				}
				if (Game1.character[cID].charTeamup != null)
				{
					if (Game1.character[cID].charTeamup.canTeam)
					{
						Game1.character[cID].charTeamup.DrawInterface(hudLoc);
					}
					else
					{
						Game1.character[cID].combo.Draw(Game1.character[cID], hudLoc + new Vector2(-40f, 60f));
					}
				}
				// Four magic slots, 20 px apart, starting 30 px right of the column.
				for (int j = 0; j < 4; j++)
				{
					magic.DrawMagicSlot(hudLoc + new Vector2((float)j * 20f + 30f, 30f), 0.15f, j, cID);
				}
				// healFoodIdx must be a valid invLoot index here. During quick-heal cooldown the
				// icon and button fade to 0.1 alpha.
				if (healFoodIdx > -1 && inv.invLoot[healFoodIdx].food != null)
				{
					Vector2 foodLoc = hudLoc + new Vector2(143f, 0f);
					if (NetSession.IsActive())
					{
						foodLoc.Y += 13f;
					}
					float foodAlpha = (Game1.character[cID].charUpdate.quickHPCooldown > 0f) ? 0.1f : 1f;
					Game1.drawMgr.GetSpritesTexture().Draw(foodLoc, 143 + ID % 2, new Vector2(1f, 1f) * 0.45f, -0.1f, 1f, 0f, 0f, 0.75f * foodAlpha);
					GameFoodDraw.DrawFood(foodLoc, 0.25f, inv.invLoot[healFoodIdx].food, foodAlpha);
					melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.UseHealthItem, foodLoc + new Vector2(0f, -16f), new Color(1f, 1f, 1f, foodAlpha), 0f, new Vector2(64f, 32f), 0.35f, SpriteEffects.None, 1f);
					if (Game1.character[cID].charUpdate.quickHPCooldown > 0f)
					{
						// The fractional part minus 0.9, clamped at zero, swells the digit briefly
						// as each second ticks. At 2.95 the pop is 0.05, and "3" draws at scale
						// 0.85.
						float pop = Game1.character[cID].charUpdate.quickHPCooldown;
						pop -= (int)pop;
						pop -= 0.9f;
						if (pop < 0f)
						{
							pop = 0f;
						}
						Text.DrawScore((int)(Game1.character[cID].charUpdate.quickHPCooldown + 1f), foodLoc, Color.White, 0.8f + pop, 1);
					}
				}
				if (NetSession.IsActive() && NetSession.netGame.GetBandwidthPanic(cID))
				{
					DrawInterface(hudLoc + new Vector2(10f, 100f), 174, 1f, new Color(1f, 1f, 1f, 1f));
				}
				break;
			}
			case PLAYERSTATE_CONTINUE:
			{
				// With coins, the press prompt shows. With none, each unit of frame shows the
				// start prompt for its first half and the countdown for its second. The scale
				// grows in the last 0.2 of each unit.
				int countdown = (int)frame;
				float frameFrac = frame - (float)countdown;
				float promptScale = 1f;
				if (frameFrac > 0.8f)
				{
					promptScale += frameFrac - 0.8f;
				}
				bool blinkOn = false;
				bool hasCoins = false;
				if (coins <= 0)
				{
					if (frameFrac < 0.5f)
					{
						blinkOn = true;
					}
				}
				else
				{
					hasCoins = true;
				}
				if (blinkOn)
				{
					if (frameFrac > 0.3f)
					{
						promptScale += frameFrac - 0.3f;
					}
					DrawInterface(hudLoc + new Vector2(-30f, 0f), 16, 1f * promptScale, new Color(1f, 1f, 1f, 1f));
					int continueIconIdx = 31;
					switch ((int)(uberFrame / 6.28f * 30f) % 15)
					{
					case 0:
					case 2:
						continueIconIdx = 32;
						break;
					case 1:
						continueIconIdx = 33;
						break;
					}
					DrawInterface(hudLoc + new Vector2(60f, -20f), continueIconIdx, 0.6f * promptScale, new Color(1f, 1f, 1f, 1f));
				}
				else if (hasCoins)
				{
					float pressScale = (float)Math.Cos(8f * frame + (float)cID);
					if (pressScale < 0.3f)
					{
						pressScale = 0.3f;
					}
					pressScale = 1f + pressScale / 6f;
					DrawInterface(hudLoc, 15, pressScale, Color.White);
				}
				else
				{
					// The countdown cell is 35 plus the whole part of frame, so frame 3.6 uses
					// cell 38.
					countdown += 35;
					DrawInterface(hudLoc + new Vector2(0f, -10f), 34, promptScale, Color.White);
					DrawInterface(hudLoc + new Vector2(0f, 40f), countdown, promptScale, Color.White);
				}
				break;
			}
			}
		}

		/// <summary>
		/// Tints by defIdx 0 to 4, and any other def keeps white. The star is tilted -0.5 unless
		/// starOnly, which also skips the portrait. The level badge always shows this player's
		/// squiddlus level, whichever character is passed.
		/// </summary>
		public void DrawIcon(Vector2 loc, Character c, float scale, bool level = false, bool starOnly = false)
		{
			SheetEdit.TextureSheet.XTexture spritesTexture = Game1.drawMgr.GetSpritesTexture();
			int starCell = 157;
			float red = 1f;
			float green = 1f;
			float blue = 1f;
			switch (c.defIdx)
			{
			case 0:
				red = 0.2f;
				green = 1f;
				blue = 0.2f;
				break;
			case 1:
				red = 1f;
				green = 0.2f;
				blue = 0.3f;
				break;
			case 2:
				red = 1f;
				green = 1f;
				blue = 0f;
				break;
			case 3:
				red = 1f;
				green = 0.5f;
				blue = 0f;
				break;
			case 4:
				red = 1f;
				green = 0.9f;
				blue = 0.9f;
				break;
			}
			SpriteTools.sprite.Draw(spritesTexture.GetTexture(), loc, spritesTexture.cell[starCell].srcRect, new Color(red, green, blue, 1f), starOnly ? 0f : (-0.5f), spritesTexture.cell[starCell].origin - new Vector2(spritesTexture.cell[starCell].srcRect.X, spritesTexture.cell[starCell].srcRect.Y), scale * 0.8f, SpriteEffects.None, 1f);
			if (!starOnly)
			{
				c.draw.Draw(1f, false, loc + new Vector2(10f, 36f) * scale, iconAnim, 0, 0f, 0, 1f, 0.8f * scale, false);
			}
			if (level)
			{
				SpriteTools.sprite.Draw(Game1.attribsTex, loc + new Vector2(40f, -20f), new Rectangle(1024, 512, 128, 128), new Color(red, green, blue, 1f), 0f, new Vector2(64f, 64f), 0.29f, SpriteEffects.None, 1f);
				Text.DrawDamage(squiddlus.level, loc + new Vector2(40f, -20f) + new Vector2(1f, 1f), Color.Black, new Vector2(1f, 1f) * 0.45f);
				Text.DrawDamage(squiddlus.level, loc + new Vector2(40f, -20f), Color.White, new Vector2(1f, 1f) * 0.45f);
			}
		}

		private void DrawInterface(Vector2 loc, int idx, float scale, Color c)
		{
			DrawInterface(loc, idx, new Vector2(scale, scale), c);
		}

		/// <summary>
		/// Draws a 20% black copy offset by 3 px as a shadow, then the tinted cell. The origin is
		/// converted to be relative to the source rectangle.
		/// </summary>
		private void DrawInterface(Vector2 loc, int idx, Vector2 scale, Color c)
		{
			SheetEdit.TextureSheet.XTexture spritesTexture = Game1.drawMgr.GetSpritesTexture();
			SpriteTools.sprite.Draw(spritesTexture.GetTexture(), loc + new Vector2(3f, 3f), spritesTexture.cell[idx].srcRect, new Color(0f, 0f, 0f, 0.2f), 0f, spritesTexture.cell[idx].origin - new Vector2(spritesTexture.cell[idx].srcRect.X, spritesTexture.cell[idx].srcRect.Y), scale, SpriteEffects.None, 1f);
			SpriteTools.sprite.Draw(spritesTexture.GetTexture(), loc, spritesTexture.cell[idx].srcRect, c, 0f, spritesTexture.cell[idx].origin - new Vector2(spritesTexture.cell[idx].srcRect.X, spritesTexture.cell[idx].srcRect.Y), scale, SpriteEffects.None, 1f);
		}

		internal void CopyInv(PlayerInv src, PlayerInv dest)
		{
			dest.CopyFrom(src);
		}

		/// <summary>
		/// Needs a non-null gamer for this player. It restores the current roster slot, then
		/// re-equips clothes from their inventory slots. Clothes slots with no index are cleared,
		/// except slot 1. All the net flags are then marked for resend.
		/// </summary>
		public void RefreshCharacterFromRosterData()
		{
			Character playerGamer = Game1.gamerPlayerMap.GetPlayerGamer(this);
			int rosterIdx = GetRosterIdx();
			RosterChar rosterChar = this.rosterChar[rosterIdx];
			rosterChar.CopyToPlayer(this, playerGamer);
			for (int i = 0; i < playerGamer.stats.clothesInvIdx.Length; i++)
			{
				if (playerGamer.stats.clothesInvIdx[i] > -1)
				{
					Clothes clothes = inv.invLoot[playerGamer.stats.clothesInvIdx[i]].clothes;
					if (clothes != null)
					{
						playerGamer.SetClothes(clothes.type, clothes, playerGamer.stats.clothesInvIdx[i]);
						net.needsNetWriteClothes = true;
					}
				}
				else if (i != 1 && playerGamer.stats.clothes[i] != null)
				{
					playerGamer.stats.clothes[i] = null;
				}
				net.needsNetWriteStats = true;
				net.needsNetWriteRelics = true;
				net.needsNetWriteCash = true;
			}
		}

		/// <summary>
		/// defIdx 0 to 4 maps to defIdx + band * 5, so band must be 0 to 3 to stay within the 20
		/// slots. Other defs use slot 0.
		/// </summary>
		private int GetRosterIdx()
		{
			Character playerGamer = Game1.gamerPlayerMap.GetPlayerGamer(this);
			switch (playerGamer.defIdx)
			{
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
				return playerGamer.defIdx + playerGamer.band * 5;
			}
			return 0;
		}

		/// <summary>
		/// Stores the other player's current character in the matching roster slot. Scores take the
		/// maximum, so a merge never lowers them.
		/// </summary>
		internal void CopyDataFromOtherPlayer(Player other)
		{
			rosterChar[other.GetRosterIdx()].CopyFromPlayer(other, Game1.gamerPlayerMap.GetLocalPlayerGamer(other));
			score_brains = Math.Max(score_brains, other.score_brains);
			score_damage = Math.Max(score_damage, other.score_damage);
			score_food = Math.Max(score_food, other.score_food);
			score_hocked = Math.Max(score_hocked, other.score_hocked);
			score_looted = Math.Max(score_looted, other.score_looted);
		}

		/// <summary>
		/// Remote players write nothing. Outside creation, the live character is first copied into
		/// its roster slot so the save reflects it. The write order must match Read exactly.
		/// </summary>
		internal void Write(BinaryWriter writer, bool create)
		{
			if (!remote)
			{
				if (!create)
				{
					Game1.debug.AddConsole("Copying roster data.");
					rosterChar[GetRosterIdx()].CopyFromPlayer(this, Game1.gamerPlayerMap.GetLocalPlayerGamer(this));
				}
				if (rosterChar[0].playerInv.invLoot[0] != null && rosterChar[0].playerInv.invLoot[0].clothes != null)
				{
					Game1.debug.AddConsole("Write Clothes: " + rosterChar[0].playerInv.invLoot[0].clothes.attribs.name);
				}
				for (int i = 0; i < rosterChar.Length; i++)
				{
					rosterChar[i].Write(writer);
				}
				writer.Write(score_brains);
				writer.Write(score_damage);
				writer.Write(score_food);
				writer.Write(score_hocked);
				writer.Write(score_looted);
				achievements.Write(writer);
				writer.Write("sane");
			}
		}

		/// <summary>
		/// Reads the 20 roster slots, five scores and achievements in the same order as Write. A
		/// wrong end marker throws, catching a misaligned or short stream.
		/// </summary>
		internal void Read(BinaryReader reader)
		{
			for (int i = 0; i < rosterChar.Length; i++)
			{
				rosterChar[i].Read(reader);
			}
			if (rosterChar[0].playerInv.invLoot[0] != null && rosterChar[0].playerInv.invLoot[0].clothes != null)
			{
				Game1.debug.AddConsole("Read Clothes: " + rosterChar[0].playerInv.invLoot[0].clothes.attribs.name);
			}
			score_brains = reader.ReadInt64();
			score_damage = reader.ReadInt64();
			score_food = reader.ReadInt64();
			score_hocked = reader.ReadInt64();
			score_looted = reader.ReadInt64();
			achievements.Read(reader);
			string endMarker = reader.ReadString();
			if (endMarker != "sane")
			{
				throw new Exception();
			}
		}

		/// <summary>
		/// Recreates most helpers and the whole roster. Magic keeps its object but has its
		/// cooldowns zeroed. The demo-mode setting is read from the ini once per roster slot. When
		/// it is on, each slot gets 80 cash, unlocks 2 to 4 and tattoo 2.
		/// </summary>
		internal void Reset()
		{
			cash = 0f;
			score_brains = 0L;
			score_damage = 0L;
			score_food = 0L;
			score_hocked = 0L;
			score_looted = 0L;
			cantBringupInvFrame = 0f;
			buy = new PlayerBuy(this);
			sell = new PlayerSell(this);
			ink = new PlayerInk(this);
			completedMaps = new List<string>();
			flags = new List<string>();
			inv = new PlayerInv(this);
			pickup = new PlayerPickup(this);
			squiddlus = new PlayerSquiddlus(this);
			camPhone = new PlayerCamPhone(this);
			postScreen.Reset();
			for (int i = 0; i < magic.coolDown.Length; i++)
			{
				magic.coolDown[i] = 0f;
			}
			for (int j = 0; j < rosterChar.Length; j++)
			{
				rosterChar[j] = new RosterChar(this, j, j / 5);
				FileIniDataParser fileIniDataParser = new FileIniDataParser();
				IniData iniData = fileIniDataParser.ReadFile("Revamp_Configuration.ini");
				string data = iniData["Gameplay"]["PaxDemoMode"];
				if (bool.Parse(data))
				{
					rosterChar[j].cash = 80f;
					rosterChar[j].levup.unlock[2] = true;
					rosterChar[j].levup.unlock[3] = true;
					rosterChar[j].levup.unlock[4] = true;
					rosterChar[j].stats.AddTattoo(2, this);
				}
			}
		}

		/// <summary>
		/// Keys are prefixed with the current playthrough string, so the same flag is tracked
		/// separately per playthrough, and duplicates are skipped.
		/// </summary>
		internal void SetFlag(string flag)
		{
			if (!flags.Contains(GameStateManager.playthroughStr[GameStateManager.playthrough] + flag))
			{
				flags.Add(GameStateManager.playthroughStr[GameStateManager.playthrough] + flag);
			}
		}

		internal bool GetFlag(string flag)
		{
			return flags.Contains(GameStateManager.playthroughStr[GameStateManager.playthrough] + flag);
		}

		/// <summary>
		/// Uses the same playthrough prefix as SetFlag, so completing a map in one playthrough does
		/// not mark it in another.
		/// </summary>
		internal void SetCompletedMap(string path)
		{
			if (!completedMaps.Contains(GameStateManager.playthroughStr[GameStateManager.playthrough] + path))
			{
				completedMaps.Add(GameStateManager.playthroughStr[GameStateManager.playthrough] + path);
			}
		}

		internal bool GetCompletedMap(string path)
		{
			return completedMaps.Contains(GameStateManager.playthroughStr[GameStateManager.playthrough] + path);
		}

		/// <summary>
		/// Refuses when the special mode forbids it, which shows the X. It also refuses while
		/// dying, with no popup. It refuses too when any character from index 4 on exists, is
		/// alive, is activated and aggrod, and is not Renegade, escaping mode 2 or creature 6.
		/// </summary>
		internal bool TryShowInv(Character me)
		{
			if (!Game1.map.specialModeMgr.CanShowInv(me))
			{
				SetCantBringUpInv();
				return false;
			}
			if (me.dyingFrame > 0f)
			{
				return false;
			}
			for (int i = 4; i < Game1.character.Length; i++)
			{
				if (Game1.character[i].exists && Game1.character[i].hp > 0f && Game1.character[i].team != Character.Team.Renegade && Game1.character[i].activated && Game1.character[i].aggrod && Game1.character[i].defeatedEscapingMode != 2 && Game1.character[i].creature != 6)
				{
					SetCantBringUpInv();
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// In a net session a remote player's cash is left alone, and a local change is flagged for
		/// sending. The post-screen tally only grows while the map's post screen is inactive.
		/// </summary>
		internal void AddCash(float val)
		{
			if (NetSession.IsHost() || NetSession.IsClient())
			{
				if (remote)
				{
					return;
				}
				net.needsNetWriteCash = true;
			}
			cash += val;
			if (!Game1.map.postScreen.active)
			{
				postScreen.cash += val;
			}
		}

		/// <summary>
		/// Saves under the store lock before removing the character, so the write sees its final
		/// data. It then clears executions and returns the slot to PLAYERSTATE_NONE.
		/// </summary>
		internal void DropOut()
		{
			Character playerGamer = Game1.gamerPlayerMap.GetLocalPlayerGamer(this);
			if (playerGamer != null)
			{
				lock (store)
				{
					Game1.player.ThreadedPlayerWrite();
				}
				playerGamer.exists = false;
				CharUpdate.CleanupExecutions(playerGamer.ID);
				state = PLAYERSTATE_NONE;
				PresenceMgr.SetMode(PresenceMgr.QUESTING);
			}
		}

		/// <summary>
		/// Loads the definition if needed and takes the first animation named "portrait". If there
		/// is none, iconAnim keeps its old value.
		/// </summary>
		internal void SetIcon(Character me)
		{
			CharDef charDef = Game1.charDef[me.defIdx];
			if (!charDef.loaded)
			{
				charDef.Load();
			}
			for (int i = 0; i < charDef.GetAnimationArray().Length; i++)
			{
				Animation animation = charDef.GetAnimation(i);
				if (animation != null && animation.name == "portrait")
				{
					iconAnim = i;
					break;
				}
			}
		}

		/// <summary>
		/// Remote players never dismiss. In menus, the press-start and character-select screens
		/// allow anyone; other menus allow only the menu owner or the main player.
		/// </summary>
		internal bool GetCanDismissErrorMessages()
		{
			if (state == PLAYERSTATE_REMOTE_PLAYING)
			{
				return false;
			}
			if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
			{
				if (Game1.menu.curLev == Menu.LEVEL_PRESSSTART)
				{
					return true;
				}
				if (Game1.menu.curLev == Menu.LEVEL_CHAR_SELECT)
				{
					return true;
				}
				if (ID == Game1.menu.owner)
				{
					return true;
				}
				return ID == Game1.mainPlayerIndex;
			}
			return true;
		}

		/// <summary>
		/// Reads state, charIdx and bandIdx as bytes. The leading zero byte that NetWrite emits
		/// must be consumed before this is called.
		/// </summary>
		internal void NetRead(PacketReader reader)
		{
			state = NetPacker.ReadByte(reader);
			charIdx = NetPacker.ReadByte(reader);
			bandIdx = NetPacker.ReadByte(reader);
		}

		/// <summary>
		/// The leading zero byte comes before the three fields that NetRead reads back.
		/// </summary>
		internal void NetWrite(PacketWriter writer)
		{
			NetPacker.WriteByte(writer, 0);
			NetPacker.WriteByte(writer, state);
			NetPacker.WriteByte(writer, charIdx);
			NetPacker.WriteByte(writer, bandIdx);
		}

		/// <summary>
		/// True while any of the inventory, squiddlus, level-up, email or camera-phone panels is
		/// open.
		/// </summary>
		internal bool GetCheckingInv()
		{
			if (!inv.active && !squiddlus.active && !levUp.active && !email.active)
			{
				return camPhone.active;
			}
			return true;
		}

		/// <summary>
		/// True while buying, selling, inking, or with the squiddlus or camera-phone panel open.
		/// </summary>
		internal bool GetShoppingOrCheckingPhone()
		{
			if (!buy.Shopping() && !sell.Shopping() && !ink.Shopping() && !squiddlus.active)
			{
				return camPhone.active;
			}
			return true;
		}

		internal void UpdateHealthItem()
		{
			healFoodIdx = inv.GetHealthIdx();
		}
	}
}
