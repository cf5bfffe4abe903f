/*
 * Runs a character's shop interaction. Each frame, Update picks the nearest buyable actor in reach
 * and runs a hold-to-buy gauge on the X key. When the gauge fills, it calls TryBuy, which adds the
 * item to the player's inventory, charges cash and flags the change for network sync. Draw and
 * DrawPrice then render a popup above the character with the item's description, its price and a
 * ring that fills while the key is held. Draw reads the buyIdx, latestBuyIdx, alpha and buyAmt
 * that Update leaves behind, so Update should run first in a frame; a buyIdx of -1 means no
 * target.
 */
using System;
using ClothesEdit.character;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FoodEdit.food;
using ClothesEdit.clothes;
using CharlieWin.character;
using CharlieWin.text;
using CharlieWin.sfx;
using CharlieWin.loot;
using CharlieWin.loot.miscItems;
using IniParser;
using IniParser.Model;

namespace CharlieWin.player
{
	// Token: 0x02000219 RID: 537
	public class PlayerBuy
	{
		// Token: 0x06000B75 RID: 2933 RVA: 0x00009F0A File Offset: 0x0000810A
		public PlayerBuy(Player p)
		{
			// The owning player supplies the inventory, cash, tutorial and network flags that
			// every purchase touches.
			this.p = p;
		}

		// Token: 0x06000B76 RID: 2934 RVA: 0x00009F22 File Offset: 0x00008122
		public bool Shopping()
		{
			// True while an actor is targeted; the popup can still be fading out after this turns
			// false.
			return this.buyIdx > -1;
		}

		// Token: 0x06000B77 RID: 2935 RVA: 0x0000264D File Offset: 0x0000084D
		public float ShoppingVal()
		{
			// Returns the 0..1 ramp that climbs over about one second while shopping and falls
			// back when shopping ends.
			return this.buyFrame;
		}

