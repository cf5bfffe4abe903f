/*
 * Runs a cart ride along a diagonal highway for up to four players. In mode 3, player i's empty
 * cart sits in character slot i + 4, and a player boards by standing at the cart and pressing
 * attack. Once every present player has boarded and settled, the ride starts in mode 2. While
 * carts are active, Update moves the world back along the diagonal rather than moving the players,
 * launches grounded players off ramps, and calls Outit when the finish scrolls close. Mode 1 then
 * fades to white and switches to the truck crash mode. The host sends the ride state to clients.
 */
#region

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

using CharlieWin.particles;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.sfx;
using MonsterEdit.monsters;
using CharlieWin.menu;

using MapEdit;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Rand = CharlieWin.Rand;
using Character = CharlieWin.character.Character;

#endregion

namespace CharlieWin.map.specialModes.mode
{
public class ShoppingCarts : SpecialMode
{
	#region Fields

	/// <summary>
	/// This is 22.5 degrees in radians, about 0.393. Its tangent, about 0.414, matches the 1 / 2.41
	/// slope of the (2.41, 1) scroll direction used in Update.
	/// </summary>
	public const float CART_ANGLE = 22.5f / 180 * (float)Math.PI;

	/// <summary>
	/// Current scroll speed in units per second. Update eases it toward highhwaySpeedGoal, rising
	/// at 300 and falling at 700 per second.
	/// </summary>
	public float highhwaySpeed;
	public float highhwaySpeedGoal;
	public bool cartsActive;
	/// <summary>
	/// Climbs from 0 to 1 over one second once carts are active, then stays at 1.
	/// </summary>
	public float cartFrame;
	#endregion Fields

	#region Synchro Methods

	#region Network Methods

		/// <summary>
		/// Clients send only the InPre block, so that block is all the host reads back.
		/// </summary>
		internal override void HostNetReceive(PacketReader reader)
		{
			base.HostNetReceive(reader);
			RecvInPre(reader);
			ClearPlusFours();
		}

		/// <summary>
		/// The write order must match the read order in ClientNetReceive: speed, goal, cartsActive,
		/// cartFrame, then the InPre block.
		/// </summary>
		internal override bool HostNetSend(PacketWriter writer)
		{
			base.HostNetSend(writer);
			writer.Write(highhwaySpeed);
			writer.Write(highhwaySpeedGoal);
			writer.Write(cartsActive);
			writer.Write(cartFrame);
			SendInPre(writer);
			return false;
		}

		internal override void ClientNetReceive(PacketReader reader)
		{
			base.ClientNetReceive(reader);
			highhwaySpeed = reader.ReadSingle();
			highhwaySpeedGoal = reader.ReadSingle();
			cartsActive = reader.ReadBoolean();
			cartFrame = reader.ReadSingle();
			RecvInPre(reader);
			ClearPlusFours();
		}

		internal override void ClientNetSend(PacketWriter writer)
		{
			base.ClientNetSend(writer);
			SendInPre(writer);
		}

	#endregion Network Methods

	#endregion Synchro Methods

	#region Methods

	#region Initialization Methods

	public override void Init()
	{
		cartsActive = false;
		mode = 3;
		for (int i = 0; i < 4; i++)
		{
			if (Game1.character[i].exists)
			{
				// Player i's cart spawns at (800 + 100i, 690 + 90i) with the player's monster
				// definition.
				Game1.character[i + 4].Init(new Vector3(500 + i * 100, 
						700 + i * 90, 0) + new Vector3(300, -10, 0), -1, 
						Game1.character[i].monsterDef, Character.Team.GoodGuys);
				Game1.character[i + 4].cAnim.SetAnimation("cart", true);
				Game1.character[i + 4].face = 1;
			}
		}
		base.Init();
	}

	#endregion Initialization Methods

	#region Draw Methods

	internal override bool GetBlackTrans()
	{
		return true;
	}

