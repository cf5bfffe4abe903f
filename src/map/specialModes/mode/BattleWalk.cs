/*
 * Scripted special map modes, each a SpecialMode subclass that overrides hooks the mode manager
 * polls, such as HUD hiding, joining, inventory, movement locks and net sync, and advances its own
 * script in Update using the shared frame and mode fields. Game1.character slots 0-3 hold the
 * players, while the cutscene modes use slots 4 and up for props and NPCs. BattleWalk waits for
 * the camera to pass a point and then fades in a row of five relics, each with a mark for whether
 * any player holds it. Birdemic has players mount crossbow props, then scrolls map segments,
 * particles and smashables downward until a scroll-limit segment arrives, and then ends. BoatBeat
 * plays a timed camera pan over two NPCs, and BoatIn slides a boat segment in from the left,
 * carrying the party with it.
 */
using System;
using Microsoft.Xna.Framework;
namespace CharlieWin.map.specialModes.mode
{
	public class BattleWalk : SpecialMode
	{
		public override void Init()
		{
			// MODE_PRE must be set before base.Init runs, and frame restarts so the three-second
			// wait in Update counts from here.
			mode = MODE_PRE;
			frame = 0.0f;
			base.Init();
		}

		public override void Update()
		{
			switch (mode)
			{
			case MODE_PRE:
				frame += Game1.frameTime;
				Vector2 scroll = MapEdit.ScrollManager.scroll;
				// Both conditions are needed: at least three seconds in this mode and the camera
				// past X 1000. Resetting frame makes MODE_IN's frame the clock for the staggered
				// reveal in DrawFore.
				if (scroll.X > 1000f && frame > 3f)
				{
					mode = MODE_IN;
					frame = 0.0f;
				}
				break;
			case MODE_IN:
				frame += Game1.frameTime;
				break;
			}
			base.Update();
		}

		internal override bool GetHideHUD()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		internal override bool CanJoin()
		{
			return false;
		}

		internal override bool GetHideCharMarkers()
		{
			return true;
		}

		internal override void DrawFore()
		{
			// The whole panel fades out as the camera moves from X 4400 to 5400. For example,
			// scroll.X 4900 gives (5400-4900)/1000 = 0.5. Values outside that range clamp to 1 or
			// 0.
			float panelAlpha = (5400f - MapEdit.ScrollManager.scroll.X) / 1000f;
			if (panelAlpha > 1f)
			{
				panelAlpha = 1f;
			}
			if (panelAlpha < 0f)
			{
				panelAlpha = 0f;
			}
			if (mode == MODE_IN)
			{
				SpriteTools.BeginAlpha();
				for (int i = 0; i < 5; i++)
				{
					// Relic i starts two seconds after relic i-1. At frame 5 the ages are 5, 3, 1,
					// -1 and -3, so only the first three relics are drawn.
					float age = frame - i * 2;
					if (age <= 0f)
					{
						continue;
					}
					// Maps the slot to a relic index. The default of 15 is the same as case 0.
					int relicIdx = 15;
					switch (i)
					{
					case 0:
						relicIdx = 15;
						break;
					case 1:
						relicIdx = 10;
						break;
					case 2:
						relicIdx = 36;
						break;
					case 3:
						relicIdx = 37;
						break;
					case 4:
						relicIdx = 17;
						break;
					}
					float fadeIn = age;
					if (fadeIn > 1f)
					{
						fadeIn = 1f;
					}
					// The slots sit at fixed Y 100, spaced 100 apart and centred on the screen,
					// from -200 to +200.
					Vector2 relicLoc = MapEdit.ScrollManager.screenSize / 2f;
					relicLoc.Y = 100f;
					relicLoc.X += (i - 2) * 100f;
					Game1.drawMgr.GetSpritesTexture().Draw(relicLoc, 14, new Vector2(1f, 1f), 0f, 1f, 1f, 1f, fadeIn * panelAlpha);
					loot.RelicMgr.DrawRelic(relicLoc, 1f, relicIdx, fadeIn * panelAlpha);
					bool owned = false;
					// The relic counts as owned if any existing player among the first four holds
					// it.
					for (int j = 0; j < 4; j++)
					{
						if (Game1.character[j].exists && Game1.character[j].stats.relics.GetSmockula(relicIdx))
						{
							owned = true;
						}
					}
					if (owned)
					{
						// The mark appears half a second after its relic and fades in over one
						// second. An owned relic gets a small 0.4-scale pair of cells 14 and 108,
						// 48 units below it. The continue skips the cross branch.
						float checkAlpha = age - 0.5f;
						if (!(checkAlpha > 0f))
						{
							continue;
						}
						if (checkAlpha > 1f)
						{
							checkAlpha = 1f;
						}
						Game1.drawMgr.GetSpritesTexture().Draw(relicLoc + new Vector2(0f, 48f), 14, new Vector2(1f, 1f) * 0.4f, 0f, 1f, 1f, 1f, checkAlpha * panelAlpha);
						Game1.drawMgr.GetSpritesTexture().Draw(relicLoc + new Vector2(0f, 48f), 108, new Vector2(1f, 1f) * 0.4f, 0f, 1f, 1f, 1f, checkAlpha * panelAlpha);
						continue;
					}
					// An unowned relic gets cell 107 drawn full size over it, on the same
					// half-second delay.
					float crossAlpha = age - 0.5f;
					if (crossAlpha > 0f)
					{
						if (crossAlpha > 1f)
						{
							crossAlpha = 1f;
						}
						Game1.drawMgr.GetSpritesTexture().Draw(relicLoc, 107, new Vector2(1f, 1f), 0f, 1f, 1f, 1f, crossAlpha * panelAlpha);
					}
				}
				SpriteTools.End();
			}
			base.DrawFore();
		}
	}
	public class Birdemic : SpecialMode
	{
		private const string XBOW = "xbow";
		private const string XBOW_IN = "xbowin";
		private const string XBOW_FLY = "xbowfly";
		private const string XBOW_ATK = "xbowatk";
		private const string XBOW_HIT = "xbowhit";
		private const string ACID = "acid";
		/// <summary>
		/// xbowSpeed eases toward xbowSpeedGoal at 700 units per second in Update. It is the rate
		/// at which segments, particles, body parts and smashables move down in Y.
		/// </summary>
		public float xbowSpeed;
		public float xbowSpeedGoal;
		public bool xbowActive;
		/// <summary>
		/// Accumulates the distance scrolled so far; read through GetElev.
		/// </summary>
		private float xbowElev;
		private float xLim;
		/// <summary>
		/// A negative value means the scroll-limit segment has not arrived yet. Update keeps
		/// scrolling while it stays below zero, then realigns the map and ends the mode.
		/// </summary>
		public float scrollLimLocY = -5000f;
		internal override void DrawBack()
		{
			Game1.map.mapBack.Draw(0);
		}