		// Token: 0x06000B78 RID: 2936 RVA: 0x00072A0C File Offset: 0x00070C0C
		public void Update(Character me)
		{
			int nearestIdx = -1;
			float nearestDist = 0f;
			bool keyHoldX = me.charKeys.keyHoldX;
			bool keyHoldY = me.charKeys.keyHoldY;
			int prevBuyIdx = this.buyIdx;
			// With shops off the target is dropped at once; the reset and fade-out below still
			// run.
			if (!Game1.map.shopsEnabled)
			{
				this.buyIdx = -1;
			}
			else
			{
				if (this.buyIdx > -1)
				{
					if (this.buyFrame < 1f)
					{
						// On the first frame of a shopping session, the inventory's nudge offsets
						// are cleared so the popup starts from its unshifted spot.
						if (this.buyFrame == 0f)
						{
							this.p.inv.nudgeVec = default(Vector2);
							this.p.inv.nudgeGoalVec = default(Vector2);
						}
						this.buyFrame += Game1.frameTime;
						if (this.buyFrame > 1f)
						{
							this.buyFrame = 1f;
						}
					}
				}
				else if (this.buyFrame > 0f)
				{
					this.buyFrame -= Game1.frameTime;
					if (this.buyFrame < 0f)
					{
						this.buyFrame = 0f;
					}
				}
				// Only actors that exist, have a negative bIdx, carry food, clothes, a misc item
				// or a relic, and pass CheckBuyConflict are candidates.
				for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
				{
					if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].bIdx < 0 && (Game1.actorMgr.actor[i].clothes != null || Game1.actorMgr.actor[i].food != null || Game1.actorMgr.actor[i].miscItem > -1 || Game1.actorMgr.actor[i].relic > -1) && !Game1.player.CheckBuyConflict(me, i))
					{
						Actor actor = Game1.actorMgr.actor[i];
						Vector3 offset = actor.loc - me.loc;
						if (offset.X < 0f)
						{
							offset.X = -offset.X;
						}
						if (offset.Y < 0f)
						{
							offset.Y = -offset.Y;
						}
						// Distance is Manhattan in X and Y, and Z is ignored: an offset of (-30,
						// 50) gives 30 + 50 = 80, which is inside the 100 reach.
						float dist = offset.X + offset.Y;
						// A remote character never gets a candidate, so only the local character
						// can shop.
						if (dist < 100f && (nearestIdx == -1 || dist < nearestDist) && !me.charUpdate.IsRemoteCharacter())
						{
							nearestIdx = i;
							nearestDist = dist;
						}
					}
				}
				// An open inventory blocks targeting.
				if (nearestIdx > -1 && this.p.inv.active)
				{
					nearestIdx = -1;
				}
				string animName = me.cAnim.animName;
				// Targeting is allowed only while the character is running, idling, landing,
				// eating, drinking or already buying; any other animation clears it.
				switch (animName)
				{
				case "run":
				case "runw":
				case "runc":
				case "runx":
				case "rung":
				case "runs":
				case "runr":
				case "runm":
				case "rund":
				case "runa":
				case "idle":
				case "idlew":
				case "idlec":
				case "idlex":
				case "idleg":
				case "idles":
				case "idler":
				case "idlem":
				case "idled":
				case "idlea":
				case "land":
				case "landw":
				case "landc":
				case "landx":
				case "landg":
				case "lands":
				case "landr":
				case "landd":
				case "food":
				case "drink":
				case "buy":
					this.buyIdx = nearestIdx;
					break;
				default:
					this.buyIdx = -1;
					break;
				}
			}
			// When the target changes, the gauges and click latches reset, and alpha is capped at
			// 0.5. This keeps the text hidden (it needs alpha above 0.99) until the popup fades
			// back in for the new item.
			if (prevBuyIdx != this.buyIdx)
			{
				this.buyAmt = 0f;
				this.storeAmt = 0f;
				if (this.alpha > 0.5f)
				{
					this.alpha = 0.5f;
				}
				this.buyClickState = false;
				this.storeClickState = false;
			}
			if (this.buyIdx > -1)
			{
				this.latestBuyIdx = this.buyIdx;
				if (this.alpha < 1f)
				{
					// Alpha rises at 10 per second, so the popup is fully shown about 0.1 s after
					// a target appears.
					this.alpha += Game1.frameTime * 10f;
				}
				if (this.alpha > 1f)
				{
					this.alpha = 1f;
				}
				// buyClickState turns on only on a fresh press, where the key was up last frame
				// and is down now. A key already held while walking up to an item, or across a
				// target change, does not start a purchase.
				if (!this.pBuyClick && keyHoldX)
				{
					this.buyClickState = true;
				}
				if (this.pBuyClick && !keyHoldX)
				{
					this.buyClickState = false;
				}
				if (!this.pBuyClick && !keyHoldX)
				{
					this.buyClickState = false;
				}
				if (!this.pStoreClick && keyHoldY)
				{
					this.storeClickState = true;
				}
				if (this.pStoreClick && !keyHoldY)
				{
					this.storeClickState = false;
				}
				if (!this.pStoreClick && !keyHoldY)
				{
					this.storeClickState = false;
				}
				if (this.buyClickState)
				{
					float prevBuyAmt = this.buyAmt;
					// The gauge rises 2 per second from a floor of 0.1, so it reaches 1 about 0.45
					// s into the hold.
					this.buyAmt += Game1.frameTime * 2f;
					if (this.buyAmt < 0.1f)
					{
						this.buyAmt = 0.1f;
					}
					// The purchase runs only on the frame the gauge crosses 1. The gauge keeps
					// rising afterwards, so holding the key does not buy again until it is
					// released and pressed anew.
					if (prevBuyAmt < 1f && this.buyAmt >= 1f)
					{
						this.TryBuy(this.buyIdx, false, me);
					}
				}
				else
				{
					this.buyAmt = 0f;
				}
				// storeAmt is recomputed each frame as 2 for clothes and 0 otherwise, independent
				// of the Y key.
				this.storeAmt = 0f;
				Actor target = Game1.actorMgr.actor[this.buyIdx];
				if (target.clothes != null)
				{
					this.storeAmt = 2f;
				}
			}
			else
			{
				this.buyAmt = 0f;
				if (this.alpha > 0f)
				{
					this.alpha -= Game1.frameTime * 10f;
				}
				if (this.alpha < 0f)
				{
					this.alpha = 0f;
				}
				this.buyClickState = false;
				this.storeClickState = false;
			}
			// Storing this frame's key states gives the next frame the edges that the latches
			// above rely on.
			this.pBuyClick = keyHoldX;
			this.pStoreClick = keyHoldY;
		}

		// The "money never decreases" cheat of Revamp_Configuration.ini, read as the cheats menus
		// read it: while it is on, purchases and tattoos leave the cash as it was.
		internal static bool MoneyNeverDecreases()
		{
			// The file is read from disk on every call. Because bool.Parse throws on anything
			// other than true or false, the value must be written as one of those words.
			FileIniDataParser fileIniDataParser = new FileIniDataParser();
			IniData iniData = fileIniDataParser.ReadFile("Revamp_Configuration.ini");
			return bool.Parse(iniData["Cheats"]["moneyNeverDecreases"]);
		}

		// Token: 0x06000B79 RID: 2937 RVA: 0x00072DDC File Offset: 0x00070FDC
		private void TryBuy(int buyIdx, bool storeFood, Character me)
		{
			// The item kind is chosen in a fixed order: food first, then clothes, then misc item,
			// then relic. Only the first kind present is sold.
			Actor actor = Game1.actorMgr.actor[buyIdx];
			bool hasFood = actor.food != null;
			if (hasFood)
			{
				Food foodLike = actor.food;
				bool canAfford = this.p.cash >= foodLike.price;
				if (canAfford)
				{
					// The sound plays before the inventory add is attempted, so it is heard even
					// when the add then fails.
					Sound.PlaySnd(Sound.Category.FX, "buy");
					int slot = this.p.inv.AddItem(foodLike);
					this.p.tut.ShowInvVis();
					bool added = slot > -1;
					if (added)
					{
						// Cash is taken only after AddItem returns a slot, so a full inventory
						// costs nothing.
						if (!MoneyNeverDecreases())
							p.cash -= foodLike.price;
						me.cAnim.SetAnimation("buy", true);
						this.p.net.needsNetWriteCash = true;
					}
					else
					{
						this.p.SetCantBringUpInv();
						this.p.SetInvLimit();
					}
					// This image is set whenever the food was affordable, whether or not the add
					// succeeded.
					me.foodFullImg = foodLike.image;
				}
				else
				{
					this.p.SetCantBringUpInv();
					this.p.SetInvLimit();
				}
			}
			else
			{
				bool hasClothes = actor.clothes != null;
				if (hasClothes)
				{
					Clothes c = actor.clothes;
					// Clothes must pass the character's GetGoodEnough check before price or space
					// is considered; failing any of the three shows the inventory-limit feedback.
					bool goodEnough = me.stats.GetGoodEnough(c);
					if (goodEnough)
					{
						bool canAfford = this.p.cash >= c.attribs.price;
						if (canAfford)
						{
							Sound.PlaySnd(Sound.Category.FX, "buy");
							int slot = this.p.inv.AddItem(c);
							bool added = slot > -1;
							if (added)
							{
								if (!MoneyNeverDecreases())
									p.cash -= c.attribs.price;
								this.p.net.needsNetWriteClothes = true;
								this.p.net.needsNetWriteCash = true;
								// Bought clothes go on at once from the slot AddItem returned, and
								// the clothes change is flagged for network sync alongside cash.
								InvFunc.WearClothes(me, c, slot);
							}
							else
							{
								this.p.SetCantBringUpInv();
								this.p.SetInvLimit();
							}
						}
						else
						{
							this.p.SetCantBringUpInv();
							this.p.SetInvLimit();
						}
					}
					else
					{
						this.p.SetCantBringUpInv();
						this.p.SetInvLimit();
					}
				}
				else
				{
					bool hasMiscItem = actor.miscItem > -1;
					if (hasMiscItem)
					{
						MiscItemDef miscItemDef = MiscItemCatalog.itemDef[actor.miscItem];
						bool canAfford = this.p.cash >= miscItemDef.price;
						if (canAfford)
						{
							Sound.PlaySnd(Sound.Category.FX, "buy");
							Loot loot = new Loot();
							// Misc items and relics are wrapped in a new Loot and added through
							// AddLoot, not AddItem.
							loot.miscItem = new MiscItem(actor.miscItem, 0);
							int slot = this.p.inv.AddLoot(loot);
							bool added = slot > -1;
							if (added)
							{
								if (!MoneyNeverDecreases())
									p.cash -= miscItemDef.price;
								this.p.net.needsNetWriteCash = true;
								me.cAnim.SetAnimation("buy", true);
								// The misc item index is offset by 1024 and relics by 2048 below,
								// so that each kind gets its own range in foodFullImg.
								me.foodFullImg = 1024 + actor.miscItem;
							}
							else
							{
								this.p.SetCantBringUpInv();
								this.p.SetInvLimit();
							}
						}
					}
					else
					{
						// The relic index is checked first, so relicDesc is never indexed with -1.
						bool canBuyRelic = actor.relic > -1 && this.p.cash >= RelicMgr.relicDesc[actor.relic].cost;
						if (canBuyRelic)
						{
							Sound.PlaySnd(Sound.Category.FX, "buy");
							Loot loot = new Loot();
							loot.relic = actor.relic;
							int slot = this.p.inv.AddLoot(loot);
							bool added = slot > -1;
							if (added)
							{
								if (!MoneyNeverDecreases())
									p.cash -= RelicMgr.relicDesc[actor.relic].cost;
								this.p.net.needsNetWriteCash = true;
								me.cAnim.SetAnimation("buy", true);
								me.foodFullImg = 2048 + actor.relic;
							}
							else
							{
								this.p.SetCantBringUpInv();
								this.p.SetInvLimit();
							}
						}
					}
				}
			}
		}

		// Token: 0x06000B7A RID: 2938 RVA: 0x000732D8 File Offset: 0x000714D8
		public void Draw(Character me)
		{
			bool hidden = this.alpha <= 0f;
			if (!hidden)
			{
				float scale = this.alpha;
				// The sine term makes the box overshoot while fading. At alpha 0.5 the scale is
				// 0.5 + 0.7 = 1.2, and at alpha 1 it settles back to about 1.
				scale += (float)Math.Sin((double)(this.alpha * 3.14f)) * 0.7f;
				int lineCount = 0;
				Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(me.loc + new Vector3(0f, -500f, 0f), 1f);
				screenLoc += this.p.inv.nudgeVec;
				// drawVec is published every frame for the inventory to use.
				this.p.inv.drawVec = screenLoc + new Vector2(-200f, -100f);
				float width = 180f;
				// Sizing uses latestBuyIdx, so after the target is lost the box keeps its last
				// size while it fades out.
				bool hasLatest = this.latestBuyIdx > -1;
				if (hasLatest)
				{
					Actor actor = Game1.actorMgr.actor[this.latestBuyIdx];
					bool hasFood = actor.food != null;
					if (hasFood)
					{
						lineCount = InvFunc.GetFoodLines(actor.food);
						lineCount *= 2;
						float maxFoodWidth = InvFunc.GetMaxFoodWidth(actor.food);
						bool wider = maxFoodWidth > width;
						if (wider)
						{
							// A wider description only stretches the box halfway: a content width
							// of 260 gives (260 + 180) / 2 = 220.
							width = (maxFoodWidth + width) / 2f;
						}
					}
					else
					{
						bool hasClothes = actor.clothes != null;
						if (hasClothes)
						{
							lineCount = InvFunc.GetClothesLines(actor.clothes.attribs);
							lineCount *= 2;
							float maxClothesWidth = InvFunc.GetMaxClothesWidth(actor.clothes);
							bool wider = maxClothesWidth > width;
							if (wider)
							{
								width = (maxClothesWidth + width) / 2f;
							}
						}
						else
						{
							bool hasMiscItem = actor.miscItem > -1;
							if (hasMiscItem)
							{
								lineCount = 4;
								float maxMiscItemWidth = InvFunc.GetMaxMiscItemWidth(actor.miscItem);
								bool wider = maxMiscItemWidth > width;
								if (wider)
								{
									width = (maxMiscItemWidth + width) / 2f;
								}
							}
							else
							{
								bool hasRelic = actor.relic > -1;
								if (hasRelic)
								{
									lineCount = 2;
									bool multiLine = RelicMgr.relicDesc[actor.relic].desc.Length > 1;
									if (multiLine)
									{
										lineCount = 3;
									}
									float maxRelicWidth = InvFunc.GetMaxRelicWidth(actor.relic);
									bool wider = maxRelicWidth > width;
									if (wider)
									{
										width = (maxRelicWidth + width) / 2f;
									}
								}
							}
						}
					}
				}
				// Height uses integer division. Food with 3 lines gives lineCount 6, then (6 - 1)
				// / 2 = 2, then 2 * 30 + 60 = 120, all times scale. A lineCount of 0 gives -1 / 2
				// = 0, which is the 60 minimum.
				Vector2 boxSize = new Vector2(width, (float)((lineCount - 1) / 2) * 30f + 60f) * scale;
				Vector2 boxCenter = screenLoc + new Vector2(0f, boxSize.Y / 2f);
				InvFunc.DrawRect(boxCenter + new Vector2(0f, -10f), boxSize, scale, new Color(0f, 0f, 0f, 0.8f), true);
				// Text and price appear only once the popup is fully faded in and a target is
				// still held.
				bool noText = this.buyIdx <= -1 || this.alpha <= 0.99f;
				if (!noText)
				{
					Actor target = Game1.actorMgr.actor[this.buyIdx];
					bool hasFood = target.food != null;
					if (hasFood)
					{
						InvFunc.DrawFood(me, boxCenter - boxSize / 2f, target.food, lineCount, width);
						Food food = target.food;
						this.DrawPrice(me, boxCenter + boxSize / 2f, food.price, true);
					}
					else
					{
						bool hasClothes = target.clothes != null;
						if (hasClothes)
						{
							ClothesAttribs clothesAttribs = target.clothes.attribs;
							InvFunc.DrawClothes(boxCenter - boxSize / 2f, clothesAttribs, lineCount, me.stats.GetFirstStatUp(target.clothes), true, me.stats.GetGoodEnough(target.clothes), width);
							this.DrawPrice(me, boxCenter + boxSize / 2f, clothesAttribs.price, false);
						}
						else
						{
							bool hasMiscItem = target.miscItem > -1;
							if (hasMiscItem)
							{
								// Any exception while drawing misc item text is swallowed, leaving
								// just the empty box for that frame.
								try
								{
									bool noStrs = MiscItemCatalog.itemDef[target.miscItem].strs == null;
									if (!noStrs)
									{
										Vector2 loc = boxCenter - new Vector2(0f, boxSize.Y) / 2f;
										bool hasStrs = MiscItemCatalog.itemDef[target.miscItem].strs.Length != 0;
										if (hasStrs)
										{
											// The first string is drawn in white as a title; each
											// remaining string goes one 30-pixel row lower in
											// green.
											Text.DrawText(MiscItemCatalog.itemDef[target.miscItem].strs[0], loc, new Color(1f, 1f, 1f, 1f), 0.55f, 1, width);
										}
										for (int i = 0; i < MiscItemCatalog.itemDef[target.miscItem].strs.Length - 1; i++)
										{
											Text.DrawText(MiscItemCatalog.itemDef[target.miscItem].strs[i + 1], loc + new Vector2(0f, ((float)i + 1f) * 30f), new Color(0.5f, 1f, 0.5f, 1f), 0.55f, 1, width);
										}
										this.DrawPrice(me, boxCenter + boxSize / 2f, MiscItemCatalog.itemDef[target.miscItem].price, true);
									}
								}
								catch
								{
								}
							}
							else
							{
								bool hasRelic = target.relic > -1;
								if (hasRelic)
								{
									try
									{
										Vector2 loc = boxCenter - new Vector2(0f, boxSize.Y) / 2f;
										Text.DrawText(RelicMgr.relicDesc[target.relic].name, loc, new Color(1f, 1f, 1f, 1f), 0.55f, 1, width);
										for (int j = 0; j < RelicMgr.relicDesc[target.relic].desc.Length; j++)
										{
											// The first relic description line is green; later
											// lines are red unless allGreen is set.
											Text.DrawText(RelicMgr.relicDesc[target.relic].desc[j], loc + new Vector2(0f, ((float)j + 1f) * 30f), (j == 0 || RelicMgr.relicDesc[target.relic].allGreen) ? new Color(0.5f, 1f, 0.5f, 1f) : new Color(1f, 0.5f, 0.5f, 1f), 0.55f, 1, width);
										}
										// The price is anchored at the popup's bottom-right
										// corner.
										this.DrawPrice(me, boxCenter + boxSize / 2f, RelicMgr.relicDesc[target.relic].cost, true);
									}
									catch
									{
									}
								}
							}
						}
					}
				}
			}
		}

		// Token: 0x06000B7B RID: 2939 RVA: 0x000739D0 File Offset: 0x00071BD0
		private void DrawPrice(Character me, Vector2 loc, float price, bool food)
		{
			// The price box widens by 20 per extra digit: 9.5 gives 80, 25 gives 100 and 150 gives
			// 120.
			Vector2 boxSize = new Vector2(80f, 30f);
			bool twoDigits = price >= 10f;
			if (twoDigits)
			{
				boxSize.X += 20f;
			}
			bool threeDigits = price >= 100f;
			if (threeDigits)
			{
				boxSize.X += 20f;
			}
			// The box extends left from loc, so its right edge lines up with the popup's corner.
			loc.X -= boxSize.X;
			InvFunc.DrawRect(loc, boxSize, 1f, new Color(0f, 0f, 0f, 0.8f), false);
			// The price is converted to hundredths for Text.DrawPrice. A price of 2.5 becomes 250,
			// which is also narrowed horizontally because it is not below 100.
			price *= 100f;
			int hundredths = (int)price;
			// The price text turns red (green and blue at 0.15) when the price exceeds the
			// player's cash.
			float priceShade = (!(price > 100f * this.p.cash)) ? 1f : 0.15f;
			Text.DrawPrice(hundredths, loc + boxSize + new Vector2(-4f, -20f), new Color(1f, priceShade, priceShade, 1f),
				((price < 100f) ? new Vector2(0.75f, 0.75f) : new Vector2(0.6f, 0.75f)));
			// Pass 0 draws a translucent black shadow offset by 4 pixels; pass 1 draws the white
			// ring and icons on top.
			for (int i = 0; i < 2; i++)
			{
				float ringShade = (float)((i == 0) ? 0 : 1);
				float ringAlpha = (i == 0) ? 0.4f : 1f;
				// Once the gauge is full, the ring and button are no longer drawn.
				bool filled = this.buyAmt >= 1f;
				if (!filled)
				{
					// Each eighth of the gauge adds one segment rotated 0.785 rad further, so 0.6
					// gives 4 segments. Only the last segment is redrawn at buyAmt * 6.28 - 0.785,
					// which makes the leading edge track the gauge smoothly.
					int segments = (int)(this.buyAmt * 8f);
					Vector2 ringLoc = loc + boxSize / 2f + new Vector2(-16f, 32f);
					Vector2 passLoc = ringLoc + ((i != 0) ? new Vector2(0f, 0f) : new Vector2(4f, 4f));
					bool brightPass = i == 1;
					if (brightPass)
					{
						for (int j = 0; j < segments; j++)
						{
							float rotation = (float)j * 0.785f;
							float ringScale = 0.45f;
							SpriteTools.sprite.Draw(Game1.attribsTex, passLoc, new Rectangle?(new Rectangle(64, 512, 64, 64)), new Color(ringShade, ringShade, ringShade, ringAlpha), 
								rotation, new Vector2(0f, 64f), ringScale, SpriteEffects.None, 1f);
							bool lastSegment = j == segments - 1;
							if (lastSegment)
							{
								SpriteTools.sprite.Draw(Game1.attribsTex, passLoc, new Rectangle?(new Rectangle(64, 512, 64, 64)), new Color(ringShade, ringShade, ringShade, ringAlpha), 
									this.buyAmt * 6.28f - 0.785f, new Vector2(0f, 64f), ringScale, SpriteEffects.None, 1f);
							}
						}
					}
					melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, passLoc, new Color(ringShade, ringShade, ringShade, ringAlpha), 0f, new Vector2(64f, 64f), 0.4f, SpriteEffects.None, 1f);
					// The food flag passed in chooses between two icon cells on attribsTex.
					bool isFood = food;
					if (isFood)
					{
						SpriteTools.sprite.Draw(Game1.attribsTex, passLoc + new Vector2(38f, 0f), 
							new Rectangle?(new Rectangle(0, 512, 64, 64)), new Color(ringShade, ringShade, ringShade, ringAlpha), 
							0f, new Vector2(32f, 32f), 0.6f, SpriteEffects.None, 1f
						);
					}
					else
					{
						SpriteTools.sprite.Draw(Game1.attribsTex, passLoc + new Vector2(38f, 0f), new Rectangle?(new Rectangle(448 - (food ? 64 : 0), 384 
							+ (food ? 64 : 0), 64, 64)), new Color(ringShade, ringShade, ringShade, ringAlpha), 0f, new Vector2(32f, 32f), 0.6f, SpriteEffects.None, 1f);
					}
				}
			}
		}

		// Token: 0x06000B7D RID: 2941 RVA: 0x00009F2E File Offset: 0x0000812E
		internal int GetBuyingIdx()
		{
			// Returns the current target's actor index, or -1 when nothing is targeted.
			return this.buyIdx;
		}

		// Token: 0x04000F05 RID: 3845
		private Player p;

		// Token: 0x04000F06 RID: 3846
		private int buyIdx;

		// Token: 0x04000F07 RID: 3847
		private int latestBuyIdx;

		// Token: 0x04000F08 RID: 3848
		private float alpha;

		// Token: 0x04000F09 RID: 3849
		private float buyAmt;

		// Token: 0x04000F0A RID: 3850
		private float storeAmt;

		// Token: 0x04000F0B RID: 3851
		private bool buyClickState;

		// Token: 0x04000F0C RID: 3852
		private bool pBuyClick;

		// Token: 0x04000F0D RID: 3853
		private bool storeClickState;

		// Token: 0x04000F0E RID: 3854
		private bool pStoreClick;

		// Token: 0x04000F0F RID: 3855
		private float buyFrame;
	}
}
