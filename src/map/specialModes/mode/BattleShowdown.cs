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
	/// Scripted special mode driven by the inherited mode and frame fields. Mode 3 waits for
	/// players to join their stands, mode 0 plays the cutscene, mode 2 is the normal boss fight,
	/// and mode 4 is the relic intro that hands off to mode 1, the fight with the extra boss.
	/// Character slots 0-3 are players, 5-9 are the stands, and 10-14 are the bosses.
	/// </summary>
	public class BattleShowdown : SpecialMode
	{
		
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
		
		internal override bool GetCinemaBars()
		{
			
			if (((mode==2) || (mode==1)))
			{
				return false;
			}
			return true;
		}
		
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
		
		internal override bool HostNetSend(PacketWriter writer)
		{
			
			SendInPre(writer);
			return base.HostNetSend(writer);
		}
		
		internal override void ClientNetReceive(PacketReader reader)
		{
			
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
		/// Hides the stand of each player who has already joined, using inReady received from the
		/// other side.
		/// </summary>
		private void ClearStands()
		{
			
			int num=0;
			while (num<4)
			{
				if (((Game1.character[num].exists) && (inReady[num]>0f)))
				{
					int num2=GetStandIdxFromChar(Game1.character[num]);
					if (num2>(-1))
					{
						Game1.character[num2].exists=false;
					}
				}
				num++;
			}
		}
		
		internal override void ClientNetSend(PacketWriter writer)
		{
			
			SendInPre(writer);
			base.ClientNetSend(writer);
		}
		
		/// <summary>
		/// Maps a player's band member (defIdx 0-4) to that member's stand slot 5-9. Any other
		/// defIdx returns -1, and callers skip it.
		/// </summary>
		private int GetStandIdxFromChar(Character c)
		{
			int result;
			int num=Game1.character[c.ID].defIdx;
			switch (num)
			{
				case 0:
					result=5;
					break;
				case 1:
					result=6;
					break;
				case 2:
					result=7;
					break;
				case 3:
					result=8;
					break;
				case 4:
					result=9;
					break;
				default:
					result=(-1);
					break;
			}
			return result;
		}
		
		/// <summary>
		/// While players are joining, shows the action prompt at the stand when a player is close
		/// enough to join.
		/// </summary>
		internal override Vector2 GetXActionVec(Character c)
		{
			
			if (((Game1.map.transMgr.trans==0) && (mode==3)))
			{
				if (inReady[c.ID]<=0f)
				{
					int num=GetStandIdxFromChar(c);
					if (num>(-1))
					{
						Vector3 vector3=c.loc-Game1.character[num].loc;
						if ((((((vector3.X>(-100f)) && (vector3.X<100f)) && (vector3.Y<50f)) && (vector3.Y>(-50f)))))
						{
							return ScrollManager.GetScreenLoc(Game1.character[num].loc, 0);
						}
					}
				}
				return base.GetXActionVec(c);
			}
			return base.GetXActionVec(c);
		}
		private const int WILDCARD_IDX=4;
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
			
			bool flag=((Game1.map.transMgr.trans==0) && (!DebugMgr.vidRecordMode));
			if (((!flag) || (DebugCam.hideHud)))
			{
			}
			else
			{
				if (mode==3)
				{
					int num=0;
					while (num<4)
					{
						if (((Game1.character[num].exists) && (inReady[num]<=0f)))
						{
							int index=GetStandIdxFromChar(Game1.character[num]);
							if (index>(-1))
							{
								DrawCharMarker(index, num);
							}
						}
						num++;
					}
				}
				int num2=0;
				while (num2<4)
				{
					// Track hit counts are zeroed on every draw regardless of mode.
					Game1.map.specialModeMgr.trackMgr.charTrack[num2].hitCount=0;
					num2++;
				}
				if (((mode==0) && (frame<11f)))
				{
					Game1.map.specialModeMgr.trackMgr.Draw();
				}
				if (mode!=4)
				{
					base.DrawMarkers();
				}
				else
				{
					// The relic ring fades in over the first second and fades out between 4.8 and
					// 5 seconds. Five relics are spaced 72 degrees apart and make a full turn
					// every 4 seconds.
					if (frame>=5f)
					{
						return;
					}
					float num3=frame;
					if (num3>1f)
					{
						num3=1f;
					}
					
					if (frame>4.8f)
					{
						num3=(5f-frame)*5f;
					}
					int num4=0;
					while (num4<5)
					{
						int relic_type=MORTIMER;
						switch (num4)
						{
							case 0:
								relic_type=MORTIMER;
								break;
							case 1:
								relic_type=36;
								break;
							case 2:
								relic_type=17;
								break;
							case 3:
								relic_type=37;
								break;
							case 4:
								relic_type=15;
								break;
						}
						Vector2 vector=new Vector2((float)(Math.Cos((double)((((float)(num4)/5f+(frame*0.25f))*6.28318548f)))), (float)(Math.Sin((double)((((float)(num4)/5f+(frame*0.25f))*6.28318548f)))));
						Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.screenSize/2f+vector*100f, SMOCKULA, new Vector2(1f, 1f), 0f, 1f, 1f, 1f, num3);
						RelicMgr.DrawRelic(ScrollManager.screenSize/2f+vector*100f, num3, relic_type, 1f);
						num4++;
					}
				}
			}
		}
		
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
		/// Camera script. Each span either holds a shot or cosine-eases between two shots, and the
		/// ease progress always runs 0..1 across the span. Spans of length 0.5 multiply by 2, and
		/// spans of 0.25 multiply by 4.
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
						if (frame<5f)
						{
							// For example, at frame 3 the progress is (3-1)/4 = 0.5, so the camera
							// is at the cosine midpoint between the player view and the villains.
							ScrollManager.scroll=origVec+(destVec-origVec)*Trig.GetCosProg(((frame-1f)/4f));
							ScrollManager.zoom=origZoom+((destZoom-origZoom)*Trig.GetCosProg(((frame-1f)/4f)));
						}
						else
						{
							ScrollManager.scroll=destVec;
							ScrollManager.zoom=destZoom;
						}
					}
					// From 12.75 to 15.25 the base shot is a tighter view. The zooms on Kelly
					// (slot 9) during the lightning windows then ease out from it.
					if ((((frame>=12.75f) && (frame<=15.25f))))
					{
						destZoom=(-5f);
						ScrollManager.zoom=destZoom;
						destVec.Y-=180f;
						ScrollManager.scroll=destVec;
					}
					if ((((((((frame>11f) && (frame<13f))) || ((((frame>15f) && (frame<17f)))))))))
					{
						float num=1f;
						if (((frame>=11f) && (frame<11.25f)))
						{
							num=((frame-11f)*4f);
						}
						else
						{
							if (((frame>12.75f) && (frame<=13f)))
							{
								num=((13f-frame)*4f);
							}
							else
							{
								if (((frame>=15f) && (frame<15.25f)))
								{
									num=((frame-15f)*4f);
								}
								else
								{
									if (((frame>16f) && (frame<=17f)))
									{
										// This ramp runs over 1 second instead of 0.25, so the
										// zoom-out at the end of the second lightning is slower.
										num=17f-frame;
									}
								}
							}
						}
						Vector2 vector=new Vector2(Game1.character[9].loc.X, Game1.character[9].loc.Y-360f);
						float num2=-8f;
						ScrollManager.scroll=destVec+(vector-destVec)*Trig.GetCosProg(num);
						ScrollManager.zoom=destZoom+((num2-destZoom)*Trig.GetCosProg(num));
						QuakeManager.SetQuake(0.5f);
					}
					if (frame>17f)
					{
						Vector2 vector2=new Vector2(Game1.character[MORTIMER].loc.X-100f, Game1.character[MORTIMER].loc.Y-410f);
						Vector2 vector3=new Vector2(Game1.character[CIRCE].loc.X, Game1.character[CIRCE].loc.Y-380f);
						Vector2 vector4=new Vector2(Game1.character[TEPES].loc.X, Game1.character[TEPES].loc.Y-Game1.character[TEPES].loc.Z-250f);
						Vector2 vector5=new Vector2(Game1.character[BAAL].loc.X-100f, Game1.character[BAAL].loc.Y-380f);
						float num3=-9f;
						float num4=-8f;
						float num5=-6f;
						float num6=1f;
						// Mortimer's framing follows his scripted moves: 200 left at 32 for the
						// first execution, 500 right at 42, then 200 left at 60.
						if (frame>32f)
						{
							if (frame<33f)
							{
								vector2.X-=((frame-32f)*200f);
							}
							else
							{
								vector2.X-=200f;
							}
						}
						if (frame>42f)
						{
							if (frame<43f)
							{
								vector2.X+=((frame-42f)*500f);
							}
							else
							{
								vector2.X+=500f;
							}
						}
						if (frame>60f)
						{
							if (frame<61f)
							{
								vector2.X-=((frame-60f)*200f);
							}
							else
							{
								vector2.X-=200f;
							}
						}
						if (frame>22f)
						{
							if (frame<23f)
							{
								vector3.X+=((frame-22f)*200f);
							}
							else
							{
								vector3.X+=200f;
							}
						}
						if (frame<18f)
						{
							num6=frame-17f;
							ScrollManager.scroll=destVec+(vector3-destVec)*Trig.GetCosProg(num6);
							ScrollManager.zoom=destZoom+((num3-destZoom)*Trig.GetCosProg(num6));
						}
						else
						{
							if (frame<21.5f)
							{
								ScrollManager.scroll=vector3;
								ScrollManager.zoom=num3;
							}
							else
							{
								if (frame<22f)
								{
									num6=((frame-21.5f)*2f);
									ScrollManager.scroll=vector3+(vector2-vector3)*Trig.GetCosProg(num6);
									ScrollManager.zoom=num3+((num4-num3)*Trig.GetCosProg(num6));
								}
								else
								{
									if (frame<23.5f)
									{
										ScrollManager.scroll=vector2;
										ScrollManager.zoom=num4;
									}
									else
									{
										if (frame<24.5f)
										{
											num6=frame-23.5f;
											ScrollManager.scroll=vector2+(vector3-vector2)*Trig.GetCosProg(num6);
											ScrollManager.zoom=num4+((num3-num4)*Trig.GetCosProg(num6));
										}
										else
										{
											if (frame<26f)
											{
												ScrollManager.scroll=vector3;
												ScrollManager.zoom=num3;
											}
											else
											{
												if (frame<26.5f)
												{
													num6=((frame-26f)*2f);
													ScrollManager.scroll=vector3+(vector2-vector3)*Trig.GetCosProg(num6);
													ScrollManager.zoom=num3+((num4-num3)*Trig.GetCosProg(num6));
												}
												else
												{
													if (frame<28f)
													{
														ScrollManager.scroll=vector2;
														ScrollManager.zoom=num4;
													}
													else
													{
														if (frame<28.5f)
														{
															num6=((frame-28f)*2f);
															ScrollManager.scroll=vector2+(vector3-vector2)*Trig.GetCosProg(num6);
															ScrollManager.zoom=num4+((num3-num4)*Trig.GetCosProg(num6));
														}
														else
														{
															if (frame<30f)
															{
																ScrollManager.scroll=vector3;
																ScrollManager.zoom=num3;
															}
															else
															{
																if (frame<30.5f)
																{
																	num6=((frame-30f)*2f);
																	ScrollManager.scroll=vector3+(vector2-vector3)*Trig.GetCosProg(num6);
																	ScrollManager.zoom=num3+((num4-num3)*Trig.GetCosProg(num6));
																}
																else
																{
																	if (frame<41f)
																	{
																		ScrollManager.scroll=vector2;
																		ScrollManager.zoom=num4;
																	}
																	else
																	{
																		if (frame<42f)
																		{
																			num6=frame-41f;
																			ScrollManager.scroll=vector2+(vector4-vector2)*Trig.GetCosProg(num6);
																			ScrollManager.zoom=num4+((num3-num4)*Trig.GetCosProg(num6));
																		}
																		else
																		{
																			if (frame<47f)
																			{
																				ScrollManager.scroll=vector4;
																				ScrollManager.zoom=num3;
																			}
																			else
																			{
																				if (frame<47.5f)
																				{
																					num6=((frame-47f)*2f);
																					ScrollManager.scroll=vector4+(vector2-vector4)*Trig.GetCosProg(num6);
																					ScrollManager.zoom=num3+((num4-num3)*Trig.GetCosProg(num6));
																				}
																				else
																				{
																					if (frame<55f)
																					{
																						ScrollManager.scroll=vector2;
																						ScrollManager.zoom=num4;
																					}
																					else
																					{
																						if (frame<56f)
																						{
																							num6=frame-55f;
																							ScrollManager.scroll=vector2+(vector5-vector2)*Trig.GetCosProg(num6);
																							ScrollManager.zoom=num4+((num3-num4)*Trig.GetCosProg(num6));
																						}
																						else
																						{
																							if (frame<60f)
																							{
																								Vector2 vector6=vector5+new Vector2(100f, (-60f));
																								float num7=0f;
																								if (frame<56f)
																								{
																									num7=0f;
																								}
																								else
																								{
																									if (frame<56.25f)
																									{
																										num7=((frame-56f)*4f);
																									}
																									else
																									{
																										if (frame<58f)
																										{
																											num7=1f;
																										}
																										else
																										{
																											if (frame<60f)
																											{
																												num7=(60f-frame)/2f;
																											}
																											else
																											{
																												num7=0f;
																											}
																										}
																									}
																								}
																								ScrollManager.scroll=vector5+(vector6-vector5)*num7;
																								ScrollManager.zoom=num3+((num5-num3)*num7);
																							}
																							else
																							{
																								if (frame<61f)
																								{
																									num6=frame-60f;
																									ScrollManager.scroll=vector5+(vector2-vector5)*Trig.GetCosProg(num6);
																									ScrollManager.zoom=num3+((num4-num3)*Trig.GetCosProg(num6));
																								}
																								else
																								{
																									if (frame<63f)
																									{
																										ScrollManager.scroll=vector2;
																										ScrollManager.zoom=num4;
																										// The final Mortimer shot is stored into catalog
																										// mode 10, which lets the follow-on mode start from
																										// this camera.
																										Game1.map.specialModeMgr.catalog.mode[MORTIMER].destVec=vector2;
																										Game1.map.specialModeMgr.catalog.mode[MORTIMER].destZoom=num4;
																									}
																									else
																									{
																										if (frame<64f)
																										{
																											num6=frame-63f;
																											ScrollManager.scroll=vector2+(origVec-vector2)*Trig.GetCosProg(num6);
																											ScrollManager.zoom=num4+((origZoom-num4)*Trig.GetCosProg(num6));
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
					// Quake is added after all shots so every case shakes, including the held
					// ones.
					ScrollManager.scroll+=QuakeManager.GetQuakeVec();
					break;
				case 4:
					Vector2 vector7=new Vector2(Game1.character[SMOCKULA].loc.X, Game1.character[SMOCKULA].loc.Y-Game1.character[SMOCKULA].loc.Z-200f);
					float num8=-6f;
					if (frame<1f)
					{
						float num9=frame;
						ScrollManager.scroll=destVec+(origVec-destVec)*Trig.GetCosProg(num9);
						ScrollManager.zoom=destZoom+((origZoom-destZoom)*Trig.GetCosProg(num9));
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
								float num10=frame-1.5f;
								ScrollManager.scroll=origVec+(vector7-origVec)*Trig.GetCosProg(num10);
								ScrollManager.zoom=origZoom+((num8-origZoom)*Trig.GetCosProg(num10));
							}
							else
							{
								ScrollManager.scroll=vector7;
								ScrollManager.zoom=num8;
							}
						}
					}
					// Mode 4 keeps catalog mode 10 aimed at Smockula, so whatever takes over
					// starts from this shot.
					Game1.map.specialModeMgr.catalog.mode[MORTIMER].destVec=vector7;
					Game1.map.specialModeMgr.catalog.mode[MORTIMER].destZoom=num8;
					break;
			}
			base.UpdateScroll();
		}
		
		internal override void SetGradients(MapFX mapFx)
		{
			
			if (mode==0)
			{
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
					float num=frame-33f;
					if (num>1f)
					{
						num=1f;
					}
					if (frame>40f)
					{
						num=41f-frame;
					}
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f)+Rand.GetRandomVec2((-1f), 1f, (-1f), 1f)*0.1f, num*0.1f);
					// The tint pulses as a triangle wave: twice per second, peaking at 0.5, and
					// scaled by the window's fade-in and fade-out. The 48-56 window reuses the 33
					// offset, so its phase matches the earlier pulse.
					float num2=frame-33f;
					num2=num2*2f;
					num2-=(int)(num2);
					if (num2>0.5f)
					{
						num2=1f-num2;
					}
					num2*=num;
					mapFx.tG-=num2;
					mapFx.tB-=num2;
					mapFx.bG-=num2;
					mapFx.bB-=num2;
				}
				if (((frame>48f) && (frame<56f)))
				{
					float num3=frame-48f;
					if (num3>1f)
					{
						num3=1f;
					}
					if (frame>55f)
					{
						num3=56f-frame;
					}
					FXDraw.SetBurst(new Vector2(0.5f, 0.5f)+Rand.GetRandomVec2((-1f), 1f, (-1f), 1f)*0.1f, num3*0.1f);
					float num4=frame-33f;
					num4=num4*2f;
					num4-=(int)(num4);
					if (num4>0.5f)
					{
						num4=1f-num4;
					}
					num4*=num3;
					mapFx.tG-=num4;
					mapFx.tB-=num4;
					mapFx.bG-=num4;
					mapFx.bB-=num4;
				}
			}
			else
			{
				if (mode==4)
				{
					if (frame<5f)
					{
						// Over the 5-second relic intro, brightness, saturation and burn ramp
						// linearly to full. Gamma gets an extra 0..1 boost in the last second,
						// then drops from +2 to 0 between 5 and 6.
						float num5=frame*0.2f;
						if (num5>1f)
						{
							num5=1f;
						}
						float num6=frame-4f;
						if (num6>1f)
						{
							num6=1f;
						}
						if (num6<0f)
						{
							num6=0f;
						}
						mapFx.brite+=num5;
						mapFx.gamma+=((num5*0.4f)+num6);
						mapFx.sat+=(num5*3f);
						mapFx.burnR-=(num5*2f);
						mapFx.burnG-=(num5*2f);
						mapFx.burnB-=(num5*2f);
					}
					else
					{
						if (frame<6f)
						{
							float num7=6f-frame;
							mapFx.gamma+=(num7*2f);
						}
					}
				}
			}
			base.SetGradients(mapFx);
		}
		
		internal override bool GetGrindDraw()
		{
			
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
		/// Places the five stands and four villains, then starts the join phase (mode 3). Stand
		/// slots 5 and 9 use the "stand" weapon, and the rest use "gstand".
		/// </summary>
		public override void Init()
		{
			
			Game1.map.transMgr.canTransLeft=false;
			Game1.character[5].Init(new Vector3(1734f, 746f, 128f), -1, "charlie", Character.Team.GoodGuys);
			Game1.character[6].Init(new Vector3(1309f, 830f, 128f), -1, "lester", Character.Team.GoodGuys);
			Game1.character[7].Init(new Vector3(1505f, 620f, 128f), -1, "tommy", Character.Team.GoodGuys);
			Game1.character[8].Init(new Vector3(1255f, 668f, 128f), -1, "rex", Character.Team.GoodGuys);
			Game1.character[9].Init(new Vector3(1549f, 803f, 128f), -1, "kelly", Character.Team.GoodGuys);
			Game1.map.mapScript.flags.Clear();
			int num=5;
			while (num<=9)
			{
				Game1.character[num].cAnim.SetAnimation("standonly", true);
				Game1.character[num].charAI.aiDef=0;
				Game1.character[num].face=1;
				Game1.character[num].SetBand(0);
				Game1.character[num].SetDefaultClothes(false);
				int num2=num;
				if (num2==5 || num2==9)
				{
					Game1.character[num].weapon=Game1.weapons.GetWeapon("stand");
				}
				else
				{
					Game1.character[num].weapon=Game1.weapons.GetWeapon("gstand");
				}
				num++;
			}
			Game1.character[MORTIMER].Init(new Vector3(2435f, 780f, 0f), -1, "mortimer", Character.Team.BadGuys);
			Game1.character[TEPES].Init(new Vector3(2685f, 884f, 0f), -1, "tepes", Character.Team.BadGuys);
			Game1.character[CIRCE].Init(new Vector3(2580f, 686f, 0f), -1, "circe", Character.Team.BadGuys);
			Game1.character[BAAL].Init(new Vector3(2938f, 672f, 0f), -1, "baal", Character.Team.BadGuys);
			Game1.character[MORTIMER].flags="mortimer";
			int num3=MORTIMER;
			while (num3<=BAAL)
			{
				Game1.character[num3].cAnim.SetAnimation("rockidle", true);
				Game1.character[num3].face=0;
				num3++;
			}
			Music.SetMusic(0);
			mode=3;
			frame=0f;
			base.Init();
		}
		
		public override void Update()
		{
			
			float num=frame;
			switch (mode)
			{
				case 3:
					FixDeadChars();
					bool flag=false;
					bool flag2=false;
					bool flag3=false;
					bool flag4=false;
					bool flag5=false;
					int num2=0;
					while (num2<4)
					{
						if (Game1.character[num2].exists)
						{
							int idx=Game1.character[num2].defIdx;
							switch (idx)
							{
								case 0:
									flag=true;
									break;
								case 1:
									flag2=true;
									break;
								case 2:
									flag3=true;
									break;
								case 3:
									flag4=true;
									break;
								case 4:
									flag5=true;
									break;
							}
						}
						num2++;
					}
					if (!flag)
					{
						Game1.character[5].cAnim.SetAnimation("standrock");
					}
					if (!flag2)
					{
						Game1.character[6].cAnim.SetAnimation("standrock");
					}
					if (!flag3)
					{
						Game1.character[7].cAnim.SetAnimation("standrock");
					}
					if (!flag4)
					{
						Game1.character[8].cAnim.SetAnimation("standrock");
					}
					if (!flag5)
					{
						Game1.character[9].cAnim.SetAnimation("standrock");
					}
					// frame loops 0..1 while waiting. It is reset to 0 when the cutscene begins.
					frame+=Game1.frameTime;
					if (frame>1f)
					{
						frame=0f;
					}
					bool flag6=true;
					int num3=0;
					while (num3<4)
					{
						if (Game1.character[num3].exists)
						{
							int num4=GetStandIdxFromChar(Game1.character[num3]);
							if (num4>(-1))
							{
								Game1.character[num4].ethereal=true;
							}
						}
						num3++;
					}
					// The villains are kept untouchable and at full HP until the cutscene ends.
					int num5=MORTIMER;
					while (num5<=BAAL)
					{
						Game1.character[num5].bossInFrame=false;
						Game1.character[num5].ethereal=true;
						Game1.character[num5].hp=Game1.character[num5].GetMaxHP();
						num5++;
					}
					if (Game1.map.transMgr.trans!=0)
					{
						break;
					}
					int num6=0;
					while (num6<4)
					{
						if (Game1.character[num6].exists)
						{
							if (Game1.character[num6].loc.X>2000f)
							{
								// Players are held left of x=2000 so they cannot walk into the
								// villains before joining.
								Game1.character[num6].loc.X=2000f;
							}
							int num7=GetStandIdxFromChar(Game1.character[num6]);
							if (num7>(-1))
							{
								Game1.character[num7].ethereal=true;
								if (inReady[num6]<=0f)
								{
									flag6=false;
									Vector3 vector3=Game1.character[num6].loc-Game1.character[num7].loc;
									// A join needs the player within 100 units horizontally and 50
									// vertically of their stand, attack pressed, and the player
									// idle with no teamup active. GetXActionVec uses the same box
									// for its prompt.
									if ((((((((((((((vector3.X>(-100f)) && (vector3.X<100f)) && (vector3.Y<50f)) && (vector3.Y>(-50f)))) && (Game1.character[num6].charKeys.keyAttack))) && (Game1.character[num6].charTeamup.state==0))) && (Game1.character[num6].state==0))))))
									{
										Game1.character[num6].loc=Game1.character[num7].loc;
										Game1.character[num6].face=1;
										// The stand disappears and the player takes its place and
										// weapon. ClearStands repeats this on network receive, so
										// remote copies also hide the stands of players who have
										// joined.
										Game1.character[num7].exists=false;
										Game1.character[num6].cAnim.SetAnimation("standrock", true);
										Game1.character[num6].state=0;
										Game1.character[num6].weapon=Game1.character[num7].weapon;
										Game1.character[num6].weapon2=(-1);
										inReady[num6]=0.5f;
										Game1.map.transMgr.canTransLeft=false;
									}
								}
								else
								{
									inReady[num6]+=Game1.frameTime;
									if (inReady[num6]<1f)
									{
										flag6=false;
									}
								}
							}
						}
						num6++;
					}
					// The camera is recorded on every joining tick. When the cutscene starts,
					// origVec/origZoom hold the last free camera, and the cutscene pans away from
					// it and later returns to it.
					origZoom=ScrollManager.zoom;
					origVec=ScrollManager.scroll;
					// flag6 survives only if every present player with a valid stand has joined
					// and been on it for at least 1 second. inReady starts at 0.5 on join, so this
					// means 0.5 s after joining. If there are no present players, the cutscene
					// starts at once.
					if (flag6)
					{
						Game1.map.mapScript.SetFlag("allin");
						Music.SetMusic(-1);
						mode=0;
						frame=0f;
					}
					break;
				case 0:
					frame+=Game1.frameTime;
					if (((frame>5f) && (frame<10f)))
					{
						// Circe walks from x 2580 to 2000 between 5 and 10 seconds. At 7.5 she is
						// at 2290.
						float num8=2580f;
						float num9=2000f;
						Game1.character[CIRCE].loc.X=(num9-num8)*(frame-5f)/5f+num8;
					}
					// Most one-shot cue checks compare the previous frame (num) with the current
					// frame. Each cue fires on exactly one tick even when frameTime is large. The
					// ranged checks, by contrast, run on every frame inside their window.
					if (((frame>10f) && (num<=10f)))
					{
						Game1.character[CIRCE].cAnim.SetAnimation("torture");
						Music.SetMusic(18);
					}
					if (((frame>11f) && (frame<13f)))
					{
						int num10=0;
						// These loops cover slots 0-9, so players and stands together take the
						// lightning hits.
						while (num10<MORTIMER)
						{
							if (Game1.character[num10].exists)
							{
								Game1.character[num10].buffs.lightning=true;
								Game1.character[num10].cAnim.SetAnimation("hit");
							}
							num10++;
						}
					}
					if (((frame>13f) && (num<=13f)))
					{
						int num11=0;
						while (num11<MORTIMER)
						{
							if (Game1.character[num11].exists)
							{
								Game1.character[num11].buffs.lightning=true;
								Game1.character[num11].cAnim.SetAnimation("gasp");
							}
							num11++;
						}
					}
					if (((frame>14f) && (num<=14f)))
					{
						Game1.character[CIRCE].cAnim.SetAnimation("torture");
					}
					if (((frame>15f) && (frame<17f)))
					{
						int num12=0;
						while (num12<MORTIMER)
						{
							if (Game1.character[num12].exists)
							{
								Game1.character[num12].buffs.lightning=true;
								Game1.character[num12].cAnim.SetAnimation("hit");
							}
							num12++;
						}
					}
					if (((frame>17f) && (num<=17f)))
					{
						int num13=0;
						while (num13<MORTIMER)
						{
							if (Game1.character[num13].exists)
							{
								Game1.character[num13].buffs.lightning=true;
								Game1.character[num13].cAnim.SetAnimation("gasp");
							}
							num13++;
						}
					}
					if (((frame>17.5f) && (num<=17.5f)))
					{
						Game1.character[CIRCE].cAnim.SetAnimation("tortureno");
					}
					if (((frame>21f) && (num<=21f)))
					{
						Game1.character[MORTIMER].cAnim.SetAnimation("rockpoint");
					}
					if (((frame>24f) && (num<=24f)))
					{
						Game1.character[CIRCE].face=1;
						Game1.character[CIRCE].cAnim.SetAnimation("turnno");
					}
					if (((frame>26f) && (num<=26f)))
					{
						Game1.character[MORTIMER].cAnim.SetAnimation("rockaghast");
					}
					if (((frame>28f) && (num<=28f)))
					{
						Game1.character[CIRCE].face=0;
						Game1.character[CIRCE].cAnim.SetAnimation("turnno2", true);
					}
					if (((frame>30f) && (frame<32f)))
					{
						Vector3 vector4=Game1.character[CIRCE].loc+new Vector3(240f, 0f, 0f);
						Vector3 vector5=new Vector3(2435f, 780f, 0f);
						Game1.character[MORTIMER].loc=vector5+(vector4-vector5)*(frame-30f)/2f;
						Game1.character[MORTIMER].cAnim.SetAnimation("rockwalk");
					}
					if (((frame>32f) && (num<=32f)))
					{
						Game1.character[MORTIMER].cAnim.SetAnimation("rockexe");
					}
					// The first grab of Circe is detected by grabbing still differing from CIRCE.
					// That way the three crush sounds play once, while the quake is re-applied
					// every frame until frame 34.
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
					// The stabdie check makes the release run only once. Without it, stabdie would
					// restart every frame after key 13.
					if (((((frame>34f) && (Game1.character[MORTIMER].cAnim.key>=13)) && (Game1.character[CIRCE].exists)) && Game1.character[CIRCE].cAnim.animName!="stabdie"))
					{
						Game1.character[CIRCE].grabbedBy=(-1);
						Game1.character[MORTIMER].grabbing=(-1);
						Game1.character[CIRCE].cAnim.SetAnimation("stabdie");
						Game1.character[CIRCE].state=0;
						QuakeManager.SetQuake(0.5f);
						Sound.PlaySnd(Sound.Category.FX, "bass");
					}
					if (((num<41f) && (frame>=41f)))
					{
						Game1.character[TEPES].cAnim.SetAnimation("rocksad");
					}
					if (((num<43f) && (frame>=43f)))
					{
						Game1.character[TEPES].cAnim.SetAnimation("rockmad");
					}
					// Tepes flies in a straight line from his start to 240 units right of Mortimer
					// over 4 seconds, with Z raised by sin(t*pi)*1400. At t=0.5, two seconds in,
					// he is halfway across and 1400 up. traj is zeroed so physics does not fight
					// the scripted path.
					if ((((((frame>44.24f) && (frame<48.24f))) && (Game1.character[TEPES].cAnim.animName=="rockmad"))))
					{
						Vector3 vector6=new Vector3(2685f, 884f, 128f);
						Vector3 vector7=Game1.character[MORTIMER].loc+new Vector3(240f, 0f, 0f);
						float num14=frame-44.24f;
						num14/=4f;
						Game1.character[TEPES].loc=vector6+(vector7-vector6)*num14;
						Game1.character[TEPES].loc.Z+=((float)(Math.Sin((double)((num14*3.14159274f))))*1400f);
						Game1.character[TEPES].traj=default(Vector3);
					}
					if (((num<47.65f) && (frame>=47.65f)))
					{
						Game1.character[MORTIMER].face=1;
						Game1.character[MORTIMER].cAnim.SetAnimation("rockexe", true);
					}
					// The face==1 test separates this second rockexe, which Mortimer turns around
					// for at 47.65, from the first one on Circe. Otherwise the Circe grab window
					// could also grab Tepes.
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
						Game1.character[TEPES].grabbedBy=(-1);
						Game1.character[MORTIMER].grabbing=(-1);
						Game1.character[TEPES].cAnim.SetAnimation("stabdie");
						Game1.character[TEPES].state=0;
						// Tepes is still at his arc height here, so he is dropped to the ground
						// before dying.
						Game1.character[TEPES].loc.Z=Game1.Map().GetGround(Game1.character[TEPES].loc);
						QuakeManager.SetQuake(0.5f);
						Sound.PlaySnd(Sound.Category.FX, "bass");
					}
					if (((num<=55f) && (frame>55f)))
					{
						Game1.character[BAAL].cAnim.SetAnimation("cont");
					}
					if (((num<=60f) && (frame>60f)))
					{
						Game1.character[MORTIMER].face=0;
						Game1.character[MORTIMER].cAnim.SetAnimation("activate");
					}
					if (((num<=32f) && (frame>32f)))
					{
						Music.SetMusic(16);
					}
					if (((num<=48f) && (frame>48f)))
					{
						Music.SetMusic(23);
					}
					// At 61.5 the stands and Baal are removed, which lets the fight start with
					// only the players and Mortimer's side. Players are reset to idle to clear the
					// cutscene lightning animations.
					if (((num<=61.5f) && (frame>61.5f)))
					{
						Game1.character[5].exists=false;
						Game1.character[6].exists=false;
						Game1.character[7].exists=false;
						Game1.character[8].exists=false;
						Game1.character[9].exists=false;
						Game1.character[BAAL].exists=false;
						int num15=0;
						while (num15<4)
						{
							if (Game1.character[num15].exists)
							{
								Game1.character[num15].cAnim.SetAnimation("idle");
							}
							num15++;
						}
					}
					// The hidden fight needs every one of the five relics to be owned by some
					// present player, not necessarily all by the same player. The relic ids here
					// must match the ones drawn in DrawMarkers.
					if ((((frame>=64f))))
					{
						mode=2;
						frame=0f;
						bool flag7=false;
						bool flag8=false;
						bool flag9=false;
						bool flag10=false;
						bool flag11=false;
						int num16=0;
						while (num16<4)
						{
							if (Game1.character[num16].exists)
							{
								flag7=(flag7 || Game1.character[num16].stats.relics.GetSmockula(15));
								flag8=(flag8 || Game1.character[num16].stats.relics.GetSmockula(37));
								flag9=(flag9 || Game1.character[num16].stats.relics.GetSmockula(MORTIMER));
								flag10=(flag10 || Game1.character[num16].stats.relics.GetSmockula(36));
								flag11=(flag11 || Game1.character[num16].stats.relics.GetSmockula(17));
							}
							num16++;
						}
						if ((((((flag7 && flag8) && flag9) && flag10) && flag11)))
						{
							mode=4;
							frame=0f;
							// The current camera is saved as destVec/destZoom. Mode 4 can then
							// ease from it toward origVec during its first second.
							destVec=ScrollManager.scroll;
							destZoom=ScrollManager.zoom;
						}
					}
					break;
				case 2:
					Game1.map.xLim=3500f;
					frame+=Game1.frameTime;
					if (((num<5f) && (frame>=5f)))
					{
						Game1.map.mapScript.SetFlag("active");
					}
					if (!Game1.character[SMOCKULA].exists)
					{
						Game1.character[SMOCKULA].Init(Game1.character[MORTIMER].loc+new Vector3(0f, 0f, 2000f), -1, "smockula", Character.Team.BadGuys);
					}
					Vector3 vector8=Game1.character[MORTIMER].loc+new Vector3(0f, -80f, 300f);
					// Once Mortimer dies, the target is raised to Z 2000 so the ghost floats away.
					// It is removed once above Z 1500.
					if (Game1.character[MORTIMER].hp<0f)
					{
						vector8.Z=2000f;
					}
					Game1.character[SMOCKULA].state=1;
					Game1.character[SMOCKULA].traj=default(Vector3);
					vector8.X+=(((0.5f-Game1.character[MORTIMER].face))*200f);
					// Smockula eases toward a point above Mortimer, offset 100 units to the side
					// opposite Mortimer's facing: face 0 gives +100, face 1 gives -100. It closes
					// 5*frameTime of the gap each tick, which is about 8% per tick at 60 fps.
					Game1.character[SMOCKULA].loc=Game1.character[SMOCKULA].loc+(vector8-Game1.character[SMOCKULA].loc)*Game1.frameTime*5f;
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
					if (frame<9f)
					{
						if (frame>2f)
						{
							// Mortimer's boss flag is cleared from 2 s until the handoff to mode 1
							// at 9 s. For that stretch, only the ghost intro plays.
							Game1.character[MORTIMER].boss=false;
						}
						if (!Game1.character[SMOCKULA].exists)
						{
							Game1.character[SMOCKULA].Init(Game1.character[MORTIMER].loc, -1, "smockula", Character.Team.BadGuys);
							Game1.character[SMOCKULA].flags="smockula";
						}
						Game1.character[SMOCKULA].loc=Game1.character[MORTIMER].loc+new Vector3((-200f), 100f, 100f);
						if (frame<5f)
						{
							// Smockula descends from 1000 units above its spot to it over the
							// first 5 seconds.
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
						else if ((((num<6f) && (frame>=6f))))
						{
							Game1.character[SMOCKULA].cAnim.SetAnimation("activate");
						}
						int num17=0;
						while (num17<4)
						{
							if (Game1.character[num17].exists)
							{
								if (frame<5f)
								{
									Game1.character[num17].cAnim.SetAnimation("chargeup");
								}
								else
								{
									Game1.character[num17].cAnim.SetAnimation("idle");
								}
							}
							num17++;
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
					if (((num<5f) && (frame>=5f)))
					{
						Game1.map.mapScript.SetFlag("active");
					}
					if (Game1.map.mapScript.flags.Contains("smockula"))
					{
						// The map script flag switches the special mode to catalog entry 73 and
						// jumps the script to the smockula tag.
						Game1.map.specialModeMgr.Init(73);
						Game1.map.mapScript.Gototag("smockula");
					}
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
			base.Update();
		}
	}
}