		/// <summary>
		/// The host takes in the client's ready data; ClearPlusFours follows each receive.
		/// </summary>
		internal override void HostNetReceive(Microsoft.Xna.Framework.Net.PacketReader reader)
		{
			base.HostNetReceive(reader);
			RecvInPre(reader);
			ClearPlusFours();
		}

		internal override bool HostNetSend(Microsoft.Xna.Framework.Net.PacketWriter writer)
		{
			// The write order must match ClientNetReceive exactly: base, speed, goal, active,
			// ready data, then scrollFlag.
			base.HostNetSend(writer);
			writer.Write(xbowSpeed);
			writer.Write(xbowSpeedGoal);
			writer.Write(xbowActive);
			SendInPre(writer);
			writer.Write(Game1.map.mapScript.scrollFlag);
			return false;
		}

		internal override void ClientNetReceive(Microsoft.Xna.Framework.Net.PacketReader reader)
		{
			int prevMode = mode;
			base.ClientNetReceive(reader);
			xbowSpeed = reader.ReadSingle();
			xbowSpeedGoal = reader.ReadSingle();
			xbowActive = reader.ReadBoolean();
			RecvInPre(reader);
			Game1.map.mapScript.scrollFlag = reader.ReadBoolean();
			ClearPlusFours();
			// When the host's mode has just become MODE_NORMAL, the client runs TransIn locally so
			// its props and animations match.
			if (mode == MODE_NORMAL && prevMode != MODE_NORMAL)
			{
				TransIn();
			}
		}

		internal override void ClientNetSend(Microsoft.Xna.Framework.Net.PacketWriter writer)
		{
			base.ClientNetSend(writer);
			SendInPre(writer);
		}

		public override bool GetNoGroundBlood()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			// A player sees the inventory only before mounting, that is while their inReady value
			// is still zero or below.
			if (mode == MODE_PRE && inReady[ID] <= 0f)
			{
				return true;
			}
			return false;
		}

		public override bool GetBlockBucketEndBurst()
		{
			return true;
		}

