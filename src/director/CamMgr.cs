/*
 * Runs the game camera once per frame. Update sums heroes, nearby special smashables and bosses
 * into a goal scroll with a count, averages it, and widens the zoom with their spread. It then
 * applies overrides in a fixed order: execution lock, mode pushes, camSpecial curves, video mode,
 * excite cam and the special-mode hook. After that it eases ScrollManager toward the goal, adds
 * quake and clamps to the map edges. The same pass drives the doll "freak" state machine through
 * UpdateDolls and KillDoll, and the fxBrite fades.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.map.specialModes.mode;
using CharlieWin.draw;

namespace CharlieWin.director
{
	public class CamMgr
	{
		/// <summary>
		/// freakMode states; each FLICK state lasts one UpdateDolls call and only switches sound
		/// and timer.
		/// </summary>
		public const int FREAK_OFF = 0;
		public const int FREAK_FLICK_ON = 1;
		public const int FREAK_ON = 2;
		public const int FREAK_FLICK_OFF = 3;
		
		private const int TOTAL_BRITES = 8;
		
		/// <summary>
		/// Indices into fxBrite.
		/// </summary>
		public const int BRITE = 0;
		public const int FIRE = 1;
		public const int DARK_FIRE = 2;
		public const int COMET = 3;
		public const int METEOR = 4;
		public const int PHANTOM = 5;
		public const int ZAP = 6;
		public const int ICE = 7;
		
		public struct FXBrite
		{
			/// <summary>
			/// Time left in the lit phase; Set makes it 0.5.
			/// </summary>
			float frame;
			float brite;
			/// <summary>
			/// While lit, brightness rises at 10 per unit time to 1, reaching full in 0.1. After
			/// that it fades at 1 per unit time, so a full fade takes 1.
			/// </summary>
			public void Update()
			{
				if(frame > 0)
				{
					frame -= Game1.frameTime;
					if(brite < 1)
					{
						brite += Game1.frameTime * 10.0f;
						if(brite > 1)
							brite = 1;
					}
				}else
				{
					if(brite > 0)
					{
						brite -= Game1.frameTime;
						if(brite < 0)
							brite = 0;
					}
				}
			}
			public void Set()
			{
				frame = 0.5f;
			}
			public float GetBrite()
			{
				return brite;
			}
		}
		/// <summary>
		/// Faded each frame by Update; other code calls Set and reads GetBrite.
		/// </summary>
		public FXBrite[] fxBrite = new FXBrite[TOTAL_BRITES];
		
		/// <summary>
		/// Smoothed hero speed used for single-hero zoom-out; kept between frames.
		/// </summary>
		private float avgSpeed = 0.0f;
		private float freakFrame = 0.0f;
		private float freakAudioFrame = 0.0f;
		public int freakMode = 0;
		
		/// <summary>
		/// Last frame's succeedDolls, used to detect when dolls appear or vanish.
		/// </summary>
		private bool pDolls = false;
		
		
			/// <summary>
			/// Counts down in Update; DrawStares reads it.
			/// </summary>
			public float staresFrame = 0;
		public bool monsters;
		public void DrawStares()
		{
			// Above 0.15 the whole screen is covered in white. Below that the stares texture is
			// drawn oversized at a random offset each call, so it jitters. Its alpha stays at 1
			// above 0.05 and is staresFrame * 20 below, so 0.025 gives 0.5.
			if(staresFrame > 0.15f)
				SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0,0,(int)(MapEdit.ScrollManager.screenSize.X),(int)(MapEdit.ScrollManager.screenSize.Y)),Color.White);
			else
				SpriteTools.sprite.Draw(Game1.staresTex, new Rectangle(-Rand.GetRandomInt(0,20),-Rand.GetRandomInt(0,20),(int)MapEdit.ScrollManager.screenSize.X + Rand.GetRandomInt(20,40),(int)MapEdit.ScrollManager.screenSize.Y + Rand.GetRandomInt(20,40)),
					new Color(1,1,1,staresFrame > 0.05f ? 1.0f : staresFrame * 20));
		}
		
		internal void Update()
		{
			// Previous scroll, used at the end for motion blur direction.
			Vector2 pscroll = MapEdit.ScrollManager.scroll;
			Vector2 goalScroll = new Vector2();
			
			//start us off at the first hero
			Vector2 charMin = new Vector2();
			Vector2 charMax = new Vector2();
			bool firstHero = true;
			float camSpeed = 2.0f;
			// Zoom is negative; more negative means farther out, and later limits cap how far out.
			float goalZoom = -12;
			
			if(staresFrame > 0)
			{
				staresFrame -= Game1.frameTime;
			}
			
		       // succeedDolls: any doll on screen this frame. fcknLck: the defIdx 84 boss is
		       // framed, which allows deeper zoom-out.
		       bool succeedDolls = false;
		       bool fcknLck = false;
			
			for(int k=0;k<fxBrite.Length;k++)
			{
				fxBrite[k].Update();
			}
			
			if(Game1.map.specialModeMgr.IsHighway())
			{
				goalZoom = -12;
			}
			
			if(Game1.map.specialModeMgr.IsCarts())
				goalZoom = -13;
			
			if(Game1.map.specialModeMgr.IsSkate())
			{
				goalZoom = -13;
				camSpeed = 5; //a snap
			}
			
			int cnt = 0;
			int start = 0;
			
			// These modes follow characters 4 to 7 instead of the four heroes.
			if(Game1.map.specialModeMgr.IsFunleashed())
			{
				start = 4;
			}
			
			if(Game1.map.specialModeMgr.IsPlusFourCharFocus())
				start = 4;
			
			float headRoom = 240;
			for(int k=start;k<start+4;k++)
			{
				// Dead characters are dropped only when at least two heroes exist, so a lone dead
				// hero is still followed.
				if(!Game1.character[k].exists || (Game1.character[k].hp < 0 && Game1.player.heroCount >= 2))
					continue;
				
				// goalScroll is a sum here and is divided by cnt later; each entry sits headRoom
				// above the character, minus its height Z.
				goalScroll += new Vector2(Game1.character[k].loc.X,Game1.character[k].loc.Y-headRoom-Game1.character[k].loc.Z);
				
				if(firstHero)
				{
					firstHero = false;
					
					charMin.X = Game1.character[k].loc.X;
					charMin.Y = Game1.character[k].loc.Y-headRoom;
					
					charMax.X = Game1.character[k].loc.X;
					charMax.Y = Game1.character[k].loc.Y;
					
					if(k < 4)
					{
						Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[k]);
						if(player != null)
						{
							// Shopping lifts the view by up to 200 per player, scaled by
							// ShoppingVal.
							charMin.Y -= (200 * player.ShoppingVal());
							goalScroll.Y -= (200 * player.ShoppingVal());
						}
					}
				}else
				{
					float chary = Game1.character[k].loc.Y;
					if(k < 4)
					{
						Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[k]);
						if(player != null)
						{
							charMin.Y -= (200 * player.ShoppingVal());
							goalScroll.Y -= (200 * player.ShoppingVal());
						}
					}
					if(Game1.character[k].loc.X < charMin.X)
						charMin.X = Game1.character[k].loc.X;
					
					if(chary-headRoom < charMin.Y)
						charMin.Y = (chary-headRoom);
					
					if(Game1.character[k].loc.X > charMax.X)
						charMax.X = Game1.character[k].loc.X;
					
					if(Game1.character[k].loc.Y > charMax.Y)
						charMax.Y = Game1.character[k].loc.Y;
				}
				
				cnt++;
			}
			
			// With no one to follow, the current scroll becomes the goal with count 1, so the
			// camera holds still.
			if(firstHero)
			{
				cnt = 1;
				goalScroll = MapEdit.ScrollManager.scroll;
			}
			
			//=============================================================
			//bosses in frame
			//=============================================================
			
			int exeCharLock = -1;
			monsters = false;
			
			// Average of the heroes only, used as the centre of the 1000-unit window for
			// smashables.
			Vector2 average = goalScroll / cnt;
			for(int k=0;k<Game1.sMan.smashable.Length;k++)
			{
				if(!(Game1.sMan.smashable[k].exists && Game1.sMan.smashable[k].loc.X > average.X - 1000 && Game1.sMan.smashable[k].loc.X < average.X + 1000))
					continue;
			
				int classIdx = Game1.sMan.catalog.smash[Game1.sMan.smashable[k].def].liftable;
				// Only class 7 smashables to the right of the current scroll join the framing,
				// with 200 of headroom.
				if(classIdx == 7)
				{
					if(Game1.sMan.smashable[k].loc.X > MapEdit.ScrollManager.scroll.X)
					{
						goalScroll += new Vector2(Game1.sMan.smashable[k].loc.X,Game1.sMan.smashable[k].loc.Y - 200 - Game1.sMan.smashable[k].loc.Z);
						if(Game1.sMan.smashable[k].loc.X < charMin.X)
							charMin.X = Game1.sMan.smashable[k].loc.X;
						
						if(Game1.sMan.smashable[k].loc.Y-200 < charMin.Y)
							charMin.Y = (Game1.sMan.smashable[k].loc.Y-200);
						
						if(Game1.sMan.smashable[k].loc.X > charMax.X)
							charMax.X = Game1.sMan.smashable[k].loc.X;
						
						if(Game1.sMan.smashable[k].loc.Y > charMax.Y)
							charMax.Y = Game1.sMan.smashable[k].loc.Y;
						
						cnt++;
					}
				}
			}
			
			// Mode 4 skips the whole enemy pass, so it has no boss framing, no monsters flag and
			// no doll detection.
			if(Game1.map.specialModeMgr.mode != 4)
			{
				for(int k=4;k<Game1.character.Length;k++)
				{
					if(!Game1.character[k].exists)
						continue;
					
					if(!monsters)
					{
						// Set when any existing non-hero is not on the GoodGuys team.
						if(Game1.character[k].team != Character.Team.GoodGuys)
						{
							monsters = true;
						}
					}
					
					// Qualifies living bosses and minibosses that are not escaping, creature 10
					// even at negative hp, and defIdx 31 always.
					if(((Game1.character[k].boss || 
					   Game1.character[k].miniboss) && 
					   (Game1.character[k].creature == 10 || 
					   Game1.character[k].hp >= 0) &&
					   Game1.character[k].defeatedEscapingMode != 2) || Game1.character[k].defIdx == 31)
					{
						if(Game1.character[k].cAnim.canStompled && Game1.character[k].executed > -1)
						{
							// If several qualify, the last one found sets the execution lock.
							exeCharLock = k;
						}
						
						// A boss adds to the goal only after it has been marked in frame, which
						// happens in a later frame than its first sighting.
						if(Game1.character[k].bossInFrame)
						{
							goalScroll += new Vector2(Game1.character[k].loc.X,Game1.character[k].loc.Y-300-Game1.character[k].loc.Z);
							if(Game1.character[k].loc.X < charMin.X)
								charMin.X = Game1.character[k].loc.X;
							
							if(Game1.character[k].loc.Y-300 < charMin.Y)
								charMin.Y = (Game1.character[k].loc.Y-300);
							
							if(Game1.character[k].loc.X > charMax.X)
								charMax.X = Game1.character[k].loc.X;
							
							if(Game1.character[k].loc.Y > charMax.Y)
								charMax.Y = Game1.character[k].loc.Y;
							
							if(Game1.character[k].creature == MonsterEdit.monsters.MonsterDef.CREATURE_THREE)
							{
								goalScroll.Y -= 300;
							}
							
							cnt++;
							
							// The defIdx 84 boss pulls the goal up 500 and right 500 and stretches
							// the box up to 1600 above it. This forces a wide zoom that the deeper
							// limit allows.
							if(Game1.character[k].defIdx == 84)
							{
								if(Game1.character[k].loc.Y-1600 < charMin.Y)
								{
									charMin.Y = (Game1.character[k].loc.Y-1600);
								}
				
								goalScroll.Y -= 500;
								goalScroll.X += 500;
								if(Game1.character[k].cAnim.animName == "strong")
									goalScroll.Y -= 300;
								
								fcknLck = true;
							}
						}else
						{
							if(Game1.character[k].defIdx == 31 || Game1.character[k].defIdx == 84)
							{
								Game1.character[k].bossInFrame = true;
							}else
							{
								// Other bosses are marked once their screen X is more than 100
								// pixels inside either edge.
								Vector2 dis = MapEdit.ScrollManager.GetScreenLoc(Game1.character[k].loc,0);
								if(dis.X > 100 && dis.X < MapEdit.ScrollManager.screenSize.X - 100)
									Game1.character[k].bossInFrame = true;
							}
						}
					}
					
					if(Game1.character[k].doll)
						succeedDolls = true;
				}
			}
			
			if(Game1.map.specialModeMgr.GetForcedDolls())
				succeedDolls = true;
			
			if(Game1.map.specialModeMgr.GetForcedNoDolls())
				succeedDolls = false;
			
			if(succeedDolls)
			{
				//STARES ON
				//force stares, or frenzy, or unforced stares
				if(!pDolls)
				{
					freakAudioFrame = 0;
					freakMode = FREAK_OFF;
					sfx.Sound.SetFreak(false);
				}
				UpdateDolls();
			}else
			{
				//STARES OFF
				//force stares off, or frenzy, or unforced stares
				if(pDolls)
				{
					sfx.Sound.SetFreak(false);
				}
				freakAudioFrame = 0;
				freakMode = FREAK_OFF;      
			}
			
			if(cnt > 0)
			{
				// Turns the sum into the mean of everything counted.
				goalScroll /= cnt;
				
				//===================================== funleashed limits!!! ========================
				
				if(Game1.map.specialModeMgr.IsFunleashed() && ((Funleashed)Game1.map.specialModeMgr.catalog.mode[11]).GetReelin())
				{
					if(goalScroll.X < 1900)
						goalScroll.X = 1900;
				}
				
				if(Game1.map.specialModeMgr.IsBrooms())
				{
					goalZoom -= Game1.map.specialModeMgr.GetBroomsElev() * 0.008f;
					if(Game1.map.specialModeMgr.GetBroomDown() && goalZoom > -12)
						goalZoom = -12;
				}else if(Game1.map.specialModeMgr.IsFunleashed())
				{
					goalZoom = -10;
				}else if(Game1.map.specialModeMgr.IsSharkShooter())
				{
					goalZoom = -14;	
				}else if(cnt > 1)
				{
					// Worked case: with a spread of 1000 in X, maxZoomOut is -12 - 600/300 = -14.
					// The X term then subtracts 400/300, giving -15.33, and a Y spread of 500
					// subtracts 100/200, giving -15.83. The -16 limit keeps it, but the later -15
					// clamp applies unless fcknLck is set.
					float xdif = charMax.X - charMin.X;
					float maxZoomOut = -12;
					
					if(xdif > 400)
					{
						maxZoomOut -= (xdif-400)/300;
					}
					
					if(maxZoomOut < -14)
						maxZoomOut = -14;
					

					if(goalZoom > maxZoomOut)
						goalZoom = maxZoomOut;
					
					Vector2 dif = charMax - charMin;
					
					if(dif.X > 600)
					{
						goalZoom -= (dif.X-600)/300;
					}
					
					if(dif.Y > 400)
					{
						goalZoom -= (dif.Y-400)/200;
					}
					
					//================== LIMITS ==================================
					
					if(fcknLck)
					{
						if(goalZoom < -20)
						{
							goalZoom = -20;
						}
					}else
					{
						if(goalZoom < -16)
							goalZoom = -16;
					}
				}else
				{
					// Single target: zoom out with speed instead of spread. avgSpeed moves toward
					// the Manhattan trajectory speed at 100 per unit time, and the zoom drops by
					// avgSpeed/300 for each existing hero. With avgSpeed 600 and one hero, -12
					// becomes -14.
					for(int q=0;q<4;q++)
					{
						if(!Game1.character[q].exists)
							continue;
						
						float playerSpeed = (Game1.character[q].traj.X>0?Game1.character[q].traj.X:-Game1.character[q].traj.X) + 
							(Game1.character[q].traj.Y>0?Game1.character[q].traj.Y:-Game1.character[q].traj.Y);
						if(playerSpeed > avgSpeed)
						{
							avgSpeed += Game1.frameTime * 100;
							if(avgSpeed > playerSpeed)
								avgSpeed = playerSpeed;
						}
						
						if(playerSpeed < avgSpeed)
						{
							avgSpeed -= Game1.frameTime * 100;
							if(avgSpeed < playerSpeed)
								avgSpeed = playerSpeed;
						}
						
						goalZoom -= avgSpeed/300;
						
						if(goalZoom < -16)
							goalZoom = -16;
					}
				}
			}else
			{
				goalScroll = new Vector2(1000,1000);
			}
			
			// The execution lock centres between the executor and its victim. Zoom starts close at
			// -8 and pulls out by 0.3 per point of the victim's executionThresh.
			if(exeCharLock > -1)
			{
				goalScroll.X = (Game1.character[exeCharLock].loc.X + Game1.character[Game1.character[exeCharLock].executed].loc.X)/2;
				goalScroll.Y = Game1.character[exeCharLock].loc.Y - Game1.character[exeCharLock].loc.Z - 50;
				goalZoom = -8 + Game1.character[Game1.character[exeCharLock].executed].executionThresh * 0.3f;
			}

			//==================== cam special ==========
			//ALWAYS LAST IN GOAL SCROLL CALCULATION
			if((Game1.map.specialModeMgr.mode == 18 || Game1.map.specialModeMgr.mode == 25) && goalScroll.X > 2600)
			{
				goalScroll.X += (goalScroll.X-2600)*2;
			}
			//=============================================================
			
			QuakeManager.UpdateQuake();
			// The quake offset is added outside the easing, so it shakes at full strength.
			Vector2 goalQuakeVec = QuakeManager.GetQuakeVec();
			
			if(Game1.map.specialModeMgr.IsBrooms())
				goalQuakeVec.X = 0;
			
			int camSpecial = Game1.map.specialModeMgr.GetCamSpecial();
			
			//queer cams
			switch(camSpecial)
			{
				case 1:
					// Case 1 keeps Y at least 620 and bobs 50 with the map's delta; case 2 bobs
					// 30. Cases 3, 5 and 6 follow a height curve from the mode, which also nudges
					// zoom.
					if(goalScroll.Y < 620)
						goalScroll.Y = 620;
					goalScroll.Y += (float)Math.Sin(Game1.map.Map().delta * 2) * 50;
					break;
				case 2:
					goalScroll.Y += (float)Math.Sin(Game1.map.Map().delta * 2) * 30;
					break;
				case 3:
					goalScroll.Y += CabinMode.GetYFromX();
					goalZoom += CabinMode.GetYFromX() * 0.025f;
					break;
				case 5:
					goalScroll.Y += LiveDevilEntrance.GetYFromX();
					goalZoom += LiveDevilEntrance.GetYFromX() * 0.020f;
					break;
				case 6:
					goalScroll.Y += MallEntrance.GetYFromX();
					goalZoom += MallEntrance.GetYFromX() * 0.020f;
					break;
			}
			
			//=======================================================================
			if(Game1.map.specialModeMgr.mode == 25 && goalScroll.X > 2600)
			{
				// Uses the already pushed X, so 2900 lifts Y by 30.
				goalScroll.Y -= (goalScroll.X-2600)*0.1f;
			}
			
			//======================================================================
			//					VIDEO MODE
			//======================================================================
			if(debug.DebugMgr.vidRecordMode)
			{
				debug.DebugCam.Update();
				switch(debug.DebugCam.vidRecordCam)
				{
					case 1:
						goalZoom = -7;
						goalScroll += debug.DebugCam.offSet;
						goalZoom += debug.DebugCam.zoomOffset;
						break;
					case 2:
						goalZoom = -7;
						// Looks 150 ahead of character 0 along face: face 1 gives +150 and face 0
						// gives -150.
						goalScroll = new Vector2(Game1.character[0].loc.X + (Game1.character[0].face - 0.5f) * 300,Game1.character[0].loc.Y - Game1.character[0].loc.Z - 200);
						goalScroll += debug.DebugCam.offSet;
						goalZoom += debug.DebugCam.zoomOffset;
						break;
					case 3:
						goalZoom += 1;
						goalScroll = new Vector2(Game1.character[0].loc.X + (Game1.character[0].face - 0.5f) * 300,Game1.character[0].loc.Y - Game1.character[0].loc.Z - 200);
						goalScroll += debug.DebugCam.offSet;
						goalZoom += debug.DebugCam.zoomOffset;
						break;
				}
			}
			
			if(debug.DebugCam.exciteCam > 0)
			{
				switch(debug.DebugCam.exciteCam)
				{
					case debug.DebugCam.EXCITE_CAM_KNOCKBACKS:
						// The last airborne character in a hit animation that has a hitter takes
						// the camera at zoom -6.
						for(int k=0;k<Game1.character.Length;k++)
						{
							if(Game1.character[k].exists)
								if(Game1.character[k].state == Character.STATE_AIR)
									switch(Game1.character[k].cAnim.animName)
									{
										case "jhit":
										case "jmid":
										case "jfall":
											if(Game1.character[k].lastHitBy > -1)
											{
												goalScroll = new Vector2(Game1.character[k].loc.X + (Game1.character[k].face - 0.5f) * 300,Game1.character[k].loc.Y - Game1.character[0].loc.Z - 200);
												goalZoom = -6;
											}
											break;
									}
						}
						break;
					case debug.DebugCam.EXCITE_CAM_THROWS:
						for(int k=0;k<Game1.character.Length;k++)
						{
							// Follows anyone grabbed by a hero slot 0 to 3; the last match wins.
							if(Game1.character[k].exists && Game1.character[k].grabbedBy > -1 && Game1.character[k].grabbedBy < 4)
							{
								goalScroll = new Vector2(Game1.character[k].loc.X,Game1.character[k].loc.Y - Game1.character[0].loc.Z - 200);
								goalZoom = -6;
							}
						}
						break;
				}
			}

			
			// The special-mode hook sees the fully built goal, and its result is what the
			// transition and mode managers receive.
			goalScroll = Game1.map.specialModeMgr.GetUpdatedGScroll(goalScroll);

			// Moves camSpeed times the frame time of the gap per frame: 2 normally, 5 in skate.
			MapEdit.ScrollManager.scroll += (goalScroll - MapEdit.ScrollManager.scroll) * camSpeed * Game1.frameTime + goalQuakeVec;
			
			Game1.map.transMgr.UpdateGoalEndScroll(goalScroll);
			Game1.map.specialModeMgr.UpdateGoalEndScroll(goalScroll);
			
			//============================ boundaries ========================
			float xlim = Game1.Map().xSize * 1280;
			float xmin = 0;
			if(Game1.map.xLim > -1)
			{
				xlim = Game1.map.xLim;
			}
			
			if(Game1.map.xMin > -1)
			{
				xmin = Game1.map.xMin;
			}
			
			if(Game1.map.specialModeMgr.IsHighway())
			{
				xlim = 2300;	
			}
			
			if(Game1.map.specialModeMgr.IsBrooms())
			{
				xlim += 100;
			}
			
			//==============
			
			Vector2 lowEnd = MapEdit.ScrollManager.GetScreenLoc(new Vector2(xmin,0-Game1.map.specialModeMgr.GetCeilingHeight()),0);
			Vector2 highEnd = MapEdit.ScrollManager.GetScreenLoc(new Vector2(xlim,Game1.Map().ySize * 1280),0);
			
			// If the map is narrower than the screen, the right edge is treated as one screen past
			// the left, so the two corrections don't pull against each other.
			if(highEnd.X - lowEnd.X < MapEdit.ScrollManager.screenSize.X)
			{
				//prevent backwards scrolling
				highEnd.X = lowEnd.X + MapEdit.ScrollManager.screenSize.X;
			}
			
			// The left or top edge being on screen means we see past it, so scroll pushes right or
			// down by the gap.
			if(lowEnd.X > 0)
			{
				MapEdit.ScrollManager.scroll.X += lowEnd.X/MapEdit.ScrollManager.cannedDepth[0];
			}
			
			if(!Game1.map.specialModeMgr.GetOpenCeiling() && lowEnd.Y > 0)
			{
				MapEdit.ScrollManager.scroll.Y += lowEnd.Y/MapEdit.ScrollManager.cannedDepth[0];
			}
			
			//boss camera lock
			if(Game1.map.specialModeMgr.IsSharkShooter())
			{
				// Here the right edge may stop 200 pixels short of the screen edge.
				float xlim2 = MapEdit.ScrollManager.screenSize.X - 200;
				if(highEnd.X < xlim2)
				{
					MapEdit.ScrollManager.scroll.X -= (xlim2-highEnd.X)/MapEdit.ScrollManager.cannedDepth[0];
				}
			}else
			{
				if(highEnd.X < MapEdit.ScrollManager.screenSize.X)
				{
					MapEdit.ScrollManager.scroll.X -= (MapEdit.ScrollManager.screenSize.X-highEnd.X)/MapEdit.ScrollManager.cannedDepth[0];
				}
			}
			
			if(highEnd.Y < MapEdit.ScrollManager.screenSize.Y)
			{
				MapEdit.ScrollManager.scroll.Y -= (MapEdit.ScrollManager.screenSize.Y-highEnd.Y)/MapEdit.ScrollManager.cannedDepth[0];
			}
			
			if(Game1.map.specialModeMgr.IsBrooms())
			{
				//on the brooms, you can do what you want. i don't want the screen panning!
				if(MapEdit.ScrollManager.scroll.X > 1265)
				{
					MapEdit.ScrollManager.scroll.X = 1265;
				}
				if(goalZoom < -18)
					goalZoom = -18;
			}else
			{
				switch(camSpecial)
				{
					case 4:
					case 5:
					case 6:
						break;
					default:
						// Outside camSpecial 4 to 6 zoom stops at -15, except while the defIdx 84
						// boss is framed, where -20 from above holds.
						if(!fcknLck && goalZoom < -15)
						{
							goalZoom = -15;
						}
						break;
				}
			}
			
			//===========================================
			MapEdit.ScrollManager.zoom += (goalZoom - MapEdit.ScrollManager.zoom) * Game1.frameTime;
			
			Game1.map.specialModeMgr.UpdateScroll();
			Game1.map.transMgr.UpdateScroll();
			
			// Refreshes the canned values that the clamps above read, for the next frame.
			MapEdit.ScrollManager.UpdateCannedValues();
			
			// Stored for the edge checks at the next Update.
			pDolls = succeedDolls;
			
			// Blur follows scroll movement this frame, scaled by 0.01.
			MotionBlur.bgDirection.X = (MapEdit.ScrollManager.scroll.X - pscroll.X) * 0.01f;
			MotionBlur.bgDirection.Y = (MapEdit.ScrollManager.scroll.Y - pscroll.Y) * 0.01f; 
		}
		
		/// <summary>
		/// 11 is above the 10 threshold, so the next UpdateDolls in FREAK_ON moves to
		/// FREAK_FLICK_OFF.
		/// </summary>
		public void KillDoll()
		{
			if(freakMode == FREAK_ON)
			{
				freakFrame = 11;
			}
		}
		
		
		private void UpdateDolls()
		{
			// Manhattan distance from any doll to the nearest hero; 5000 when there is none.
			float closestEnemy = 5000;
			
			freakAudioFrame -= Game1.frameTime;
			
			if(freakAudioFrame < 0)
			{
				// The freak sound repeats every 3 units of frame time while dolls stay on screen.
				freakAudioFrame = 3;
				sfx.Sound.PlaySnd(sfx.Sound.Category.FX,"freak");
			}
			
			for(int k=4;k<Game1.character.Length;k++)
			{
				if(!Game1.character[k].exists ||
				   !Game1.character[k].doll)
					continue;
				
				for(int q=0;q<4;q++)
				{
					if(Game1.character[q].exists)
					{
						float dif = (Game1.character[k].loc.X > Game1.character[q].loc.X ? 
						             Game1.character[k].loc.X - Game1.character[q].loc.X : 
						             Game1.character[q].loc.X - Game1.character[k].loc.X) +
							(Game1.character[k].loc.Y > Game1.character[q].loc.Y ? 
						 Game1.character[k].loc.Y - Game1.character[q].loc.Y : 
						 Game1.character[q].loc.Y - Game1.character[k].loc.Y);
						
						if(dif < closestEnemy)
							closestEnemy = dif;
					}
				}
			}
			
			if(Game1.map.specialModeMgr.GetForcedDolls())
			{
				// Forced dolls drive the machine toward on from either off state.
				if(freakMode == FREAK_OFF || freakMode == FREAK_FLICK_OFF)
				{
					freakMode = FREAK_FLICK_ON;
				}
				else
					freakFrame = FREAK_OFF;
			}
			
			switch(freakMode)
			{
				case FREAK_FLICK_ON:
					freakMode = FREAK_ON;
					sfx.Sound.SetFreak(true);
					freakFrame = Rand.GetRandomFloat(5.0f,9.0f);
					break;
				case FREAK_FLICK_OFF:
					freakMode = FREAK_OFF;
					sfx.Sound.SetFreak(false);
				        freakFrame = 0;

					break;
				case FREAK_OFF:
					// Off: each distance band passed adds a frame time, and under 300 adds ten
					// more. At distance 1200 three bands count, so freakFrame grows 3 per unit
					// time and passes 10 in about 3.3.
					if(closestEnemy < 2500)
						freakFrame += Game1.frameTime;
					
					if(closestEnemy < 2000)
						freakFrame += Game1.frameTime;

					if(closestEnemy < 1500)
						freakFrame += Game1.frameTime;

					if(closestEnemy < 1000)
						freakFrame += Game1.frameTime;

					if(closestEnemy < 500)
						freakFrame += Game1.frameTime;

					if(closestEnemy < 300)
						freakFrame += Game1.frameTime * 10.0f;
					
					if(freakFrame > 10)
						freakMode = FREAK_FLICK_ON;
					break;
				case FREAK_ON:
					// On: the timer starts at a random 5 to 9 and grows 5 per band while heroes
					// stay away. Past 600 all four bands add 20 per unit time; within 300 nothing
					// is added, so the freak holds.
					if(closestEnemy > 600)
				freakFrame += Game1.frameTime*5;
					
					if(closestEnemy > 500)
				freakFrame += Game1.frameTime*5;

					if(closestEnemy > 400)
				freakFrame += Game1.frameTime*5;

					if(closestEnemy > 300)
				freakFrame += Game1.frameTime*5;
					
					if(freakFrame > 10)
						freakMode = FREAK_FLICK_OFF;
					break;
			}
		}
	}
}
