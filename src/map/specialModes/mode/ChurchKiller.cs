/*
 * Plays a scripted scene as a state machine over `mode` and the seconds counter `frame`. The
 * sequence runs 0 → 2 → 1 → 4. In mode 0 the players hold right to walk the CHAR_MORTIMER slot to
 * X 3950. Mode 2 spawns the scythe and waits for an attack press. Mode 1 plays the strike once
 * StrikeScythe has started `strikeFrame`, then loads church2. Mode 4 spawns three characters and
 * leaves the level. Update advances the state, while UpdateScroll, SetGradients and DrawMarkers
 * read the same fields (mode, frame, strikeFrame, z, freakFrame) to drive the camera, tint and
 * overlays. The PaxDemoMode setting picks the text lines and the ending.
 */
using System;
using System.Text;
using CharlieWin;
using CharlieWin.draw;
using CharlieWin.map;
using CharlieWin.text;
using CharlieWin.particles;
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
	public class ChurchKiller : SpecialMode
	{
		/// <summary>
		/// Indices into Game1.character; slots 0 to 3 below CHAR_MORTIMER are treated as the player
		/// slots by every loop in this class.
		/// </summary>
		private const int CHAR_MORTIMER = 4;
		private const int CHAR_TEPES = 5;
		private const int CHAR_CIRCE = 6;
		private const int CHAR_BAAL = 7;
		private const int CHAR_SCYTHE = 8;
		private const string IDLE = "rageidle";
		private const string RUN = "ragerun";
		private const string RAGE = "rage";
		private const string RAGE2 = "rage2";
		private const string SCYTHE = "scythe";
		
		/// <summary>
		/// Camera-side copy of the CHAR_MORTIMER slot's Z that eases toward it in Update, so height
		/// changes pan and zoom the camera smoothly.
		/// </summary>
		private float z;
		/// <summary>
		/// Zero means no strike. StrikeScythe sets it to 1, then mode 1 grows it and loops it
		/// between 2 and 3 minus a shrinking margin; values above 1 and 2 shake the camera.
		/// </summary>
		private float strikeFrame;
		/// <summary>
		/// Flash timer set to 1 on story beats; it decays in real time and drives slow motion plus
		/// the bright burst in SetGradients.
		/// </summary>
		private float freakFrame;
		
		/// <summary>
		/// Lines drawn by DrawMarkers. Demo mode holds four entries and the normal game holds
		/// three, and every index drawn stays within both.
		/// </summary>
		private StringBuilder[] text;
		
		public override void Init()
		{
            var parser = new IniParser.FileIniDataParser();
            var data = parser.ReadFile("Revamp_Configuration.ini");
            // Boolean.Parse accepts only "true" or "false" text (case-insensitive) and throws
            // otherwise, so the ini value must be one of those.
            bool PaxDemoMode = Boolean.Parse(data["Gameplay"]["PaxDemoMode"]);
            
            if ( PaxDemoMode == true )
            {
            
			text = new StringBuilder[]{
				new StringBuilder("Thanks for playing!"),
				new StringBuilder("Punk rock apocalypse"),
				new StringBuilder("comes soon to XBLA."),
				new StringBuilder("#BringBackCharlieMurder 2024"),
			};
			
            }
            else
            {
			text = new StringBuilder[]{
				new StringBuilder(CharlieText.churchline1),
				new StringBuilder(CharlieText.churchline2),
				new StringBuilder(CharlieText.churchline3),
			};
            }
            

			mode = 0;
			
			z=0;
			frame = 0;
			strikeFrame=0;
			
			// Spawns the walker in the CHAR_MORTIMER slot at X 800. Mode 0 moves it right until
			// the clamp at 3950.
			Game1.character[CHAR_MORTIMER].Init(new Vector3(800,950,0), -1, "aptpaul", character.Character.Team.GoodGuys);
			Game1.character[CHAR_MORTIMER].face = 1;
			
			// Parks each existing player slot at Y 2000 in a mid-jump pose; Update repeats this
			// every frame so players stay out of the scene.
			for ( int ii = 0; ii < CHAR_MORTIMER; ii++ )
			{
				if ( Game1.character[ii].exists )
				{
					Game1.character[ii].loc.Y = 2000;
					Game1.character[ii].cAnim.SetAnimation("jmid");
				}
			}
			
			freakFrame = 0;
			
			// Starts thunder and switches the music before base.Init.
			Game1.Map().weatherMgr.thunderMgr.Activate();
			sfx.Music.SetMusic(26);
			
			base.Init();
		}
		
		public override bool CanShowInv(int ID)
		{
			return false;
		}
		
		internal override void UpdateScroll()
		{
			MapEdit.ScrollManager.scroll.Y = Game1.character[CHAR_MORTIMER].loc.Y-100;
			// Zoom falls as z and the camera X grow. For example, z 160 and scroll.X 2000 give -11
			// - 2 - 2 = -15. scroll.X itself is not set here.
			MapEdit.ScrollManager.zoom = -11-z/80;
			MapEdit.ScrollManager.zoom -= MapEdit.ScrollManager.scroll.X/1000;
			MapEdit.ScrollManager.scroll.Y -= MapEdit.ScrollManager.scroll.X/20;
			
			MapEdit.ScrollManager.scroll.Y -= z*2;
			
			// The two shake ranges add together, so once strikeFrame is past 2 both the small and
			// the large jitter apply.
			if ( strikeFrame > 1 )
			{
				MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1,1,-1,1);
			}
			if ( strikeFrame > 2 )
			{
				MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-10,10,-10,10);
			}
			
			// After three seconds of mode 4 the camera slides down 17 units and zooms in 0.45 per
			// second. At frame 5 that is +34 on Y and +0.9 on zoom.
			if ( mode == 4 && frame > 3 )
			{
				MapEdit.ScrollManager.scroll.Y += (frame-3)*17;
				MapEdit.ScrollManager.zoom += (frame-3)*0.45f;
			}
		}
		
		internal override bool GetHideHUD()
		{
			return true;
		}
		
		public override void Update()
		{
			for ( int ii = 0; ii < CHAR_MORTIMER; ii++ )
			{
				if ( Game1.character[ii].exists )
				{
					Game1.character[ii].loc.Y = 2000;
					Game1.character[ii].loc.X = Game1.character[CHAR_MORTIMER].loc.X + Rand.GetRandomFloat(-10,10);
					Game1.character[ii].cAnim.SetAnimation("jmid");
				}
			}
			
			if ( z < Game1.character[CHAR_MORTIMER].loc.Z )
			{
				// Exponential approach with a clamp so z never overshoots. From z 0 toward 100 at
				// a 1/60 frame, one step adds about 1.67.
				z += ( Game1.character[CHAR_MORTIMER].loc.Z - z ) * Game1.frameTime;
				if ( z > Game1.character[CHAR_MORTIMER].loc.Z )
				{
					z = Game1.character[CHAR_MORTIMER].loc.Z;
				}
			}
			
			if ( z > Game1.character[CHAR_MORTIMER].loc.Z )
			{
				z += ( Game1.character[CHAR_MORTIMER].loc.Z - z ) * Game1.frameTime;
				if ( z < Game1.character[CHAR_MORTIMER].loc.Z )
				{
					z = Game1.character[CHAR_MORTIMER].loc.Z;
				}
			}
			
			// Snapshot of frame before this tick's advance. Each `startFrame < t && frame >= t`
			// test then fires its one-shot event exactly once as frame crosses t.
			float startFrame = frame;
			
			if ( freakFrame > 0 )
			{
				Game1.slowTime = 1;
				// Uses realTime rather than frameTime, so the one-second timer takes two real
				// seconds whatever slowTime does.
				freakFrame -= Game1.realTime * 0.5f;
			}
			else
			{
				Game1.slowTime = 0;
			}
			
			switch (mode)
			{
			
			case 0:
				
				frame += Game1.frameTime;
				
				
				if ( startFrame < 1 && frame >= 1 )
				{
					sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "oldjail");
				}
				
				if ( startFrame < 2 && frame >= 2 )
				{
					sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "oldjail");
				}
				

				// Any single existing player holding right is enough to move the walker.
				bool run = false;

				Game1.character[CHAR_MORTIMER].face = 1;
				
				for ( int ii = 0; ii < CHAR_MORTIMER; ii++ )
				{
					if ( Game1.character[ii].exists && Game1.character[ii].charKeys.keyRight )
					{
						run = true;
					}
				}
				
				float startX = Game1.character[CHAR_MORTIMER].loc.X;
				
				if ( run == true )
				{
					Game1.character[CHAR_MORTIMER].cAnim.SetAnimation(RUN);
					Game1.character[CHAR_MORTIMER].loc.X += Game1.frameTime * 180;
					// While running, the walker is pinned to Y 950 and its Z is snapped to the
					// ground under it.
					Game1.character[CHAR_MORTIMER].loc.Y = 950;
					Game1.character[CHAR_MORTIMER].loc.Z = Game1.Map().GetGround(Game1.character[CHAR_MORTIMER].loc);
					
					// Step-up: if the ground 64 units ahead is higher, the walker hops 32 units
					// forward and re-grounds, so small ledges do not stall it.
					if ( Game1.Map().GetGround(Game1.character[CHAR_MORTIMER].loc + new Vector3(64,0,0)) > Game1.character[CHAR_MORTIMER].loc.Z )
					{
						Game1.character[CHAR_MORTIMER].loc.X += 32;
						Game1.character[CHAR_MORTIMER].loc.Z = Game1.Map().GetGround(Game1.character[CHAR_MORTIMER].loc);
					}
					
					float endX = Game1.character[CHAR_MORTIMER].loc.X;
					
					// Crossing checks compare the X before and after this frame's move, so each
					// beat at X 2000 and X 3000 fires once even though the move is not a whole
					// number of units.
					if ( startX < 2000 && endX >= 2000 )
					{
						sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "churchcome");
						sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
						freakFrame = 1;
					}
					
					if ( startX < 3000 && endX >= 3000 )
					{
						sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "churchkill");
						sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
						freakFrame = 1;
					}
				}
				else
				{
					Game1.character[CHAR_MORTIMER].cAnim.SetAnimation(IDLE);
				}
				
				// The end of the walk clamps at 3950 and jumps straight to mode 2, restarting the
				// clock.
				if ( Game1.character[CHAR_MORTIMER].loc.X > 3950 )
				{
					Game1.character[CHAR_MORTIMER].loc.X = 3950;
					Game1.character[CHAR_MORTIMER].cAnim.SetAnimation(RAGE);
					mode = 2;
					frame = 0;
				}
				break;
			case 2:
				
				frame += Game1.frameTime;
				
				if ( frame > 3 && startFrame <= 3 )
				{
					// At three seconds into mode 2 the scythe appears in slot CHAR_SCYTHE at X
					// 3800, facing right.
					Game1.character[CHAR_SCYTHE].Init(new Vector3(3800,940,0), -1, "aptpaul", character.Character.Team.GoodGuys);
					Game1.character[CHAR_SCYTHE].face = 1;
					Game1.character[CHAR_SCYTHE].cAnim.SetAnimation(SCYTHE);
				}
				
				if ( frame > 4 && startFrame <= 4 )
				{
					sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "churchtakeme");
					sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
					freakFrame = 1;
				}
				
				// PlaySpre(4) is called every frame from three seconds on, for as long as mode 2
				// lasts.
				if ( frame > 3 )
				{
					sfx.Sound.PlaySpre(4);
				}
				
				// Attack input is ignored for the first five seconds; the on-screen prompt in
				// DrawMarkers only shows after ten.
				if ( frame > 5 )
				{
					
					bool attack = false;
					
					for ( int ii = 0; ii < CHAR_MORTIMER; ii++ )
					{
						if ( Game1.character[ii].exists && Game1.character[ii].charKeys.keyAttack )
						{
							attack = true;
						}
					}
					
					if ( attack == true )
					{
						Game1.character[CHAR_MORTIMER].cAnim.SetAnimation(RAGE2);
						mode = 1;
						frame = 0;
					}
				}
				break;
			case 1:
				frame += Game1.frameTime;
				
				// Until StrikeScythe sets strikeFrame, mode 1 only advances frame and nothing else
				// happens.
				if ( strikeFrame > 0 )
				{
					float startStrikeFrame = strikeFrame;
					
					strikeFrame += Game1.frameTime;
					
					// The loop window narrows as frame grows. At frame 4, sAdd is 0.4, so
					// strikeFrame wraps from 2.6 back to 2. From frame 8 on the margin caps at 0.8
					// and the loop spans 2 to 2.2.
					float sAdd = frame * 0.1f;
					if ( sAdd > 0.8f )
					{
						sAdd = 0.8f;
					}
					
					if ( strikeFrame > 3-sAdd )
					{
						strikeFrame = 2;
					}
					
					if ( strikeFrame >= 2 )
					{
						sfx.Sound.PlaySpre(15);
					}
					
					Vector3 strikePos = new Vector3(4300,980,760);
					
					// Emits one burst each time strikeFrame*60 crosses a whole number while past
					// 2, which is about 60 bursts per second of strike time.
					if ( (int)(strikeFrame*60) != (int)(startStrikeFrame*60) && strikeFrame > 2 )
					{
						Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY,strikePos,Rand.GetRandomVec3(-2000,-50,-50,50,-10,400),Rand.GetRandomFloat(1,4),0,-1,-1);
						Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT,strikePos,Rand.GetRandomVec3(-2000,-50,-50,50,-10,400),Rand.GetRandomFloat(1,4),0,-1,-1);
						Game1.pMan.AddParticle(ParticleCatalog.BRAIN_BLOOD,strikePos,Rand.GetRandomVec3(-4000,-50,-50,50,-10,400),Rand.GetRandomFloat(1,4),0,-1,-1);
					}
					
					// At frame 9 the red overlay in DrawMarkers reaches full alpha, since
					// (9-5)*0.25 = 1. At that point the slot is re-created as "mortimer", church2
					// is loaded and the mode moves to 4.
					if ( frame > 9 )
					{
						Game1.character[CHAR_MORTIMER].Init(new Vector3(3950,950,0), -1, "mortimer", character.Character.Team.GoodGuys);
						Game1.character[CHAR_MORTIMER].charAI.aiDef = 0;
						Game1.map.Read("map/data/church2.zax");
						Game1.map.specialModeMgr.mode = 40;
						mode = 4;
						frame = 0;
						strikeFrame = 0;
						
						sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "churchdestroy");
						sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
						Game1.player.SetFlags("church");
					}
				}
				break;
				
			case 4:
				
				
				frame += Game1.frameTime;
				
				// For the first three seconds the walker idles facing right. It then faces the
				// other way and runs left at 300 units per second until it is clamped at X 3728.
				if ( frame < 3 )
				{
					Game1.character[CHAR_MORTIMER].face = 1;
					Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("idle");
				}
				else
				{
					
					Game1.character[CHAR_MORTIMER].face = 0;
					
					if ( Game1.character[CHAR_MORTIMER].loc.X > 3728 )
					{
						Game1.character[CHAR_MORTIMER].loc.X -= Game1.frameTime * 300;
						Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("run");
						Game1.character[CHAR_MORTIMER].charKeys.keyLeft = true;
						
						if ( Game1.character[CHAR_MORTIMER].loc.X <= 3728 )
						{
							Game1.character[CHAR_MORTIMER].loc.X = 3728;
							Game1.character[CHAR_MORTIMER].cAnim.SetAnimation("idle");
						}
					}
				}
				
				if ( startFrame < 3 && frame >= 3 )
				{
					sfx.Music.SetMusic(2);
				}
				
				// The next three characters spawn one second apart, at frames 5, 6 and 7, each
				// facing the same way as the walker.
				if ( startFrame < 5 && frame >= 5 )
				{
					Game1.character[CHAR_CIRCE].Init(new Vector3(3408,708,0), -1, "circe", character.Character.Team.GoodGuys);
					Game1.character[CHAR_CIRCE].face = 0;
					Game1.character[CHAR_CIRCE].charAI.aiDef = 0;
					Game1.character[CHAR_CIRCE].cAnim.SetAnimation("church");
				}
				
				if ( startFrame < 6 && frame >= 6 )
				{
					Game1.character[CHAR_TEPES].Init(new Vector3(4093,1127,0), -1, "tepes", character.Character.Team.GoodGuys);
					Game1.character[CHAR_TEPES].face = 0;
					Game1.character[CHAR_TEPES].charAI.aiDef = 0;
					Game1.character[CHAR_TEPES].cAnim.SetAnimation("church");
				}

				if ( startFrame < 7 && frame >= 7 )
				{
					Game1.character[CHAR_BAAL].Init(new Vector3(4006,765,0), -1, "baal", character.Character.Team.GoodGuys);
					Game1.character[CHAR_BAAL].face = 0;
					Game1.character[CHAR_BAAL].charAI.aiDef = 0;
					Game1.character[CHAR_BAAL].cAnim.SetAnimation("church");
				}
				
				// After 25 seconds demo mode runs the exit transition. The normal game kills this
				// mode and loads the next level.
				if ( frame > 25 )
				{
	            
                   var parser = new IniParser.FileIniDataParser();
                   var data = parser.ReadFile("Revamp_Configuration.ini");
                   bool PaxDemoMode = Boolean.Parse(data["Gameplay"]["PaxDemoMode"]);
                   if ( PaxDemoMode == true )
                   {
						Game1.map.transMgr.DoExitTrans();
                   }
                   else 
                   {
						Kill();
						NextLevelTrans();
                   }
				}
				

				break;
			}
			base.Update();
		}
		
		/// <summary>
		/// Clears the game, loads the groceryfront0 map and re-inits the player, then starts
		/// transition 4 from frame 0.
		/// </summary>
		public void NextLevelTrans()
		{
			Game1.Clear();

			Game1.map.Read("map/data/groceryfront0.zax");
			Game1.player.LeftMapInit();

			Game1.map.transMgr.trans = 4;
			Game1.map.transMgr.transFrame = 0;

		}
		
		internal override void SetGradients(MapEdit.map.MapFX mapFx)
		{
			
			// The burst is reset to its 0.1 base on every call before the cases below widen it.
			FXDraw.SetBurst(new Vector2(0.5f,0.5f),0.1f);
			
			if ( mode == 1 && strikeFrame >= 1 && frame > 5 )
			{
				float f = frame-5;
				f *= 0.1f;
				FXDraw.SetBurst(new Vector2(0.5f,0.5f),0.1f + f);
			}
			
			// Drains green and blue 0.45 per second after two seconds of strike. At frame 4 that
			// is 0.9 off each channel, with red burn +0.09.
			if ( strikeFrame >= 2 && frame >= 2 )
			{
				float f = frame-2;
				f *= 0.45f;
				
				mapFx.tG -= f;
				mapFx.tB -= f;
				mapFx.bG -= f;
				mapFx.bB -= f;
				mapFx.burnR += f*0.1f;
			}
			
			if ( freakFrame > 0 )
			{
				// Triangle pulse: as freakFrame falls from 1 to 0.5, b rises from 0 to 0.5, then
				// it falls back to 0. At the peak the burst is 0.55 and the saturation is clamped
				// so it never goes below 0.
				float b = freakFrame > 0.5f ? (1-freakFrame) : (freakFrame);
				
				FXDraw.SetBurst(new Vector2(0.5f,0.5f) + Rand.GetRandomVec2(-1,1,-1,1) * b * 0.3f, 0.1f + b*0.9f);
				mapFx.burnR += b;
				mapFx.burnG += b;
				mapFx.burnB += b;
				mapFx.sat -= b;
				if ( mapFx.sat < 0 )
				{
					mapFx.sat = 0;
				}
				
			}
			
		}
		
		internal override bool CanJoin()
		{
			return false;
		}
		
		public override void DrawMarkers()
		{
			
			// The attack button prompt is drawn only in mode 2 after ten seconds, and never on a
			// netplay client.
			if ( mode == 2 && frame > 10 && !netplay.NetSession.IsClient() )
			{
				melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, new Vector2(MapEdit.ScrollManager.screenSize.X/2,MapEdit.ScrollManager.screenSize.Y-100), Color.White, 0.0f, new Vector2(64,64), 0.7f,0, 1);
			}
			
			if ( mode == 0 )
			{
	            
                   var parser = new IniParser.FileIniDataParser();
                   var data = parser.ReadFile("Revamp_Configuration.ini");
                   bool PaxDemoMode = Boolean.Parse(data["Gameplay"]["PaxDemoMode"]);
                   if ( PaxDemoMode == true )
                   {}
				else
				{
				// Normal-game text only. Line one fades in over 0.1 s from frame 1 and line two
				// from frame 2; at frame 1.05 the alpha is 0.5. Both fade out from 7.9 to 8.
				if ( frame > 1 && frame < 8 )
				{
					Color col = new Color(1,1,1,1);
					
					if ( frame < 1.1f )
					{
						col = new Color(1,1,1,(frame-1)*10);
					}
					if ( frame > 7.9f )
					{
						col = new Color(1,1,1,(8-frame)*10);
					}
					CharlieWin.text.Text.DrawText(text[0],MapEdit.ScrollManager.screenSize/2 + new Vector2(0,200),col,1f,1);
				}
				
				if ( frame > 2 && frame < 8 )
				{
					Color col = new Color(1,1,1,1);
					
					if ( frame < 2.1f )
					{
						col = new Color(1,1,1,(frame-2)*10);
					}
					if ( frame > 7.9f )
					{
						col = new Color(1,1,1,(8-frame)*10);
					}
					CharlieWin.text.Text.DrawText(text[1],MapEdit.ScrollManager.screenSize/2 + new Vector2(0,240),col,1f,1);
				}
				}
				
				// The white full-screen cover fades from 1 to 0 over mode 0's first four seconds.
				if ( frame < 4 )
				{
					SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(1,1,1,(4-frame)/4.0f));
				}
			}
			
			if ( mode == 1 )
			{
				if ( strikeFrame >= 1 && frame > 5 )
				{
					float and = (frame-5)*0.25f;
					SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(1,0,0,and));
				}
			}
			
			if ( mode == 4 )
			{
				// The red cover left by the strike fades out over mode 4's first four seconds.
				if ( frame < 4 )
				{
					SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(1,0,0,(4-frame)/4.0f));
				}
				
				if ( frame > 10 )
				{
					// Alpha is (frame-15)/4, so it stays at or below zero until frame 15 and
					// reaches full white at 19.
					SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(1,1,1,(frame-15)/4.0f));
				}
				
                
                   var parser = new IniParser.FileIniDataParser();
                   var data = parser.ReadFile("Revamp_Configuration.ini");
                   bool PaxDemoMode = Boolean.Parse(data["Gameplay"]["PaxDemoMode"]);
                   
                   if ( PaxDemoMode == true )
                   {
                   
				// Demo lines start at 15, 16 and 16.5 and each fades in over one second. All three
				// fade out together from 24 to 25, under a black cover that ramps from frame 23 to
				// full at 25.
				if ( frame > 15 )
				{
					float and = 1;
					if ( frame < 16 )
					{
						and = 1 * (frame-15);
					}
					if ( frame > 24 )
					{
						and = 1 * (25-frame);
					}
					
					CharlieWin.text.Text.DrawText(text[0],MapEdit.ScrollManager.screenSize/2 + new Vector2(0,-80),new Color(0,0,0,and),1f,1);
				}
				
				if ( frame > 16 )
				{
					float and = 1;
					if ( frame < 17 )
					{
						and = 1 * (frame-16);
					}
					if ( frame > 24 )
					{
						and = 1 * (25-frame);
					}
					
					CharlieWin.text.Text.DrawText(text[1],MapEdit.ScrollManager.screenSize/2 + new Vector2(0,100) + new Vector2(0,-80),new Color(0,0,0,and),1f,1);
				}
				
				if ( frame > 16.5f )
				{
					float and = 1;
					if ( frame < 17.5f )
					{
						and = 1 * (frame-16.5f);
					}
					if ( frame > 24 )
					{
						and = 1 * (25-frame);
					}
					
					CharlieWin.text.Text.DrawText(text[2],MapEdit.ScrollManager.screenSize/2 + new Vector2(0,140) + new Vector2(0,-80),new Color(0,0,0,and),1f,1);
				}
				
				if ( frame > 23 )
				{
					SpriteTools.sprite.Draw(Game1.nullTex,new Rectangle(0,0,(int)MapEdit.ScrollManager.screenSize.X,(int)MapEdit.ScrollManager.screenSize.Y),new Color(0,0,0,(frame-23)/2.0f));
				}
                   }
                   else
                   {
				if ( frame > 15 )
				{
					float and = 1;
					if ( frame < 16 )
					{
						and = 1 * (frame-15);
					}
					if ( frame > 24 )
					{
						and = 1 * (25-frame);
					}
					
					// The normal game shows only the third line, centred, with the same 15-to-25
					// fade.
					CharlieWin.text.Text.DrawText(text[2],MapEdit.ScrollManager.screenSize/2,new Color(0,0,0,and),1f,1);
				}
			    }
                   
			}
			
		}
		
		/// <summary>
		/// Hides the scythe slot so it no longer appears once it is taken.
		/// </summary>
		internal void GrabScythe()
		{
			Game1.character[CHAR_SCYTHE].exists = false;
			sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
		}
		
		/// <summary>
		/// Starts the mode 1 strike: strikeFrame goes to 1 and frame restarts at 0, which all the
		/// frame-based timings in mode 1 and the overlays then count from.
		/// </summary>
		internal void StrikeScythe()
		{
			sfx.Sound.PlaySpre(20);
			sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
			strikeFrame = 1;
			frame = 0;
		}
	}
}