		public override void Init()
		{
			xbowActive = false;
			xLim = 4000f;
			frame = 3f;
			mode = MODE_PRE;
			scrollLimLocY = -5000f;
			xbowElev = 0f;
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists)
				{
					Game1.character[i].loc.Z = 0f;
					Game1.character[i].state = 0;
					Game1.character[i].cAnim.SetAnimation("run");
					// Each existing player's prop goes in slot i+4 in a 2x2 grid: slot 0 at
					// (800,690), slot 1 at (900,990), slot 2 at (1400,790) and slot 3 at
					// (1500,1090).
					Game1.character[i + 4].Init(new Vector3(500 + i / 2 * 600 + i % 2 * 100, 700 + i % 2 * 300 + i / 2 * 100, 0f) + new Vector3(300f, -10f, 0f), -1, Game1.character[i].monsterDef, CharlieWin.character.Character.Team.GoodGuys);
					Game1.character[i + 4].cAnim.SetAnimation("xbow", true);
					Game1.character[i + 4].face = 1;
				}
			}
			base.Init();
		}

		public override void Outit()
		{
			// The out phase keeps xbowActive true with zero speed, so the xLim shrink and the
			// scroll block in Update still run while GetCharMove forces movement right.
			frame = 3f;
			mode = MODE_OUT;
			xbowActive = true;
			xbowSpeed = 0f;
			xbowSpeedGoal = 0f;
			base.Outit();
		}

		internal override Vector2 GetXActionVec(CharlieWin.character.Character c)
		{
			if (Game1.map.transMgr.trans != 0)
			{
				return base.GetXActionVec(c);
			}
			// Uses the same ±100 X by ±50 Y box as the mount check in Update, so the action prompt
			// shows at the prop exactly when pressing attack would mount it.
			if (Game1.character[c.ID + 4].exists && inReady[c.ID] <= 0f)
			{
				Vector3 toCrossbow = c.loc - Game1.character[c.ID + 4].loc;
				if ((double)toCrossbow.X > -100.0 && (double)toCrossbow.X < 100.0 && (double)toCrossbow.Y < 50.0 && (double)toCrossbow.Y > -50.0)
				{
					return MapEdit.ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc);
				}
			}
			return base.GetXActionVec(c);
		}

		public override int GetCharMove(int ID)
		{
			// Checked in priority order: mounted players are locked during PRE, everyone is pushed
			// right during IN and OUT, and everyone is locked while the script's scroll flag is
			// set in NORMAL.
			if (mode == MODE_PRE && ID > -1 && ID < 4 && inReady[ID] > 0f)
			{
				return CHAR_MOVE_LOCK;
			}
			if (mode == MODE_IN || mode == MODE_OUT)
			{
				return CHAR_MOVE_RIGHT;
			}
			if (mode == MODE_NORMAL && Game1.map.mapScript.scrollFlag)
			{
				return CHAR_MOVE_LOCK;
			}
			return CHAR_MOVE_NONE;
		}

		internal override bool LootDropOk()
		{
			return false;
		}

		internal override bool MoneyDropOk()
		{
			return false;
		}

		public override bool IsAnimatedInvUse()
		{
			if (mode == MODE_PRE)
			{
				return true;
			}
			return false;
		}

		internal override bool GetNoDamageNumbers()
		{
			return true;
		}

		internal override bool GetNoHealthBars()
		{
			return true;
		}

		/// <summary>
		/// The first pass finds the Y of the scroll-limit segment in layers 0-2; if there are
		/// several, the last one found wins. The second pass walks each layer in array order.
		/// Segments from a SCROLLING marker up to, but not including, a NOSCROLLING marker are
		/// shifted up by that Y. All other segments are pushed down by 4000. inLoop resets for each
		/// layer.
		/// </summary>
		public override void FastForward()
		{
			MapEdit.map.Map map = Game1.map.Map();
			float scrollLimY = 0f;
			Game1.map.specialModeMgr.ClearPits();
			for (int i = 0; i < 3; i++)
			{
				MapEdit.map.Layer layer = map.layer[i];
				for (int j = 0; j < layer.seg.Length; j++)
				{
					MapEdit.map.Seg seg = layer.seg[j];
					if (seg != null && Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLL_LIM)
					{
						scrollLimY = seg.loc.Y;
					}
				}
			}
			for (int k = 0; k < 3; k++)
			{
				MapEdit.map.Layer layer = map.layer[k];
				bool inLoop = false;
				for (int l = 0; l < layer.seg.Length; l++)
				{
					MapEdit.map.Seg seg = layer.seg[l];
					if (seg == null)
					{
						continue;
					}
					if (Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLLING)
					{
						inLoop = true;
					}
					else if (Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_NOSCROLLING)
					{
						inLoop = false;
					}
					if (inLoop)
					{
						seg.loc.Y -= scrollLimY;
					}
					else
					{
						seg.loc.Y += 4000f;
					}
				}
			}
		}

		public override void DrawMarkers()
		{
			if (Game1.map.transMgr.trans != 0)
			{
				return;
			}
			if (mode == MODE_PRE)
			{
				// Each unmounted prop i+4 gets a marker linking it to its player i, and only when
				// not in a transition.
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i + 4].exists && Game1.character[i].exists && inReady[i] <= 0f)
					{
						DrawCharMarker(i + 4, i);
					}
				}
			}
			base.DrawMarkers();
		}

		internal override bool GetFriendlyFireBlock()
		{
			return true;
		}

		internal override bool CanJoin()
		{
			return false;
		}

		internal override bool GetNoBarriers()
		{
			if (xbowActive)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Launches every existing player into the "fly" animation with state 1 and a fixed
		/// trajectory, and gives them back the xbow weapon.
		/// </summary>
		public void EndCrossbow()
		{
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists)
				{
					Game1.character[i].cAnim.SetAnimation("fly", true);
					Game1.character[i].traj = new Vector3(0f, -100f, 1800f);
					Game1.character[i].state = 1;
					Game1.character[i].SetWeapon(Game1.weapons.GetWeapon("xbow"), -1, -1, -1);
				}
			}
		}

		public override void Update()
		{
			if (xbowActive)
			{
				// At 60 frames per second xLim drops by about 16.7 per frame, so it takes two
				// seconds to go from 4000 to 2000. It then stays there and is pushed to the map
				// each frame.
				if (xLim > 2000f)
				{
					xLim -= Game1.frameTime * 1000f;
					if (xLim < 2000f)
					{
						xLim = 2000f;
					}
				}
				Game1.map.xLim = xLim;
				if (xbowSpeed < xbowSpeedGoal)
				{
					// Starting from 0, the speed reaches a goal of 600 in about 0.86 seconds. Both
					// branches clamp, so it never overshoots the goal.
					xbowSpeed += Game1.frameTime * 700f;
					if (xbowSpeed > xbowSpeedGoal)
					{
						xbowSpeed = xbowSpeedGoal;
					}
				}
				if (xbowSpeed > xbowSpeedGoal)
				{
					xbowSpeed -= Game1.frameTime * 700f;
					if (xbowSpeed < xbowSpeedGoal)
					{
						xbowSpeed = xbowSpeedGoal;
					}
				}
				xbowElev += xbowSpeed * Game1.frameTime;
				bool scrollFlag = Game1.map.mapScript.scrollFlag;
				// While the script's scroll flag is set, the goal rises to 1800 and players are
				// pulled toward Y 1100 at 500 units per second, clamped so they stop exactly on
				// it.
				if (scrollFlag)
				{
					xbowSpeedGoal = 1800f;
					float targetY = 1100f;
					for (int i = 0; i < 4; i++)
					{
						if (!Game1.character[i].exists)
						{
							continue;
						}
						if (Game1.character[i].loc.Y < targetY)
						{
							Game1.character[i].loc.Y += Game1.frameTime * 500f;
							if (Game1.character[i].loc.Y > targetY)
							{
								Game1.character[i].loc.Y = targetY;
							}
						}
						if (Game1.character[i].loc.Y > targetY)
						{
							Game1.character[i].loc.Y -= Game1.frameTime * 500f;
							if (Game1.character[i].loc.Y < targetY)
							{
								Game1.character[i].loc.Y = targetY;
							}
						}
					}
				}
				MapEdit.map.Map map = Game1.map.Map();
				if (scrollLimLocY < 0f)
				{
					for (int j = 0; j < 3; j++)
					{
						bool inLoop = false;
						bool scrolling = true;
						MapEdit.map.Layer layer = map.layer[j];
						// Only the layer-0 pass moves particles, body parts and smashables, so
						// each moves once per frame. Items that pass Y 2000 are removed. Only
						// WEAPON particles are moved.
						if (j == 0)
						{
							for (int k = 0; k < Game1.pMan.particle.Length; k++)
							{
								if (!Game1.pMan.particle[k].exists)
								{
									continue;
								}
								int type = Game1.pMan.particle[k].type;
								if (type == CharlieWin.particles.ParticleCatalog.WEAPON)
								{
									Game1.pMan.particle[k].loc.Y += Game1.frameTime * xbowSpeed;
									if (Game1.pMan.particle[k].loc.Y > 2000f)
									{
										Game1.pMan.particle[k].exists = false;
									}
								}
							}
							for (int l = 0; l < Game1.pMan.bodyPartMgr.bodyPart.Length; l++)
							{
								if (Game1.pMan.bodyPartMgr.bodyPart[l].exists)
								{
									Game1.pMan.bodyPartMgr.bodyPart[l].loc.Y += Game1.frameTime * xbowSpeed;
									if (Game1.pMan.bodyPartMgr.bodyPart[l].loc.Y > 2000f)
									{
										Game1.pMan.bodyPartMgr.bodyPart[l].exists = false;
									}
								}
							}
							for (int m = 0; m < Game1.sMan.smashable.Length; m++)
							{
								if (Game1.sMan.smashable[m].exists)
								{
									Game1.sMan.smashable[m].loc.Y += Game1.frameTime * xbowSpeed;
									if (Game1.sMan.smashable[m].loc.Y > 2000f)
									{
										Game1.sMan.smashable[m].exists = false;
									}
								}
							}
						}
						for (int n = 0; n < layer.seg.Length; n++)
						{
							MapEdit.map.Seg seg = layer.seg[n];
							float speed = xbowSpeed;
							if (seg == null)
							{
								continue;
							}
							// scrolling starts true for each layer. Once a FLAG_SCROLL segment is
							// passed while the scroll flag is off, the rest of that layer stops
							// moving; the flag segment itself has already moved.
							if (scrolling)
							{
								seg.loc.Y += Game1.frameTime * speed;
								if (Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_FLAG_SCROLL && !scrollFlag)
								{
									scrolling = false;
								}
								if (!inLoop && Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLLING)
								{
									inLoop = true;
								}
								if (inLoop)
								{
									if (Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_NOSCROLLING)
									{
										inLoop = false;
									}
									// Segments in a looping run wrap 3000 units back after passing
									// 2500, so 2510 becomes -490 and the run repeats endlessly.
									if (seg.loc.Y > 2500f)
									{
										seg.loc.Y -= 3000f;
									}
								}
							}
							// The limit segment's Y is recorded even when scrolling has stopped. A
							// value of zero or more ends the scrolling branch on a later frame.
							if (Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLL_LIM)
							{
								scrollLimLocY = seg.loc.Y;
							}
						}
					}
				}
				else
				{
					EndCrossbow();
					Kill();
				}
				// Shifts every segment in layers 0-2 up so the limit segment lands at Y 0. Setting
				// 0 then sends the next frame to EndCrossbow and Kill.
				if (scrollLimLocY > 0f)
				{
					for (int layerIdx = 0; layerIdx < 3; layerIdx++)
					{
						MapEdit.map.Layer layer = map.layer[layerIdx];
						for (int segIdx = 0; segIdx < layer.seg.Length; segIdx++)
						{
							if (layer.seg[segIdx] != null)
							{
								layer.seg[segIdx].loc.Y -= scrollLimLocY;
							}
						}
					}
					scrollLimLocY = 0f;
				}
			}
			switch (mode)
			{
			case MODE_PRE:
			{
				FixDeadChars();
				frame += Game1.frameTime;
				// In PRE, frame just loops between 0 and 1.
				if (frame > 1f)
				{
					frame = 0f;
				}
				bool allReady = true;
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists && !Game1.character[i].teamupEndSelfDestructMode)
					{
						Game1.character[i + 4].ethereal = true;
						// Props are respawned only for players who have not mounted, at the same
						// grid positions as in Init.
						if (inReady[i] <= 0f && !Game1.character[i + 4].exists)
						{
							Game1.character[i + 4].Init(new Vector3(500 + i / 2 * 600 + i % 2 * 100, 700 + i % 2 * 300 + i / 2 * 100, 0f) + new Vector3(300f, -10f, 0f), -1, Game1.character[i].monsterDef, CharlieWin.character.Character.Team.GoodGuys);
							Game1.character[i + 4].cAnim.SetAnimation("xbow", true);
							Game1.character[i + 4].face = 1;
						}
					}
				}
				// Mounting and readiness are not checked during a map transition.
				if (Game1.map.transMgr.trans != 0)
				{
					break;
				}
				for (int i = 0; i < 4; i++)
				{
					if (!Game1.character[i].exists)
					{
						continue;
					}
					Game1.character[i + 4].ethereal = true;
					// allReady stays true only if every existing player has inReady of at least 1.
					// With no existing players it stays true, so TransIn runs at once.
					if (inReady[i] <= 0f)
					{
						allReady = false;
						Vector3 toCrossbow = Game1.character[i].loc - Game1.character[i + 4].loc;
						// Mounting needs attack pressed inside the prop box with teamup state and
						// state both 0. The player snaps onto the prop and the prop is removed.
						// inReady is set to 0.5, so it reaches 1 half a second later. Going back
						// left through the transition is disabled.
						if ((double)toCrossbow.X > -100.0 && (double)toCrossbow.X < 100.0 && (double)toCrossbow.Y < 50.0 && (double)toCrossbow.Y > -50.0 && Game1.character[i].charKeys.keyAttack && Game1.character[i].charTeamup.state == 0 && Game1.character[i].state == 0)
						{
							Game1.character[i].loc = Game1.character[i + 4].loc;
							Game1.character[i].face = 1;
							Game1.character[i + 4].exists = false;
							Game1.character[i].SetWeapon(Game1.weapons.GetWeapon("xbow"), -1, -1, -1);
							Game1.character[i].cAnim.SetAnimation("pickups", true);
							inReady[i] = 0.5f;
							Game1.map.transMgr.canTransLeft = false;
						}
					}
					else
					{
						inReady[i] += Game1.frameTime;
						if (inReady[i] < 1f)
						{
							allReady = false;
						}
					}
				}
				if (allReady)
				{
					TransIn();
				}
				break;
			}
			case MODE_IN:
			{
				// frame counts down at 2 per second, and each player trails their prop by
				// frame*150. From a frame of 3 the gap starts at 450 and reaches 0 after 1.5
				// seconds.
				frame -= Game1.frameTime * 2f;
				float offset = frame * 150f;
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists)
					{
						if (!Game1.character[i + 4].exists || Game1.character[i + 4].defIdx != Game1.character[i].defIdx)
						{
							// Props are rebuilt on a diagonal, at (800,690), (900,780) and so on,
							// when missing or when the prop's definition differs from its
							// player's.
							Game1.character[i + 4].Init(new Vector3(500 + i * 100, 700 + i * 90, 0f) + new Vector3(300f, -10f, 0f), -1, Game1.character[i].monsterDef, CharlieWin.character.Character.Team.GoodGuys);
							Game1.character[i + 4].cAnim.SetAnimation("xbow", true);
							Game1.character[i + 4].face = 1;
						}
						if (Game1.character[i + 4].exists)
						{
							Game1.character[i + 4].cAnim.SetAnimation("xbow", true);
						}
						Game1.character[i].loc = Game1.character[i + 4].loc - new Vector3(offset, -10f, 0f);
					}
				}
				if (!(frame <= 0f))
				{
					break;
				}
				for (int i = 0; i < 4; i++)
				{
					Game1.character[i + 4].exists = false;
					if (Game1.character[i].exists)
					{
						Game1.character[i].cAnim.SetAnimation("xbowin", true);
					}
				}
				mode = MODE_NORMAL;
				xbowSpeedGoal = 600f;
				xbowSpeed = 0f;
				frame = 0f;
				break;
			}
			case MODE_NORMAL:
				// After entering NORMAL, activation waits until frame passes 1. Once active, frame
				// stops advancing, which freezes DrawRope's clock just above 1.
				if (!xbowActive)
				{
					frame += Game1.frameTime;
					if (frame > 1f)
					{
						xbowActive = true;
					}
					break;
				}
				for (int i = 0; i < Game1.pMan.floorBlood.Length; i++)
				{
					Game1.pMan.floorBlood[i].exists = false;
				}
				for (int i = 0; i < 4; i++)
				{
					// While active, each frame clears floor blood and any equipped weapon and
					// clamps players to Y 1100 or above.
					if (Game1.character[i].weapon > -1)
					{
						Game1.character[i].weapon = -1;
					}
					if (Game1.character[i].loc.Y > 1100f)
					{
						Game1.character[i].loc.Y = 1100f;
					}
					if (!(Game1.character[i].hp < 0f))
					{
						continue;
					}
					// A dead player (hp below 0) is forced into "jmid" with state 1, unless
					// already in jhit, jmid or jfall.
					switch (Game1.character[i].cAnim.animName)
					{
					default:
						Game1.character[i].cAnim.SetAnimation("jmid");
						Game1.character[i].state = 1;
						break;
					case "jhit":
					case "jmid":
					case "jfall":
						break;
					}
				}
				break;
			}
			base.Update();
		}

		/// <summary>
		/// Shared by the host's PRE completion and the client's receive. frame is reset to 0 so
		/// NORMAL's one-second delay runs before xbowActive is set.
		/// </summary>
		private void TransIn()
		{
			Game1.map.specialModeMgr.ClearPits();
			Game1.map.mapScript.SetFlag("active");
			for (int i = 0; i < 4; i++)
			{
				Game1.character[i + 4].exists = false;
				if (Game1.character[i].exists)
				{
					Game1.character[i].cAnim.SetAnimation("xbowin", true);
					Game1.character[i].weapon = -1;
				}
			}
			mode = MODE_NORMAL;
			xbowSpeedGoal = 600f;
			xbowSpeed = 0f;
			frame = 0f;
		}

		internal override bool CanPotato()
		{
			return false;
		}

		/// <summary>
		/// Skips the one-second delay and puts the mode straight into active NORMAL at the given
		/// speed and goal.
		/// </summary>
		internal void SetBrooms(float speed, float goal)
		{
			xbowSpeed = speed;
			xbowSpeedGoal = goal;
			xbowActive = true;
			mode = MODE_NORMAL;
		}

		internal float GetElev()
		{
			return xbowElev;
		}

		internal void DrawRope(CharlieWin.character.Character c)
		{
			// Only living characters get a rope, and only in NORMAL, where frame is the activation
			// delay clock.
			if (!(c.hp < 0f) && mode == MODE_NORMAL)
			{
				DrawRopeActual(c.loc, frame, scrollLimLocY);
			}
		}

		internal static void DrawRopeActual(Vector3 loc, float frame, float scrollLimLocY)
		{
			// From frame 13/30 (about 0.433) to about 0.933, the rope drops at 4000 units per
			// second in 50-unit pieces with alternating tilt. twist is (0.933-frame)*5 clamped to
			// 1, so it stays full until about 0.733 and then unwinds to 0. For example, at frame
			// 0.533 the top is 400 above loc, which gives 8 pieces.
			float ropeStart = 13f / 30f;
			if (frame > ropeStart && frame < ropeStart + 0.5f)
			{
				float elapsed = frame - ropeStart;
				float y = loc.Y - elapsed * 4000f + 0f;
				int count = 0;
				float twist = ropeStart + 0.5f - frame;
				twist *= 5f;
				if (twist > 1f)
				{
					twist = 1f;
				}
				while (y < loc.Y)
				{
					Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector3(loc.X, y, loc.Z) + new Vector3(0f, 0f, 100f)), 39, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(0.1f, 1f), ((count % 2 == 0) ? 1f : (-1f)) * twist, 0.4f, 0.3f, 0.2f, 1f);
					y += 50f;
					count++;
				}
			}
			else
			{
				if (!(frame > ropeStart))
				{
					return;
				}
				// After the drop, the rope hangs 2000 above the character; while the scroll flag
				// is set its top goes no higher than scrollLimLocY+1350. The last 50 units taper
				// from width 1 to 0.
				float y = loc.Y - 2000f;
				if (Game1.map.mapScript.scrollFlag && y < scrollLimLocY + 1350f)
				{
					y = scrollLimLocY + 1350f;
				}
				while (y < loc.Y)
				{
					float width = 1f;
					if (y > loc.Y - 50f)
					{
						width = 1f - (y - (loc.Y - 50f)) / 50f;
					}
					Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector3(loc.X, y, loc.Z) + new Vector3(0f, 0f, 100f)), 39, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(0.1f, width), 0f, 0.4f, 0.3f, 0.2f, 1f);
					y += 50f;
				}
			}
		}
	}
	public class BoatBeat : SpecialMode
	{
		/// <summary>
		/// These values match the literal character slots 4 and 5 that the code below uses.
		/// </summary>
		public const int BOAT_IDX = 4;
		public const int CYST_IDX = 5;
		private const string BEATEN = "beaten";
		private const string BEATEN_END = "beatenend";
		private const string STAND = "stand";
		private const string STAND_ATK = "standatk";
		private const string STAND_GRAB = "standgrab";
		public override void Init()
		{
			// Saves the current camera so UpdateScroll can return to it. The destination is
			// (4600,600) at zoom -8.
			origVec = MapEdit.ScrollManager.scroll;
			origZoom = MapEdit.ScrollManager.zoom;
			destVec = new Vector2(4600f, 600f);
			destZoom = -8f;
			frame = 0f;
			Game1.character[4].Init(new Vector3(4700f, 850f, 0f), -1, "boatman", CharlieWin.character.Character.Team.BadGuys);
			Game1.character[5].Init(new Vector3(4500f, 848f, 0f), -1, "goretower", CharlieWin.character.Character.Team.BadGuys);
			Game1.character[4].cAnim.SetAnimation("stand");
			Game1.character[5].cAnim.SetAnimation("beaten");
			Game1.character[4].face = 0;
			Game1.character[5].face = 0;
			Game1.character[4].isBoat = false;
			base.Init();
		}

		internal override bool GetCinemaBars()
		{
			return true;
		}

		internal override bool HostNetSend(Microsoft.Xna.Framework.Net.PacketWriter writer)
		{
			CharlieWin.netplay.NetPacker.WriteVec2(writer, destVec);
			// destZoom is negated before writing and again after reading, so the value
			// round-trips. The host writes before base and the client reads before base, so the
			// two orders match.
			CharlieWin.netplay.NetPacker.WriteSmallFloat(writer, 0f - destZoom);
			return base.HostNetSend(writer);
		}

		internal override void ClientNetReceive(Microsoft.Xna.Framework.Net.PacketReader reader)
		{
			destVec = CharlieWin.netplay.NetPacker.ReadVec2(reader);
			destZoom = 0f - CharlieWin.netplay.NetPacker.ReadSmallFloat(reader);
			base.ClientNetReceive(reader);
		}

		internal override void UpdateEndScroll(Vector2 gScroll)
		{
			// Runs only while frame is between 3 and 5, when the camera is held at the
			// destination. Each call moves origVec halfway toward gScroll, then tests the map's
			// left and right edges with the scroll temporarily set to origVec.
			if (!(frame < 3f) && !(frame >= 5f))
			{
				origVec = (origVec + gScroll) / 2f;
				Vector2 scroll = MapEdit.ScrollManager.scroll;
				MapEdit.ScrollManager.scroll = origVec;
				float mapRight = (float)Game1.Map().xSize * 1280f;
				float mapLeft = 0f;
				Vector2 leftEdgeLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(mapLeft, 0f - Game1.map.specialModeMgr.GetCeilingHeight()));
				Vector2 rightEdgeLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(mapRight, Game1.Map().ySize * 1280));
				MapEdit.ScrollManager.scroll = scroll;
				// If a map edge would appear on screen, origVec is pushed back by the gap, divided
				// by cannedDepth[0] to turn pixels into world units. This way the return pan in
				// UpdateScroll ends without showing past the map.
				if (leftEdgeLoc.X > 0f)
				{
					origVec.X += leftEdgeLoc.X / MapEdit.ScrollManager.cannedDepth[0];
				}
				if (rightEdgeLoc.X < MapEdit.ScrollManager.screenSize.X)
				{
					origVec.X -= (MapEdit.ScrollManager.screenSize.X - rightEdgeLoc.X) / MapEdit.ScrollManager.cannedDepth[0];
				}
			}
		}

		internal override void UpdateScroll()
		{
			// The destination is copied into the MODE_BOSSTOAST mode entry, so that mode shares
			// the same target.
			Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destVec = destVec;
			Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destZoom = destZoom;
			// Timeline: ease in over 0-2 seconds, hold from 2-8, ease back from 8-10 using the
			// reversed progress (10-frame)/2, and after that stay at the original camera.
			if (frame < 2f)
			{
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 2f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 2f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2f);
			}
			else if (frame < 8f)
			{
				MapEdit.ScrollManager.scroll.X = destVec.X;
				MapEdit.ScrollManager.scroll.Y = destVec.Y;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if (frame < 10f)
			{
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((10f - frame) / 2f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg((10f - frame) / 2f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((10f - frame) / 2f);
			}
			else
			{
				MapEdit.ScrollManager.scroll.X = origVec.X;
				MapEdit.ScrollManager.scroll.Y = origVec.Y;
				MapEdit.ScrollManager.zoom = origZoom;
			}
		}

		internal override bool GetHideCharMarkers()
		{
			return true;
		}

		internal override bool GetHideHUD()
		{
			return true;
		}

		internal override bool CanJoin()
		{
			return false;
		}

		public override void Update()
		{
			float prevFrame = frame;
			frame += Game1.frameTime;
			if (!(frame < 2f))
			{
				if (frame < 5f)
				{
					// prevFrame makes the attack animation trigger once, on the frame that crosses
					// 2 seconds. The hit call that follows repeats every frame from 2.5 to 5.
					if (prevFrame < 2f && frame >= 2f)
					{
						Game1.character[4].cAnim.SetAnimation("standatk");
					}
					if (frame > 2.5f)
					{
						Game1.character[5].charVox.Hit();
					}
				}
				else
				{
					// From 5 seconds on, the grab animation is set every frame, and the boatman
					// moves right at 300 per second after 5.5. The victim switches to beatenend
					// once at 7.5, then faces right and follows after 8.3.
					Game1.character[4].cAnim.SetAnimation("standgrab");
					if (frame > 5.5f)
					{
						Game1.character[4].loc.X += Game1.frameTime * 300f;
					}
					if (prevFrame < 7.5f && frame >= 7.5f)
					{
						Game1.character[5].cAnim.SetAnimation("beatenend");
					}
					if (frame > 8.3f)
					{
						Game1.character[5].face = 1;
						Game1.character[5].loc.X += Game1.frameTime * 300f;
					}
				}
			}
			// After 9 seconds both NPCs are removed and the mode ends.
			if (frame > 9f)
			{
				Game1.character[4].exists = false;
				Game1.character[5].exists = false;
				Kill();
			}
			base.Update();
		}

		internal override bool GetGrindDraw()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		public override int GetCharMove(int ID)
		{
			return CHAR_MOVE_LOCK;
		}
	}
	public class BoatIn : SpecialMode
	{
		/// <summary>
		/// bOrigVec is the boat segment's resting place, and bIdx is its index in layer 1. If
		/// several segments carry the moat flag, the last one wins.
		/// </summary>
		private Vector2 bOrigVec;
		private int bIdx;
		public override void Init()
		{
			frame = 0f;
			int layerIdx = 1;
			MapEdit.map.Layer layer = Game1.Map().layer[layerIdx];
			for (int i = 0; i < layer.seg.Length; i++)
			{
				MapEdit.map.Seg seg = layer.seg[i];
				if (seg != null && Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_MOAT)
				{
					bOrigVec = seg.loc;
					// Parks the boat off the left edge of the map, 8 units lower. Update slides it
					// back to bOrigVec.
					seg.loc.X = -500f;
					seg.loc.Y += 8f;
					bIdx = i;
				}
			}
			base.Init();
		}

		internal override bool GetHideHUD()
		{
			return true;
		}

		public override int GetCharMove(int ID)
		{
			return CHAR_MOVE_LOCK;
		}

		internal override bool GetHideCharMarkers()
		{
			return true;
		}

		private void SetCharLocs(float yOff)
		{
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i].exists)
				{
					// Players ring the boat using cos and sin of their slot. Slot 0 sits at +260 X
					// and +120 Y; slot 1 sits at about +168 X and +170 Y, before yOff.
					Game1.character[i].loc.X = Game1.Map().layer[1].seg[bIdx].loc.X + (float)Math.Cos(i) * 200f + 60f;
					Game1.character[i].loc.Y = Game1.Map().layer[1].seg[bIdx].loc.Y + (float)Math.Sin(i) * 60f + yOff + 120f;
					Game1.character[i].face = 1;
				}
			}
		}

		private void SetCols(int val)
		{
			// Writes val into col[i,j] for i 0-6 and j 8-9. Update writes 4 every frame while the
			// boat moves and 1 on arrival.
			for (int i = 0; i < 7; i++)
			{
				for (int j = 8; j < 10; j++)
				{
					Game1.Map().col[i, j] = val;
				}
			}
		}

		internal override bool CanJoin()
		{
			return false;
		}

		public override void Update()
		{
			SetCols(4);
			frame += Game1.frameTime;
			MapEdit.map.Seg seg = Game1.Map().layer[1].seg[bIdx];
			float speed = 180f;
			// The speed is 180 until the boat is within 90 units of its target, then twice the
			// remaining distance with a floor of 10. For example, 50 units left gives 100, and 3
			// left gives 10.
			speed = ((!(seg.loc.X < bOrigVec.X - 90f)) ? ((bOrigVec.X - seg.loc.X) * 2f) : 180f);
			if (speed < 10f)
			{
				speed = 10f;
			}
			seg.loc.X += speed * Game1.frameTime;
			float drop = 0f;
			// Within 80 of the target, the segment switches to idx 15 and is lifted by 8 once,
			// cancelling Init's drop. The idx check keeps this from repeating. drop stays 8
			// afterward, so the players keep their screen height while the segment rises.
			if (seg.loc.X > bOrigVec.X - 80f)
			{
				drop = 8f;
				if (seg.idx != 15)
				{
					seg.idx = 15;
					seg.cVec.Y = 1f;
					seg.loc.Y -= drop;
				}
			}
			SetCharLocs(drop);
			// The boat is not clamped, so it can overshoot bOrigVec by up to one frame's movement
			// before the collision is reset and the mode ends.
			if (seg.loc.X > bOrigVec.X)
			{
				SetCols(1);
				Kill();
			}
			base.Update();
		}
	}
}
