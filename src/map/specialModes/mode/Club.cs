/*
 * Runs a dimmed, colour-cycling lighting sequence on the map. Update advances frame for the
 * scripted camera and advances delta for the colour cycles. The override queries read mode and
 * frame to run an 18-unit intro: the camera moves to a fixed point and back while movement is
 * locked and cinema bars show. frame clamped to 1 is the dim factor that SetGradients and
 * GetLayerBrite share. Outit starts the out mode, where frame counts down from 1 while running
 * figures spawn and flagged layer-2 segments slide away, then the mode kills itself.
 */
using CharlieWin.character;
using CharlieWin.map.bucket;
using CharlieWin.sfx;
using MapEdit.map;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class Club : SpecialMode
	{
		/// <summary>
		/// Seconds since Init; unlike frame it keeps rising in every mode, so the colour cycles
		/// never stop.
		/// </summary>
		private float delta;

		private bool grad;

		public override void Init()
		{
			this.mode = MODE_IN;
			frame = 0f;
			delta = 0f;
			grad = false;
			base.Init();
		}

		public void SetGrad()
		{
			grad = true;
		}

		public override void Update()
		{
			float prevFrame = frame;
			delta += Game1.frameTime;
			bool noBoss = true;
			// Slots from 4 up are scanned; the slight shake is applied on every update in which
			// none of them is an existing boss.
			for (int i = 4; i < Game1.character.Length; i++)
			{
				if (Game1.character[i].exists && Game1.character[i].boss)
				{
					noBoss = false;
					break;
				}
			}
			if (noBoss)
			{
				QuakeManager.SetQuake(0.05f);
			}
			switch (mode)
			{
			case MODE_IN:
				frame += Game1.frameTime;
				// Fires once, while the camera holds at destVec, so the 12 to 18 return leg in
				// UpdateScroll ends 400 units right of where it started.
				if (prevFrame < 10f && frame >= 10f)
				{
					origVec.X += 400f;
				}
				if (frame >= 18f)
				{
					mode = MODE_NORMAL;
				}
				break;
			case MODE_OUT:
			{
				frame -= Game1.frameTime * 0.7f;
				// (int)(frame*6) changes every 1/6 unit, about every 0.24 s at 0.7 speed, adding a
				// foreground running man each time and a bucket one on a 0.4 coin toss.
				if ((int)(prevFrame * 6f) != (int)(frame * 6f))
				{
					if (Rand.CoinToss(0.4f))
					{
						Bucket.MakeRunningMan();
					}
					Game1.foreCharMgr.MakeRunningMan();
				}
				for (int k = 0; k < Game1.Map().layer[2].seg.Length; k++)
				{
					Seg seg = Game1.Map().layer[2].seg[k];
					if (seg != null && Game1.textures[seg.texture].cell[seg.idx].flags == 48)
					{
						// slide is 0 at frame 1 and reaches its cap of 1 at frame 0.667, so
						// segments accelerate to 300 units per second toward smaller X and larger
						// Y.
						float slide = (1f - frame) * 3f;
						if (slide > 1f)
						{
							slide = 1f;
						}
						Game1.Map().layer[2].seg[k].loc.X -= Game1.frameTime * 300f * slide;
						Game1.Map().layer[2].seg[k].loc.Y += Game1.frameTime * 300f * slide;
					}
				}
				if (frame < 0f)
				{
					Kill();
				}
				break;
			}
			}
			base.Update();
		}

		internal override bool LootDropOk()
		{
			return true;
		}

		internal override void UpdateScroll()
		{
			// Before 2 the live view becomes the origin; 2 to 8 lerps to destVec, 8 to 12 holds,
			// 12 to 18 lerps back. E.g. at frame 5 the weight is (5-2)/6 = 0.5. In the out mode
			// frame is below 2, so only the quake offset moves the camera.
			destVec = new Vector2(2800f, 400f);
			destZoom = -12f;
			if (frame < 2f)
			{
				origVec = MapEdit.ScrollManager.scroll;
				origZoom = MapEdit.ScrollManager.zoom;
			}
			else if (frame < 8f)
			{
				MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * ((frame - 2f) / 6f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * ((frame - 2f) / 6f);
			}
			else if (frame < 12f)
			{
				MapEdit.ScrollManager.scroll = destVec;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if (frame < 18f)
			{
				MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * ((18f - frame) / 6f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * ((18f - frame) / 6f);
			}
			MapEdit.ScrollManager.scroll += QuakeManager.GetQuakeVec();
		}

		internal override bool GetCinemaBars()
		{
			if (mode == MODE_IN)
			{
				return frame > 1f;
			}
			return false;
		}

		internal override bool GetHideHUD()
		{
			return mode == MODE_IN;
		}

		internal override bool GetBucketBlock()
		{
			if (mode == MODE_IN)
			{
				return frame < 14f;
			}
			return false;
		}

		public override int GetCharMove(int ID)
		{
			if (mode == MODE_IN && frame > 1f && frame < 14f)
			{
				return CHAR_MOVE_LOCK;
			}
			return CHAR_MOVE_NONE;
		}

		internal override void SetGradients(MapFX mapFx)
		{
			float dim = frame;
			if (dim > 1f)
			{
				dim = 1f;
			}
			if (grad)
			{
				// Weight is 1 at scroll X 1000 or less and 0 at 2600 or more; at X 1800 the dim is
				// halved.
				float scrollWeight = (MapEdit.ScrollManager.scroll.X - 1000f) / 1600f;
				if (scrollWeight < 0f)
				{
					scrollWeight = 0f;
				}
				if (scrollWeight > 1f)
				{
					scrollWeight = 1f;
				}
				scrollWeight = 1f - scrollWeight;
				dim *= scrollWeight;
			}
			mapFx.sat += dim * 0.85f;
			mapFx.burnR -= dim;
			mapFx.burnG -= dim;
			mapFx.burnB -= dim;
			// Ten colour steps at 3 per second, so the full cycle repeats every 3.33 s. pulse is a
			// triangle wave peaking at 0.8 mid-step.
			int step = (int)(delta * 3f) % 10;
			float pulse = delta * 3f - (int)(delta * 3f);
			if (pulse > 0.5f)
			{
				pulse = 1f - pulse;
			}
			pulse *= 2f;
			pulse *= 0.8f;
			// Brightness rises only near the 0.8 peak, by at most 0.1 * 0.7 = 0.07 times dim.
			if (pulse > 0.7f)
			{
				mapFx.brite += (pulse - 0.7f) * 0.7f * dim;
			}
			switch (step)
			{
			case 0:
				mapFx.bR += dim * pulse;
				break;
			case 1:
				mapFx.tR += dim * pulse;
				break;
			case 2:
				mapFx.bG += dim * pulse;
				break;
			case 3:
				mapFx.tG += dim * pulse;
				break;
			case 4:
				mapFx.bB += dim * pulse;
				break;
			case 5:
				mapFx.tB += dim * pulse;
				break;
			case 6:
				mapFx.bR += dim * pulse;
				mapFx.bG += dim * pulse;
				break;
			case 7:
				mapFx.tR += dim * pulse;
				mapFx.tG += dim * pulse;
				break;
			case 8:
				mapFx.bR += dim * pulse;
				mapFx.bB += dim * pulse;
				break;
			case 9:
				mapFx.tR += dim * pulse;
				mapFx.tB += dim * pulse;
				break;
			}
			// Second cycle: five steps at 2 per second, offset half a step; pulse is a negative
			// triangle down to -1 that deepens one burn channel.
			step = (int)(delta * 2f + 0.5f) % 5;
			pulse = delta * 2f + 0.5f;
			pulse -= (int)pulse;
			if (pulse > 0.5f)
			{
				pulse = 1f - pulse;
			}
			pulse *= -2f;
			switch (step)
			{
			case 0:
				mapFx.burnG += dim * pulse;
				break;
			case 1:
				mapFx.burnB += dim * pulse;
				break;
			case 2:
				mapFx.burnR += dim * pulse;
				break;
			case 3:
				mapFx.burnG += dim * pulse;
				break;
			case 4:
				mapFx.burnB += dim * pulse;
				break;
			}
			base.SetGradients(mapFx);
		}

		public override void Outit()
		{
			Sound.PlaySnd(Sound.Category.FX, "poweron");
			mode = MODE_OUT;
			// Mode 1 counts frame down from 1, which fades the dimming out through the same dim
			// used by the gradients.
			frame = 1f;
		}

		internal override float GetLayerBrite(int l)
		{
			float dim = frame;
			if (dim > 1f)
			{
				dim = 1f;
			}
			if (grad)
			{
				float scrollWeight = (MapEdit.ScrollManager.scroll.X - 1000f) / 1600f;
				if (scrollWeight < 0f)
				{
					scrollWeight = 0f;
				}
				if (scrollWeight > 1f)
				{
					scrollWeight = 1f;
				}
				scrollWeight = 1f - scrollWeight;
				dim *= scrollWeight;
			}
			// At full dim layers drop to 0.3; the dim rule matches SetGradients, so change both
			// together.
			return 1f - dim * 0.7f;
		}
	}
}
