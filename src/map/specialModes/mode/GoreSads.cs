/*
 * Stages a short cutscene of the character at slot 4 that ends with a doll actor appearing and
 * vanishing. Init spawns the character facing one way in its opening animation and sets music.
 * Update advances the frame timer and fires one-shot events as it crosses 6, 6.7 and 7, then
 * removes the doll after 9 and ends after 10. UpdateScroll moves the camera to a fixed shot and
 * back, and pushes that target into catalog entry 10.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.sfx;


namespace CharlieWin.map.specialModes.mode
{
	public class GoreSads : SpecialMode
	{
		const int GORE_IDX = 4;
		const int DOLL_IDX = 5;

		internal override bool GetBlockAI()
		{ 
			// AI is blocked, movement is overridden and the HUD is hidden only while the frame is
			// below 9, which gives control back just before the mode ends.
			return frame < 9f;
		}
		
		internal override bool GetCinemaBars()
		{
			return true;
		}

		public override bool CanShowInv(int ID)
		{
			return false;
		}

		public override void Init()
		{
			frame = 0f;

			origVec = MapEdit.ScrollManager.scroll;
			origZoom = MapEdit.ScrollManager.zoom;

		 	Game1.character[GORE_IDX].Init(new Vector3(3900f,900f,0f),-1, "gore", CharlieWin.character.Character.Team.BadGuys);
			Game1.character[GORE_IDX].flags = "gore";

			Game1.character[GORE_IDX].face = 1;

			Game1.character[GORE_IDX].cAnim.SetAnimation("sads");

			Music.SetMusic(32);

			base.Init();
		}
		
		internal override bool GetBucketBlock() { return true; }
		
		internal override bool CanJoin() { return false; }
		
		internal override void UpdateScroll()
		{
			// The fixed target is also written into catalog entry 10, so that mode holds the same
			// camera position and zoom.
			destVec = new Vector2(3900f,700f);
			destZoom = -8f;

			((BossToast)Game1.map.specialModeMgr.catalog.mode[10]).destVec = destVec;
			((BossToast)Game1.map.specialModeMgr.catalog.mode[10]).destZoom = destZoom;

			// Eases in over 0–2, holds over 2–8 and eases back over 8–10.
			if (frame < 2f)
			{
				MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame/2f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) * Trig.GetCosProg(frame/2f);
			}
			else if (frame < 8f)
			{
				MapEdit.ScrollManager.scroll = destVec;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if (frame < 10f)
			{
				MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((10f-frame)/2f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom) *  Trig.GetCosProg((10f-frame)/2f);
			}
			else
			{
				MapEdit.ScrollManager.scroll = origVec;
			}

			// The map's right edge is projected to the screen. If it falls short of the screen's
			// right side, the scroll is moved left by that gap divided by the depth factor, so the
			// view does not show past the edge.
			float auraRight = Game1.Map().xSize*1280f;
			Vector2 auraVec = MapEdit.ScrollManager.GetScreenLoc(new Vector2(auraRight,Game1.Map().ySize*1280f),0);

			if (auraVec.X < MapEdit.ScrollManager.screenSize.X)
			{					
				MapEdit.ScrollManager.scroll.X -= (MapEdit.ScrollManager.screenSize.X-auraVec.X)/MapEdit.ScrollManager.cannedDepth[0];
			}
		}

		 public override bool IsAnimatedInvUse() { return false; }
		
		public override int GetCharMove(int ID)
		{
			if (frame < 9f)
			{
				return 3;
			}
			return 0;
		}

		public override void Update()
		{
			float oldFrame = frame;
			frame += Game1.frameTime;
				
			// Comparing the old frame with the new one makes each event fire exactly once, on the
			// tick that crosses its time.
			if (oldFrame < 6f && frame >= 6f)
			{
				Game1.character[GORE_IDX].cAnim.SetAnimation("sadactivate");
			}
			if (oldFrame < 7f && frame >= 7f)
			{
				Game1.character[GORE_IDX].face = 0;
			}

			float dollTime = 6.7f;
			if (oldFrame < dollTime && frame >= dollTime)
			{
				// The doll is spawned slightly offset from the character's position, just after
				// the activate animation begins.
				Game1.actorMgr.actor[DOLL_IDX].Init(Game1.character[GORE_IDX].loc + new Vector3(0f,1f,0f), Game1.monsterMgr.GetMonsterDef("gore"), Game1.charDef[51],0, "dollonly", Game1.clothes, -1);
			}

			if (frame > 9f)
			{
				Game1.actorMgr.actor[DOLL_IDX].exists = false;
			}

			if (frame > 10f)
			{
				Kill();
			}

			base.Update();
		}
		



		/// <summary>
		/// The empty body means nothing is drawn in front and the base DrawFore is not called.
		/// </summary>
		internal override void DrawFore()
		{
		
		}
		internal override bool GetHideHUD()
		{
			return (frame < 9f);
		}


	}
}
