/*
 * Runs a short camera cut to a hovering character in slot CIRCE_IDX. Init saves the current camera
 * and spawns her, then Update advances `frame` and places her on a fixed diagonal path.
 * UpdateScroll eases the camera from the saved view to her over two seconds, holds until frame 10,
 * then eases back. Update also copies the live camera into catalog entry 10. With PaxDemoMode set,
 * a closing card is drawn and the exit transition follows at frame 15; otherwise the mode ends
 * after frame 7.
 */
using System;
using System.Text;
using CharlieWin.text;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class CirceMode : SpecialMode
	{
		private int CIRCE_IDX = 8;
		
		private StringBuilder[] stuff;
		
		
		public override void Init()
		{

			// The camera at entry is kept so UpdateScroll can ease away from it and back to it.
			origVec = MapEdit.ScrollManager.scroll;
			origZoom = MapEdit.ScrollManager.zoom;
			destZoom = -8;
			frame = 0;
			


			// This spawn position is replaced on the first Update while the "hoverin" animation
			// plays.
			Game1.character[CIRCE_IDX].Init(new Vector3(7000,900,4000), -1, "circe", character.Character.Team.BadGuys);
			Game1.character[CIRCE_IDX].state = 1;
			Game1.character[CIRCE_IDX].cAnim.SetAnimation("hoverin", true);
			Game1.character[CIRCE_IDX].flags = "circe";
			
			
	            
                   
			stuff = new StringBuilder[]{
				new StringBuilder("Thanks for playing!"),
				new StringBuilder("We're getting there..."),
				new StringBuilder("www.game-site.example"),
			};
			
			
			base.Init();
		}
		
		internal override bool GetHideHUD()
		{
			return true;
		}
		
		internal override bool GetBucketBlock()
		{
			return true;
		}
		
		internal override void DrawFore()
		{
            
            var parser = new IniParser.FileIniDataParser();
            var data = parser.ReadFile("Revamp_Configuration.ini");
            bool PaxDemoMode = Boolean.Parse(data["Gameplay"]["PaxDemoMode"]);
            if ( PaxDemoMode == true )
            {
			// The black cover ramps from frame 2 to fully opaque at frame 6, since
			// (stuffFrame-1)*0.25 reaches 1 there.
			float stuffFrame = frame-1;
			if ( stuffFrame > 1 )
			{
				
				SpriteTools.BeginAlpha();
				SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),
				                 new Color(0,0,0,(stuffFrame-1)*0.25f));
				
				for ( int ss = 0; ss < stuff.Length; ss++ )
				{
					// Each line starts two seconds after the previous one (frames 6, 8 and 10) and
					// fades in over 0.2 s.
					float f = stuffFrame - 5 - ss*2;
					if ( f > 0 )
					{
						text.Text.DrawText(stuff[ss],MapEdit.ScrollManager.screenSize/2 + new Vector2(0,-100) + new Vector2(0,ss*60),new Color(1,1,1,f*5),1f,1);
					}
					
				}
				
				SpriteTools.End();
			}
			}
			
		}
		
		public override bool CanShowInv(int ID)
		{
			return false;
		}
		
		internal override void UpdateScroll()
		{
			// The target point sits 200 units above the character's drawn height, because Y minus
			// Z puts the camera on her screen position.
			destVec = new Vector2(Game1.character[CIRCE_IDX].loc.X,Game1.character[CIRCE_IDX].loc.Y - Game1.character[CIRCE_IDX].loc.Z-200);
			
			if ( frame < 2 )
			{
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X-origVec.X)*Trig.GetCosProg(frame*0.5f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y-origVec.Y)*Trig.GetCosProg(frame*0.5f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom)*Trig.GetCosProg(frame*0.5f);
			}
			else if ( frame < 10 )
			{
				MapEdit.ScrollManager.scroll.X = destVec.X;
				MapEdit.ScrollManager.scroll.Y = destVec.Y;
				MapEdit.ScrollManager.zoom = destZoom;
			}
			else if ( frame < 12 )
			{
				// (12-frame)*0.5 runs from 1 down to 0, so this replays the ease-in backwards
				// toward the saved view. It is reached only while the mode is still running past
				// frame 10, which happens in demo mode.
				MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X-origVec.X)*Trig.GetCosProg((12-frame)*0.5f);
				MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y-origVec.Y)*Trig.GetCosProg((12-frame)*0.5f);
				MapEdit.ScrollManager.zoom = origZoom + (destZoom-origZoom)*Trig.GetCosProg((12-frame)*0.5f);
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
		
		internal override bool GetCinemaBars()
		{
			return true;
		}
		
		public override void Update()
		{
			
			float startFrame = frame;
			
			// Time runs at half speed between frames 2 and 2.5, so that stretch takes a full
			// second.
			if ( frame > 2 && frame < 2.5f )
			{
				frame += Game1.frameTime * 0.5f;
			}
			else
			{
				frame += Game1.frameTime;
			}
			
			Game1.map.specialModeMgr.catalog.mode[10].destVec = MapEdit.ScrollManager.scroll;
			Game1.map.specialModeMgr.catalog.mode[10].destZoom = MapEdit.ScrollManager.zoom;
			
			if ( frame > 1 && frame < 3 )
			{
				// Plays the charge sound whenever frame*3 crosses a whole number, about six times
				// between frames 1 and 3.
				if ( (int)(startFrame*3) != (int)(frame*3) )
				{
					sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "zcharge");
				}
			}
			
			switch (Game1.character[CIRCE_IDX].cAnim.animName)
			{
			case "hoverin":
			case "activate":
				// A fixed path tied to frame, with the trajectory cleared each tick. At frame 0
				// she is at (4700, 900, 1550) and at frame 5 at (4200, 900, 800).
				Game1.character[CIRCE_IDX].loc = new Vector3(5000-(frame+3)*100,900,2000-(frame+3)*150);
				Game1.character[CIRCE_IDX].traj = new Vector3();
				Game1.character[CIRCE_IDX].face = 0;
				break;
			}
			
            var parser = new IniParser.FileIniDataParser();
            var data = parser.ReadFile("Revamp_Configuration.ini");
            bool PaxDemoMode = Boolean.Parse(data["Gameplay"]["PaxDemoMode"]);
            
            if ( PaxDemoMode == true )
            {
			if ( frame > 15 )
			{
				Game1.map.transMgr.DoExitTrans();
			}
            }
            else
            {
			if ( frame > 5 && startFrame <= 5 )
			{
				Game1.character[CIRCE_IDX].cAnim.SetAnimation("activate");
			}

			if ( frame > 7 )
			{
				Kill();
			}
            }
			
			base.Update();			
		}
		
		public override int GetCharMove(int ID)
		{
			// The ID is ignored, so every character gets 3 for the first three frames and 0 after
			// that.
			if ( frame < 3 )
			{
				return 3;
			}
			
			return 0;
		}
	}
}
