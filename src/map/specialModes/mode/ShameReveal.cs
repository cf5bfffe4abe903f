/*
 * Drives a camera cutscene around a character spawned in slot 4. Mode 0 runs a montage of fixed
 * camera shots timed to flashes and sounds, and mode 2 follows that character as it moves left
 * until it is stopped at X 2302, then blends the camera back. Update advances frame and fires
 * animations and sounds at thresholds, UpdateScroll places the camera from frame, and SetGradients
 * flashes in step with the same timings. origVec and origZoom are captured in Init, while destVec
 * and destZoom are captured by Update before frame 12, and the final blend uses both pairs.
 */
using CharlieWin;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class ShameReveal : SpecialMode
	{
		private const int HIPPIE_IDX = 4;

		public override void Init()
		{
			this.frame = 0f;
			this.mode = 0;
			Game1.character[4].Init(new Vector3(3697f, 896f, 0f), -1, "hippie", CharlieWin.character.Character.Team.BadGuys);
			Game1.character[4].cAnim.SetAnimation("freak", true);
			Game1.character[4].face = 1;
			this.origVec = MapEdit.ScrollManager.scroll;
			this.origZoom = MapEdit.ScrollManager.zoom;
			base.Init();
		}

		/// <summary>
		/// In mode 0, zoom first rises from origZoom by frame over two units. Five cuts then
		/// follow, each 0.25 of frame long (half a unit of frameTime, since Update halves the rate
		/// after 2), at fixed spots with zoom -5; some of the cuts pan or zoom within the shot.
		/// Example: frame 2.4 gives scroll X of 5200 + 0.025·100 = 5202.5.
		/// </summary>
		internal override void UpdateScroll()
		{
			int currentMode = this.mode;
			if (currentMode != 0)
			{
				if (currentMode == 2)
				{
					// From frame 12 to 14 the camera blends between the stored original and the
					// last tracked shot, with the weight on destVec being 1 - GetCosProg((frame -
					// 12)/2). Before 12 the camera locks 100 above the character, zooms from -5 to
					// -7 over four units, and adds the quake offset.
					if (this.frame > 12f)
					{
						float prog = 1f - Trig.GetCosProg((this.frame - 12f) / 2f);
						MapEdit.ScrollManager.scroll = this.origVec + (this.destVec - this.origVec) * prog;
						MapEdit.ScrollManager.zoom = this.origZoom + (this.destZoom - this.origZoom) * prog;
					}
					else
					{
						MapEdit.ScrollManager.scroll = new Vector2(Game1.character[4].loc.X, Game1.character[4].loc.Y - 100f);
						MapEdit.ScrollManager.zoom = -5f;
						float zoomProg = this.frame / 4f;
						if (zoomProg > 1f)
						{
							zoomProg = 1f;
						}
						MapEdit.ScrollManager.zoom -= zoomProg * 2f;
						MapEdit.ScrollManager.scroll += QuakeManager.GetQuakeVec();
					}
				}
			}
			else if (this.frame < 2f)
			{
				MapEdit.ScrollManager.zoom = this.origZoom + this.frame;
			}
			else if (this.frame >= 2f)
			{
				if (this.frame < 2.25f)
				{
					MapEdit.ScrollManager.scroll = new Vector2(4467f, 487f);
					MapEdit.ScrollManager.zoom = -5f + (this.frame - 2f);
				}
				else if (this.frame < 2.5f)
				{
					MapEdit.ScrollManager.scroll = new Vector2(5200f, 870f);
					MapEdit.ScrollManager.scroll.X += (this.frame - 2.375f) * 100f;
					MapEdit.ScrollManager.zoom = -5f;
				}
				else if (this.frame < 2.75f)
				{
					MapEdit.ScrollManager.scroll = new Vector2(3003f, 1010f);
					MapEdit.ScrollManager.zoom = -5f + (this.frame - 2.5f);
				}
				else if (this.frame < 3f)
				{
					MapEdit.ScrollManager.scroll = new Vector2(1427f, 488f);
					MapEdit.ScrollManager.scroll.X -= (this.frame - 2.875f) * 200f;
					MapEdit.ScrollManager.zoom = -5f;
				}
				else if (this.frame < 3.25f)
				{
					MapEdit.ScrollManager.scroll = new Vector2(3822f, 196f);
					MapEdit.ScrollManager.scroll.Y -= (this.frame - 3.125f) * 200f;
					MapEdit.ScrollManager.zoom = -5f;
				}
			}
			base.UpdateScroll();
		}

		/// <summary>
		/// In mode 2, a flash runs from 1 to 0 over the first half unit. In mode 0 after frame 2,
		/// beat is the fractional part of frame·4, so a flash falls in the first quarter of each
		/// 0.25 slice, lining up with the cuts. Example: frame 2.26 gives beat 0.04 and a flash of
		/// 0.84.
		/// </summary>
		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{
			int currentMode = this.mode;
			if (currentMode != 0)
			{
				if (currentMode == 2)
				{
					if (this.frame < 0.5f)
					{
						float flash = (0.5f - this.frame) * 2f;
						mapFx.brite += flash;
						mapFx.sat -= flash * 0.5f;
						mapFx.tR += flash;
						mapFx.bR += flash;
					}
				}
			}
			else if (this.frame >= 2f)
			{
				float beat = this.frame * 4f;
				beat -= (float)((int)beat);
				if (beat < 0.25f)
				{
					float flash = (0.25f - beat) * 4f;
					mapFx.brite += flash;
					mapFx.sat -= flash * 2.5f;
					mapFx.tR += flash;
					mapFx.bR += flash;
				}
			}
			base.SetGradients(mapFx);
		}

		/// <summary>
		/// Returns 3 for every ID while this mode runs.
		/// </summary>
		public override int GetCharMove(int ID)
		{
			return 3;
		}

		internal override bool GetCinemaBars()
		{
			return true;
		}

		public override void Update()
		{
			float lastFrame = this.frame;
			int currentMode = this.mode;
			if (currentMode != 0)
			{
				if (currentMode == 2)
				{
					// The animation changes fire once, when frame crosses 2 and when it crosses 5.
					this.frame += Game1.frameTime;
					if (this.frame > 2f && lastFrame <= 2f)
					{
						Game1.character[4].cAnim.SetAnimation("freakscram");
					}
					if (this.frame > 5f && lastFrame <= 5f)
					{
						Game1.character[4].cAnim.SetAnimation("freakup");
					}
					// After frame 6 the character moves left at 100 per unit; it is held at X
					// 2302, switching once to "freakcrash".
					if (Game1.character[4].loc.X < 2302f)
					{
						Game1.character[4].loc.X = 2302f;
						if (Game1.character[4].cAnim.animName != "freakcrash")
						{
							Game1.character[4].cAnim.SetAnimation("freakcrash");
						}
					}
					else if (this.frame > 6f)
					{
						Game1.character[4].loc.X -= Game1.frameTime * 100f;
					}
					// destVec and destZoom track the current scroll until frame 12, so they hold
					// the last tracked camera when UpdateScroll starts its blend. The mode is
					// killed once frame passes 14.
					if (this.frame < 12f)
					{
						this.destVec = MapEdit.ScrollManager.scroll;
						this.destZoom = MapEdit.ScrollManager.zoom;
					}
					if (this.frame > 14f)
					{
						base.Kill();
					}
				}
			}
			else
			{
				// frame advances at half speed once it passes 2, which doubles the real length of
				// the montage cuts.
				if (this.frame < 2f)
				{
					this.frame += Game1.frameTime;
				}
				else
				{
					this.frame += Game1.frameTime * 0.5f;
				}
				// "freakfx" plays each time frame crosses one of the five cut boundaries, and once
				// more at the switch to mode 2.
				if ((lastFrame <= 2f && this.frame > 2f) || (lastFrame <= 2.25f && this.frame > 2.25f) || (lastFrame <= 2.5f && this.frame > 2.5f) || (lastFrame <= 2.75f && this.frame > 2.75f) || (lastFrame <= 3f && this.frame > 3f))
				{
					CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "freakfx");
				}
				if (this.frame > 3.25f)
				{
					this.mode = 2;
					this.frame = 0f;
					CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "freakfx");
				}
			}
			base.Update();
		}
	}
}
