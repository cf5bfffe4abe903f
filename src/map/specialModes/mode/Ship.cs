/*
 * Stages an intro in which the players fall from a great height and land, then leaves them to
 * fight while background layers drift past. Init sets frame to 5000 in mode 0. Update counts frame
 * down and holds each player's height at frame, and at zero lands everyone and moves to mode 2.
 * While mode is 0, UpdateScroll pins the camera to the fall and DrawFore fades a white flash.
 */
#region

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonsterEdit.monsters;
using CharlieWin.character;
using CharlieWin.particles;
using MapEdit;

#endregion

namespace CharlieWin.map.specialModes.mode
{
public class Ship : SpecialMode
{
	#region Methods

	#region Action Methods

	internal override bool LootDropOk()
	{
		return true;
	}

	#endregion Action Methods

	#region Draw Methods

	internal override void DrawBack()
	{
		Game1.map.mapBack.Draw(1, 1);
	}

	internal override void DrawFore()
	{
		// The overlay alpha is (frame - 4000) / 1000, which is 1 at frame 5000 and 0 by frame
		// 4000; at 2500 per second the flash fades in its first 0.4 seconds.
		if (mode == 0)
		{
			SpriteTools.BeginAdditive();
			float waitTime = 5000;
			if (frame > (waitTime - 1000))
			{
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1, 1, 1, (frame - (waitTime - 1000)) / 1000));
			}
			SpriteTools.End();
		}
		base.DrawFore();
	}

	#endregion Draw Methods

	#region Initialization Methods

	public override void Init()
	{
		Game1.map.Map().weatherMgr.splashMgr.active = true;
		mode = 0;
		frame = 5000;
		base.Init();
	}

	#endregion Initialization Methods

	#region Inventory Methods

	public override bool CanShowInv(int ID)
	{
		// The inventory stays closed only during the fall.
		if (mode == 0)
		{
			return false;
		}
		return true;
	}

	#endregion Inventory Methods

	#region Misc Methods

	public override void FastForward()
	{
		// Skips the fall by moving straight to mode 2. Layers 0 and 2 are shifted left by 5000,
		// and each existing player's Y is clamped to at least 600. frame is left unchanged.
		mode = 2;
		for (int i = 0; i < 3; i++)
		{
			if (i == 1)
			{
				continue;
			}
			else
			{
				MapEdit.map.Layer workLayer = Game1.Map().layer[i];
				for (int j = 0; j < workLayer.seg.Length; j++)
				{
					MapEdit.map.Seg seg = workLayer.seg[j];
					if (seg == null)
					{
						continue;
					}
					seg.loc.X -= 5000;
				}
			}
		}
		for (int i = 0; i < 4; i++)
		{
			if (Game1.character[i].exists &&
					Game1.character[i].loc.Y < 600)
			{
				Game1.character[i].loc.Y = 600;
			}
		}
	}

	public override int GetCamSpecial()
	{
		return 2;
	}

	#endregion Misc Methods

	#region Scroll Methods

	internal override void UpdateScroll()
	{
		if (mode == 0)
		{
			ScrollManager.scroll.X = 640;
			// Frame 5000 gives scroll Y -4500 and frame 0 gives 500. If map point (1000, 1280)
			// projects above the bottom edge, scroll Y is corrected by that gap divided by the
			// zoom in effect before this call sets zoom to -10.
			ScrollManager.scroll.Y = -frame + 200 + 300;
			Vector2 bottomPoint = ScrollManager.GetScreenLoc(
					new Vector2(1000, 1280), 1);
			if (bottomPoint.Y < ScrollManager.screenSize.Y)
			{
				ScrollManager.scroll.Y -= 
						(ScrollManager.screenSize.Y - bottomPoint.Y) / ScrollManager.zoom;
			}
			ScrollManager.zoom = -10;
			if (frame > 0)
			{
				for (int i = 0; i < 4; i++)
				{
					if (Game1.character[i].exists)
					{
						Game1.character[i].cAnim.SetAnimation("surfhit");
						// Players sit 90 apart in X and are staggered 150 higher per slot. Y is
						// capped at 900 and velocity is cleared.
						Game1.character[i].loc.X = 500 + i * 90;
						Game1.character[i].loc.Z = frame + i * 150;
						if (Game1.character[i].loc.Y > 900)
						{
							Game1.character[i].loc.Y = 900;
						}
						Game1.character[i].traj = new Vector3();
					}
				}
			}
		}
		base.UpdateScroll();
	}

	#endregion Scroll Methods

	#region Update Methods

	public override void Update()
	{
		switch (mode)
		{
			case 0:  // Intro Stage
				if (frame > 0)
				{
					// Falling at 2500 per second from the 5000 set by Init, the drop lasts two
					// seconds.
					frame -= Game1.frameTime * 2500;
					for (int i = 0; i < 4; i++)
					{
						if (Game1.character[i].exists)
						{
							Game1.character[i].loc.Z = frame;
							Game1.character[i].traj = new Vector3();
						}
					}
					if (frame <= 0)
					{
						// Each player lands with a quake, a ground state, a landing animation, a
						// smoke ring and smash particles. Mode then goes straight to 2, and cases
						// 1 and 2 do nothing here.
						QuakeManager.SetQuake(1);
						for (int i = 0; i < 4; i++)
						{
							if (Game1.character[i].exists)
							{
								Game1.character[i].loc.Z = 0;
								Game1.character[i].state = Character.STATE_GROUND;
								Game1.character[i].cAnim.SetAnimation("hitland", true);
								Game1.pMan.MakeSmokeRing(Game1.character[i].loc, 100);
								Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, Game1.character[i].loc + new Vector3(0, 0, 50),
										Rand.GetRandomVec3(-500, 500, 0, 0, 500, 2000),
										5, 1, 152);
							}
						}
						frame = 0;
						mode = 2;
					}
				}
				break;
			case 1:  // Landed Stage
				break;
			case 2:  // Battle Stage
				break;
		}
		// This runs in every mode. Layer 1 is skipped, so only layers 0 and 2 drift left at 90
		// units per second.
		for (int i = 0; i < 3; i++)
		{
			if (i == 1)
			{
				continue;
			}
			else
			{
				MapEdit.map.Layer workLayer = Game1.Map().layer[i];
				for (int j = 0; j < workLayer.seg.Length; j++)
				{
					MapEdit.map.Seg seg = workLayer.seg[j];
					if (seg == null)
					{
						continue;
					}
					seg.loc.X -= Game1.frameTime * 90;
				}
			}
		}
		base.Update();
	}

	#endregion Update Methods

	#endregion Methods
}
}
