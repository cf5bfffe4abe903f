/*
 * Runs the context-sensitive action prompt for one player: each frame Update picks the closest
 * usable interactive actor, and Draw shows a labelled bubble with a hold-progress ring above the
 * character. Update builds the candidate list from the shared actor array, keeps only candidates
 * within range while the character is in an idle or run animation, and maps the chosen actor's
 * anim to an activity code. Holding the X key fills sellAmt, and crossing 1 fires that activity:
 * opening the inventory in a mode, leaving to the world map, or starting a map transition or
 * playthrough. Draw reads the alpha, activity and sellAmt left by Update, so Update must run first
 * each frame.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.text;
using CharlieWin.netplay;
using CharlieWin.character;
using ClothesEdit.character;
using MapEdit;

namespace CharlieWin.player
{
	public class PlayerSell
	{
		/// <summary>
		/// Activity codes double as indexes into sellStr, so their values must match the order of
		/// the strings built in the constructor.
		/// </summary>
		private const int ACTIVITY_SELL = 0;
		private const int ACTIVITY_WORLD_MAP = 1;
		private const int ACTIVITY_TRAVEL = 2;
		private const int ACTIVITY_MASH = 3;
		private const int ACTIVITY_FERMENT = 4;
		private const int ACTIVITY_NEED_MORE_PLAYERS = 5;
		private const int ACTIVITY_ENTER_THE_RING = 6;
		private const int ACTIVITY_ENTER_NORMAL = 7;
		private const int ACTIVITY_ENTER_NIGHTMARE = 8;
		private const int ACTIVITY_ENTER_BLIGHTMARE = 9;
		private const int ACTIVITY_TRAVEL_NOT_UNLOCKED = 10;

		private Player p;

		/// <summary>
		/// Only set from nearest in Update, so any value above -1 is a slot in Game1.actorMgr.actor
		/// that passed the filters this frame.
		/// </summary>
		private int sellIdx;//-1 for none, else index into world's actor array
		/// <summary>
		/// Draw uses this to keep the background box visible while alpha fades out after sellIdx
		/// has gone back to -1.
		/// </summary>
		private int latestSellIdx;//like sellIdx, but doesn't reset
		/// <summary>
		/// Prompt fade from 0 to 1; it rises and falls by ten times frameTime per update.
		/// </summary>
		private float alpha;
		private float sellAmt;//countdown for sell
		private bool clickState;//if we're clicking or not
		private bool pClick;//for click state
		private float buyFrame;//for shopping icon next to player

		private StringBuilder[] sellStr;
		private int activity;//sell flag

		public PlayerSell(Player p)
		{
			this.p = p;
			sellStr = new StringBuilder[]{
				new StringBuilder(CharlieText.sell),
				new StringBuilder(CharlieText.exittoworldmapq),
				new StringBuilder(CharlieText.travel),
				new StringBuilder(CharlieText.mash),
				new StringBuilder(CharlieText.ferment),
				new StringBuilder(CharlieText.travel_need_more_players),
				new StringBuilder(CharlieText.travel_enter_the_ring),
				new StringBuilder(CharlieText.travel_enter_normal),
				new StringBuilder(CharlieText.travel_enter_nightmare),
				new StringBuilder(CharlieText.travel_enter_blightmare),
				new StringBuilder(CharlieText.travel_not_unlocked)
			};
		}

		public bool Shopping()
		{
			return sellIdx > -1;
		}

		public float ShoppingVal()
		{
			return buyFrame;
		}

		public int GetSellingIdx()
		{
			return sellIdx;
		}

		public void Update(Character me)
		{
			int i;
			int nearest;
			float nDist;
			Vector3 dVal;
			float total;
			int holdSellIdx;
			bool buttonX;

			nearest = -1;
			nDist = 0;
			holdSellIdx = sellIdx;
			buttonX = me.charKeys.keyHoldX;

			if (!Game1.map.shopsEnabled)
                sellIdx = -1;
            else
            {
                if (sellIdx > -1)
                {
                    // buyFrame eases toward 1 while the previous frame had a target and toward 0
                    // otherwise, clamped to the 0 to 1 range.
                    if (buyFrame < 1)
                    {
                        buyFrame += Game1.frameTime;
                        if (buyFrame > 1)
                            buyFrame = 1;
                    }
                }
                else
                {
                    if (buyFrame > 0)
                    {
                        buyFrame -= Game1.frameTime;
                        if (buyFrame < 0)
                            buyFrame = 0;
                    }
                }
                
                for (i = 0; i < Game1.actorMgr.actor.Length; i++)
				{
					// Candidates must exist, have a negative bIdx and be flagged as buyers before
					// their anim is checked.
					if (!(Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].bIdx < 0))
						continue;
					if (!Game1.actorMgr.actor[i].buyer)
						continue;

					switch (Game1.actorMgr.actor[i].anim)
					{
						case 14:
						case 15:
						case 16:
						case 23:
						case 24:
						case 37:
						case 41:
						case 53:
						case 69:
						case 71:
						case 98:
						case 100:
						case 105://GOLDENTICKET
						case 107:
						case 109://SCALE
						case 112:
						case 114:
						case 116:
						case 118:
						case 120:
						case 122:
						case 124:
							// Skips actors that CheckSellConflict reports for this character, so
							// two players do not share the same target.
							if (Game1.player.CheckSellConflict(me, i))
								continue;

							if (Game1.map.specialModeMgr.GetHomeDoors())
							{
								// Each 1280-unit strip maps to a player slot offset by one; for
								// example X = 2600 gives strip 2, slot 1, and the door counts only
								// if character 1 exists.
								int playIdx = (int)(Game1.actorMgr.actor[i].loc.X / 1280f) - 1;
								if (!(playIdx >= 0 && playIdx < 4 && Game1.character[playIdx].exists))
									continue;
							}

							if (Game1.actorMgr.actor[i].anim == 105)
							{
								// Despite the flag name, the actor is skipped unless at least one
								// existing character holds the golden ticket relic; the scale
								// check below works the same way.
								bool hasTicket = true;
								for (int j = 0; j < 4; j += 1)
								{
									if (Game1.character[j].exists && Game1.character[j].stats.relics.GetGoldenTicket())
										hasTicket = false;
								}
								if (hasTicket)
									continue;
							}
							else if (Game1.actorMgr.actor[i].anim == 109)
							{
								bool hasScale = true;
								for (int j = 0; j < 4; j += 1)
								{
									if (Game1.character[j].exists && Game1.character[j].stats.relics.GetScale())
										hasScale = false;
								}
								if (hasScale)
									continue;
							}

							Actor pa = Game1.actorMgr.actor[i];
							dVal = pa.loc - me.loc;
							if (dVal.X < 0)
								dVal.X = -dVal.X;
							if (dVal.Y < 0)
								dVal.Y = -dVal.Y;
							// Manhattan distance; only actors under 100 count, and the smallest
							// wins, so with totals of 80 and 40 the second actor is chosen.
							total = dVal.X + dVal.Y;
							// Remote characters never get a nearest actor, so only local players
							// see or trigger prompts.
							if (total < 100 && (nearest == -1 || total < nDist) && !me.charUpdate.IsRemoteCharacter())
							{
								nearest = i;
								nDist = total;
							}


							break;
					}
				}

				if (nearest > -1)
				{
					// An open inventory cancels the target so the prompt cannot fire over it.
					if (p.inv.active)
						nearest = -1;
				}

				// Targets are kept only in the listed idle and run animations; any other animation
				// clears the prompt.
				switch (me.cAnim.animName)
				{
					case "idle":
					case "idlew":
					case "idlec":
					case "idlex":
					case "idleg":
					case "run":
					case "runw":
					case "runc":
					case "runx":
					case "rung":
					case "idles":
					case "runs":
					case "idler":
					case "idled":
					case "rund":
					case "idlea":
					case "runa":
					case "idlem":
					case "runm":
					
						sellIdx = nearest;
						break;
					default:
						sellIdx = -1;
						break;
				}
			}
			// A new or lost target restarts the hold and caps the fade at half, so a button
			// already held down must be pressed again.
			if (holdSellIdx != sellIdx)
			{
				sellAmt = 0;
				if (alpha > 0.5f)
					alpha = 0.5f;
				clickState = false;
			}

			// During a map transition the target is cleared; this comes after the reset check, and
			// the else branch below zeroes sellAmt.
			if (Game1.map.transMgr.trans != 0)
				sellIdx = -1;

			if (sellIdx > -1 && !p.inv.active)
			{
				switch (Game1.actorMgr.actor[sellIdx].anim)
				{
					case 14://shops
					case 15:
					case 16:
						activity = ACTIVITY_SELL;
						break;
					case 23:
						activity = ACTIVITY_WORLD_MAP;
						// Clients can see the world-map exit but never get a target for it, so
						// only the host or a single player triggers it.
						if (NetSession.IsClient())
							sellIdx = -1;
						break;
					case 24:
					case 37:
					case 41:
					case 53:
					case 69:
					case 71:
					case 105:
					case 107:
					case 109:
					case 112:
					case 114:
					case 116:
					case 118:
					case 120:
					case 122:
					case 124:
						activity = ACTIVITY_TRAVEL;
						break;
					case 98://mash
						activity = ACTIVITY_MASH;
						break;
					case 100://ferment
						activity = ACTIVITY_FERMENT;
						break;
				}

				if (activity == ACTIVITY_TRAVEL)
				{
					// On the listed ring maps a travel door needs more than one hero; with a
					// single hero it shows a prompt that does nothing when completed.
					switch (Game1.map.altMap)
					{
						case "ring":
						case "gring":
						case "dojo":
						case "barnring":
						case "pdemoring":
							if (Game1.player.heroCount <= 1)
								activity = ACTIVITY_NEED_MORE_PLAYERS;
							else
								activity = ACTIVITY_ENTER_THE_RING;
							break;
						default:
							break;
					}

					// A playthrough door overrides the ring result, choosing the mode label or the
					// not-unlocked label.
					if (Game1.map.specialModeMgr.GetPlaythroughOnDoor() > -1)
					{
						int playthrough = Game1.map.specialModeMgr.GetPlaythroughOnDoor();
						if (Game1.player.GetPlaythroughAvailable(playthrough))
						{
							switch (playthrough)
							{
								case 0:
									activity = ACTIVITY_ENTER_NORMAL;
									break;
								case 1:
									activity = ACTIVITY_ENTER_NIGHTMARE;
									break;
								case 2:
									activity = ACTIVITY_ENTER_BLIGHTMARE;
									break;
							}
						}
						else
						{
							activity = ACTIVITY_TRAVEL_NOT_UNLOCKED;
						}
						
						if (NetSession.IsClient())
							sellIdx = -1;

					}
				}

				latestSellIdx = sellIdx;

				if (alpha < 1f)
					alpha += Game1.frameTime * 10;
				if (alpha > 1)
					alpha = 1;
				// clickState turns on only on the press edge, stays on while held and turns off on
				// release.
				if (pClick == false && buttonX)
					clickState = true;
				if (pClick == true && buttonX == false)
					clickState = false;
				if (pClick == false && buttonX == false)
					clickState = false;
				if (clickState)
				{
					// total keeps the previous value so the action fires exactly once, on the
					// frame sellAmt crosses 1.
					total = sellAmt;
					if (activity == ACTIVITY_SELL)
						sellAmt += Game1.frameTime * 4;
					else
						sellAmt += Game1.frameTime * 4;
					// The first held frame jumps to at least 0.1, so the remaining 0.9 fills after
					// frame times adding up to about 0.225.
					if (sellAmt < 0.1f)
						sellAmt = 0.1f;
					if (total < 1 && sellAmt >= 1)
					{
						switch (activity)
						{
							case ACTIVITY_SELL:
								if (nearest > -1 && Game1.actorMgr.actor[nearest].exists)
								{
									// The actor is set to anim 15 and its animation restarts
									// before the inventory opens in mode 1 with selection and
									// nudge reset.
									Game1.actorMgr.actor[nearest].anim = 15;
									Game1.actorMgr.actor[nearest].key = 0;
									Game1.actorMgr.actor[nearest].cFrame = 0;
								}

								p.inv.nudgeGoalVec = Vector2.Zero;
								p.inv.nudgeVec = Vector2.Zero;

								p.inv.active = true;
								p.inv.invMode = 1;
								p.inv.combineSrc = -1;
								p.inv.selY = 0;
								p.inv.selX = 0;
								break;
							case ACTIVITY_WORLD_MAP:
								Game1.player.SetCompletedMap(Game1.worldMap.latestMap);

								// In a networked session the world-map transition is flagged for
								// sending; only the host or a single player starts the exit
								// transition itself.
								if (NetSession.IsHost() || NetSession.IsClient())
									Game1.map.transMgr.SetNeedsSendWorldMapTrans(me.ID);

								if (!NetSession.IsClient()) {
									Game1.menu.owner = me.ID;
									Game1.map.transMgr.transFrame = 2;
									Game1.map.transMgr.DoExitTrans();
									Game1.map.transMgr.transFrame = 2;
								}

								break;
							case ACTIVITY_TRAVEL_NOT_UNLOCKED:
								break;
							case ACTIVITY_NEED_MORE_PLAYERS:
								break;
							case ACTIVITY_TRAVEL:
                            case ACTIVITY_ENTER_THE_RING:
								case ACTIVITY_ENTER_NORMAL:
								case ACTIVITY_ENTER_NIGHTMARE:
								case ACTIVITY_ENTER_BLIGHTMARE:
								// Playthrough doors are handled only off the client; the host also
								// sends the chosen playthrough and resets shop inventory.
								if (Game1.map.specialModeMgr.GetPlaythroughOnDoor() > -1)
								{
									if (NetSession.IsClient())
										break;

									int playthrough = Game1.map.specialModeMgr.GetPlaythroughOnDoor();
									if (Game1.player.GetPlaythroughAvailable(playthrough))
									{
										GameStateManager.playthrough = playthrough;

										if (NetSession.IsHost()) {
											NetSession.netGame.SetSendPlaythrough(playthrough);
											Game1.map.ResetShopInventory();
										}

										// Leads to the world map through the exit transition when
										// GetCanWorldMap allows it; otherwise it goes straight to
										// the hell map with a black transition.
										if (Game1.worldMap.GetCanWorldMap())
										{
											Game1.worldMap.latestMap = "street";
											Game1.menu.owner = me.ID;
											Game1.map.transMgr.transFrame = 2;
											Game1.map.transMgr.DoExitTrans();
											Game1.map.transMgr.transFrame = 2;
										}
										else
										{
											Game1.worldMap.latestMap = "hell";
											Game1.map.transMgr.DoBlackTrans("hell", true, 2);
										}
									}
								}
								else if (Game1.map.altMap != null)
								{
									if (nearest > -1 && Game1.actorMgr.actor[nearest].exists)
									{
										// Advances the door actor to its next anim and restarts
										// it, then loads altMap; clients also queue the map name
										// to send.
										Game1.actorMgr.actor[nearest].anim += 1;
										Game1.actorMgr.actor[nearest].key = 0;
										Game1.actorMgr.actor[nearest].cFrame = 0;
									}

									Game1.map.transMgr.DoBlackTrans(Game1.map.altMap, true, 2);

									if (NetSession.IsClient())
										Game1.map.transMgr.needsSendClientOpenMap = Game1.map.altMap;
								}
								else
								{
									// Without altMap, the destination comes from altMapSeg indexed
									// by the player's 1280-unit strip, e.g. X = 3000 gives index
									// 2, and nothing happens if that entry is missing.
									int seg = (int)(me.loc.X / 1280f);
									if (seg < Game1.map.altMapSeg.Length && Game1.map.altMapSeg[seg] != null)
									{
										if (nearest > -1 && Game1.actorMgr.actor[nearest].exists)
										{
											Game1.actorMgr.actor[nearest].anim += 1;
											Game1.actorMgr.actor[nearest].key = 0;
											Game1.actorMgr.actor[nearest].cFrame = 0;
										}

										Game1.map.transMgr.DoBlackTrans(Game1.map.altMapSeg[seg], true, 2);

										if (NetSession.IsClient())
											Game1.map.transMgr.needsSendClientOpenMap = Game1.map.altMapSeg[seg];
									}
								}
								break;
							case ACTIVITY_MASH:
								// Mash and ferment open the inventory through Activate, then set
								// modes 2 and 3.
								p.inv.Activate(me);
								p.inv.invMode = 2;
								break;
							case ACTIVITY_FERMENT:
								p.inv.Activate(me);
								p.inv.invMode = 3;
								break;
						}
					}
				}
				else
					sellAmt = 0;
			}
			else
			{
				sellAmt = 0;
				if (alpha > 0)
					alpha -= Game1.frameTime * 10;
				if (alpha < 0)
					alpha = 0;
				clickState = false;
			}
			// Saving the key state here gives the next frame's edge detection its previous value.
			pClick = buttonX;
		}

		public void Draw(Character me)
		{
			float a;
			float angle;
			int i;
			Vector2 b;
			Vector2 stringLoc;
			
			if (alpha <= 0)
				return;
			a = alpha;
			// Adds a sine bulge so the box overshoots while fading: at alpha 0.5, a is about 1.2,
			// and at alpha 1 it settles near 1.
			a += (float)Math.Sin(alpha * 3.14f) * 0.7f;
			b = ScrollManager.GetScreenLoc(me.loc + new Vector3(0, -400, 0), 1);
			
			Vector2 strSize = new Vector2(80, 34) * a;
			if (latestSellIdx > -1)
			{
                switch (activity)
                {
                    case ACTIVITY_WORLD_MAP:
                        strSize.X *= 4f;
                        break;
                    case ACTIVITY_FERMENT:
                        strSize.X *= 2f;
                        break;
                    case ACTIVITY_MASH:
                        strSize.X *= 1.25f;
                        break;
                    case ACTIVITY_NEED_MORE_PLAYERS:
                        strSize.X *= 4f;
                        break;
                    case ACTIVITY_ENTER_THE_RING:
                        strSize.X *= 3.1f;
                        break;
                    case ACTIVITY_ENTER_NORMAL:
                        strSize.X *= 3.4f;
                        break;
                    case ACTIVITY_ENTER_NIGHTMARE:
                        strSize.X *= 3.8f;
                        break;
                    case ACTIVITY_ENTER_BLIGHTMARE:
                        strSize.X *= 5.5f;
                        break;
                    case ACTIVITY_TRAVEL_NOT_UNLOCKED:
                        strSize.X *= 2.7f;
                        break;
                }
				// The final width comes from the measured label at scale 0.7, and the height stays
				// 34 times a.
				strSize.X = Text.GetStringSpace(sellStr[activity], 0.7f);
				InvFunc.DrawRect(b, strSize, 1f, new Color(0f, 0f, 0f, 0.8f), true);
			}
			// The label and ring show only once the fade is nearly complete and a target still
			// exists.
			if (!(sellIdx > -1 && alpha > 0.99f))
				return;
			Text.DrawText(sellStr[activity], b + new Vector2(0f, 0f), new Color(1f, 1f, 1f, 1f), 0.8f, 1);
			// Ring and button icon are hidden once the action fired and for prompts that do
			// nothing.
			if (sellAmt >= 1 || activity == ACTIVITY_NEED_MORE_PLAYERS || activity == ACTIVITY_TRAVEL_NOT_UNLOCKED)
				return;
			// The ring is built from eighths rotated by 0.785 each; for sellAmt 0.5 that is 4
			// segments, and the last one is drawn again at 6.28 times sellAmt minus 0.785, so the
			// leading edge moves smoothly between eighths.
			int frames = (int)(sellAmt * 8);
			stringLoc = b + strSize / 2f + new Vector2(0f, 16f);
			for (i = 0; i < frames; i++)
			{
				angle = i * 0.785f;
				float off = 0.5f;
				SpriteTools.sprite.Draw(Game1.attribsTex, stringLoc, new Rectangle(64, 512, 64, 64), new Color(1f, 1f, 1f, 1f), angle, new Vector2(0f, 64f), off, SpriteEffects.None, 1f);
				if (i != frames - 1)
					continue;
				SpriteTools.sprite.Draw(Game1.attribsTex, stringLoc, new Rectangle(64, 512, 64, 64), new Color(1f, 1f, 1f, 1f), 6.28f * sellAmt - 0.785f, new Vector2(0f, 64f), off, SpriteEffects.None, 1f);
			}
			// Draws the attack button icon at the centre of the ring as the hold hint.
			melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, stringLoc, new Color(1f, 1f, 1f, 1f), 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.None, 1f);
		}
	}
}
