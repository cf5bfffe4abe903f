/*
 * Holds two map slots and treats the slot at curMap as the live level and the slot at 1-curMap as
 * the previous one, which stays visible while the transition manager reports drawing the other
 * map. Read clears the per-level state, loads a file into the live slot, and turns marker segments
 * into game objects. Layer 1 markers become weapon particles, smashables or actors and are removed
 * from the map; layer 0 markers become actors and are left in place. Update runs hazards,
 * platforms, links, both visible maps, the map script and the creeping left scroll bound each
 * frame. Draw, SetGradients and GetCeiling blend the two slots while a transition is running.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SmashEdit.smashables;
using CharlieWin.character;
using SheetEdit.TextureSheet;
using ClothesEdit.clothes;
using xCharEdit.Character;
using MapEdit.map;
using MapEdit;
using MapEdit.character;
using CharlieWin.loot.miscItems;
using CharlieWin.loot;
using FoodEdit.food;
using MonsterEdit.monsters;
using MapEdit.glows;
using CharlieWin.debug;
using CharlieWin.netplay;
using CharlieWin.player;
using CharlieWin.player.squiddlus;
using CharlieWin.map.back;
using CharlieWin.map.entities;
using CharlieWin.map.specialModes;
using CharlieWin.particles;
using CharlieXBLA.xdktools;

namespace CharlieWin.map
{
	/// <summary>
	/// Every blend and fallback below indexes the other slot as 1-curMap, so the map array must
	/// keep exactly two entries and curMap must stay 0 or 1.
	/// </summary>
	public class GameMap
	{
		/// <summary>
		/// Segments on layer 1 with this texture name are weapon pickup markers that Read turns
		/// into particles.
		/// </summary>
		public const string weapStr="weapons";
		public MapScript mapScript;
		public Map[] map = new Map[2];
		/// <summary>
		/// Read resets this to -1, and Update only runs the creeping xMin logic while it is above
		/// zero.
		/// </summary>
		public float xLim;
		public MapClearCatalog mapClearCatalog;
		public bool waitingForRightX;
		public bool waitingForLeftX;
		public bool freeTats;
		public bool barrelFix;
		/// <summary>
		/// Left scroll bound; Update sets it to 0 or advances it toward xLim - 3600.
		/// </summary>
		public float xMin;
		public MapEdit.glows.GlowMgr glowMgr;
		public MapBack mapBack;
		public int curMap;
		/// <summary>
		/// Passed to Map.SetTints at the end of Read; -1 is the value restored on every load.
		/// </summary>
		public int background = -1;
		public TransitionMgr transMgr;
		/// <summary>
		/// Grows by frameTime while either waiting flag is set; Draw uses it to time the blinking
		/// direction arrow.
		/// </summary>
		public float waitForXFrame;
		public bool shopsEnabled;
		public SpecialModeMgr specialModeMgr;
		public string altMap;
		public string[] altMapSeg;
		/// <summary>
		/// Holds the mapName keys of cleared levels, so the check matches the full path that was
		/// given to Read.
		/// </summary>
		public List<string> clearList;
		public PlatformMgr platformMgr;
		public GameMapHazards hazards;
		public ActorLinkMgr actorLinkMgr;

        public const string WORLD_MAP_STR = "*worldmap*";

		private ShopInventory shopInventory;
		private string mapName;

		public Character gameCharHazard;
		public PostScreen postScreen;
		
		public string latestContextMap;

		public float gravity;
		public float friction;
		/// <summary>
		/// Counts down by frameTime in Update and may end slightly below zero.
		/// </summary>
		public float recentHitFrame;

		public Map Map()
		{
			return map[curMap];
		}

		public void ResetShopInventory()
		{
			shopInventory=new ShopInventory();
		}

		/// <summary>
		/// Allocates both map slots and the managers, but not gameCharHazard; InitGameCharHazard
		/// must run before the first Read, because Read calls Init on it.
		/// </summary>
		public GameMap(ContentManager Content)
		{
			glowMgr = new MapEdit.glows.GlowMgr();
			shopInventory = new ShopInventory();
			specialModeMgr = new SpecialModeMgr();
			for (int i = 0; i < map.Length; i++)
			{
				map[i] = new Map();
			}
			altMapSeg = new String[10];
			mapScript = new MapScript();
			mapBack = new MapBack(Content);
			transMgr = new TransitionMgr();
			clearList = new List<String>();
			hazards = new GameMapHazards();
			platformMgr = new PlatformMgr();
			actorLinkMgr = new ActorLinkMgr();
			postScreen = new PostScreen();
			mapClearCatalog = new MapClearCatalog();
			
			latestContextMap="The Netherlands";
		}

		/// <summary>
		/// The character is built and set up once, then marked as not existing; Read only calls
		/// Init on it again for each level.
		/// </summary>
		public void InitGameCharHazard()
		{
			gameCharHazard=new Character(16);
			gameCharHazard.Init(Vector3.Zero,-1,"zombie",Character.Team.BadGuys);
			gameCharHazard.exists=false;
		}

		/// <summary>
		/// The membership test means the world map is notified only the first time a given map name
		/// is cleared.
		/// </summary>
		public void SetClear()
		{
			if(!clearList.Contains(mapName))
			{
				clearList.Add(mapName);
				Game1.worldMap.SetClear(mapName);
			}
		}

		public bool CheckClear()
		{
			return clearList.Contains(mapName);
		}

		/// <summary>
		/// Resets both the name list and the per-map clear catalog, so smashables skipped in Read
		/// through CheckSmashClear spawn again.
		/// </summary>
		public void ClearClear()
		{
			clearList=new List<String>();
			mapClearCatalog.Reset();
		}

		/// <summary>
		/// Both slots are drawn while a transition shows the other map, and the one drawn second
		/// ends up on top. Transition 7 draws the live map first and the old map over it; every
		/// other transition draws the live map over the old one.
		/// </summary>
		public void Draw(int startLayer, int endLayer, Dictionary<string,SheetEdit.TextureSheet.XTexture> textures)
		{
			
			if(transMgr.GetDrawOther())
			{
				if(transMgr.trans==7)
				{
					Map().Draw(startLayer,endLayer,textures,glowMgr,Game1.mapFx,transMgr.GetDrawAlpha(),true);
					map[1-curMap].Draw(startLayer,endLayer,textures,glowMgr,Game1.mapFx,transMgr.GetDrawOtherAlpha(),true);
				}
				else
				{
					
					map[1-curMap].Draw(startLayer,endLayer,textures,glowMgr,Game1.mapFx,transMgr.GetDrawOtherAlpha(),true);
					Map().Draw(startLayer,endLayer, textures,glowMgr,Game1.mapFx,transMgr.GetDrawAlpha(),true);
				}
			}
			else
			{
				Map().Draw(startLayer,endLayer, textures,glowMgr,Game1.mapFx,1f,true);
			}
			if(!DebugMgr.vidRecordMode)
			{
				if(endLayer==3)
				{
					// The arrow blinks only in the pass whose endLayer is 3, and only after one
					// unit of wait time. For example, 1.2 gives (int)2.4 = 2, which is even, so
					// the arrow is shown; 1.6 gives 3, which is odd, so it is hidden.
					if((waitingForRightX || waitingForLeftX) && waitForXFrame>1f && ((int)(waitForXFrame*2f))%2==0)
					{
						if(waitingForRightX)
						{
							// The right arrow sits at 78.1% of the screen width; the left arrow
							// uses the same sprite flipped, at a fixed x of 280.
							Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(ScrollManager.screenSize.X*0.781f,300f),45,new Vector2(1f,1f),0f,1f,1f,1f,1f);
						}
						else
						{
							Game1.drawMgr.GetSpritesTexture().DrawFlipped(new Vector2(280f,300),45,new Vector2(1f,1f),0f,1f,1f,1f,1f);
						}
					}
				}
			}
		}

		public void Read(string path)
		{
			Read(path,null);
		}

		/// <summary>
		/// Fields that the map file does not overwrite are reset first, so nothing from the
		/// previous level carries over. mapName is set before anything else because GetMapName
		/// feeds the clear catalog's current map.
		/// </summary>
		public void Read(string path, string flags)
		{
			mapName = path;

			mapClearCatalog.currentMap=GetMapName();

			Game1.map.transMgr.canTransLeft=false;
			Game1.map.transMgr.blackTransLeft=false;
			Game1.map.transMgr.canTransRight=false;
			Game1.map.transMgr.leftYChange=0f;
			Game1.map.transMgr.rightYChange=0f;

			// Slots 0 to 3 are the player characters, matching the player loops in Update.
			for (int i = 0; i < 4; i++)
			{
				Game1.character[i].charUpdate.cancelExit = false;
			}

			altMap=null;
			for(int i=0;i<altMapSeg.Length;i++)
			{
				altMapSeg[i]=null;
			}

			xLim = -1f;
			xMin = -1f;

			waitingForRightX = false;
			waitingForLeftX = false;
			freeTats = false;
			barrelFix = false;
			
			background=-1;

			shopsEnabled=true;

			specialModeMgr.Reset();
			
			map[curMap].sequenceMgr.Reset();

			platformMgr.Clear();
			
			// Only the live slot is loaded; the other slot keeps the old level so transitions can
			// still draw and blend it.
			map[curMap].Read(path, Game1.textures);
			map[curMap].level=GameStateManager.GetPlaythroughAdjustedLevel(map[curMap].level);

			// This throws if InitGameCharHazard has not been called yet.
			gameCharHazard.Init(Vector3.Zero,-1,"zombie",Character.Team.BadGuys);
			
			transMgr.pForeMap=null;

			CamSpot.Reset();

			int actorSlot=0;
			if(NetSession.IsHost())
			{
				Game1.sMan.netUpdateFrame=1f;
			}

			latestContextMap=Game1.worldMap.GetLatestContextMap(Path.GetFileNameWithoutExtension(path),latestContextMap);

            PresenceMgr.SetMode(PresenceMgr.QUESTING, latestContextMap);

			// smashIdx numbers smashables in placement order and advances even when nothing is
			// spawned (on a client or for a cleared smashable), so the indices used by
			// mapClearCatalog match on every machine and reload.
			int smashIdx=0;
			ActorMgr.actIdx=0;

			// Each recognised marker is nulled after it is handled so the map no longer draws it
			// as scenery; segments with other textures stay.
			for (int i = 0; i < map[curMap].layer[1].seg.Length; i++)
			{
				if (map[curMap].layer[1].seg[i] == null)
					continue;

				if(map[curMap].layer[1].seg[i].texture == weapStr)
				{
					int importDef=-1;

					// The loop has no break, so the last catalog entry whose idx or mapAltidx
					// matches wins.
					for(int z=0;z<Game1.weapons.catalog.Count;z++)
					{
						if(Game1.weapons.catalog[z].idx==map[curMap].layer[1].seg[i].idx
							|| Game1.weapons.catalog[z].mapAltidx == map[curMap].layer[1].seg[i].idx)
						{
                                importDef = z;
						}
					}

					if(importDef>-1)
					{
						// Upright weapons get 2 in this argument and others get 0; a returned
						// index of -1 means no particle was added.
						int pIdx=Game1.pMan.AddParticle(ParticleCatalog.WEAPON,new Vector3(
								map[curMap].layer[1].seg[i].loc.X,
								map[curMap].layer[1].seg[i].loc.Y,
								0),Vector3.Zero,
							Game1.weapons.IsUpright(importDef) ? 2f : 0f,0f,importDef,-1);

						if(pIdx>-1)
						{
							Game1.pMan.particle[pIdx].hp=-1;
							Game1.pMan.particle[pIdx].grounded=true;
						}
					}

					map[curMap].layer[1].seg[i]=null;
				}
				else if((map[curMap].layer[1].seg[i].texture == "smashables")
						||(map[curMap].layer[1].seg[i].texture == "smashables2"))
				{
					int importDef=map[curMap].layer[1].seg[i].idx;
				
					// The second sheet continues the numbering: idx 3 on smashables2 looks for
					// image 67.
					if(map[curMap].layer[1].seg[i].texture == "smashables2")
					{
						importDef+=64;
					}

					// Every catalog entry with this image is handled, so two definitions sharing
					// one image would spawn two smashables and use two indices.
					for(int i2=0;i2<Game1.sMan.catalog.smash.Length;i2++)
					{
						SmashDef smashDef=Game1.sMan.catalog.smash[i2];

						if(smashDef.image==importDef)
						{
							// Only the host or a single player spawns smashables; smashables
							// already recorded as cleared are skipped.
							if(!NetSession.IsClient() && !mapClearCatalog.CheckSmashClear(smashIdx))
							{
								
								Game1.sMan.AddSmashable(
									new Vector3(map[curMap].layer[1].seg[i].loc.X,
										map[curMap].layer[1].seg[i].loc.Y,Map().GetGround(new Vector3(map[curMap].layer[1].seg[i].loc.X,
										map[curMap].layer[1].seg[i].loc.Y,0))),i2
										,smashIdx);
							}
							smashIdx++;
							
						}
					}

					map[curMap].layer[1].seg[i]=null;
				}
				else if(map[curMap].layer[1].seg[i].texture == "chars")
				{
					XTexture xTex=Game1.textures[map[curMap].layer[1].seg[i].texture];
					XSprite cell	= xTex.cell[map[curMap].layer[1].seg[i].idx];
					
					// Markers on the chars sheet make an actor only when the sheet type is 3 and
					// the monster definition and character definition both resolve.
					if(xTex.type==3)
					{
						MonsterDef monsDef=Game1.monsterMgr.GetMonsterDef(map[curMap].layer[1].seg[i].monsterDef);
						
						if(monsDef!=null)
						{

						if(Game1.charDefList.list.ContainsKey(monsDef.charDef))
						{
							CharDef charDef=Game1.charDef[Game1.charDefList.list[monsDef.charDef]];

							// The character definition is loaded lazily under a lock on that
							// object, so two threads cannot both run Load.
							lock(charDef)
							{
							if(!charDef.loaded)
							{
								charDef.Load();
							}
							}

                            // Any exception while placing the actor sets actorSlot to -1, and the
                            // marker is then dropped without an actor.
                            try
                            {

                                float ground = map[curMap].GetGround(new Vector3(map[curMap].layer[1].seg[i].loc.X,
                                        map[curMap].layer[1].seg[i].loc.Y, 0));

                                // If the spot collides at the found ground, a second probe 32
                                // units lower is tried and the larger result is kept. For example,
                                // ground 500 colliding with a probe result of 540 places the actor
                                // at 540.
                                if (map[curMap].TestCol(new Vector3(map[curMap].layer[1].seg[i].loc.X,
                                        map[curMap].layer[1].seg[i].loc.Y, ground)))
                                {
                                    float gNew = map[curMap].GetGround(new Vector3(
                                            map[curMap].layer[1].seg[i].loc.X,
                                            map[curMap].layer[1].seg[i].loc.Y + 32, 0));
                                    if (gNew > ground)
                                    {
                                        ground = gNew;
                                    }
                                }


                                Animation animation = charDef.GetAnimation(map[curMap].layer[1].seg[i].flag);
                                actorSlot = Game1.actorMgr.AddActor(new Vector3(map[curMap].layer[1].seg[i].loc.X,
                                        map[curMap].layer[1].seg[i].loc.Y, ground),
                                        monsDef, charDef, 1, animation.name, Game1.clothes);
                            }
                            catch
                            {
                                actorSlot = -1;
                            }


							if(actorSlot>-1)
							{
								// A rotation above about pi makes the actor face the other way.
								Game1.actorMgr.actor[actorSlot].face=(map[curMap].layer[1].seg[i].rotation>3.14f) ? 1 : 0;
								Game1.actorMgr.actor[actorSlot].ink=-1;
								Game1.actorMgr.actor[actorSlot].SetAnim(charDef.GetAnimation(map[curMap].layer[1].seg[i].flag).name
									,Game1.clothes);
								Game1.actorMgr.actor[actorSlot].food=null;
								Game1.actorMgr.actor[actorSlot].clothes=null;
								Game1.actorMgr.actor[actorSlot].buyer=false;

								Game1.actorMgr.actor[actorSlot].miscItem=-1;
								Game1.actorMgr.actor[actorSlot].relic=-1;
								// Racks get a stock level of at least 1 plus a random offset; a
								// map level of 0 becomes 1 before the offset is added.
								if(map[curMap].layer[1].seg[i].monsterDef=="racks")
								{
									int level=map[curMap].level;
									int invOffset=0;
									invOffset+=Rand.GetRandomInt(0,2);

									if(level<1)
									{
										level=1;
									}
									level+=Rand.GetRandomInt(0,3);

									// These animation indices mark the rack as a buyer, which also
									// blocks the drop assignment further down.
									switch(Game1.actorMgr.actor[actorSlot].anim)
									{
										case 14:
										case 15:
										case 16:
										case 23:
										case 24:
										case 37:
										case 41:
										case 53:
										case 69:
										case 71:
										case 98:
										case 100:
										case 105:
										case 107:
										case 109:
										case 112:
										case 114:
										case 116:
										case 118:
										case 120:
										case 122:
										case 124:

											Game1.actorMgr.actor[actorSlot].buyer=true;
											break;
										default:
											break;
									}

									Animation anim=charDef.GetAnimation(map[curMap].layer[1].seg[i].flag);

									// Each prefix check needs a name strictly longer than the
									// prefix. The checks are not exclusive, so a later prefix
									// match would replace clothes set by an earlier one. The first
									// argument picks the category: 0 for clothes_, 2 for gloves_,
									// 1 for hat_.
									if(anim.name.Length>8)
									{
										if(anim.name.Substring(0,8)=="clothes_")
										{
											Game1.actorMgr.actor[actorSlot].clothes=new Clothes(
												Game1.clothes.GetRandomClothes(0,true,level));
											Game1.actorMgr.actor[actorSlot].clothes.attribs.Randomize(level,0,invOffset);
											Game1.actorMgr.actor[actorSlot].clothes.SetRandomColor();
										}
									}

									if(anim.name.Length > 7)
									{
										if(anim.name.Substring(0,7)=="gloves_")
										{
											Game1.actorMgr.actor[actorSlot].clothes=new Clothes(
												Game1.clothes.GetRandomClothes(2,true,level));
											Game1.actorMgr.actor[actorSlot].clothes.attribs.Randomize(level,2,invOffset);
											Game1.actorMgr.actor[actorSlot].clothes.SetRandomColor();
										}
									}

									if(anim.name.Length > 4)
									{
										if(anim.name.Substring(0,4)=="hat_")
										{
											Game1.actorMgr.actor[actorSlot].clothes=new Clothes(
												Game1.clothes.GetRandomClothes(1,true,level));
											Game1.actorMgr.actor[actorSlot].clothes.attribs.Randomize(level,1,invOffset);
											Game1.actorMgr.actor[actorSlot].clothes.SetRandomColor();
										}
									}
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker")
								{
									Game1.actorMgr.actor[actorSlot].ink=1;
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker2")
								{
									Game1.actorMgr.actor[actorSlot].ink=2;
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker3")
								{
									Game1.actorMgr.actor[actorSlot].ink=3;
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker4")
								{
									Game1.actorMgr.actor[actorSlot].ink=4;
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker5")
								{
									Game1.actorMgr.actor[actorSlot].ink=5;
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker6")
								{
									Game1.actorMgr.actor[actorSlot].ink=6;
								}
								else if(map[curMap].layer[1].seg[i].monsterDef=="inker7")
								{
									Game1.actorMgr.actor[actorSlot].ink=7;
								}

								// Drops are cleared again here so that only the branch below can
								// set them.
								Game1.actorMgr.actor[actorSlot].food=null;

								Game1.actorMgr.actor[actorSlot].miscItem=-1;
								Game1.actorMgr.actor[actorSlot].relic=-1;
								// Only plain actors (no clothes, no ink and not a buyer) carry a
								// drop, taken from the segment's food string. Every lookup below
								// scans to the end without a break, so the last match wins and no
								// match leaves the drop empty.
								if(Game1.actorMgr.actor[actorSlot].clothes==null && Game1.actorMgr.actor[actorSlot].ink<=-1 && !Game1.actorMgr.actor[actorSlot].buyer)
								{
									if(map[curMap].layer[1].seg[i].food.StartsWith("misc_"))
									{
										string name=map[curMap].layer[1].seg[i].food.Substring(5);
										
										for(int ia=0;ia<MiscItemCatalog.items.Length;ia++)
										{
											if(MiscItemCatalog.items[ia]==name)
											{
												Game1.actorMgr.actor[actorSlot].miscItem=ia;
											}
										}
									}
									else if(map[curMap].layer[1].seg[i].food.StartsWith("relic_"))
									{
                                        string relicStr=map[curMap].layer[1].seg[i].food.Substring(6);
                                        // Only the first 55 relic descriptions are searched.
                                        for (int ir = 0; ir < 55; ir++)
                                        {
                                            if (RelicMgr.relicDesc[ir].nameStr == relicStr)
                                            {
                                                Game1.actorMgr.actor[actorSlot].relic = ir;
                                            }
                                        }
									}
									else
									{
										for(int ix=0;ix<Game1.food.food.Count;ix++)
										{
											if(Game1.food.food[ix].name.ToString()==map[curMap].layer[1].seg[i].food)
											{
												// The food is copied from the catalog entry and
												// levelled to the current map.
												Game1.actorMgr.actor[actorSlot].food=new Food(Game1.food.food[ix]);
												Game1.actorMgr.actor[actorSlot].food.SetLevel(Game1.Map().level);
											}
										}
									}
								}
							}
						}
						}
					}

					map[curMap].layer[1].seg[i]=null;
				}
			}
			// Layer 0 markers become actors that keep the segment index i in bIdx; unlike layer 1,
			// the segments stay in the map.
			for (int i = 0; i < map[curMap].layer[0].seg.Length; i++)
			{
				if (map[curMap].layer[0].seg[i] == null)
					continue;

				XTexture xTex=Game1.textures[map[curMap].layer[0].seg[i].texture];
				XSprite cell	= xTex.cell[map[curMap].layer[0].seg[i].idx];

				if(xTex.type==3)
				{
					MonsterDef monsDef=Game1.monsterMgr.GetMonsterDef(map[curMap].layer[0].seg[i].monsterDef);
						
					if(monsDef!=null)
					{

						if(Game1.charDefList.list.ContainsKey(monsDef.charDef))
						{
							CharDef charDef=Game1.charDef[Game1.charDefList.list[monsDef.charDef]];

							actorSlot=Game1.actorMgr.AddActor(new Vector3(map[curMap].layer[0].seg[i].loc.X,
									map[curMap].layer[0].seg[i].loc.Y,Map().GetGround(new Vector3(
									map[curMap].layer[0].seg[i].loc.X,
									map[curMap].layer[0].seg[i].loc.Y,0))),
								monsDef,charDef,1,"idle",Game1.clothes,i);

								if(actorSlot>-1)
								{
									Game1.actorMgr.actor[actorSlot].loc=new Vector3(map[curMap].layer[0].seg[i].loc.X,
										map[curMap].layer[0].seg[i].loc.Y,0);
									Game1.actorMgr.actor[actorSlot].face=(map[curMap].layer[0].seg[i].rotation>3.14f) ? 1 : 0;
									Game1.actorMgr.actor[actorSlot].weapIdx=0;
									Game1.actorMgr.actor[actorSlot].bIdx=i;
									// SetAnim runs only when the placed flag differs from the
									// animation the actor already has.
									if(Game1.actorMgr.actor[actorSlot].anim!=map[curMap].layer[0].seg[i].flag)
									{
										Game1.actorMgr.actor[actorSlot].SetAnim(charDef.GetAnimation(
											map[curMap].layer[0].seg[i].flag).name,Game1.clothes);
									}
									Game1.actorMgr.actor[actorSlot].clothes=null;
								}
								
						}
					}
				}
			}

			// Runs after every marker is converted, so the shop inventory reads the map without
			// the nulled layer 1 segments.
			shopInventory.SetFromMap(map[curMap],path);

			Map().weatherMgr.Reset();

			actorLinkMgr.Clear();

			hazards.Process(Map());

			mapScript.levelEnded=false;
			// The script is parsed after all objects exist. Flags are applied after parsing, and
			// one Update runs straight away, so the script's first step happens during the load.
			mapScript.Parse();

			if(flags!=null)
			{
				mapScript.SetFlag(flags);
			}

			if(mapScript.reading)
			{
				mapScript.Update();
			}
			
			Map().SetTints(background);

		}

		/// <summary>
		/// Order matters: the managers and maps move before the special mode updates, gravity and
		/// friction are taken from the special mode after that, and the transition runs after the
		/// script.
		/// </summary>
		public void Update()
		{
			hazards.Update();
			platformMgr.Update();
			actorLinkMgr.Update();
			
			Map().Update(Game1.frameTime);
			if(transMgr.GetDrawOther())
			{
				map[1-curMap].Update(Game1.frameTime);
				// The old slot still animates during a transition, but its weather is killed every
				// frame so only the live map shows weather.
				map[1-curMap].weatherMgr.KillAll();
			}

			specialModeMgr.Update();

			gravity=specialModeMgr.GetGravity();
			friction=specialModeMgr.GetFriction();

			if(recentHitFrame>0f)
			{
				recentHitFrame-=Game1.frameTime;
			}

			if(mapScript.reading)
			{
				mapScript.Update();
			}

			// Keeps at least two smashables of definition 51 alive; counting stops at two. With
			// one existing, one is added at a random x of 1500 to 2300, a random y of 784 to 1184
			// and z 1000, with thrown set to 100.
			if(barrelFix)
			{
				int minBarrels=2;
				int barrels=0;
				
				for(int i=0;i<Game1.sMan.smashable.Length;i++)
				{
					if(Game1.sMan.smashable[i].exists)
					{
						if(Game1.sMan.smashable[i].def==51)
						{
							barrels++;
							if(barrels>=minBarrels)
							{
								break;
							}
						}
					}
				}
				if(barrels<minBarrels)
				{
					for(int i=0;i<minBarrels-barrels;i++)
					{
						int barrel=Game1.sMan.AddSmashable(new Vector3(1500+Rand.GetRandomFloat(0f,800f),784+Rand.GetRandomFloat(0f,400f),1000),51,-1);
						if(barrel>-1)
						{
							Game1.sMan.smashable[barrel].thrown=100;
						}
					}
				}
			}
			
			if(DebugMgr.netFighter && NetSession.IsHost())
			{
				mapScript.NetFighterUpdate();
			}

			transMgr.Update();

			// True if any non-player character (index 4 and up) exists and is not on the Renegade
			// team.
			bool aliveSlowMonster=false;
			for(int i=4;i<Game1.character.Length;i++)
			{
				if(Game1.character[i].exists && Game1.character[i].team!=Character.Team.Renegade)
				{
					aliveSlowMonster=true;
					break;
				}
			}

			// With a positive xLim, xMin snaps to 0 once no such character is left. Otherwise it
			// advances 100 units per frameTime while it is more than 3600 left of xLim, the
			// special mode is not -1, no player is dying, and xMin is over 20 pixels left of the
			// screen. For example, with xLim 5000 the creep stops at 1400.
			if(xLim>0)
			{
				if(!aliveSlowMonster)
				{
					xMin=0;
				}
				if(xMin<xLim-3600f)
				{
					bool deathPlayer=false;

					for(int i=0;i<4;i++)
					{
						if(Game1.character[i].exists && Game1.character[i].dyingFrame>0f)
						{
							deathPlayer=true;
							break;
						}
					}

					if(Game1.map.specialModeMgr.mode!=-1 && !deathPlayer
						&& ScrollManager.GetScreenLoc(new Vector2(xMin,0),1).X<-20)
					{
						xMin+=Game1.frameTime*100f;
					}
				}
			}
			else
			{
				xMin=0;
			}

			if(specialModeMgr.IsBrooms())
			{
				xMin=0f;
			}

			if(specialModeMgr.OverrideWaitForRight())
			{
				waitingForRightX=true;
			}

			if(waitingForRightX || waitingForLeftX)
			{
				waitForXFrame+=Game1.frameTime;
			}
		}

		/// <summary>
		/// Multiplies the transition brightness by the special mode's brightness.
		/// </summary>
		internal float GetBright()
		{
		    return GetTransitionAdjustedBrite()*specialModeMgr.GetBright();
		}

		internal void DrawSeg(Dictionary<string,SheetEdit.TextureSheet.XTexture> textures, int idx, float brite)
		{
			Map().DrawSeg(textures,idx,brite);
		}

		internal void DrawOtherSeg(Dictionary<string,SheetEdit.TextureSheet.XTexture> textures, int idx, float brite)
		{
			// Checks the other slot for null before drawing it.
			if(this.map[1-curMap]!=null)
			{
				this.map[1-curMap].DrawSeg(textures,idx,brite);
			}
		}

		internal float GetTransitionAdjustedBrite()
		{
			return transMgr.GetBrite(this.map[curMap],this.map[1-curMap]);
		}

		internal float GetTransitionAdjustedGlowBrite()
		{
			return transMgr.GetGlowBrite(this.map[curMap],this.map[1-curMap]);
		}
		
		/// <summary>
		/// Blends the two slots' colour settings, scales them by the special mode, adds camera
		/// flash effects in a fixed order, and lets freakMode and the special mode override the
		/// result last.
		/// </summary>
		internal void SetGradients(MapFX mapFx)
		{
			float burnfactor=specialModeMgr.GetBurnBrite();

			if(transMgr.GetDrawOther())
			{
				// The blend starts half a unit into the transition. For example, a transFrame of
				// 0.8 gives 0.3, which is 30% of the way from the old map to the live one; values
				// clamp to the range 0 to 1.
				float tPercent=transMgr.transFrame-0.5f;
				if(tPercent<0)
				{
					tPercent=0f;
				}
				if(tPercent>1f)
				{
					tPercent=1f;
				}
				mapFx.tR=map[1-curMap].lR+(map[curMap].lR-map[1-curMap].lR)*tPercent;
				mapFx.tG=map[1-curMap].lG+(map[curMap].lG-map[1-curMap].lG)*tPercent;
				mapFx.tB=map[1-curMap].lB+(map[curMap].lB-map[1-curMap].lB)*tPercent;
				mapFx.bR=map[1-curMap].rR+(map[curMap].rR-map[1-curMap].rR)*tPercent;
				mapFx.bG=map[1-curMap].rG+(map[curMap].rG-map[1-curMap].rG)*tPercent;
				mapFx.bB=map[1-curMap].rB+(map[curMap].rB-map[1-curMap].rB)*tPercent;

				//burn
				mapFx.burnR=map[1-curMap].burnR+(map[curMap].burnR-map[1-curMap].burnR)*tPercent;
				mapFx.burnG=map[1-curMap].burnG+(map[curMap].burnG-map[1-curMap].burnG)*tPercent;
				mapFx.burnB=map[1-curMap].burnB+(map[curMap].burnB-map[1-curMap].burnB)*tPercent;

				mapFx.sat=map[1-curMap].sat+(map[curMap].sat-map[1-curMap].sat)*tPercent;
				mapFx.brite=map[1-curMap].brite+(map[curMap].brite-map[1-curMap].brite)*tPercent;
				mapFx.gamma=map[1-curMap].gamma+(map[curMap].gamma-map[1-curMap].gamma)*tPercent;
			}
			else
			{
				mapFx.tR=map[curMap].lR;
				mapFx.tG=map[curMap].lG;
				mapFx.tB=map[curMap].lB;
				mapFx.bR=map[curMap].rR;
				mapFx.bG=map[curMap].rG;
				mapFx.bB=map[curMap].rB;
				mapFx.burnR=map[curMap].burnR;
				mapFx.burnG=map[curMap].burnG;
				mapFx.burnB=map[curMap].burnB;
				mapFx.sat=map[curMap].sat;
				mapFx.brite=map[curMap].brite;
				mapFx.gamma=map[curMap].gamma;
			}

			float alpha=Game1.map.specialModeMgr.GetGradientFactor();

			// Alpha pulls the tints toward 0 and sat and brite toward 1. The tints are then
			// shifted by 1 so they act as multipliers: an lR of 0.2 with alpha 0.5 becomes 0.1 and
			// then 1.1.
			mapFx.tR*=alpha;
			mapFx.tG*=alpha;
			mapFx.tB*=alpha;
			mapFx.bR*=alpha;
			mapFx.bG*=alpha;
			mapFx.bB*=alpha;
			mapFx.sat=1f-(1f-mapFx.sat)*alpha;
			mapFx.brite=1f-(1f-mapFx.brite)*alpha;

			mapFx.tR++;
			mapFx.tG++;
			mapFx.tB++;
			mapFx.bR++;
			mapFx.bG++;
			mapFx.bB++;

			mapFx.burnR*=burnfactor;
			mapFx.burnG*=burnfactor;
			mapFx.burnB*=burnfactor;

			// Lightning brightens the scene and lowers saturation by the same fraction.
			if(Game1.Map().weatherMgr.thunderMgr.active)
			{
				float gamma=Game1.Map().weatherMgr.thunderMgr.alpha;

				mapFx.brite+=gamma;
				mapFx.gamma+=gamma*0.1f;
				mapFx.sat*=(1-gamma);
			}

			if(Game1.camMgr.fxBrite[6].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[6].GetBrite()*0.8f;
				// Special mode 62 cuts this flash to a tenth of its strength.
				if(Game1.map.specialModeMgr.mode==62)
				{
					gamma*=0.1f;
				}

				mapFx.brite+=gamma;
				mapFx.gamma+=gamma*0.1f;
				mapFx.sat*=(1-gamma);
			}

			if(Game1.camMgr.fxBrite[1].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[1].GetBrite();

				mapFx.tR+=gamma*0.1f;
				mapFx.bG+=gamma*0.075f;
				
				mapFx.burnR-=gamma*0.35f;
				mapFx.burnG-=gamma*0.45f;
				mapFx.burnB-=gamma*0.55f;

				mapFx.sat+=gamma*0.5f;
				mapFx.brite+=gamma*0.025f;
			}
			if(Game1.camMgr.fxBrite[4].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[4].GetBrite();

				mapFx.tR+=gamma*0.1f;
				mapFx.bG+=gamma*0.095f;
				mapFx.bB+=gamma*0.05f;

				mapFx.bR+=gamma*0.5f;
				mapFx.bG+=gamma*0.35f;
				mapFx.bB+=gamma*0.25f;

				mapFx.burnR-=gamma*0.35f;
				mapFx.burnG-=gamma*0.45f;
				mapFx.burnB-=gamma*0.55f;

				mapFx.sat+=gamma*0.85f;
				mapFx.brite+=gamma*1f;
				mapFx.gamma-=gamma*0.1f;
			}

			if(Game1.camMgr.fxBrite[7].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[7].GetBrite();

				mapFx.tR+=gamma*0.15f;
				mapFx.tG+=gamma*0.2f;
				mapFx.bB+=gamma*0.25f;

				mapFx.burnR-=gamma*0.55f;
				mapFx.burnG-=gamma*0.45f;
				mapFx.burnB-=gamma*0.35f;

				mapFx.sat-=gamma*0.5f;
				mapFx.gamma+=gamma*0.05f;

			}

			if(Game1.camMgr.fxBrite[3].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[3].GetBrite();

				mapFx.tR+=gamma*0.125f;
				mapFx.bG+=gamma*0.135f;
				mapFx.bB+=gamma*0.145f;

				mapFx.bR+=gamma*0.125f;
				mapFx.bG+=gamma*0.25f;
				mapFx.bB+=gamma*0.5f;

				mapFx.burnR-=gamma*0.55f;
				mapFx.burnG-=gamma*0.45f;
				mapFx.burnB-=gamma*0.35f;

				mapFx.sat-=gamma*0.85f;
				mapFx.gamma+=gamma*0.2f;

			}

			if(Game1.camMgr.fxBrite[2].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[2].GetBrite();

				mapFx.tR+=gamma*0.05f;
				mapFx.tB+=gamma*0.015f;
				mapFx.bR+=gamma*0.015f;
				mapFx.bB+=gamma*0.05f;

				mapFx.burnR-=gamma*0.25f;
				mapFx.burnG-=gamma*0.25f;
				mapFx.burnB-=gamma*0.25f;

				mapFx.sat-=gamma*0.25f;
				mapFx.brite+=gamma*0.0125f;
			}
			
			if(Game1.camMgr.fxBrite[5].GetBrite()>0)
			{
				float gamma=Game1.camMgr.fxBrite[5].GetBrite();

				mapFx.tB+=gamma*0.25f;
				mapFx.bR+=gamma*0.25f;
				mapFx.sat-=gamma*0.1f;
				mapFx.brite+=gamma*0.1f;
				mapFx.gamma-=gamma*0.1f;
			}

			//freakMode
			switch(Game1.camMgr.freakMode)
			{
				case 2:
					mapFx.burnR=mapFx.burnG=mapFx.burnB=
						Rand.GetRandomFloat(-2f,-1.8f);
					mapFx.tR=0.9f;
					mapFx.tG=0.8f;
					mapFx.tB=0.7f;
					mapFx.bR=0.8f;
					mapFx.bG=0.7f;
					mapFx.bB=0.6f;
					mapFx.sat=0.5f;
					break;
				case 1:
					mapFx.gamma=1f;
					break;
				case 3:
					mapFx.gamma=1f;
					break;

				default:
					break;
			}

			// The special mode gets the final say over the gradients.
			Game1.map.specialModeMgr.SetGradients(mapFx);
		}

		/// <summary>
		/// Strips the folder and extension from mapName, so the clear catalog uses the bare file
		/// name.
		/// </summary>
		internal string GetMapName()
		{
			return Path.GetFileNameWithoutExtension(mapName);
		}

		/// <summary>
		/// During a transition the ceiling is weighted by the two draw alphas. For example, alphas
		/// of 0.25 and 0.75 with ceilings of 100 and 300 give 25 + 225 = 250.
		/// </summary>
		internal float GetCeiling()
		{
			if(transMgr.GetDrawOther())
			{
				return map[curMap].ceiling*transMgr.GetDrawAlpha()+this.map[1-curMap].ceiling*transMgr.GetDrawOtherAlpha();
			}
			else
				return Map().ceiling;
		}

		/// <summary>
		/// SetClear and CheckClear then use this marker string as the key for the world map.
		/// </summary>
		internal void SetWorldTransIn()
		{
			mapName=WORLD_MAP_STR;
		}
	}
}
