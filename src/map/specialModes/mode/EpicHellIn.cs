/*
 * Scripts a 12-unit arrival sequence. Before 10 the existing players in slots 0 to 3 are pinned in
 * a flying pose that descends in Z, with movement locked and HUD and markers hidden. Meanwhile
 * SetGradients and GetMusicFilter darken and muffle the scene, then glow it in. After 10 the music
 * switches, and at 12 the mode kills itself.
 */
using MapEdit.map;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class EpicHellIn : SpecialMode
	{
		public override void Init()
		{
			frame = 0f;
			mode = MODE_IN;
			CharlieWin.sfx.Music.SetMusic(CharlieWin.sfx.Music.TRACK_CHOIR);
			base.Init();
		}

		internal override bool GetOpenCeiling()
		{
			return true;
		}

		public override int GetCharMove(int ID)
		{
			if (frame < 10f)
			{
				return CHAR_MOVE_LOCK;
			}
			return CHAR_MOVE_NONE;
		}

		public override void Update()
		{
			// Between 4 and 7 frame runs at half speed, so those three units take 6 s and the
			// whole sequence about 15 s.
			if (frame > 4f && frame < 7f)
			{
				frame += Game1.frameTime * 0.5f;
			}
			else
			{
				frame += Game1.frameTime;
			}
			if (frame < 10f)
			{
				for (int i = 0; i < 4; i++)
				{
					float timeLeft = 10f - frame;
					if (timeLeft < 0f)
					{
						timeLeft = 0f;
					}
					if (Game1.character[i].exists)
					{
						// Z falls 140 per unit of time left and is staggered 100 per slot: slot 0
						// at frame 5 sits at 600 + 700 + 300 = 1600. Zeroing traj keeps physics
						// from moving them.
						Game1.character[i].loc = new Vector3(640f, 900f, 600f + timeLeft * 140f);
						Game1.character[i].loc.Y += i * 50;
						Game1.character[i].loc.X += -40 + i * 20;
						Game1.character[i].loc.Z += (3 - i) * 100;
						Game1.character[i].cAnim.SetAnimation("fly");
						Game1.character[i].face = CharlieWin.character.Character.FACE_RIGHT;
						Game1.character[i].state = CharlieWin.character.Character.STATE_AIR;
						Game1.character[i].traj = default(Vector3);
					}
				}
			}
			else
			{
				CharlieWin.sfx.Music.SetMusic(CharlieWin.sfx.Music.TRACK_FORTRESS);
			}
			if (frame > 12f)
			{
				Kill();
			}
			base.Update();
		}

		internal override bool GetGrindDraw()
		{
			return true;
		}

		internal override void DrawFore()
		{
			base.DrawFore();
		}

		internal override bool GetHideHUD()
		{
			return true;
		}

		internal override bool GetHideCharMarkers()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		public override float GetMusicFilter()
		{
			// Starts at 1 at frame 0 and reaches its 0.1 floor at 2.7; from 10 it climbs back to 1
			// by 10.9.
			float filter = (3f - frame) / 3f;
			if (filter < 0.1f)
			{
				filter = 0.1f;
			}
			if (frame > 10f)
			{
				filter += frame - 10f;
				if (filter > 1f)
				{
					filter = 1f;
				}
			}
			return filter;
		}

		internal override void SetGradients(MapFX mapFx)
		{
			if (frame < 10f)
			{
				// Gamma is lowered by 2.5 at the start, easing to 0 at 10; the red ramps below
				// peak at 5 (bottom) and 4 (top) and return to 0 at 10.
				mapFx.gamma -= (10f - frame) / 4f;
			}
			if (frame > 2f && frame < 10f)
			{
				float bottomRamp = 0f;
				bottomRamp = ((!(frame < 5f)) ? ((10f - frame) / 5f) : ((frame - 2f) / 3f));
				mapFx.bR += bottomRamp;
				mapFx.bG += bottomRamp * 0.5f;
			}
			if (frame > 1f && frame < 10f)
			{
				float topRamp = 0f;
				topRamp = ((!(frame < 4f)) ? ((10f - frame) / 6f) : ((frame - 1f) / 3f));
				mapFx.tR += topRamp * 2f;
			}
			if (frame > 8f && frame < 12f)
			{
				// Triangle glow from 8 to 12 that peaks at 1 on frame 10, when the players are
				// released.
				float arrivalGlow = (frame - 8f) / 2f;
				if (frame >= 10f)
				{
					arrivalGlow = (12f - frame) / 2f;
				}
				mapFx.tR += arrivalGlow;
				mapFx.tG += arrivalGlow * 0.5f;
				mapFx.bR += arrivalGlow;
				mapFx.bG += arrivalGlow * 0.5f;
				mapFx.brite += arrivalGlow * 0.2f;
			}
			if (frame < 10f)
			{
				CharlieWin.draw.FXDraw.SetBurst(new Vector2(0.5f, 0.5f) + Rand.GetRandomVec2(-0.1f, 0.1f, -0.1f, 0.1f), (10f - frame) * 0.05f);
			}
			base.SetGradients(mapFx);
		}
	}
}
