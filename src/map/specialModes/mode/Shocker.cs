/*
 * Plays a camera cutscene that turns each "butcher" actor into a live monster. Init records the
 * current camera as the start point and sets a fixed target. frame rises at 1.8 per second, and
 * UpdateScroll eases in over 0 to 2, holds from 2 to 3 and eases back over 3 to 5. Each time frame
 * reaches 3, Update converts one butcher and rewinds frame, so the hold repeats until none are
 * left. Past 5 the mode calls Kill. Players stay locked until frame 3.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using MapEdit;

namespace CharlieWin.map.specialModes.mode
{
public class Shocker : SpecialMode
{
	#region Fields

	/// <summary>
	/// While set, the hold between frame 2 and 3 advances at a net 0.4 per second instead of 1.8.
	/// </summary>
	bool slowActivate;

	#endregion Fields

	#region Methods

	#region Initialization Methods

	public override void Init()
	{
		// Initial vars
			origVec = ScrollManager.scroll;
			origZoom = ScrollManager.zoom;
			destVec = new Vector2(3080, 581);
			destZoom = -8;

		frame = 0;
		slowActivate = true;
		base.Init();
	}

	#endregion Initialization Methods

	#region Draw Methods

	internal override bool GetCinemaBars()
	{
		return true;
	}

	internal override bool GetHideHUD()
	{
		return true;
	}

	#endregion Draw Methods

	internal override void UpdateEndScroll(Vector2 gScroll)
	{
		// Between frame 3 and 5, each call moves the return point origVec halfway to the gameplay
		// camera gScroll: from X 0 toward 100 it goes 50, 75, 87.5. The map's left and right edges
		// are then projected with origVec as the scroll, and the real scroll is restored.
		// origVec.X is then shifted so that neither edge lies inside the screen.
		if (frame >= 3 && frame < 5)
		{
			origVec = (origVec + gScroll) / 2;
			Vector2 saveScroll = ScrollManager.scroll;
			ScrollManager.scroll = origVec;
			float x = Game1.Map().xSize * 1280;
			float y = 0;
			Vector2 leftPoint = ScrollManager.GetScreenLoc(new Vector2(
					y, -Game1.map.specialModeMgr.GetCeilingHeight()), 0);
			Vector2 rightPoint = ScrollManager.GetScreenLoc(
					new Vector2(x, Game1.Map().ySize * 1280), 0);
			ScrollManager.scroll = saveScroll;
			if (leftPoint.X > 0)
			{
				origVec.X += leftPoint.X / ScrollManager.cannedDepth[0];
			}
			if (rightPoint.X < ScrollManager.screenSize.X)
			{
				origVec.X -= (ScrollManager.screenSize.X - rightPoint.X) /
						ScrollManager.cannedDepth[0];
			}
		}
	}

	#region Scroll Methods

	internal override void UpdateScroll()
	{
		// Catalog mode 10 receives this target on every call.
		Game1.map.specialModeMgr.catalog.mode[10].destVec = destVec;
		Game1.map.specialModeMgr.catalog.mode[10].destZoom = destZoom;

		if (frame < 2)
		{
			ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 2);
			ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 2);
			ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
		}
		else if (frame < 3)
		{
			ScrollManager.scroll.X = destVec.X;
			ScrollManager.scroll.Y = destVec.Y;
			ScrollManager.zoom = destZoom;
		}
		else if (frame < 5)
		{
			// The progress argument runs from 1 at frame 3 down to 0 at frame 5, which mirrors the
			// pan in.
			ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((5 - frame) / 2);
			ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg((5 - frame) / 2);
			ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((5 - frame) / 2);
		}
		else
		{
			ScrollManager.scroll.X = origVec.X;
			ScrollManager.scroll.Y = origVec.Y;
			ScrollManager.zoom = origZoom;
		}
	}

	#endregion Scroll Methods

	internal override bool GetHideCharMarkers()
	{
		return true;
	}

	#region Update Methods

	public override void Update()
	{
		frame += Game1.frameTime * 1.8f;
		// With the slowdown, frame takes 2.5 seconds to go from 2 to 3 instead of about 0.56.
		if (slowActivate && frame > 2 && frame < 3)
		{
			frame -= Game1.frameTime * 1.4f;
		}
		// Make Butchers
		if (frame >= 3)
		{
			bool done = false;
			// Only the first existing butcher is converted per call, because done also breaks this
			// outer loop.
			for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
			{
				if (Game1.actorMgr.actor[i].exists)
				{
					int id = -1;
					switch(Game1.actorMgr.actor[i].mDef.name)
					{
						case "butcher":
							int saveVar = Game1.actorMgr.actor[i].texVar;
							id = CharlieWin.map.bucket.Bucket.MakeMonster(
							  Game1.actorMgr.actor[i].mDef.name,  
								Game1.actorMgr.actor[i].loc, null);
							if (id > -1)
							{
								if (Game1.character[id].cAnim.CheckAnim("switch") > -1)
								{
									Game1.character[id].cAnim.SetAnimation("switch", true);
								}
								// The new monster faces opposite to the actor and keeps its
								// texture variant. Its draw texture is taken from that variant in
								// its monster definition.
								Game1.character[id].face = 1 - Game1.actorMgr.actor[i].face;
								Game1.character[id].state = CharlieWin.character.Character.STATE_GROUND;
								Game1.character[id].texVar = saveVar;
								MonsterEdit.monsters.MonsterDef def =
										Game1.monsterMgr.GetMonsterDef(
										Game1.character[id].monsterDef);
								if (def != null)
								{
									Game1.character[id].draw.xTex =
											Game1.textures[def.tex[saveVar]];
								}
								if (Game1.character[id].boss)
								{
									Game1.character[id].flags = Game1.character[id].monsterDef;
									slowActivate = true;
								}
							}								
							Game1.actorMgr.actor[i].exists = false;
							done = true;
							break;
					}
				}
				if (done)
				{
					break;
				}
			}
			if (done)
			{
				// After a conversion, frame is rewound to 2, or to a random 2.2 to 2.6 when
				// slowActivate is clear, so the camera holds again.
				frame = Rand.GetRandomFloat(2.2f, 2.6f);
				if (slowActivate)
				{
					frame = 2;
				}
			}
		}

		if (frame > 5)
		{
			// Fin
			Kill();
		}
		base.Update();
	}

	#endregion Update Methods

	#region Inventory Methods

	public override bool CanShowInv(int ID)
	{
		return false;
	}

	#endregion Inventory Methods

	#region Character Methods

	public override int GetCharMove(int ID)
	{
		if (frame < 3)
		{
			return CHAR_MOVE_LOCK;
		}
		return CHAR_MOVE_NONE;
	}

	#endregion Character Methods

	#endregion Methods
}
}
