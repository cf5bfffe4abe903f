/*
 * Runs a scripted boss-stage sequence driven by two inherited fields, mode and frame. Mode 3 waits
 * until each present player has stepped onto their stand character and pressed attack, mode 0 then
 * plays a timed cutscene, and after it either mode 2 runs the fight or, if the present players
 * together hold all five relics, mode 4 plays a short intro before the mode 1 fight. Update
 * advances frame by Game1.frameTime and switches modes, while UpdateScroll, SetGradients,
 * GetGrindDraw and DrawMarkers read the same mode and frame to keep camera, colour and overlays in
 * step with its cues. Most of the small Get/Can overrides turn HUD, inventory, joining and AI on
 * only in modes 1 and 2. Network sync calls SendInPre/RecvInPre ahead of the base payload and then
 * hides stands already claimed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using Microsoft.Xna.Framework.Net;

using CharlieWin;
using CharlieWin.map;
using CharlieWin.character;
using CharlieWin.loot;
using CharlieWin.sfx;
using CharlieWin.draw;
using CharlieWin.debug;
using MapEdit;
using MapEdit.map;
namespace CharlieWin.map.specialModes.mode
{
	/// <summary>
	/// The mode values are 3 for the stand-join wait, 0 for the cutscene, 4 for the relic intro,
	/// and 2 and 1 for the two fights. frame is the timer inside the current mode and is set back
	/// to 0 on every mode switch.
	/// </summary>
	public class BattleShowdown : SpecialMode
	{
		
		/// <summary>
		/// Returns true for every ID in the fight modes 1 and 2, and false during the join wait,
		/// the cutscene and the relic intro.
		/// </summary>
		public override bool CanShowInv(int ID)
		{
			
			if (((mode==2) || (mode==1)))
			{
				return true;
			}
			return false;
		}
		
		internal override bool CanJoin()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Cinema bars show whenever the game is not in a fight mode.
		/// </summary>
		internal override bool GetCinemaBars()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Drops are allowed in every mode except the cutscene, so the join wait allows them too.
		/// </summary>
		internal override bool LootDropOk()
		{
			
			if (mode==0)
			{
				return false;
			}
			return true;
		}
		
		internal override bool MoneyDropOk()
		{
			
			if (mode==0)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Call order matters here. SendInPre writes ahead of the base payload, and the receive
		/// overrides call RecvInPre before the base receive, so both sides read the stream in the
		/// same sequence.
		/// </summary>
		internal override bool HostNetSend(PacketWriter writer)
		{
			
			SendInPre(writer);
			return base.HostNetSend(writer);
		}
		
		internal override void ClientNetReceive(PacketReader reader)
		{
			
			// Once RecvInPre has run, ClearStands hides the stand of each player whose inReady is
			// now above zero, so joined stands are hidden on this side as well.
			RecvInPre(reader);
			ClearStands();
			base.ClientNetReceive(reader);
		}
		
		internal override void HostNetReceive(PacketReader reader)
		{
			
			RecvInPre(reader);
			ClearStands();
			base.HostNetReceive(reader);
		}
		
		/// <summary>
		/// Hides the stand character of each present player counted as joined (inReady above 0).
		/// Players whose defIdx has no stand are skipped.
		/// </summary>
		private void ClearStands()
		{
			
			int i=0;
			while (i<Character.PLAYER_MAX)
			{
				if (((Game1.character[i].exists) && (inReady[i]>0f)))
				{
					int standIdx=GetStandIdxFromChar(Game1.character[i]);
					if (standIdx>(-1))
					{
						Game1.character[standIdx].exists=false;
					}
				}
				i++;
			}
		}
		
		internal override void ClientNetSend(PacketWriter writer)
		{
			
			SendInPre(writer);
			base.ClientNetSend(writer);
		}
		
		/// <summary>
		/// Maps defIdx 0 to 4 onto stand slots 5 to 9; for example, defIdx 3 gives STAND_REX, slot
		/// 8. Any other defIdx gives -1, which every caller tests before indexing. The defIdx is
		/// read from Game1.character at c.ID.
		/// </summary>
		private int GetStandIdxFromChar(Character c)
		{
			int result;
			int defIdx=Game1.character[c.ID].defIdx;
			switch (defIdx)
			{
				case 0:
					result=STAND_CHARLIE;
					break;
				case 1:
					result=STAND_LESTER;
					break;
				case 2:
					result=STAND_TOMMY;
					break;
				case 3:
					result=STAND_REX;
					break;
				case 4:
					result=STAND_KELLY;
					break;
				default:
					result=(-1);
					break;
			}
			return result;
		}
		
		/// <summary>
		/// During the join wait with no map transition, an unjoined player standing within 100
		/// units in X and 50 in Y of their stand gets the stand's screen position. For example, a
		/// player at 1800, 760 against Charlie's stand at 1734, 746 is offset 66, 14, which is
		/// inside. This is the same box Update uses for joining.
		/// </summary>
		internal override Vector2 GetXActionVec(Character c)
		{
			
			if (((Game1.map.transMgr.trans==0) && (mode==3)))
			{
				if (inReady[c.ID]<=0f)
				{
					int standIdx=GetStandIdxFromChar(c);
					if (standIdx>(-1))
					{
						Vector3 offset=c.loc-Game1.character[standIdx].loc;
						if ((((((offset.X>(-100f)) && (offset.X<100f)) && (offset.Y<50f)) && (offset.Y>(-50f)))))
						{
							return ScrollManager.GetScreenLoc(Game1.character[standIdx].loc, 0);
						}
					}
				}
				return base.GetXActionVec(c);
			}
			return base.GetXActionVec(c);
		}
		private const int WILDCARD_IDX=4;
		/// <summary>
		/// These are fixed Game1.character slots: 5 to 9 are the stand characters, 10 to 13 the
		/// villains and 14 Smockula. The loops in Init and Update step through these ranges by
		/// index, so each range must stay consecutive.
		/// </summary>
		private const int STAND_CHARLIE=5;
		private const int STAND_LESTER=6;
		private const int STAND_TOMMY=7;
		private const int STAND_REX=8;
		private const int STAND_KELLY=9;
		private const int MORTIMER=10;
		private const int TEPES=11;
		private const int CIRCE=12;
		private const int BAAL=13;
		private const int SMOCKULA=14;
		public override void DrawMarkers()
		{
			
			// Nothing is drawn while a map transition runs, in video record mode, or when the
			// debug camera hides the HUD.
			bool canDraw=((Game1.map.transMgr.trans==0) && (!DebugMgr.vidRecordMode));
			if (((!canDraw) || (DebugCam.hideHud)))
			{
			}
			else
			{
				// In the join wait, each unjoined present player gets a marker drawn at their own
				// stand.
				if (mode==3)
				{
					int i=0;
					while (i<Character.PLAYER_MAX)
					{
						if (((Game1.character[i].exists) && (inReady[i]<=0f)))
						{
							int standIdx=GetStandIdxFromChar(Game1.character[i]);
							if (standIdx>(-1))
							{
								DrawCharMarker(standIdx, i);
							}
						}
						i++;
					}
				}
				// The hitCount of every player track is zeroed on each draw, before the track
				// manager draws during the first 11 frame units of the cutscene.
				int trackIdx=0;
				while (trackIdx<Character.PLAYER_MAX)
				{
					Game1.map.specialModeMgr.trackMgr.charTrack[trackIdx].hitCount=0;
					trackIdx++;
				}
				if (((mode==0) && (frame<11f)))
				{
					Game1.map.specialModeMgr.trackMgr.Draw();
				}
				// In mode 4 the relic ring replaces the base markers, and it is shown only while
				// frame is under 5.
				if (mode!=4)
				{
					base.DrawMarkers();
				}
				else
				{
					if (frame>=5f)
					{
						return;
					}
					// Alpha rises with frame, is capped at 1, and fades out over the last 0.2. For
					// example, at frame 4.9 alpha is (5-4.9)*5 = 0.5.
					float alpha=frame;
					if (alpha>1f)
					{
						alpha=1f;
					}
					
					if (frame>4.8f)
					{
						alpha=(5f-frame)*5f;
					}
					int relicSlot=0;
					while (relicSlot<5)
					{
						int relic_type=RelicMgr.RELIC_TOOTH;
						switch (relicSlot)
						{
							case 0:
								relic_type=RelicMgr.RELIC_TOOTH;
								break;
							case 1:
								relic_type=RelicMgr.RELIC_BRAIN;
								break;
							case 2:
								relic_type=RelicMgr.RELIC_HEART;
								break;
							case 3:
								relic_type=RelicMgr.RELIC_LIVER;
								break;
							case 4:
								relic_type=RelicMgr.RELIC_EYEBALL;
								break;
						}
						// Slot k sits at (k/5 + frame/4) turns, so the five relics are 72 degrees
						// apart and the ring turns a quarter turn per frame unit. The radius is
						// 100 around the screen centre, and sprite 14 is drawn under each relic.
						Vector2 ringDir=new Vector2((float)(Math.Cos((double)((((float)(relicSlot)/5f+(frame*0.25f))*MathHelper.TwoPi)))), (float)(Math.Sin((double)((((float)(relicSlot)/5f+(frame*0.25f))*MathHelper.TwoPi)))));
						Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.screenSize/2f+ringDir*100f, 14, new Vector2(1f, 1f), 0f, 1f, 1f, 1f, alpha);
						RelicMgr.DrawRelic(ScrollManager.screenSize/2f+ringDir*100f, alpha, relic_type, 1f);
						relicSlot++;
					}
				}
			}
		}
		
		/// <summary>
		/// Markers are hidden in the cutscene and the relic intro. They stay visible in the join
		/// wait, where stands are marked, and in both fight modes.
		/// </summary>
		internal override bool GetHideCharMarkers()
		{
			bool result;
			switch (mode)
			{
				case 3:
					result=false;
					break;
				case 0:
					result=true;
					break;
				case 2:
					result=false;
					break;
				case 4:
					result=true;
					break;
				default:
					result=false;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// The HUD, health bars and damage numbers below all follow the same rule: they are shown
		/// only in fight modes 1 and 2.
		/// </summary>
		internal override bool GetHideHUD()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return false;
			}
			return true;
		}
		
		internal override bool GetNoHealthBars()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return false;
			}
			return true;
		}
		
		internal override bool GetNoDamageNumbers()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Moves the camera by writing ScrollManager.scroll and zoom directly from frame, then
		/// calls the base. Mode 0 rebuilds destVec and destZoom at the top of every call, so the
		/// temporary shifts below never build up from one frame to the next.
		/// </summary>
		internal override void UpdateScroll()
		{
			
			switch (mode)
			{
				case 0:
					destVec=new Vector2(2100f, 400f);
					destZoom=(-16f);
					if (frame<1f)
					{
						ScrollManager.scroll=origVec;
						ScrollManager.zoom=origZoom;
					}
					else
					{
						// From 1 to 5 the camera eases from the framing captured in the join wait
						// to 2100, 400 at zoom -16. Here (frame-1)/4 runs from 0 to 1 and is fed
						// through GetCosProg.
						if (frame<5f)
						{
							ScrollManager.scroll=origVec+(destVec-origVec)*Trig.GetCosProg(((frame-1f)/4f));
							ScrollManager.zoom=origZoom+((destZoom-origZoom)*Trig.GetCosProg(((frame-1f)/4f)));
						}
						else
						{
							ScrollManager.scroll=destVec;
							ScrollManager.zoom=destZoom;
						}
					}
					// From 12.75 to 15.25 the camera cuts to a closer framing at zoom -5, 180
					// units higher. The Kelly shot also blends from and back to this framing in
					// those overlaps.
					if ((((frame>=12.75f) && (frame<=15.25f))))
					{
						destZoom=(-5f);
						ScrollManager.zoom=destZoom;
						destVec.Y-=180f;
						ScrollManager.scroll=destVec;
					}
					// In the Kelly close-ups (11 to 13 and 15 to 17), kellyProg eases in over 0.25
					// at 11 and 15, eases out over 0.25 from 12.75, and eases out over a full unit
					// from 16. For example, frame 16.5 gives kellyProg 0.5. The quake lines up
					// with the lightning windows in Update.
					if ((((((((frame>11f) && (frame<13f))) || ((((frame>15f) && (frame<17f)))))))))
					{
						float kellyProg=1f;
						if (((frame>=11f) && (frame<11.25f)))
						{
							kellyProg=((frame-11f)*4f);
						}
						else
						{
							if (((frame>12.75f) && (frame<=13f)))
							{
								kellyProg=((13f-frame)*4f);
							}
							else
							{
								if (((frame>=15f) && (frame<15.25f)))
								{
									kellyProg=((frame-15f)*4f);
								}
								else
								{
									if (((frame>16f) && (frame<=17f)))
									{
										kellyProg=17f-frame;
									}
								}
							}
						}
						Vector2 kellyShot=new Vector2(Game1.character[STAND_KELLY].loc.X, Game1.character[STAND_KELLY].loc.Y-360f);
						float kellyZoom=-8f;
						ScrollManager.scroll=destVec+(kellyShot-destVec)*Trig.GetCosProg(kellyProg);
						ScrollManager.zoom=destZoom+((kellyZoom-destZoom)*Trig.GetCosProg(kellyProg));
						QuakeManager.SetQuake(0.5f);
					}
					// From 17 on, each villain framing is recomputed every call from that
					// character's current location, so the camera follows their scripted movement.
					if (frame>17f)
					{
						Vector2 mortimerShot=new Vector2(Game1.character[MORTIMER].loc.X-100f, Game1.character[MORTIMER].loc.Y-410f);
						Vector2 circeShot=new Vector2(Game1.character[CIRCE].loc.X, Game1.character[CIRCE].loc.Y-380f);
						Vector2 tepesShot=new Vector2(Game1.character[TEPES].loc.X, Game1.character[TEPES].loc.Y-Game1.character[TEPES].loc.Z-250f);
						Vector2 baalShot=new Vector2(Game1.character[BAAL].loc.X-100f, Game1.character[BAAL].loc.Y-380f);
						float villainZoom=-9f;
						float mortimerZoom=-8f;
						float baalCloseZoom=-6f;
						float prog=1f;
						// These offsets add up: Mortimer's framing slides -200 over 32 to 33, +500
						// over 42 to 43 and -200 over 60 to 61, for a net +100 after 61. Circe's
						// framing slides +200 over 22 to 23.
						if (frame>32f)
						{
							if (frame<33f)
							{
								mortimerShot.X-=((frame-32f)*200f);
							}
							else
							{
								mortimerShot.X-=200f;
							}
						}
						if (frame>42f)
						{
							if (frame<43f)
							{
								mortimerShot.X+=((frame-42f)*500f);
							}
							else
							{
								mortimerShot.X+=500f;
							}
						}
						if (frame>60f)
						{
							if (frame<61f)
							{
								mortimerShot.X-=((frame-60f)*200f);
							}
							else
							{
								mortimerShot.X-=200f;
							}
						}
						if (frame>22f)
						{
							if (frame<23f)
							{
								circeShot.X+=((frame-22f)*200f);
							}
							else
							{
								circeShot.X+=200f;
							}
						}
						// The chain below picks one segment from frame. Eased moves, where prog
						// runs from 0 to 1 over a full unit or over half a unit scaled by 2,
						// alternate with holds. The camera visits Circe, Mortimer, Tepes and Baal,
						// then returns to Mortimer.
						if (frame<18f)
						{
							prog=frame-17f;
							ScrollManager.scroll=destVec+(circeShot-destVec)*Trig.GetCosProg(prog);
							ScrollManager.zoom=destZoom+((villainZoom-destZoom)*Trig.GetCosProg(prog));
						}
						else
						{
							if (frame<21.5f)
							{
								ScrollManager.scroll=circeShot;
								ScrollManager.zoom=villainZoom;
							}
							else
							{
								if (frame<22f)
								{
									prog=((frame-21.5f)*2f);
									ScrollManager.scroll=circeShot+(mortimerShot-circeShot)*Trig.GetCosProg(prog);
									ScrollManager.zoom=villainZoom+((mortimerZoom-villainZoom)*Trig.GetCosProg(prog));
								}
								else
								{
									if (frame<23.5f)
									{
										ScrollManager.scroll=mortimerShot;
										ScrollManager.zoom=mortimerZoom;
									}
									else
									{
										if (frame<24.5f)
										{
											prog=frame-23.5f;
											ScrollManager.scroll=mortimerShot+(circeShot-mortimerShot)*Trig.GetCosProg(prog);
											ScrollManager.zoom=mortimerZoom+((villainZoom-mortimerZoom)*Trig.GetCosProg(prog));
										}
										else
										{
											if (frame<26f)
											{
												ScrollManager.scroll=circeShot;
												ScrollManager.zoom=villainZoom;
											}
											else
											{
												if (frame<26.5f)
												{
													prog=((frame-26f)*2f);
													ScrollManager.scroll=circeShot+(mortimerShot-circeShot)*Trig.GetCosProg(prog);
													ScrollManager.zoom=villainZoom+((mortimerZoom-villainZoom)*Trig.GetCosProg(prog));
												}
												else
												{
													if (frame<28f)
													{
														ScrollManager.scroll=mortimerShot;
														ScrollManager.zoom=mortimerZoom;
													}
													else
													{
														if (frame<28.5f)
														{
															prog=((frame-28f)*2f);
															ScrollManager.scroll=mortimerShot+(circeShot-mortimerShot)*Trig.GetCosProg(prog);
															ScrollManager.zoom=mortimerZoom+((villainZoom-mortimerZoom)*Trig.GetCosProg(prog));
														}
														else
														{
															if (frame<30f)
															{
																ScrollManager.scroll=circeShot;
																ScrollManager.zoom=villainZoom;
															}
															else
															{
																if (frame<30.5f)
																{
																	prog=((frame-30f)*2f);
																	ScrollManager.scroll=circeShot+(mortimerShot-circeShot)*Trig.GetCosProg(prog);
																	ScrollManager.zoom=villainZoom+((mortimerZoom-villainZoom)*Trig.GetCosProg(prog));
																}
																else
																{
																	if (frame<41f)
																	{
																		ScrollManager.scroll=mortimerShot;
																		ScrollManager.zoom=mortimerZoom;
																	}
																	else
																	{
																		if (frame<42f)
																		{
																			prog=frame-41f;
																			ScrollManager.scroll=mortimerShot+(tepesShot-mortimerShot)*Trig.GetCosProg(prog);
																			ScrollManager.zoom=mortimerZoom+((villainZoom-mortimerZoom)*Trig.GetCosProg(prog));
																		}
																		else
																		{
																			if (frame<47f)
																			{
																				ScrollManager.scroll=tepesShot;
																				ScrollManager.zoom=villainZoom;
																			}
																			else
																			{
																				if (frame<47.5f)
																				{
																					prog=((frame-47f)*2f);
																					ScrollManager.scroll=tepesShot+(mortimerShot-tepesShot)*Trig.GetCosProg(prog);
																					ScrollManager.zoom=villainZoom+((mortimerZoom-villainZoom)*Trig.GetCosProg(prog));
																				}
																				else
																				{
																					if (frame<55f)
																					{
																						ScrollManager.scroll=mortimerShot;
																						ScrollManager.zoom=mortimerZoom;
																					}
																					else
																					{
																						if (frame<56f)
																						{
																							prog=frame-55f;
																							ScrollManager.scroll=mortimerShot+(baalShot-mortimerShot)*Trig.GetCosProg(prog);
																							ScrollManager.zoom=mortimerZoom+((villainZoom-mortimerZoom)*Trig.GetCosProg(prog));
																						}
																						else
																						{
																							if (frame<60f)
																							{
																								// From 56 to 60 the camera moves linearly, not
																								// eased, toward a closer Baal framing 100 right and
																								// 60 up at zoom -6. It moves in over 0.25, holds
																								// until 58 and moves out over 2, so frame 59 gives
																								// closeProg 0.5.
																								Vector2 baalCloseShot=baalShot+new Vector2(100f, (-60f));
																								float closeProg=0f;
																								if (frame<56f)
																								{
																									closeProg=0f;
																								}
																								else
																								{
																									if (frame<56.25f)
																									{
																										closeProg=((frame-56f)*4f);
																									}
																									else
																									{
																										if (frame<58f)
																										{
																											closeProg=1f;
																										}
																										else
																										{
																											if (frame<60f)
																											{
																												closeProg=(60f-frame)/2f;
																											}
																											else
																											{
																												closeProg=0f;
																											}
																										}
																									}
																								}
																								ScrollManager.scroll=baalShot+(baalCloseShot-baalShot)*closeProg;
																								ScrollManager.zoom=villainZoom+((baalCloseZoom-villainZoom)*closeProg);
																							}
																							else
																							{
																								if (frame<61f)
																								{
																									prog=frame-60f;
																									ScrollManager.scroll=baalShot+(mortimerShot-baalShot)*Trig.GetCosProg(prog);
																									ScrollManager.zoom=villainZoom+((mortimerZoom-villainZoom)*Trig.GetCosProg(prog));
																								}
																								else
																								{
																									if (frame<63f)
																									{
																										ScrollManager.scroll=mortimerShot;
																										ScrollManager.zoom=mortimerZoom;
																										// From 61 to 63 the Mortimer framing is also copied
																										// into the boss-toast mode as its destination. From
																										// 63 to 64 the camera then eases back to the framing
																										// captured before the cutscene.
																										Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destVec=mortimerShot;
																										Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destZoom=mortimerZoom;
																									}
																									else
																									{
																										if (frame<64f)
																										{
																											prog=frame-63f;
																											ScrollManager.scroll=mortimerShot+(origVec-mortimerShot)*Trig.GetCosProg(prog);
																											ScrollManager.zoom=mortimerZoom+((origZoom-mortimerZoom)*Trig.GetCosProg(prog));
																										}
																										else
																										{
																											ScrollManager.scroll=origVec;
																											ScrollManager.zoom=origZoom;
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// The quake offset is added last, so it shakes whichever framing was chosen
					// above.
					ScrollManager.scroll+=QuakeManager.GetQuakeVec();
					break;
				// Mode 4 starts from destVec/destZoom, which Update set to the camera at the end
				// of the cutscene. The camera eases back to the pre-cutscene framing over 0 to 1,
				// holds until 1.5, eases to Smockula over 1.5 to 2.5, then holds there.
				case 4:
					// Smockula's Z is subtracted from Y, so the framing follows the character's
					// height as it descends.
					Vector2 smockulaShot=new Vector2(Game1.character[SMOCKULA].loc.X, Game1.character[SMOCKULA].loc.Y-Game1.character[SMOCKULA].loc.Z-200f);
					float smockulaZoom=-6f;
					if (frame<1f)
					{
						float prog=frame;
						ScrollManager.scroll=destVec+(origVec-destVec)*Trig.GetCosProg(prog);
						ScrollManager.zoom=destZoom+((origZoom-destZoom)*Trig.GetCosProg(prog));
					}
					else
					{
						if (frame<1.5f)
						{
							ScrollManager.scroll=origVec;
							ScrollManager.zoom=origZoom;
						}
						else
						{
							if (frame<2.5f)
							{
								float prog=frame-1.5f;
								ScrollManager.scroll=origVec+(smockulaShot-origVec)*Trig.GetCosProg(prog);
								ScrollManager.zoom=origZoom+((smockulaZoom-origZoom)*Trig.GetCosProg(prog));
							}
							else
							{
								ScrollManager.scroll=smockulaShot;
								ScrollManager.zoom=smockulaZoom;
							}
						}
					}
					// These are written on every mode 4 call, so the boss-toast mode always holds
					// the latest Smockula framing.
					Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destVec=smockulaShot;
					Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destZoom=smockulaZoom;
					break;
			}
			base.UpdateScroll();
		}
		
		internal override void SetGradients(MapFX mapFx)
		{
			
			if (mode==0)
			{
				// Short bursts at strength 0.1 play over 26.5 to 28 and 43 to 45. Each call
				// centres them within 0.1 of 0.5, 0.5 with a fresh random offset.
				if (((frame>26.5f) && (frame<28f)))
				{
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f)+Rand.GetRandomVec2((-1f), 1f, (-1f), 1f)*0.1f, 0.1f);
				}
				if (((frame>43f) && (frame<45f)))
				{
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f)+Rand.GetRandomVec2((-1f), 1f, (-1f), 1f)*0.1f, 0.1f);
				}
				if (((frame>33f) && (frame<41f)))
				{
					// In this window and in 48 to 56 below, fade rises from 0 to 1 over the first
					// unit and falls back over the last. The tint is a triangle wave with a 0.5
					// period that peaks at 0.5. For example, at frame 33.2 fade is 0.2 and the
					// fraction is 0.4, so 0.08 is taken from green and blue in both gradients.
					float fade=frame-33f;
					if (fade>1f)
					{
						fade=1f;
					}
					if (frame>40f)
					{
						fade=41f-frame;
					}
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f)+Rand.GetRandomVec2((-1f), 1f, (-1f), 1f)*0.1f, fade*0.1f);
					float tint=frame-33f;
					tint=tint*2f;
					tint-=(int)(tint);
					if (tint>0.5f)
					{
						tint=1f-tint;
					}
					tint*=fade;
					mapFx.tG-=tint;
					mapFx.tB-=tint;
					mapFx.bG-=tint;
					mapFx.bB-=tint;
				}
				if (((frame>48f) && (frame<56f)))
				{
					float fade=frame-48f;
					if (fade>1f)
					{
						fade=1f;
					}
					if (frame>55f)
					{
						fade=56f-frame;
					}
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f)+Rand.GetRandomVec2((-1f), 1f, (-1f), 1f)*0.1f, fade*0.1f);
					// This also uses frame-33. Because 48-33 doubles to a whole number, the wave
					// has the same phase as counting from 48.
					float tint=frame-33f;
					tint=tint*2f;
					tint-=(int)(tint);
					if (tint>0.5f)
					{
						tint=1f-tint;
					}
					tint*=fade;
					mapFx.tG-=tint;
					mapFx.tB-=tint;
					mapFx.bG-=tint;
					mapFx.bB-=tint;
				}
			}
			else
			{
				if (mode==4)
				{
					// Over frames 0 to 5 of the relic intro, brightness rises to +1, saturation to
					// +3 and the burn channels fall to -2. Gamma gains 0.4*ramp plus a boost that
					// ramps 0 to 1 over 4 to 5; for example, frame 2.5 gives ramp 0.5. From 5 to 6
					// only a gamma term remains, decaying from +2 to 0.
					if (frame<5f)
					{
						float ramp=frame*0.2f;
						if (ramp>1f)
						{
							ramp=1f;
						}
						float gammaBoost=frame-4f;
						if (gammaBoost>1f)
						{
							gammaBoost=1f;
						}
						if (gammaBoost<0f)
						{
							gammaBoost=0f;
						}
						mapFx.brite+=ramp;
						mapFx.gamma+=((ramp*0.4f)+gammaBoost);
						mapFx.sat+=(ramp*3f);
						mapFx.burnR-=(ramp*2f);
						mapFx.burnG-=(ramp*2f);
						mapFx.burnB-=(ramp*2f);
					}
					else
					{
						if (frame<6f)
						{
							float gammaFade=6f-frame;
							mapFx.gamma+=(gammaFade*2f);
						}
					}
				}
			}
			base.SetGradients(mapFx);
		}
		
		internal override bool GetGrindDraw()
		{
			
			// This is true in the same windows as the lightning hits (11 to 13 and 15 to 17) and
			// the tinted bursts (33 to 41 and 48 to 56).
			if (mode==0)
			{
				if (((frame>11f) && (frame<13f)))
				{
					return true;
				}
				if (((frame>15f) && (frame<17f)))
				{
					return true;
				}
				if (((frame>33f) && (frame<41f)))
				{
					return true;
				}
				if (((frame>48f) && (frame<56f)))
				{
					return true;
				}
			}
			return false;
		}
		
		internal override bool GetBlockAI()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Places the five stand characters and the four villains, sets up the stands, and enters
		/// the join wait with frame at 0.
		/// </summary>
		public override void Init()
		{
			
			// Blocks the left map exit; every join in Update sets it false again.
			Game1.map.transMgr.canTransLeft=false;
			Game1.character[STAND_CHARLIE].Init(new Vector3(1734f, 746f, 128f), -1, "charlie", Character.Team.GoodGuys);
			Game1.character[STAND_LESTER].Init(new Vector3(1309f, 830f, 128f), -1, "lester", Character.Team.GoodGuys);
			Game1.character[STAND_TOMMY].Init(new Vector3(1505f, 620f, 128f), -1, "tommy", Character.Team.GoodGuys);
			Game1.character[STAND_REX].Init(new Vector3(1255f, 668f, 128f), -1, "rex", Character.Team.GoodGuys);
			Game1.character[STAND_KELLY].Init(new Vector3(1549f, 803f, 128f), -1, "kelly", Character.Team.GoodGuys);
			// Clears the map script flags, so allin, active and smockula, which this mode sets or
			// tests, all start unset.
			Game1.map.mapScript.flags.Clear();
			int standIdx=STAND_CHARLIE;
			while (standIdx<=STAND_KELLY)
			{
				Game1.character[standIdx].cAnim.SetAnimation("standonly", true);
				Game1.character[standIdx].charAI.aiDef=0;
				Game1.character[standIdx].face=1;
				Game1.character[standIdx].SetBand(0);
				Game1.character[standIdx].SetDefaultClothes(false);
				// Charlie's and Kelly's stands get the "stand" weapon and the other three get
				// "gstand". A joining player inherits this weapon in Update.
				if (standIdx==STAND_CHARLIE || standIdx==STAND_KELLY)
				{
					Game1.character[standIdx].weapon=Game1.weapons.GetWeapon("stand");
				}
				else
				{
					Game1.character[standIdx].weapon=Game1.weapons.GetWeapon("gstand");
				}
				standIdx++;
			}
			Game1.character[MORTIMER].Init(new Vector3(2435f, 780f, 0f), -1, "mortimer", Character.Team.BadGuys);
			Game1.character[TEPES].Init(new Vector3(2685f, 884f, 0f), -1, "tepes", Character.Team.BadGuys);
			Game1.character[CIRCE].Init(new Vector3(2580f, 686f, 0f), -1, "circe", Character.Team.BadGuys);
			Game1.character[BAAL].Init(new Vector3(2938f, 672f, 0f), -1, "baal", Character.Team.BadGuys);
			Game1.character[MORTIMER].flags="mortimer";
			int villainIdx=MORTIMER;
			while (villainIdx<=BAAL)
			{
				Game1.character[villainIdx].cAnim.SetAnimation("rockidle", true);
				Game1.character[villainIdx].face=0;
				villainIdx++;
			}
			Music.SetMusic(Music.TRACK_CROWD);
			mode=3;
			frame=0f;
			base.Init();
		}
		
		public override void Update()
		{
			
			// prevFrame holds frame from before this tick's increment and is used by the crossing
			// checks.
			float prevFrame=frame;
			switch (mode)
			{
				case 3:
					FixDeadChars();
					bool hasCharlie=false;
					bool hasLester=false;
					bool hasTommy=false;
					bool hasRex=false;
					bool hasKelly=false;
					int presentIdx=0;
					while (presentIdx<Character.PLAYER_MAX)
					{
						if (Game1.character[presentIdx].exists)
						{
							int idx=Game1.character[presentIdx].defIdx;
							switch (idx)
							{
								case 0:
									hasCharlie=true;
									break;
								case 1:
									hasLester=true;
									break;
								case 2:
									hasTommy=true;
									break;
								case 3:
									hasRex=true;
									break;
								case 4:
									hasKelly=true;
									break;
							}
						}
						presentIdx++;
					}
					// Each stand whose defIdx has no present player plays "standrock".
					if (!hasCharlie)
					{
						Game1.character[STAND_CHARLIE].cAnim.SetAnimation("standrock");
					}
					if (!hasLester)
					{
						Game1.character[STAND_LESTER].cAnim.SetAnimation("standrock");
					}
					if (!hasTommy)
					{
						Game1.character[STAND_TOMMY].cAnim.SetAnimation("standrock");
					}
					if (!hasRex)
					{
						Game1.character[STAND_REX].cAnim.SetAnimation("standrock");
					}
					if (!hasKelly)
					{
						Game1.character[STAND_KELLY].cAnim.SetAnimation("standrock");
					}
					// In this mode frame wraps back to 0 once it passes 1, and it is reset to 0
					// anyway when the cutscene starts.
					frame+=Game1.frameTime;
					if (frame>1f)
					{
						frame=0f;
					}
					bool allIn=true;
					int etherealIdx=0;
					while (etherealIdx<Character.PLAYER_MAX)
					{
						if (Game1.character[etherealIdx].exists)
						{
							int standIdx=GetStandIdxFromChar(Game1.character[etherealIdx]);
							if (standIdx>(-1))
							{
								Game1.character[standIdx].ethereal=true;
							}
						}
						etherealIdx++;
					}
					// On every tick of the wait, the villains are kept ethereal at full HP with
					// bossInFrame cleared.
					int villainIdx=MORTIMER;
					while (villainIdx<=BAAL)
					{
						Game1.character[villainIdx].bossInFrame=false;
						Game1.character[villainIdx].ethereal=true;
						Game1.character[villainIdx].hp=Game1.character[villainIdx].GetMaxHP();
						villainIdx++;
					}
					// During a map transition, both the join logic and the camera capture are
					// skipped for that tick.
					if (Game1.map.transMgr.trans!=0)
					{
						break;
					}
					int joinIdx=0;
					while (joinIdx<Character.PLAYER_MAX)
					{
						if (Game1.character[joinIdx].exists)
						{
							// Players are held at X 2000 or less, to the left of the villains, who
							// are placed from 2435.
							if (Game1.character[joinIdx].loc.X>2000f)
							{
								Game1.character[joinIdx].loc.X=2000f;
							}
							int standIdx=GetStandIdxFromChar(Game1.character[joinIdx]);
							if (standIdx>(-1))
							{
								Game1.character[standIdx].ethereal=true;
								if (inReady[joinIdx]<=0f)
								{
									allIn=false;
									Vector3 offset=Game1.character[joinIdx].loc-Game1.character[standIdx].loc;
									// Joining needs the same box as GetXActionVec, the attack key
									// down, and both teamup state and character state at 0.
									if ((((((((((((((offset.X>(-100f)) && (offset.X<100f)) && (offset.Y<50f)) && (offset.Y>(-50f)))) && (Game1.character[joinIdx].charKeys.keyAttack))) && (Game1.character[joinIdx].charTeamup.state==0))) && (Game1.character[joinIdx].state==0))))))
									{
										// On joining, the player is snapped onto the stand, the
										// stand is hidden, its weapon is handed over and weapon2
										// is cleared. inReady is set to 0.5, which counts as
										// joined from then on.
										Game1.character[joinIdx].loc=Game1.character[standIdx].loc;
										Game1.character[joinIdx].face=1;
										Game1.character[standIdx].exists=false;
										Game1.character[joinIdx].cAnim.SetAnimation("standrock", true);
										Game1.character[joinIdx].state=0;
										Game1.character[joinIdx].weapon=Game1.character[standIdx].weapon;
										Game1.character[joinIdx].weapon2=(-1);
										inReady[joinIdx]=0.5f;
										Game1.map.transMgr.canTransLeft=false;
									}
								}
								else
								{
									inReady[joinIdx]+=Game1.frameTime;
									if (inReady[joinIdx]<1f)
									{
										allIn=false;
									}
								}
							}
						}
						joinIdx++;
					}
					// The camera captured on the last tick of the wait is where the cutscene
					// starts and where it returns at the end.
					origZoom=ScrollManager.zoom;
					origVec=ScrollManager.scroll;
					// allIn survives only if every present player with a valid stand has joined
					// and been on it for at least 1 second. inReady starts at 0.5 on join, so this
					// means 0.5 s after joining. If there are no present players, the cutscene
					// starts at once.
					if (allIn)
					{
						// Music stops (track -1) and the map script gets the "allin" flag.
						Game1.map.mapScript.SetFlag("allin");
						Music.SetMusic(-1);
						mode=0;
						frame=0f;
					}
					break;
				case 0:
					frame+=Game1.frameTime;
					// Circe walks linearly from X 2580 to 2000 over frames 5 to 10; at 7.5 she is
					// at 2290.
					if (((frame>5f) && (frame<10f)))
					{
						float startX=2580f;
						float endX=2000f;
						Game1.character[CIRCE].loc.X=(endX-startX)*(frame-5f)/5f+startX;
					}
					// Most one-shot cue checks compare the previous frame (prevFrame) with the current
					// frame. Each cue fires on exactly one tick even when frameTime is large. The
					// ranged checks, by contrast, run on every frame inside their window.
					if (((frame>10f) && (prevFrame<=10f)))
					{
						Game1.character[CIRCE].cAnim.SetAnimation("torture");
						Music.SetMusic(Music.TRACK_WRACK);
					}
					if (((frame>11f) && (frame<13f)))
					{
						// Indices below MORTIMER are slots 0 to 9, so each existing player and
						// stand character gets the lightning buff and "hit" on every tick of 11 to
						// 13 and 15 to 17. The crossings at 13 and 17 switch them to "gasp".
						int i=0;
						while (i<MORTIMER)
						{
							if (Game1.character[i].exists)
							{
								Game1.character[i].buffs.lightning=true;
								Game1.character[i].cAnim.SetAnimation("hit");
							}
							i++;
						}
					}
					if (((frame>13f) && (prevFrame<=13f)))
					{
						int i=0;
						while (i<MORTIMER)
						{
							if (Game1.character[i].exists)
							{
								Game1.character[i].buffs.lightning=true;
								Game1.character[i].cAnim.SetAnimation("gasp");
							}
							i++;
						}
					}
					if (((frame>14f) && (prevFrame<=14f)))
					{
						Game1.character[CIRCE].cAnim.SetAnimation("torture");
					}
					if (((frame>15f) && (frame<17f)))
					{
						int i=0;
						while (i<MORTIMER)
						{
							if (Game1.character[i].exists)
							{
								Game1.character[i].buffs.lightning=true;
								Game1.character[i].cAnim.SetAnimation("hit");
							}
							i++;
						}
					}
					if (((frame>17f) && (prevFrame<=17f)))
					{
						int i=0;
						while (i<MORTIMER)
						{
							if (Game1.character[i].exists)
							{
								Game1.character[i].buffs.lightning=true;
								Game1.character[i].cAnim.SetAnimation("gasp");
							}
							i++;
						}
					}
					if (((frame>17.5f) && (prevFrame<=17.5f)))
					{
						Game1.character[CIRCE].cAnim.SetAnimation("tortureno");
					}
					if (((frame>21f) && (prevFrame<=21f)))
					{
						Game1.character[MORTIMER].cAnim.SetAnimation("rockpoint");
					}
					if (((frame>24f) && (prevFrame<=24f)))
					{
						Game1.character[CIRCE].face=1;
						Game1.character[CIRCE].cAnim.SetAnimation("turnno");
					}
					if (((frame>26f) && (prevFrame<=26f)))
					{
						Game1.character[MORTIMER].cAnim.SetAnimation("rockaghast");
					}
					if (((frame>28f) && (prevFrame<=28f)))
					{
						Game1.character[CIRCE].face=0;
						Game1.character[CIRCE].cAnim.SetAnimation("turnno2", true);
					}
					if (((frame>30f) && (frame<32f)))
					{
						// Over 30 to 32, Mortimer walks from his Init spot to 240 right of Circe's
						// current position, reaching the halfway point at frame 31.
						Vector3 walkTo=Game1.character[CIRCE].loc+new Vector3(240f, 0f, 0f);
						Vector3 walkFrom=new Vector3(2435f, 780f, 0f);
						Game1.character[MORTIMER].loc=walkFrom+(walkTo-walkFrom)*(frame-30f)/2f;
						Game1.character[MORTIMER].cAnim.SetAnimation("rockwalk");
					}
					if (((frame>32f) && (prevFrame<=32f)))
					{
						Game1.character[MORTIMER].cAnim.SetAnimation("rockexe");
					}
					// Once "rockexe" reaches key 8 before frame 34, Mortimer grabs Circe. The
					// sounds play only on the first tick of the grab, because grabbing is compared
					// before it is set.
					if ((((Game1.character[MORTIMER].cAnim.animName=="rockexe") && (frame<34f)) && Game1.character[MORTIMER].cAnim.key>=8))
					{
						if (Game1.character[MORTIMER].grabbing!=CIRCE)
						{
							Sound.PlaySnd(Sound.Category.FX, "chunk");
							Sound.PlaySnd(Sound.Category.FX, "bass");
							Sound.PlaySnd(Sound.Category.FX, "crush");
						}
						Game1.character[MORTIMER].grabbing=CIRCE;
						Game1.character[CIRCE].grabbedBy=MORTIMER;
						QuakeManager.SetQuake(0.5f);
					}
					// After 34, with the animation at key 13, the grab is released and Circe plays
					// "stabdie". The animName test stops this from repeating on later ticks.
					if (((((frame>34f) && (Game1.character[MORTIMER].cAnim.key>=13)) && (Game1.character[CIRCE].exists)) && Game1.character[CIRCE].cAnim.animName!="stabdie"))
					{
						Game1.character[CIRCE].grabbedBy=(-1);
						Game1.character[MORTIMER].grabbing=(-1);
						Game1.character[CIRCE].cAnim.SetAnimation("stabdie");
						Game1.character[CIRCE].state=0;
						QuakeManager.SetQuake(0.5f);
						Sound.PlaySnd(Sound.Category.FX, "bass");
					}
					if (((prevFrame<41f) && (frame>=41f)))
					{
						Game1.character[TEPES].cAnim.SetAnimation("rocksad");
					}
					if (((prevFrame<43f) && (frame>=43f)))
					{
						Game1.character[TEPES].cAnim.SetAnimation("rockmad");
					}
					if ((((((frame>44.24f) && (frame<48.24f))) && (Game1.character[TEPES].cAnim.animName=="rockmad"))))
					{
						// This runs only while Tepes is still in "rockmad". Over 44.24 to 48.24 he
						// moves linearly to 240 right of Mortimer, plus a sine arc in Z that peaks
						// at +1400 at frame 46.24. traj is zeroed each tick while loc is set
						// directly.
						Vector3 flyFrom=new Vector3(2685f, 884f, 128f);
						Vector3 flyTo=Game1.character[MORTIMER].loc+new Vector3(240f, 0f, 0f);
						float flyProg=frame-44.24f;
						flyProg/=4f;
						Game1.character[TEPES].loc=flyFrom+(flyTo-flyFrom)*flyProg;
						Game1.character[TEPES].loc.Z+=((float)(Math.Sin((double)((flyProg*MathHelper.Pi))))*1400f);
						Game1.character[TEPES].traj=default(Vector3);
					}
					if (((prevFrame<47.65f) && (frame>=47.65f)))
					{
						// Mortimer turns right and restarts "rockexe". The face and frame tests
						// below keep this Tepes grab apart from the earlier Circe grab.
						Game1.character[MORTIMER].face=1;
						Game1.character[MORTIMER].cAnim.SetAnimation("rockexe", true);
					}
					if ((((((((Game1.character[MORTIMER].cAnim.animName=="rockexe") && Game1.character[MORTIMER].face==1)) && (frame>47f))) && (frame<50f))) && Game1.character[MORTIMER].cAnim.key>=8)
					{
						if (Game1.character[MORTIMER].grabbing!=TEPES)
						{
							Sound.PlaySnd(Sound.Category.FX, "chunk");
							Sound.PlaySnd(Sound.Category.FX, "bass");
							Sound.PlaySnd(Sound.Category.FX, "crush");
						}
						Game1.character[MORTIMER].grabbing=TEPES;
						Game1.character[TEPES].grabbedBy=MORTIMER;
						QuakeManager.SetQuake(0.5f);
					}
					if (((((frame>50f) && (Game1.character[MORTIMER].cAnim.key>=12)) && (Game1.character[TEPES].exists)) && Game1.character[TEPES].cAnim.animName!="stabdie"))
					{
						// After 50, with the animation at key 12, Tepes is released, plays
						// "stabdie" and is dropped to ground height.
						Game1.character[TEPES].grabbedBy=(-1);
						Game1.character[MORTIMER].grabbing=(-1);
						Game1.character[TEPES].cAnim.SetAnimation("stabdie");
						Game1.character[TEPES].state=0;
						Game1.character[TEPES].loc.Z=Game1.Map().GetGround(Game1.character[TEPES].loc);
						QuakeManager.SetQuake(0.5f);
						Sound.PlaySnd(Sound.Category.FX, "bass");
					}
					if (((prevFrame<=55f) && (frame>55f)))
					{
						Game1.character[BAAL].cAnim.SetAnimation("cont");
					}
					if (((prevFrame<=60f) && (frame>60f)))
					{
						Game1.character[MORTIMER].face=0;
						Game1.character[MORTIMER].cAnim.SetAnimation("activate");
					}
					if (((prevFrame<=32f) && (frame>32f)))
					{
						Music.SetMusic(Music.TRACK_DRONE);
					}
					if (((prevFrame<=48f) && (frame>48f)))
					{
						Music.SetMusic(Music.TRACK_EPIC);
					}
					if (((prevFrame<=61.5f) && (frame>61.5f)))
					{
						// At 61.5 the stands and Baal are removed, and every present player goes
						// back to "idle".
						Game1.character[STAND_CHARLIE].exists=false;
						Game1.character[STAND_LESTER].exists=false;
						Game1.character[STAND_TOMMY].exists=false;
						Game1.character[STAND_REX].exists=false;
						Game1.character[STAND_KELLY].exists=false;
						Game1.character[BAAL].exists=false;
						int i=0;
						while (i<Character.PLAYER_MAX)
						{
							if (Game1.character[i].exists)
							{
								Game1.character[i].cAnim.SetAnimation("idle");
							}
							i++;
						}
					}
					if ((((frame>=64f))))
					{
						// At 64 the mode 2 fight starts, unless the present players between them
						// hold all five relics per GetSmockula; each relic may be on a different
						// player. In that case mode 4 is chosen and the current camera is stored
						// in destVec/destZoom as its starting framing.
						mode=2;
						frame=0f;
						bool hasEyeball=false;
						bool hasLiver=false;
						bool hasTooth=false;
						bool hasBrain=false;
						bool hasHeart=false;
						int i=0;
						while (i<Character.PLAYER_MAX)
						{
							if (Game1.character[i].exists)
							{
								hasEyeball=(hasEyeball || Game1.character[i].stats.relics.GetSmockula(RelicMgr.RELIC_EYEBALL));
								hasLiver=(hasLiver || Game1.character[i].stats.relics.GetSmockula(RelicMgr.RELIC_LIVER));
								hasTooth=(hasTooth || Game1.character[i].stats.relics.GetSmockula(RelicMgr.RELIC_TOOTH));
								hasBrain=(hasBrain || Game1.character[i].stats.relics.GetSmockula(RelicMgr.RELIC_BRAIN));
								hasHeart=(hasHeart || Game1.character[i].stats.relics.GetSmockula(RelicMgr.RELIC_HEART));
							}
							i++;
						}
						if ((((((hasEyeball && hasLiver) && hasTooth) && hasBrain) && hasHeart)))
						{
							mode=4;
							frame=0f;
							destVec=ScrollManager.scroll;
							destZoom=ScrollManager.zoom;
						}
					}
					break;
				case 2:
					Game1.map.xLim=3500f;
					frame+=Game1.frameTime;
					if (((prevFrame<5f) && (frame>=5f)))
					{
						// The "active" flag is set once, on the tick frame crosses 5.
						Game1.map.mapScript.SetFlag("active");
					}
					if (!Game1.character[SMOCKULA].exists)
					{
						// If Smockula is absent, it spawns 2000 above Mortimer. Every tick it is
						// then kept ethereal at full HP, in "ghost", and turned to face Mortimer.
						Game1.character[SMOCKULA].Init(Game1.character[MORTIMER].loc+new Vector3(0f, 0f, 2000f), -1, "smockula", Character.Team.BadGuys);
					}
					Vector3 ghostTarget=Game1.character[MORTIMER].loc+new Vector3(0f, -80f, 300f);
					if (Game1.character[MORTIMER].hp<0f)
					{
						// Once Mortimer's hp is below 0 the target lifts to Z 2000, and the ghost
						// is removed after it passes 1500.
						ghostTarget.Z=2000f;
					}
					Game1.character[SMOCKULA].state=1;
					Game1.character[SMOCKULA].traj=default(Vector3);
					// With face 0 the target sits 100 to the right; with face 1 it sits 100 to the
					// left.
					ghostTarget.X+=(((0.5f-Game1.character[MORTIMER].face))*200f);
					// Each tick covers frameTime*5 of the remaining gap, so the approach is
					// exponential. For example, a frameTime of 0.02 closes 10% of the gap.
					Game1.character[SMOCKULA].loc=Game1.character[SMOCKULA].loc+(ghostTarget-Game1.character[SMOCKULA].loc)*Game1.frameTime*5f;
					Game1.character[SMOCKULA].face=((Game1.character[SMOCKULA].loc.X>Game1.character[MORTIMER].loc.X)?0:1);
					Game1.character[SMOCKULA].ethereal=true;
					Game1.character[SMOCKULA].cAnim.SetAnimation("ghost");
					Game1.character[SMOCKULA].hp=Game1.character[SMOCKULA].GetMaxHP();
					if (((Game1.character[MORTIMER].hp<0f) && (Game1.character[SMOCKULA].loc.Z>1500f)))
					{
						Game1.character[SMOCKULA].exists=false;
					}
					break;
				case 4:
					Game1.map.xLim=3500f;
					frame+=Game1.frameTime;
					// The relic intro lasts 9 frame units. Mortimer's boss flag is off from frame
					// 2, and is turned back on when mode 1 begins.
					if (frame<9f)
					{
						if (frame>2f)
						{
							Game1.character[MORTIMER].boss=false;
						}
						if (!Game1.character[SMOCKULA].exists)
						{
							Game1.character[SMOCKULA].Init(Game1.character[MORTIMER].loc, -1, "smockula", Character.Team.BadGuys);
							Game1.character[SMOCKULA].flags="smockula";
						}
						// Smockula is pinned at Mortimer plus (-200, 100, 100) and descends from
						// an extra (5-frame)*200 in Z. It starts 1000 higher at frame 0 and is in
						// place at 5.
						Game1.character[SMOCKULA].loc=Game1.character[MORTIMER].loc+new Vector3((-200f), 100f, 100f);
						if (frame<5f)
						{
							Game1.character[SMOCKULA].loc.Z+=((5f-frame)*200f);
						}
						Game1.character[SMOCKULA].state=1;
						Game1.character[SMOCKULA].traj=default(Vector3);
						Game1.character[SMOCKULA].face=0;
						if (frame<5f)
						{
							Game1.character[SMOCKULA].cAnim.SetAnimation("ghost");
						}
						else if (frame<6f)
						{
							Game1.character[SMOCKULA].cAnim.SetAnimation("idle");
						}
						else if ((((prevFrame<6f) && (frame>=6f))))
						{
							Game1.character[SMOCKULA].cAnim.SetAnimation("activate");
						}
						int i=0;
						while (i<Character.PLAYER_MAX)
						{
							if (Game1.character[i].exists)
							{
								if (frame<5f)
								{
									// Each present player plays "chargeup" until frame 5, then
									// "idle".
									Game1.character[i].cAnim.SetAnimation("chargeup");
								}
								else
								{
									Game1.character[i].cAnim.SetAnimation("idle");
								}
							}
							i++;
						}
					}
					else
					{
						Game1.character[MORTIMER].boss=true;
						mode=1;
						frame=0f;
					}
					break;
				case 1:
					Game1.map.xLim=3500f;
					frame+=Game1.frameTime;
					if (((prevFrame<5f) && (frame>=5f)))
					{
						Game1.map.mapScript.SetFlag("active");
					}
					// When the map script has the "smockula" flag, control passes to the
					// SMOCKULA_DIE mode and the script jumps to the "smockula" tag.
					if (Game1.map.mapScript.flags.Contains("smockula"))
					{
						Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SMOCKULA_DIE);
						Game1.map.mapScript.Gototag("smockula");
					}
					// While Mortimer's hp is below 0, Smockula rises 1000 per frame unit and is
					// removed once above Z 1500.
					if (Game1.character[MORTIMER].hp<0f)
					{
						Game1.character[SMOCKULA].loc.Z+=Game1.frameTime*1000f;
						if (Game1.character[SMOCKULA].loc.Z>1500f)
						{
							Game1.character[SMOCKULA].exists=false;
						}
					}
					break;
			}
			// base.Update runs after every mode, including on ticks where the code above switched
			// mode.
			base.Update();
		}
	}
}
