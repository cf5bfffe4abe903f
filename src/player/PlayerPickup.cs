/*
 * Picks the nearest loot item within reach and runs a hold-to-collect gesture on it, then draws a
 * fading info box over it. Update chooses the target each frame and advances the hold timer
 * pickupAmt. Once that timer crosses 1, TryPickup is called a single time. Clients only record the
 * index in needsPickupLoot so the server can add the item, while the host or a local game adds it
 * directly. Draw and DrawPickup read the pickup, alpha and pickupAmt values that Update leaves
 * behind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ClothesEdit.clothes;
using CharlieWin.character;
using CharlieWin.debug;
using CharlieWin.netplay;

using CharlieWin.loot;
using CharlieWin.loot.miscItems;

namespace CharlieWin.player
{
	public class PlayerPickup
	{
		private Player p;

		/// <summary>
		/// Index into Game1.lootMgr.loot of the current target, or -1 when there is none.
		/// </summary>
		public int pickup;
		/// <summary>
		/// Loot index that a client still has to ask the server to add; -1 means no request is
		/// pending.
		/// </summary>
		public int needsPickupLoot = -1;

		/// <summary>
		/// Fade level of the info box, kept between 0 and 1.
		/// </summary>
		float alpha;

		int lastLines;
		/// <summary>
		/// Screen position of the last target, so the box can keep fading out in place after the
		/// target is lost.
		/// </summary>
		Vector2 lastLoc;

		bool clickState;
		/// <summary>
		/// Value of the hold key on the previous frame, used to detect the frame on which it was
		/// pressed.
		/// </summary>
		bool pClick;

		int lastPickupIdx;
		float pickupAmt;

		public PlayerPickup(Player p)
		{
			this.p=p;
		}

		public bool PickingUp()
		{
			return (pickup > -1);
		}

		public void Update(Character me)
		{
			int lPickup = -1;

			float dist = 0;

			// Distance is Manhattan (|dx|+|dy|) and must be under 100. Ties keep the earlier
			// index, because the test uses a strict less-than.
			for (int i = 0; i < Game1.lootMgr.loot.Length; i++)
			{
				Loot luut = Game1.lootMgr.loot[i];
				if (luut.exists == false) continue;

				float newDist = Math.Abs(luut.loc.X - me.loc.X) +
								Math.Abs(luut.loc.Y - me.loc.Y);

				if (newDist < 100)
				{
					if (lPickup == -1)
					{
						lPickup = i;
						dist = newDist;
					}
					else
					{
						if (newDist < dist)
						{
							lPickup = i;
							dist = newDist;
						}
					}
				}
			}

			bool clicker = me.charKeys.keyHoldA;

			if (p.inv.active == true)
			{
				lPickup = -1;
			}

			// Any open inventory, shop, squiddlus or camPhone screen suppresses pickups, as does a
			// special map mode that forbids the inventory.
			if (p.buy.Shopping() == true ||
				p.sell.Shopping() == true ||
				p.ink.Shopping() == true ||
				p.squiddlus.active == true ||
				p.camPhone.active == true)
			{
				lPickup = -1;
			}

			if (Game1.map.specialModeMgr.CanShowInv(me) == false)
			{
				lPickup = -1;
			}

			if (lPickup == -1)
			{
				pickup = -1;
				clickState = false;
			}
			else
			{
				// Switching straight from one target to another restarts the fade at 0.7 and
				// cancels the hold, so progress never carries over to a different item.
				if (pickup != -1 && pickup != lPickup)
				{
					alpha = 0.7f;
					clickState = false;
				}

				pickup = lPickup;
			}

			// Pickups are allowed only while the character is in one of these idle or run
			// animations; any other animation drops the target.
			switch (me.cAnim.animName)
			{
				case "idle":
				case "idlew":
				case "idlec":
				case "idlex":
				case "idleg":
				case "idles":
				case "idler":
				case "run":
				case "runw":
				case "runc":
				case "runx":
				case "rung":
				case "runs":
				case "runr":
				case "idled":
				case "rund":
				case "idlea":
				case "runa":
				case "idlem":
				case "runm":
					break;
				default:
					pickup = -1;
					break;
			}

			if (pickup > -1)
			{
				if (alpha < 1)
				{
					alpha += Game1.frameTime * 10;
					if (alpha > 1) alpha = 1;
				}

				lastPickupIdx = pickup;

				// A hold starts only on the frame the key goes down. A key that was already held
				// when the target appeared does not start collecting.
				if (pClick == false && clicker == true)
				{
					clickState = true;
				}

				if (pClick == true && clicker == false)
				{
					clickState = false;
				}

				if (pClick == false && clicker == false)
				{
					clickState = false;
				}

				if (clickState == true)
				{
					float lastPickup = pickupAmt;

					// At frameTime 1/60 each frame adds about 0.133, so the timer crosses 1 on the
					// eighth frame. It keeps rising past 1, and the lastPickup < 1 test stops
					// TryPickup from running again.
					pickupAmt += Game1.frameTime * 8;
					if (pickupAmt < 0.10f)
					{
						pickupAmt = 0.10f;
					}

					if (lastPickup < 1 && pickupAmt >= 1)
					{
						TryPickup(me, pickup);
					}
				}
				else
				{
					pickupAmt = 0;
				}
			}
			else
			{
				if (alpha > 0)
				{
					alpha -= Game1.frameTime * 10;
					if (alpha < 0) alpha = 0;
				}

				pickupAmt = 0;
				clickState = false;
			}

			pClick = clicker;
		}

		private void TryPickup(Character me, int pickup)
		{
			Loot l = Game1.lootMgr.loot[pickup];

			if (NetSession.IsClient() == true)
			{
				// When there is a free slot, the client only queues the index for the server. With
				// a full inventory, the item can still be requested if an existing slot matches it
				// as a misc item, a food or the same relic.
				if (p.inv.HasSpace(false) == true)
				{
					//Tell server to add to inventory
					needsPickupLoot = pickup;

					return;
				}

				bool fits = false;

				for(int i = 0; i < p.inv.invLoot.Length; i++)
				{
					if(p.inv.invLoot[i].CheckMatch(l.miscItem) == true)
					{
						fits = true;
					}

					if (p.inv.invLoot[i].CheckMatch(l.food) == true)
					{
						fits = true;
					}

					if (l.relic > -1 &&
						p.inv.invLoot[i].relic == l.relic)
					{
						fits = true;
					}

					if(fits == true)
					{
						break;
					}
				}

				if (fits == false)
				{
					p.SetCantBringUpInv();
					p.SetInvLimit();
					return;
				}

				//Tell server to add to inventory
				needsPickupLoot = pickup;

				return;
			}

			// AddLoot returns a slot index of zero or more on success. The host then flags the
			// loot status to be broadcast, because the item no longer exists.
			if (p.inv.AddLoot(l) > -1)
			{
				// picked up
				CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "pickup");

				p.tut.ShowInvVis();

				me.cAnim.SetAnimation("land", true);

				l.exists = false;

				if(NetSession.IsHost())
				{
					Game1.lootMgr.hostSendLootStatus = true;
				}

				return;
			}

			p.SetCantBringUpInv();
			p.SetInvLimit();
		}

		/// <summary>
		/// Applies loot that the server has granted. Unlike TryPickup, it plays no sound, leaves
		/// loot.exists unchanged and does not call SetInvLimit on failure.
		/// </summary>
		public void TryNetPickup(Character me, Loot loot)
		{
			if (p.inv.AddLoot(loot) > -1)
			{
				// picked up
				p.tut.ShowInvVis();

				me.cAnim.SetAnimation("land", true);

				return;
			}

			p.SetCantBringUpInv();
		}

		public void Draw(Character me)
		{
			if (DebugMgr.vidRecordMode == true ||
				DebugCam.hideHud == true ||
				alpha <= 0)
			{
				return;
			}

			float a = alpha;
			// This term makes the box overshoot while it fades. At alpha 0.5, a becomes 0.5 + 0.7
			// = 1.2, and at alpha 1 it returns to about 1.
			a += (float)Math.Sin(alpha * 3.14f) * (1.0f - 0.3f);

			int lines = 0;

			Vector2 sza = new Vector2(150 + 30, 30) * a;
			Vector2 szc = lastLoc + new Vector2(0, sza.Y / 2);

			if (pickup > -1)
			{
				Loot l = Game1.lootMgr.loot[pickup];

				if (l.exists == true)
				{
					if (l.food != null)
					{
						lines = InvFunc.GetFoodLines(l.food);
					}
					else
					if (l.clothes != null)
					{
						lines = InvFunc.GetClothesLines(l.clothes.attribs);
					}
					else
					if (l.miscItem != null)
					{
						lines = MiscItemCatalog.itemDef[l.miscItem.def].strs.Length;
					}
					else
					if (l.relic > -1)
					{
						lines = 2;
						if (RelicMgr.relicDesc[l.relic].desc.Length > 1)
						{
							lines = 3;
						}
					}

					lastLines = lines;

					lastLoc = (MapEdit.ScrollManager.GetScreenLoc(l.loc + new Vector3(0, 10, 0), 0));

					Vector2 pickupLoc = (MapEdit.ScrollManager.GetScreenLoc(l.loc, 0));

					// Keeps the box at least 200 px above the bottom of the screen and shifts the
					// item icon up by the same amount so the two stay aligned.
					if (lastLoc.Y > (MapEdit.ScrollManager.screenSize.Y - 200))
					{
						pickupLoc.Y -= lastLoc.Y - (MapEdit.ScrollManager.screenSize.Y - 200);

						lastLoc.Y = (MapEdit.ScrollManager.screenSize.Y - 200);
					}

					szc = lastLoc + new Vector2(0, sza.Y / 2);

					if (alpha > 0.99f)
					{
						l.Draw(pickupLoc + new Vector2(0, -16));
					}

					if (l.food != null)
					{
						if (l.food.drawName == null)
						{
							Game1.food.SetFoodName(l.food);
						}

						float len = CharlieWin.text.Text.GetStringSpace(l.food.drawName, 0.55f);
						// Short names shrink the box in proportion to their length, and names over
						// 180 px widen it to the average of the two widths. For example, a 90 px
						// name scales the width by 0.6.
						if(len < 150)
						{
							sza.X *= len/150;
						}

						if (len > 180)
						{
							sza.X = (sza.X + len) / 2;
						}
					}
					else
					if (l.clothes != null)
					{
						if (l.clothes.attribs.drawName == null)
						{
							Game1.clothes.SetDrawName(l.clothes.attribs);
						}

						float len = CharlieWin.text.Text.GetStringSpace(l.clothes.attribs.drawName, 0.55f);
						if(len < 150)
						{
							sza.X *= len/150;
						}

						if (len > 180)
						{
							sza.X = (sza.X + len) / 2;
						}
					}
					else
					if (l.relic > -1)
					{
						float len = CharlieWin.text.Text.GetStringSpace(RelicMgr.relicDesc[l.relic].name, 0.55f);
						if (len<150)
						{
							sza.X *= len/150;
						}
					}
					else
					if (l.miscItem != null)
					{
						float len = CharlieWin.text.Text.GetStringSpace(MiscItemCatalog.itemDef[l.miscItem.def].strs[0], 0.55f);
						if (len < 150)
						{
							sza.X *= len / 150;
						}
					}

					InvFunc.DrawRect(szc + new Vector2(0, -10), sza, a, new Color(0, 0, 0, 0.8f), true);

					// Item contents and the progress ring are drawn only once the fade is
					// complete; while it fades, the box is drawn empty.
					if (alpha > 0.99f)
					{
						if (l.food != null)
						{
							InvFunc.DrawFood(me, szc - new Vector2(0, 30) / 2, l.food, lines, false, sza.X);
						}
						else
						if (l.clothes != null)
						{
							ClothesAttribs attribs = l.clothes.attribs;

							int isFirst = me.stats.GetFirstStatUp(l.clothes);
							bool isBestInClass = me.stats.GetGoodEnough(l.clothes);
							InvFunc.DrawClothes(szc - new Vector2(0, 30) / 2, attribs, lines, isFirst, false, isBestInClass, sza.X);
						}
						else
						if (l.miscItem != null)
						{
							if (MiscItemCatalog.itemDef[l.miscItem.def].strs != null)
							{
								Vector2 itemTxtLoc = (szc - new Vector2(0, sza.Y) / 2);
								if (MiscItemCatalog.itemDef[l.miscItem.def].strs.Length > 0)
								{
									CharlieWin.text.Text.DrawText(	MiscItemCatalog.itemDef[l.miscItem.def].strs[0],
																		itemTxtLoc,
																		new Color(1, 1, 1, 1),
																		0.55f, 1, 150f);
								}
							}
						}
						else
						if (l.relic > -1)
						{
							Vector2 itemTxtLoc = (szc - new Vector2(0, sza.Y) / 2);

							CharlieWin.text.Text.DrawText(RelicMgr.relicDesc[l.relic].name, itemTxtLoc, new Color(1, 1, 1, 1), 0.55f, 1, 170f);
						}

						DrawPickup(szc + sza / 2);
					}
				}
				else
				{
					InvFunc.DrawRect(szc, sza, a, new Color(0, 0, 0, 0.8f), true);
				}
			}
			else
			{
				InvFunc.DrawRect(szc, sza, a, new Color(0, 0, 0, 0.8f), true);
			}
		}

		private void DrawPickup(Vector2 pickupLoc)
		{
			if(pickupAmt >= 1.0f)
			{
				return;
			}

			// Draws one arc segment per eighth of progress, each turned by a further pi/4. At
			// pickupAmt 0.5 that gives four segments, and the last segment is redrawn rotating
			// with the progress so the ring sweeps smoothly.
			int amt = (int)(pickupAmt * 8);

			for(int i = 0; i < amt; i++)
			{
				float rot = i * (3.14f / 4);
				float sca = 0.6f;

				SpriteTools.sprite.Draw(Game1.attribsTex, pickupLoc, new Rectangle(64 * 1, 64 * 8, 64, 64), new Color(0.45f, 1, 0.45f, 1), (rot), new Vector2(0, 64), sca, SpriteEffects.None, 1f);

				if(i == amt-1)
				{
					SpriteTools.sprite.Draw(Game1.attribsTex, pickupLoc, new Rectangle(64 * 1, 64 * 8, 64, 64), new Color(0.45f, 1, 0.45f, 1), (pickupAmt * 6.28f) - (3.14f / 4), new Vector2(0, 64), sca, SpriteEffects.None, 1f);
				}
			}

			melvelinPort.DrawButtonAttrib(	melvelinPort.InputAction.JumpAccept,
											pickupLoc,
											new Color(1, 1, 1, 1), (0), new Vector2(64, 64), 0.5f, SpriteEffects.None, 1f);
		}
	}
}