	internal override void DrawFore()
	{
		// Outit sets frame to 2 and mode 1 lowers it to 0, so the overlay alpha (2 - frame) / 2
		// climbs from 0 to 1 while the burst strength, frame * 0.05, shrinks. At frame 1, for
		// example, alpha is 0.5.
		if (mode == 1)
		{
			FXDraw.SetBurst(Rand.GetRandomVec2(0.09f, 0.11f, 0.89f, 0.91f), frame * 0.05f);
			SpriteTools.BeginAdditive();
			SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1, 1, 1, (2 - frame) / 2));
			SpriteTools.End();
		}
		base.DrawFore();
	}

	#endregion Draw Methods

	internal override bool CanJoin()
	{
		return false;
	}

	internal override Vector2 GetXActionVec(Character c)
	{
		// Places the action prompt on the player's own unboarded cart when the player is within
		// 100 in X and 50 in Y, the same box that boarding in Update uses.
		if (Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE)
		{
			return base.GetXActionVec(c);
		}
		if (Game1.character[c.ID + 4].exists &&
				inReady[c.ID] <= 0)
		{
			Vector3 diff = c.loc - Game1.character[c.ID + 4].loc;
			if (diff.X > -100 && diff.X < 100 &&
					diff.Y < 50 && diff.Y > -50)
			{
				return ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc, 0);
			}
		}
		// Return a default
		return base.GetXActionVec(c);
	}

	public override void DrawMarkers()
	{
		if (Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE ||
				debug.DebugMgr.vidRecordMode ||
				debug.DebugCam.hideHud)
		{
			return;
		}
		// Markers appear only while boarding, and only on carts whose player exists and has not
		// boarded.
		if (mode == 3)
		{
			for (int i = 0; i < 4; i++)
			{
				if (Game1.character[i + 4].exists &&
						Game1.character[i].exists &&
						inReady[i] <= 0)
				{
					DrawCharMarker(i + 4, i);
				}
			}
		}
		base.DrawMarkers();
	}

	#region Draw Methods

	internal override void DrawBack()
	{
		Game1.map.mapBack.Draw(2, 1);
	}

	#endregion Draw Methods

	#region Misc Methods

	/// <summary>
	/// Update calls this once the finish is within 420. It stops the highway, slows time, sets the
	/// cartwin flag, throws fire at (500, 1000, 550) and switches slot 4+ characters with defIdx 19
	/// to "truck". It then spawns a truck launched at (800, 0, 5000).
	/// </summary>
	public override void Outit()
	{
		frame = 2;
		mode = 1;
		cartsActive = true;
		highhwaySpeed = 0;
		highhwaySpeedGoal = 0;
		Game1.slowTime = 3;
		Game1.map.mapScript.SetFlag("cartwin");
		Sound.PlaySnd(Sound.Category.FX, "bomb");
		for (int i = 0; i < 32; i++)
		{
			Game1.pMan.AddParticle(ParticleCatalog.FIRE, 
					new Vector3(500, 1000, 550), 
					Rand.GetRandomVec3(5000), 
					Rand.GetRandomFloat(1, 5), 0, 0, 0);
		}
		for (int i = 0; i < 5; i++)
		{
			Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, 
					new Vector3(500, 1000, 550), 
					Rand.GetRandomVec3(0, 5000, -1000, 1000, 2000, 5000), 
					1, 0, 0, 0);
		}
		for (int i = 4; i < Game1.character.Length; i++)
		{
			if (Game1.character[i].exists &&
					Game1.character[i].defIdx == 19)
			{
				Game1.character[i].cAnim.SetAnimation("truck", true);
			}
		}
		int id = CharlieWin.map.bucket.Bucket.MakeMonster("truck", new Vector3(200, 1000, 0), "driver");
		if (id > -1)
		{
			Game1.character[id].face = 1;
			Game1.character[id].cAnim.SetAnimation("flung", true);
			Game1.character[id].state = Character.STATE_AIR;
			Game1.character[id].traj = new Vector3(800, 0, 5000);
		}
		base.Outit();
	}

	public override int GetCharMove(int ID)
	{
		// Rightward movement is forced only in modes 0 and 1.
		if (mode == 0 || mode == 1)
		{
			return CHAR_MOVE_RIGHT;
		}
		return CHAR_MOVE_NONE;
	}

	internal override bool GetClientCanSmash()
	{
		return true;
	}

	#endregion Misc Methods

	#region Scroll Methods

	internal override void UpdateScroll()
	{
		// Shifts scroll Y by -0.8 times the height of any flung character in slots 4 and up, which
		// tracks the truck from Outit.
		for (int i = 4; i < Game1.character.Length; i++)
		{
			if (Game1.character[i].exists &&
					Game1.character[i].cAnim.animName == "flung")
			{
				ScrollManager.scroll.Y -= Game1.character[i].loc.Z * 0.8f;
			}
		}
	}

	internal override bool GetFriendlyFireBlock()
	{
		return true;
	}

	#endregion Scroll Methods

	#region Update Methods

	public override void Update()
	{
		if (cartsActive)
		{
			if (cartFrame < 1)
			{
				cartFrame += Game1.frameTime;
				if (cartFrame > 1)
				{
					cartFrame = 1;
				}
			}
			if (highhwaySpeed < highhwaySpeedGoal)
			{
				// For example, reaching goal 800 from a standstill takes about 2.7 seconds.
				highhwaySpeed += Game1.frameTime * 300;
				if (highhwaySpeed > highhwaySpeedGoal)
				{
					highhwaySpeed = highhwaySpeedGoal;
				}
			}
			if (highhwaySpeed > highhwaySpeedGoal)
			{
				highhwaySpeed -= Game1.frameTime * 700;
				if (highhwaySpeed < highhwaySpeedGoal)
				{
					highhwaySpeed = highhwaySpeedGoal;
				}
			}
			float speed = highhwaySpeed;
			// This is the displacement for the current frame; at speed 800 and 1/60 second it is
			// about (32.1, 13.3). Smashables, particles and downed players are moved back by it.
			Vector2 totalVec = Game1.frameTime * speed * new Vector2(2.41f, 1);
			for (int i = 0; i < Game1.sMan.smashable.Length; i++)
			{
				if (Game1.sMan.smashable[i].exists)
				{
					Game1.sMan.smashable[i].loc -= 
							new Vector3(totalVec.X, totalVec.Y, 0);
				}
			}
			for (int i = 0; i < Game1.pMan.particle.Length; i++)
			{
				if (Game1.pMan.particle[i].exists)
				{
					Game1.pMan.particle[i].loc -= 
							new Vector3(totalVec.X, totalVec.Y, 0);
				}
			}
			for (int i = 0; i < 4; i++)
			{
				if (!Game1.character[i].exists)
				{
					continue;
				}
				// Downed players slide away with the scenery and are removed once past X 0.
				if (Game1.character[i].hp < 0)
				{
					Game1.character[i].loc -= 
							new Vector3(totalVec.X, totalVec.Y, 0);
					if (Game1.character[i].loc.X < 0)
					{
						Game1.character[i].exists = false;
					}
				}
				else if (Game1.character[i].state == Character.STATE_GROUND)
				{
					Sound.PlaySpre(Sound.SPRE_CART);
				}
			}
			float closestX = 50000;
			int walkPatchID = -1;
			// Keeps the last MAP_FLAGS_CARTWIN segment found; its X is used below as the distance to
			// the finish.
			for (int j = 0; j < Game1.Map().layer[1].seg.Length; j++)
			{
				MapEdit.map.Seg seg3 = Game1.Map().layer[1].seg[j];
				if (seg3 != null &&
						Game1.textures[seg3.texture].cell[seg3.idx].flags ==
						SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_CARTWIN)
				{
					closestX = seg3.loc.X;
					walkPatchID = j;
				}
			}
			Game1.Map().MoveLights(highhwaySpeed * Game1.frameTime * 1.4f,
					-2000, 8000);
			for (int j = 0; j < Game1.Map().layer[1].seg.Length; j++)
			{
				MapEdit.map.Seg seg3 = Game1.Map().layer[1].seg[j];
				if (seg3 != null &&
						Game1.textures[seg3.texture].cell[seg3.idx].flags ==
						SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_RAMP)
				{
					// This is a ramp!
					for (int i = 0; i < 4; i++)
					{
						Character c = Game1.character[i];
						if (!c.exists ||
								c.state != Character.STATE_GROUND)
						{
							continue;
						}
						// A ramp's box runs from loc to loc + cVec, raised by the incline at its
						// X. A grounded player inside the box takes off with Z velocity 2000, or
						// 3000 once the finish is within 1500.
						Vector2 origSeg3loc = seg3.loc;
						origSeg3loc.Y -= Game1.map.specialModeMgr.InclineDifY(
								origSeg3loc.X);
						if (c.loc.X > origSeg3loc.X &&
								c.loc.Y > origSeg3loc.Y &&
								c.loc.X < origSeg3loc.X + seg3.cVec.X &&
								c.loc.Y < origSeg3loc.Y + seg3.cVec.Y)
						{
							// Jumpy!
							c.cAnim.SetAnimation("cartjump");
							Sound.PlaySnd(Sound.Category.FX, "cartjump");
							c.state = Character.STATE_AIR;
							c.traj.Z = 2000;
							if (closestX < 1500)
							{
								// More jumpy!
								c.traj.Z = 3000;
							}
						}
					}
				}
			}
			if (walkPatchID > -1)
			{
				if (closestX < 420)
				{
					// Clearing the finish segment makes this fire only once, because later frames
					// find no CARTWIN segment.
					Game1.Map().layer[1].seg[walkPatchID] = null;
					Outit();
				}
				// When the finish is within 900, each slot 4+ character with defIdx 19 drifts
				// toward (500, 1000) at 500 per second per axis, stopping within 50.
				if (closestX < 900)
				{
					// Start new cart
					for (int i = 4; i < Game1.character.Length; i++)
					{
						if (Game1.character[i].defIdx == 19)
						{
							Vector2 newLoc = new Vector2(500, 1000);
							if (Game1.character[i].loc.X < newLoc.X - 50)
							{
								Game1.character[i].loc.X += 
										Game1.frameTime * 500;
							}
							if (Game1.character[i].loc.X > newLoc.X + 50)
							{
								Game1.character[i].loc.X -= 
										Game1.frameTime * 500;
							}
							if (Game1.character[i].loc.Y < newLoc.Y - 50)
							{
								Game1.character[i].loc.Y += 
										Game1.frameTime * 500;
							}
							if (Game1.character[i].loc.Y > newLoc.Y + 50)
							{
								Game1.character[i].loc.Y -= 
										Game1.frameTime * 500;
							}
						}
					}
				}
			}

			for (int i = 0; i < 3; i++)
			{
				bool endFlag = false;
				MapEdit.map.Layer workLayer = Game1.Map().layer[i];
				for (int j = 0; j < workLayer.seg.Length; j++)
				{
					MapEdit.map.Seg seg = workLayer.seg[j];
					if (seg == null)
					{
						continue;
					}
					seg.loc -= totalVec;
					// Only segments from a MAP_FLAGS_SCROLLING marker up to the next
					// MAP_FLAGS_NOSCROLLING wrap around. Ramp bases (MAP_FLAGS_RAMP) never wrap.
					if (!endFlag && Game1.textures[seg.texture].
							cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_SCROLLING)
					{
						endFlag = true;
					}
					if (!endFlag)
					{
						continue;
					}
					if (Game1.textures[seg.texture].cell[seg.idx].flags
							== SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_NOSCROLLING)
					{
						endFlag = false;
					}
					// Wrapped segments jump forward along the same diagonal, by (4820, 2000) on
					// layer 0 and (3615, 1500) elsewhere. endFlag restarts on each layer, and the
					// marker segments themselves also wrap.
					if (seg.loc.X < -1000 &&
							!(Game1.textures[seg.texture].cell[seg.idx].flags
							== SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_RAMP))
					{
						if (i == 0)
						{
							seg.loc += 2000 * new Vector2(2.41f, 1);
						}
						else
						{
							seg.loc += 1500 * new Vector2(2.41f, 1);
						}
					}
				}
			}
		}
		switch (mode)
		{
			case 3:  // Waiting to ride
				FixDeadChars();
				highhwaySpeed = 0;
				frame += Game1.frameTime;
				if (frame > 1)
				{
					frame = 0;
				}
				bool ok = true;
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists &&
							!Game1.character[i].teamupEndSelfDestructMode)
					{
						// A missing cart is respawned on a grid, with slots 0 to 3 at (800, 690),
						// (650, 990), (1200, 690) and (1050, 990).
						if (Game1.character[i].loc.X > 1200)
						{
							Game1.character[i].loc.X = 1200;
						}
						Game1.character[i + 4].ethereal = true;
						if (inReady[i] <= 0 && !Game1.character[i + 4].exists)
						{
							Game1.character[i + 4].Init(new Vector3(500 + (i / 2) * 400 - (i % 2) * 150, 
									700 + (i % 2) * 300, 0) + new Vector3(300, -10, 0), -1, 
									Game1.character[i].monsterDef, Character.Team.GoodGuys);
							Game1.character[i + 4].cAnim.SetAnimation("cart", true);
							Game1.character[i + 4].face = 1;
						}
					}
				}
				if (Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE)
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
					// Boarding needs the player in the cart's box, on the ground, with no teamup
					// and attack pressed. The player snaps to the cart, the cart is cleared and
					// leaving to the left is disabled. inReady starts at 0.5, so another half
					// second must pass before it reaches 1.
					if (inReady[i] <= 0)
					{
						ok = false;
						Vector3 diff = Game1.character[i].loc
								- Game1.character[i + 4].loc;
						if (diff.X > -100 && diff.X < 100 &&
								diff.Y < 50 && diff.Y > -50 &&
								Game1.character[i].charKeys.keyAttack &&
								Game1.character[i].charTeamup.state == CharTeamup.STATE_OFF &&
								Game1.character[i].state == Character.STATE_GROUND)
						{
							Game1.character[i].loc = Game1.character[i + 4].loc;
							Game1.character[i].face = 1;
							Game1.character[i + 4].exists = false;
							Game1.character[i].cAnim.SetAnimation("cartgetin", true);
							inReady[i] = 0.5f;
							Game1.map.transMgr.canTransLeft = false;
						}
					}
					else
					{
						inReady[i] += Game1.frameTime;
						if (inReady[i] < 1)
						{
							ok = false;
						}
					}
				}
				// ok survives only when every present player has inReady at 1 or more. With no
				// players present it stays true and the ride starts at once.
				if (!ok)
				{
					break;
				}
				Game1.map.mapScript.SetFlag("active");
				Music.SetMusic("beats");
				mode = 2;
				highhwaySpeedGoal = 800;
				highhwaySpeed = 0;
				cartsActive = true;
				for (int i = 0; i < 4; i++)
				{
					Game1.character[i + 4].exists = false;
					if (Game1.character[i].exists)
					{
						Game1.character[i].cAnim.SetAnimation("cartstart", true);
					}
				}
				break;
			case 0:  // Let them accelerate
				frame -= Game1.frameTime * 2;
				// frame drops at 2 per second, and each player is held carMove = 150 * frame left
				// of the cart and 10 greater in Y. Frame 1 puts them 150 left, and the gap closes
				// to 0 as frame reaches 0.
				float carMove = frame * 150;
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists)
					{
						// The cart is recreated if it is missing or if its defIdx no longer
						// matches the player's.
						if (!Game1.character[i + 4].exists ||
								!(Game1.character[i + 4].defIdx == 
								Game1.character[i].defIdx))
						{
							Game1.character[i + 4].Init(new Vector3(500 + i * 100, 
									700 + i * 90, 0) + new Vector3(300, -10, 0), -1, 
									Game1.character[i].monsterDef, Character.Team.GoodGuys);
							Game1.character[i + 4].cAnim.SetAnimation("cart", true);
							Game1.character[i + 4].face = 1;
						}
						if (Game1.character[i + 4].exists)
						{
							Game1.character[i + 4].cAnim.SetAnimation("cart", true);
						}
						Game1.character[i].loc = Game1.character[i + 4].loc - new Vector3(carMove, -10, 0);
					}
				}
				if (frame > 0)
				{
					break;
				}
				cartsActive = true;
				for (int i = 0; i < 4; i++)
				{
					Game1.character[i + 4].exists = false;
					if (Game1.character[i].exists)
					{
						Game1.character[i].cAnim.SetAnimation("cartstart", true);
					}
				}
				mode = 2;
				// This start aims for speed 400, half the 800 used after boarding.
				highhwaySpeedGoal = 400;
				highhwaySpeed = 0;
				break;
			case 1:  // Wait for winners to cross the finish line
				// Mode 1 lasts the 2 seconds that Outit set, then switches to the truck crash
				// mode.
				frame -= Game1.frameTime;
				if (frame <= 0)
				{
					SetMode(SpecialModeCatalog.MODE_TRUCKCRASH);
				}
				break;
		}
		base.Update();
	}

	#endregion Update Methods

	#region Inventory Methods

	public override bool IsAnimatedInvUse() 
	{ 
		return false;
	}

	#endregion Inventory Methods

	#endregion Methods
}
}
