/*
 * Runs an intro in which a vehicle in character slot 4 delivers two characters into slots 5 and 6,
 * who then run off. Update spawns the riders at 5 and 5.5, holds them in place until 9, and then
 * sends them right and down a slope. The vehicle's position is rebuilt from the frame on every
 * tick so that it accelerates away after 6. UpdateScroll eases to a fixed shot and back over 15;
 * at 14 everyone is removed and the mode is killed at 15.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.sfx;


namespace CharlieWin.map.specialModes.mode
{
	public class GroceryFrontMode : SpecialMode
	{
		const int VAN_IDX = 4;
		const int TEPES_IDX = 5;
		const int CIRCE_IDX = 6;

		public override void Init()
		{
			frame = 0f;

			// This spawn position is replaced on the first Update, which sets the vehicle's
			// location on every tick.
			Game1.character[VAN_IDX].Init(new Vector3(2500f,0f,2000f),-1, "monstervan", CharlieWin.character.Character.Team.BadGuys);
			
			origVec = MapEdit.ScrollManager.scroll;
			origZoom = MapEdit.ScrollManager.zoom;

			destVec = new Vector2(2400f,-1200f);
			destZoom = -17f;

			// Mode is set to 2 here but is not read anywhere in this class.
			mode = 2;

			base.Init();
		}
		


		internal override bool GetHideHUD()
		{
			return (frame < 14f);
		}

		/// <summary>
		/// The ID checks come first, so the two riders get 1 once they are released at 9 and 9.2,
		/// while everyone else gets 3 until 14 and 0 after that.
		/// </summary>
		public override int GetCharMove(int ID)
		{
			if (ID == TEPES_IDX && frame > 9f)
			{
				return 1;
			}
			if (ID == CIRCE_IDX && frame > 9.2f)
			{
				return 1;
			}
			if (frame < 14f)
			{
				return 3;
			}
			return 0;
		}

		internal override bool GetCinemaBars()
		{
			return true;
		}
		internal override bool GetNoToasts()
		{
			return true;
		}
		/// <summary>
		/// Barriers are suspended for the scene; this lets the riders run off the spawn area.
		/// </summary>
		internal override bool GetNoBarriers()
		{
			return (frame < 14f);
		}
		

		public override void Update()
		{
			float oldFrame = frame;
			frame += Game1.frameTime;

			if (oldFrame < 5f && frame >= 5f)
			{
				 // The rider starts in state 1 with zero trajectory and the fly-out animation; the
				 // vehicle plays the matching animation at the same moment.
				 Game1.character[TEPES_IDX].Init(new Vector3(2700f,-700f,750f),-1, "tepes", CharlieWin.character.Character.Team.BadGuys);
				 
				 Game1.character[TEPES_IDX].cAnim.SetAnimation("vanfly",true);
				Game1.character[TEPES_IDX].state = 1;
				Game1.character[TEPES_IDX].traj = new Vector3(0f,0f,0f);
				Game1.character[TEPES_IDX].face = 1;

				Game1.character[TEPES_IDX].charAI.aiDef = 0;

				Game1.character[VAN_IDX].cAnim.SetAnimation("tepes");

			}

			if (oldFrame < 5.5f && frame >= 5.5f)
			{
			 	Game1.character[CIRCE_IDX].Init(new Vector3(2200f,-700f,750f),-1, "circe", CharlieWin.character.Character.Team.BadGuys);
				 
				 Game1.character[CIRCE_IDX].cAnim.SetAnimation("vanfly",true);
				Game1.character[CIRCE_IDX].state = 1;
				Game1.character[CIRCE_IDX].traj = new Vector3(0f,0f,0f);
				Game1.character[CIRCE_IDX].face = 1;
				
				Game1.character[CIRCE_IDX].charAI.aiDef = 0;

				Game1.character[VAN_IDX].cAnim.SetAnimation("circe");
			}
			
			// Before 9, the riders' X positions are pinned to their spawn X. Once a rider's state
			// drops to 0, it is turned to face 0.
			if (frame < 9f)
			{
				Game1.character[TEPES_IDX].loc.X = 2700f;
				Game1.character[CIRCE_IDX].loc.X = 2200f;

				if (Game1.character[TEPES_IDX].state == 0)
				{
					Game1.character[TEPES_IDX].face = 0;
				}
				if (Game1.character[CIRCE_IDX].state == 0)
				{
					Game1.character[CIRCE_IDX].face = 0;
				}

			}

			// This branch runs on every tick from 9 on, so the run animation and the Right key are
			// reapplied each frame.
			if (frame >= 9f)
			{
				Game1.character[TEPES_IDX].cAnim.SetAnimation("run");
				Game1.character[TEPES_IDX].face = 1;
					
				Game1.character[TEPES_IDX].charKeys.keyRight = true;

				if (frame > 9.2f)
				{
					Game1.character[CIRCE_IDX].cAnim.SetAnimation("run");
					Game1.character[CIRCE_IDX].face = 1;
						
					Game1.character[CIRCE_IDX].charKeys.keyRight = true;
				}

				if (Game1.character[TEPES_IDX].loc.X > 2900f)
				{
					// Past X 2900, Y rises one-for-one with X; for example, X 3100 gives Y −500.
					Game1.character[TEPES_IDX].loc.Y = -700f + (Game1.character[TEPES_IDX].loc.X-2900f);
				}
				if (Game1.character[CIRCE_IDX].loc.X > 2900f)
				{
						Game1.character[CIRCE_IDX].loc.Y = -700f + (Game1.character[CIRCE_IDX].loc.X-2900f);
				}
			}
				
	
			// One-shot activate animations are staggered by half a second, matching the spawn
			// stagger.
			if (oldFrame < 7f && frame >= 7f)
			{
				Game1.character[TEPES_IDX].cAnim.SetAnimation("activate", true);
			}
			if (oldFrame < 7.5f && frame >= 7.5f)
			{
				Game1.character[CIRCE_IDX].cAnim.SetAnimation("activate", true);
			}
		
			if (frame >= 14f)
			{
				Game1.character[VAN_IDX].exists = false;
				Game1.character[CIRCE_IDX].exists = false;
				Game1.character[TEPES_IDX].exists = false;
			}
			// The vehicle's position is reset to its base on every tick and then offset
			// quadratically after 6. At frame 8, (2)^2 gives X +200 and Z +80; at frame 10 it
			// gives X +800 and Z +320.
			Game1.character[VAN_IDX].loc = new Vector3(2500f, 0f, 1500f);
			if (frame > 6f)
			{
				Game1.character[VAN_IDX].loc.X += (frame-6f)*(frame-6f)*50f;
				Game1.character[VAN_IDX].loc.Z += (frame-6f)*(frame-6f)*20f;
			}
			Game1.character[VAN_IDX].face = 1;
			Game1.character[VAN_IDX].traj = new Vector3(0f,0f,0f);

			if (frame >= 15)
			{
				Game1.character[VAN_IDX].exists = false;
				Game1.character[CIRCE_IDX].exists = false;
				Game1.character[TEPES_IDX].exists = false;
				Kill();
			}
			base.Update();
		}
		
		internal override void UpdateScroll()
		{
			// Eases to the target over 0–5, holds until 10 and eases back over 10–15. After 15,
			// both scroll and zoom are restored.
			if (frame < 5f)
			{
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X-origVec.X)*Trig.GetCosProg(frame/5f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y-origVec.Y)*Trig.GetCosProg(frame/5f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) * Trig.GetCosProg(frame/5f);
			}
			else if (frame < 10)
			{
				MapEdit.ScrollManager.scroll.X = destVec.X;
				MapEdit.ScrollManager.scroll.Y = destVec.Y;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if (frame < 15)
			{
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X-origVec.X)*Trig.GetCosProg((15-frame)/5f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y-origVec.Y)*Trig.GetCosProg((15-frame)/5f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) *  Trig.GetCosProg((15-frame)/5f);
			}
			else
			{
				MapEdit.ScrollManager.scroll.X = origVec.X;
				MapEdit.ScrollManager.scroll.Y = origVec.Y;
				MapEdit.ScrollManager.zoom = origZoom;
			}

			base.UpdateScroll();
		}

		/// <summary>
		/// Replaces the base background draw with a fixed call to mapBack; the base DrawBack is not
		/// called.
		/// </summary>
		internal override void DrawBack()
		{
			Game1.map.mapBack.Draw(2,1);
		}
	
	}
}
