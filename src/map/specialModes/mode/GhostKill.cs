/*
 * Scripts a short cutscene in which a runner at character slot 14 is driven right toward a ghost
 * at slot 15 until the ghost is destroyed. Init spawns both and records the camera; Update
 * advances the shared frame timer, steers the runner over ledges and fires the kill once;
 * UpdateScroll frames the runner and pulls toward the ghost as it nears. The frame timer drives
 * everything: AI is blocked and movement overridden before 9, the camera returns over 10–12, and
 * the mode ends after 12.
 */
using CharlieWin.character;

using CharlieWin.draw;

namespace CharlieWin.map.specialModes.mode
{
	public class GhostKill : SpecialMode
	{
		const int DUDER_IDX = 14;
		const int GHOST_IDX = 15;

		public override void Init()
		{
			frame = 0f;

			// The starting camera is saved so UpdateScroll can ease back to it at the end.
			origVec = MapEdit.ScrollManager.scroll;
			origZoom = MapEdit.ScrollManager.zoom;

			// Mode 0 means the ghost is still alive; Update switches it to 2 after the kill so the
			// proximity block runs only once.
			mode = 0;

			Game1.character[DUDER_IDX].Init(new Microsoft.Xna.Framework.Vector3(2000f,950f,0f),-1,"runningman", CharlieWin.character.Character.Team.GoodGuys);
			Game1.character[GHOST_IDX].Init(new Microsoft.Xna.Framework.Vector3(5600f, 950f, 0f), -1,"ghost", CharlieWin.character.Character.Team.BadGuys);

			base.Init();
		}


		 public override bool IsAnimatedInvUse() { return false; }

		
		internal override bool GetBlockAI() { 
			return frame < 9f;
		}
		
		internal override bool GetCinemaBars()
		{
			return true;
		}
		
		public override int GetCharMove(int ID)
		{
			if (frame < 9f)
			{
				return 3;
			}
			return 0;
		}

		/// <summary>
		/// Follows the runner, then pulls the camera X toward the ghost as the gap shrinks; the gap
		/// has to be below 1000 to have any effect.
		/// </summary>
		internal override void UpdateScroll()
		{
			float effTime = 12f;

			destVec.X = Game1.character[DUDER_IDX].loc.X - Game1.character[DUDER_IDX].toffset;
			destVec.Y = Game1.character[DUDER_IDX].loc.Y - 200f - Game1.character[DUDER_IDX].loc.Z;

			Microsoft.Xna.Framework.Vector2 ghostVec = destVec; 

			ghostVec.X = Game1.character[GHOST_IDX].loc.X;

			float ghostDist = Game1.character[GHOST_IDX].loc.X - Game1.character[DUDER_IDX].loc.X;
			if (ghostDist < 1000f)
			{
				// The mix is doubled and clamped, so the camera reaches the ghost at a gap of 500.
				// For example, a gap of 750 gives (250/1000)*2 = 0.5, halfway between the two; a
				// gap of 400 gives 1.2, clamped to 1.
				float ghostMix = (1000f-ghostDist)/1000f;
				ghostMix *= 2f;
				if (ghostMix > 1f)
				{
					ghostMix = 1f;
				}
				destVec.X += (ghostVec.X - destVec.X) * ghostMix;
			}
				
			destZoom = -10f;

			// Eases in from the saved view over 0–2, holds over 2–10 and eases back over 10–12.
			// After that only scroll is reset; zoom is not.
			if (frame < 2f)
			{
				MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame/2f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) * Trig.GetCosProg(frame/2f);
			}
			else if (frame < effTime - 2f)
			{
				MapEdit.ScrollManager.scroll = destVec;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if (frame < effTime)
			{
				MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((effTime-frame)/2f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) * Trig.GetCosProg((effTime-frame)/2f);
			}
			else
			{
				MapEdit.ScrollManager.scroll = origVec;
			}
		}
		

		public override void Update()
		{
			// Both AI job fields are overwritten on every tick, so no job set elsewhere carries
			// over while the scene runs.
			if (Game1.character[DUDER_IDX].charAI != null)
			{
				Game1.character[DUDER_IDX].charAI.job = 0;
				Game1.character[DUDER_IDX].charAI.jobFrame = 1f;
			}
			if (Game1.character[GHOST_IDX].charAI != null)
			{
				Game1.character[GHOST_IDX].charAI.job = 0;
				Game1.character[GHOST_IDX].charAI.jobFrame =1f;
			}


			frame += Game1.frameTime;

		 	// Right is held on every tick; the three checks below add Up or Down by position so
		 	// the runner climbs between X 3000 and 4200 and then drops down.
		 	Game1.character[DUDER_IDX].charKeys.keyRight = true;

			// complicated ledge jump stuff....

			if (Game1.character[DUDER_IDX].loc.X > 4200f && Game1.character[DUDER_IDX].loc.Y < 950f)
			{
				Game1.character[DUDER_IDX].charKeys.keyDown = true;
			}

			if (Game1.character[DUDER_IDX].loc.X > 3000f && Game1.character[DUDER_IDX].loc.X < 4200f && Game1.character[DUDER_IDX].loc.Y > 650f)
			{
				Game1.character[DUDER_IDX].charKeys.keyUp = true;
			}

			// Past X 4200 the runner is clamped to Y 950, the height at which the ghost was
			// spawned.
			if (Game1.character[DUDER_IDX].loc.X > 4200f && Game1.character[DUDER_IDX].loc.Y > 950f)
			{
				Game1.character[DUDER_IDX].loc.Y = 950f;
			}

			if (mode == 0)
			{
				float ghostDist = Game1.character[GHOST_IDX].loc.X - Game1.character[DUDER_IDX].loc.X;

				// Within 200 the screen burst grows and jitters with closeness. For example, a gap
				// of 150 gives a mix of 0.25, so the burst centre wobbles by up to ±0.025.
				if (ghostDist < 200f)
				{
					float ghostMix = (200f-ghostDist)/200f;

					FXDraw.SetBurst(new Microsoft.Xna.Framework.Vector2(0.5f,0.5f) + Rand.GetRandomVec2(-1f,1f,-1f,1f)*ghostMix*0.1f, ghostMix);
					Game1.slowTime = 1f;
				}

				// At a gap under 100 the kill effect fires, the ghost is removed and slow time is
				// cleared; changing mode keeps this from repeating.
				if (ghostDist < 100f)
				{
					CharlieWin.particles.HitManager.GhostKill(Game1.character[DUDER_IDX], Game1.character[GHOST_IDX]);
					Game1.character[GHOST_IDX].exists = false;
					mode = 2;

					Game1.slowTime = 0f;
				}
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

		internal override bool GetHideHUD()
		{
			return true;
		}



	}
}
