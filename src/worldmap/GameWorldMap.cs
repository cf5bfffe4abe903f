/*
 * Runs the world-map screen, where characters travel between location nodes and choose a level to
 * enter. LoadContent reads the node graph and keeps one GameWorldChar per character slot. Init or
 * InitAuto then resets the screen and works out which nodes are reachable. Each frame, Update
 * moves the characters and eases the camera toward them, and Draw layers the background, map
 * layers, node markers, direction arrows and characters. Layer 1 of the map holds the nodes; a
 * node with a non-null map is a playable stop, and one without is a path point. latestMap records
 * the last stop, which SetNeedsSend and SendData share with peers, while NetWriteChar and
 * NetReadChar exchange per-slot positions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WorldMapEdit.map;
using CharlieWin.text;
using CharlieWin.netplay;
using Microsoft.Xna.Framework.Net;
using CharlieWin.character;

namespace CharlieWin.worldmap {
	public class GameWorldMap {
		public WorldMap worldMap;
		/// <summary>
		/// One entry per character slot, indexed by character ID; filled in LoadContent, so every
		/// method that reads it needs LoadContent to have run.
		/// </summary>
		private GameWorldChar[] gameWorldChar = new GameWorldChar[4];
		/// <summary>
		/// Map name, without directory or extension, of the most recent stop; starts as "hell"
		/// after LoadContent, and Init restores that if it is null.
		/// </summary>
		public string latestMap;
		private Effect worldMapEffect;
		private GraphicsDevice gd;
		private RenderTarget2D mainTarg;
		private RenderTarget2D auxTarg;
		private Texture2D worldMapBack;
		/// <summary>
		/// Layer-1 indexes of stops that have at least one link a present player has unlocked;
		/// rebuilt by UpdateVisitableNodes.
		/// </summary>
		public List<int> visitableNodes;

		public const int MODE_MANUAL = 0;
		public const int MODE_AUTO = 1;

		public int mode = 0;

		public const int AUTO_PHASE_IN = 0;
		public const int AUTO_PHASE_WALK = 1;
		public const int AUTO_PHASE_OUT = 2;

		public int autoPhase = AUTO_PHASE_IN;
		public float autoFrame = 0;
		/// <summary>
		/// Layer-1 index found by GetAutoNextNode in InitAuto, or -1 when no route was found.
		/// </summary>
		private int autoNextIdx = -1;

		/// <summary>
		/// needsSendData is raised by SetNeedsSend and needsSendInit by Init on the host; this
		/// class only sets them.
		/// </summary>
		public bool needsSendData;
		public bool needsSendInit;
		public string sendMap;
		/// <summary>
		/// Legend labels are built once here, so DrawLegend allocates no strings per frame.
		/// </summary>
		private StringBuilder barStr = new StringBuilder(CharlieText.map_legend_shopping);
		private StringBuilder bossStr = new StringBuilder(CharlieText.map_legend_boss);
		private StringBuilder tattooStr = new StringBuilder(CharlieText.map_legend_tattoos);

		/// <summary>
		/// Maps a node's title as stored in the map data to its localized display text; DrawTitle
		/// looks titles up here. Add throws on a repeated key, so each title may appear only once.
		/// </summary>
		private Dictionary<string, string> strcatalog;
		public GameWorldMap(GraphicsDevice gd, RenderTarget2D mainTarg, RenderTarget2D auxTarg) {
			this.gd = gd;
			this.mainTarg = mainTarg;
			this.auxTarg = auxTarg;
			visitableNodes = new List<int>();

			strcatalog = new Dictionary<string, string>();
			strcatalog.Add("The Netherlands", CharlieText.loc_the_netherlands);
			strcatalog.Add("Art Street", CharlieText.loc_art_street);
			strcatalog.Add("Gor'Castle Parks", CharlieText.loc_gor_castle_parks);
			strcatalog.Add("Gor'castle Parks Exit", CharlieText.loc_gor_castle_parks_exit);
			strcatalog.Add("The Sasquatch Museum", CharlieText.loc_the_sasquatch_museum);
			strcatalog.Add("O'Flanagan's Alley", CharlieText.loc_o_flanagan_s_alley);
			strcatalog.Add("Needle Beach", CharlieText.loc_needle_beach);
			strcatalog.Add("Gor'Castle Gift Shop", CharlieText.loc_gor_castle_gift_shop);
			strcatalog.Add("Ink of Rage", CharlieText.loc_ink_of_rage);
			strcatalog.Add("Gor'Castle Ink 4 Kidz", CharlieText.loc_gor_castle_ink_4_kidz);
			strcatalog.Add("Hermit's Refuge Cave", CharlieText.loc_hermit_s_refuge_cave);
			strcatalog.Add("Witt's Oaks Yard", CharlieText.loc_witt_s_oaks_yard);
			strcatalog.Add("Piratenbase", CharlieText.loc_piratenbase);
			strcatalog.Add("Gor'Castle Summit", CharlieText.loc_gor_castle_summit);
			strcatalog.Add("Murder You Tattoo", CharlieText.loc_murder_you_tattoo);
			strcatalog.Add("St. Sanders Cemetery", CharlieText.loc_st_sanders_cemetery);
			strcatalog.Add("Kermie's Creations Tattoo", CharlieText.loc_kermie_s_creations_tattoo);
			strcatalog.Add("BogoMart", CharlieText.loc_bogomart);
			strcatalog.Add("MemeBeans Cafe", CharlieText.loc_memebeans_cafe);
			strcatalog.Add("Derelict Crypt", CharlieText.loc_derelict_crypt);
			strcatalog.Add("Camp Falconbats", CharlieText.loc_camp_falconbats);
			strcatalog.Add("Direblade Plaza", CharlieText.loc_direblade_plaza);
			strcatalog.Add("Taco Basura", CharlieText.loc_taco_basura);
			strcatalog.Add("Brinelake Dock", CharlieText.loc_brinelake_dock);
			strcatalog.Add("Mallrus Road Exit", CharlieText.loc_mallrus_road_exit);
			strcatalog.Add("Mallrus Shopping World", CharlieText.loc_mallrus_shopping_world);
			strcatalog.Add("Tattoos", CharlieText.loc_tattoos);
			strcatalog.Add("Forbidden Lot", CharlieText.loc_forbidden_lot);
			strcatalog.Add("Dive's End", CharlieText.loc_dive_s_end);
			strcatalog.Add("Live Devil Amusement Park", CharlieText.loc_live_devil_amusement_park);
			strcatalog.Add("The Forbidden Quill", CharlieText.loc_the_forbidden_quill);
		}

		public void LoadContent(ContentManager Content) {
			worldMap = new WorldMap();
			worldMap.Read("worldmap/data/world.zwm", Game1.textures);

			worldMapEffect = Content.Load<Effect>("fx/worldmap");

			worldMapBack = Content.Load<Texture2D>("gfx/worldback");

			// All four slots are created whether or not their character exists; Init and Update
			// then use only existing ones.
			for (int a = 0; a < 4; ++a) {
				gameWorldChar[a] = new GameWorldChar(a);
			}
			latestMap = "hell";
		}
		/// <summary>
		/// Clears leftover level state and recomputes reachable nodes, because completions may have
		/// changed since the last visit. Requires LoadContent first.
		/// </summary>
		internal void Init() {
			if (latestMap == null) {
				latestMap = "hell";
			}

			if (NetSession.IsHost()) {
				needsSendInit = true;
			}

			Game1.map.postScreen.active = false;

			mode = MODE_MANUAL;
			Game1.map.specialModeMgr.Kill();
			Game1.player.LeftMapInit();

			for (int a = 0; a < 4; ++a) {
				if (Game1.character[a].exists) {
					gameWorldChar[a].Init();
				}
			}
			UpdateVisitableNodes();

		}
		/// <summary>
		/// Same as Init, then switches to automatic travel. It finds the stop whose map equals prev
		/// and searches from it toward the stop whose map equals next.
		/// </summary>
		internal void InitAuto(string prev, string next) {
			Init();

			mode = MODE_AUTO;
			autoPhase = AUTO_PHASE_IN;
			autoFrame = 0;

			WorldMapLayer wl = worldMap.layer[1];
			int prevIdx = -1;
			for (int a = 0; a < wl.seg.Length; ++a) {
				if (wl.seg[a] != null) {
					WorldMapNode wn = (WorldMapNode)wl.seg[a];
					if (wn.map == prev) {
						prevIdx = a;
						break;
					}
				}
			}
			if (prevIdx >= 0) {
				WorldMapNode wn = (WorldMapNode)wl.seg[prevIdx];
				// The node's own index is passed as prevIdx, so at the top level no neighbor is
				// skipped.
				autoNextIdx = GetAutoNextNode(wl, wn, prevIdx, next);
			}
		}

		/// <summary>
		/// Depth-first search that returns the layer-1 index of the first node reached whose map
		/// equals nextStr, or -1. It skips only the neighbor it came from, and each recursion
		/// passes the current node's index as the new prev. For example, with chain 3–5–8 and node
		/// 8's map matching, the search from 3 moves to 5, skips 3 there, and returns 8.
		/// </summary>
		internal int GetAutoNextNode(WorldMapLayer wl, WorldMapNode node, int prevIdx, string nextStr) {
			if (node.neighbors.Count == 0) {
				return -1;
			}
			for (int a = 0; a < node.neighbors.Count; ++a) {
				int i = node.neighbors[a];
				if (i == prevIdx) {
					continue;
				}
				WorldMapNode wn = (WorldMapNode)wl.seg[i];
				if (wn.map == nextStr) {
					return i;
				}
				int j = GetAutoNextNode(wl, wn, Array.IndexOf(wl.seg, node), nextStr);
				if (j > -1) {
					return j;
				}
			}
			return -1;
		}
		/// <summary>
		/// The zoom is forced every frame before the scroll values are refreshed. Only the slot
		/// equal to owner gets true in its Update call.
		/// </summary>
		internal void Update(int owner) {
			MapEdit.ScrollManager.zoom = -10f;
			MapEdit.ScrollManager.UpdateCannedValues();
			worldMap.Update();
			Vector2 leadLoc = Vector2.Zero;
			for (int a = 0; a < 4; ++a) {
				if (Game1.character[a].exists) {
					gameWorldChar[a].Update(a == owner);

					Game1.character[a].cAnim.Update(Game1.frameTime);
					leadLoc = gameWorldChar[a].loc;
				}
			}
			// The camera closes a fraction frameTime*2 of the gap to leadLoc each frame, e.g. 3.2%
			// at frameTime 0.016. leadLoc ends as the highest-numbered existing character, or zero
			// when none exists.
			MapEdit.ScrollManager.scroll += (leadLoc - MapEdit.ScrollManager.scroll) * Game1.frameTime * 2;
		}

		/// <summary>
		/// Walks backward through the slots and returns the first existing one. (ID+3)%4 equals
		/// ID-1 wrapped, so ID 0 checks slots 3, 2, 1 and finally 0 itself.
		/// </summary>
		public GameWorldChar GetNeighborChar(int ID) {
			for (int a = 0; a < 4; ++a) {
				ID = (ID + 3) % 4; // target the character before this one
				if (Game1.character[ID].exists) {
					return gameWorldChar[ID];
				}
			}
			// After four steps ID is back to its starting value, so this returns the slot before
			// it.
			return gameWorldChar[(ID + 3) % 4]; // error
		}

		/// <summary>
		/// Returns true only for me's own slot when it exists, is in state 0 and stands on a stop.
		/// It then queues that stop's map as the next map and records it in latestMap; otherwise
		/// nothing changes.
		/// </summary>
		internal bool Select(Character me) {
			for (int a = 0; a < 4; ++a) {
				if (Game1.character[a].exists) {
					if (a == me.ID && gameWorldChar[a].state == 0) {
						int i = gameWorldChar[a].node;
						WorldMapLayer wl = worldMap.layer[1];
						WorldMapNode wn = (WorldMapNode)wl.seg[i];
						if (wn.map != null) {
							Game1.map.transMgr.Clear();
							latestMap = wn.map;
							Game1.map.transMgr.nextMap = wn.map;
							return true;
						}
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Draws map layer 0 and its items in a batch of their own.
		/// </summary>
		internal void DrawWorldMap() {
			SpriteTools.BeginAlpha();
			worldMap.Draw(Game1.textures, 0);

			worldMap.DrawItems(Game1.textures);
			SpriteTools.End();
		}

		/// <summary>
		/// Closes the caller's batch because the background needs an opaque one. After that, one
		/// alpha batch draws inner arrows, markers, nodes, layer 2 and the characters, with the
		/// outer arrows and title last so they sit on top. That batch is left open for the caller.
		/// </summary>
		internal void Draw() {
			SpriteTools.End();

			DrawWorldBackground();
			DrawWorldMap();

			SpriteTools.BeginAlpha();

			DrawNodeArrows(false);
			DrawMappedNodes(Game1.textures);
			worldMap.DrawNodes(Game1.textures);
			worldMap.Draw(Game1.textures, 2);

			worldMap.ClearItems();
			for (int a = 0; a < 4; ++a) {
				if (Game1.character[a].exists) {
					// The item list is rebuilt every frame from each existing character's Y
					// position.
					worldMap.AddItem(gameWorldChar[a].loc.Y, a, 1);
				}
			}
			worldMap.DrawItems(Game1.textures);
			DrawNodeArrows(true);

		}
		/// <summary>
		/// Skipped while the menu is mid-transition. It draws three icon-and-label rows 36 px apart
		/// above the bottom edge, plus the menu owner's player icon.
		/// </summary>
		public void DrawLegend() {
			if (Game1.menu.transMode != 0) {
				return;
			}
			Vector2 pos = new Vector2(100, MapEdit.ScrollManager.screenSize.Y - 160);

			Game1.drawMgr.GetSpritesTexture().Draw(pos + new Vector2(70, 0), 77, new Vector2(1.6f, 6.0f), MathHelper.Pi / 2, 0, 0, 0, 0.5f);
			for (int a = 0; a < 3; ++a) {
				StringBuilder sb = null;
				int i = -1;
				switch (a) {
					case 0:
						i = 26;
						sb = barStr;
						break;
					case 1:
						i = 27;
						sb = bossStr;
						break;
					case 2:
						i = 33;
						sb = tattooStr;
						break;
				}
				Game1.textures["worldmap"].Draw(pos + new Vector2(0, 36 * a), i, new Vector2(1, 1) * 0.7f, 0, 1, 1, 1, 1);
				Text.DrawText(sb, pos + new Vector2(40, 36 * a), new Color(1f, 1f, 1f, 1f) , 0.5f, 0);
			}
			if (Game1.menu.owner > -1) {
				Character c = Game1.character[Game1.menu.owner];
				if (c != null) {
					Player p = Game1.gamerPlayerMap.GetPlayer(c);
					if (p != null) {
						p.DrawIcon(pos + new Vector2(24, -64), c, 0.65f);
					}
				}
			}
			else {
				if (!NetSession.IsClient()) {
					// With no owner yet, a host or local game claims the menu for the main player.
					Game1.menu.owner = Game1.mainPlayerIndex;
				}
			}

		}
		/// <summary>
		/// Draws direction hints for the menu owner's character, only while it is in state 0. The
		/// outer pass draws large arrows near the screen edges plus the node title. The inner pass
		/// draws small yellow arrows around the node.
		/// </summary>
		private void DrawNodeArrows(bool outer) {
			int id = Game1.menu.owner;
			if (id <= -1 || id >= 4 || !Game1.character[id].exists) {
				return;
			}

			if (gameWorldChar[id].state != 0) {
				return;
			}

			int i = gameWorldChar[id].node;
			WorldMapLayer wl = worldMap.layer[1];
			WorldMapNode wn = (WorldMapNode)wl.seg[i];
			bool nodeUp = false;
			bool nodeDown = false;
			bool nodeLeft = false;
			bool nodeRight = false;

			// Default anchor is the character's screen position, 10 px lower. Off a stop, no
			// direction flags are set, so only the title can appear.
			Vector2 mySLoc = MapEdit.ScrollManager.GetScreenLoc(gameWorldChar[id].loc, 0);
			mySLoc.Y += 10;

			if (wn.map != null) {
				mySLoc = MapEdit.ScrollManager.GetScreenLoc(wn.loc, 0);
				mySLoc.Y += 10;
				foreach (int j in wn.visitableNeighbors) {
					WorldMapNode wo = (WorldMapNode)wl.seg[j];

					Vector2 diff = wo.loc - wn.loc;
					// Each test reduces to one axis beating the absolute value of the other. Up
					// means diff.X > |diff.Y|, down means -diff.X > |diff.Y|, right means diff.Y >
					// |diff.X|, and left means -diff.Y > |diff.X|. For example, (30, -10) sets
					// only up. Exact diagonals set nothing.
					if ((diff.X > diff.Y && diff.Y >= 0) || (diff.X > -diff.Y && diff.Y <= 0)) {
						nodeUp = true;
					}
					if ((-diff.X > diff.Y && diff.Y >= 0) || (-diff.X > -diff.Y && diff.Y <= 0)) {
						nodeDown = true;
					}
					if ((diff.Y > diff.X && diff.X >= 0) || (diff.Y > -diff.X && diff.X <= 0)) {
						nodeRight = true;
					}
					if ((-diff.Y > diff.X && diff.X >= 0) || (-diff.Y > -diff.X && diff.X <= 0)) {
						nodeLeft = true;
					}
				}
			}
			// Takes the fractional part of ten cycles per 2π of delta. mod ramps 0→9 over 0.8–0.9
			// and back to 0 over 0.9–1, e.g. frame 0.85 or 0.95 gives 4.5. Shifting the sprite
			// origin by mod makes the arrows nudge outward.
			float frame = (worldMap.delta / MathHelper.TwoPi);
			frame *= 10;
			frame -= (int)frame;
			float mod = 0;
			if (frame > 0.9f) {
				mod += (1 - frame) * 90;
			} else if (frame > 0.8f) {
				mod += (frame - 0.8f) * 90;
			}

			if (outer) {
				DrawTitle(wn);
				// Arrows sit 100 px from the edges. Up is drawn at the right edge and right at the
				// bottom, following the flag tests above.
				float fy = 100;
				mod *= 0.5f;
				if (nodeDown) {
					SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(fy, MapEdit.ScrollManager.screenSize.Y / 2), new Rectangle?(new Rectangle(768, 128, 128, 128)), Color.White, MathHelper.Pi / 2, new Vector2(64, 64 - mod), 1, SpriteEffects.None, 1);
				}
				if (nodeUp) {
					SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(MapEdit.ScrollManager.screenSize.X - fy, MapEdit.ScrollManager.screenSize.Y / 2), new Rectangle?(new Rectangle(768, 128, 128, 128)), Color.White, MathHelper.Pi * 3 / 2, new Vector2(64, 64 - mod), 1, SpriteEffects.None, 1);
				}
				if (nodeLeft) {
					SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(MapEdit.ScrollManager.screenSize.X / 2, fy), new Rectangle?(new Rectangle(768, 128, 128, 128)), Color.White, MathHelper.Pi, new Vector2(64, 64 - mod), 1, SpriteEffects.None, 1);
				}
				if (nodeRight) {
					SpriteTools.sprite.Draw(Game1.attribsTex, new Vector2(MapEdit.ScrollManager.screenSize.X / 2, MapEdit.ScrollManager.screenSize.Y - fy), new Rectangle?(new Rectangle(768, 128, 128, 128)), Color.White, 0, new Vector2(64, 64 - mod), 1, SpriteEffects.None, 1);
				}

			} else {
				float fx = -10;
				// Arrows are 0.3 scale and stretched twice as long along the axis they point.
				float scale = 0.3f;
				float scaleHoriz = 2;
				float scaleVert = 1;
				if (nodeDown) {
					SpriteTools.sprite.Draw(Game1.attribsTex, mySLoc, new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(1f, 1f, 0f, 1f), MathHelper.Pi / 2, new Vector2(64, 0 - fx - mod), scale * new Vector2(scaleVert, scaleHoriz), SpriteEffects.None, 1);
				}
				if (nodeUp) {
					SpriteTools.sprite.Draw(Game1.attribsTex, mySLoc, new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(1f, 1f, 0f, 1f), MathHelper.Pi * 3 / 2, new Vector2(64, 0 - fx - mod), scale * new Vector2(scaleVert, scaleHoriz), SpriteEffects.None, 1);
				}
				if (nodeLeft) {
					SpriteTools.sprite.Draw(Game1.attribsTex, mySLoc, new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(1f, 1f, 0f, 1f), MathHelper.Pi, new Vector2(64, 0 - fx - mod), scale * new Vector2(scaleHoriz, scaleVert), SpriteEffects.None, 1);
				}
				if (nodeRight) {
					SpriteTools.sprite.Draw(Game1.attribsTex, mySLoc, new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(1f, 1f, 0f, 1f), 0, new Vector2(64, 0 - fx - mod), scale * new Vector2(scaleHoriz, scaleVert), SpriteEffects.None, 1);
				}
			}
		}
		/// <summary>
		/// Resolves the localized title once and caches it on the node. A title missing from
		/// strcatalog is logged and shown as stored.
		/// </summary>
		private void DrawTitle(WorldMapNode wn) {
			if (wn.titleStr == null) {
				return;
			}
			if (wn.drawTitleStr == null) {
				if (strcatalog.ContainsKey(wn.titleStr.ToString())) {
					wn.drawTitleStr = new StringBuilder(strcatalog[wn.titleStr.ToString()]);
				}
				else {
					wn.drawTitleStr = new StringBuilder(wn.titleStr.ToString());
					Game1.debug.AddConsole("ERROR: Can't find world map node string: '" + wn.drawTitleStr.ToString() + ".'");
				}
			}

			// The backing bar's width scales with the text width, at 0.006 per unit of string
			// space.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.screenSize / 2 + new Vector2(0, 200), 77, new Vector2(Text.GetStringSpace(wn.drawTitleStr, 1) * 0.006f, 1.25f), 0, 0, 0, 0, 1);
			Text.DrawText(wn.drawTitleStr, MapEdit.ScrollManager.screenSize / 2 + new Vector2(0, 200), new Color(1f, 1f, 1f, 1f), 1, 1);

		}

		public bool GetMapIsNode(string map) {
			for (int a = 0; a < worldMap.layer[1].seg.Length; ++a) {
				WorldMapNode wn1 = (WorldMapNode)worldMap.layer[1].seg[a];
				if (wn1 != null && wn1.map == map) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Draws a shadow and a pulsing yellow ring under each visible stop, skipping any more than
		/// 50 px off screen.
		/// </summary>
		private void DrawMappedNodes(Dictionary<string, SheetEdit.TextureSheet.XTexture> textures) {
			WorldMapLayer wl = worldMap.layer[1];
			for (int a = 0; a < wl.seg.Length; ++a) {
				WorldMapNode b = (WorldMapNode)wl.seg[a];
				
				if (b == null || b.map == null || !b.visible) {
					continue;
				}
				// Adding the index offsets each node's phase so they pulse out of step. The node
				// slot 0 stands on instead uses the arrows' faster unshifted phase. mod peaks at
				// 0.05 of scale.
				float frame = (worldMap.delta + a) / MathHelper.TwoPi;
				frame *= 6;
				if (gameWorldChar[0].node == a) {
					frame = (worldMap.delta) / MathHelper.TwoPi;
					frame *= 10;
				}
				frame -= (int)frame;
				float mod = 0;
				if (frame > 0.9f) {
					mod += (1 - frame) * 0.5f;
				} else if (frame > 0.8f) {
					mod += (frame - 0.8f) * 0.5f;
				}
				SheetEdit.TextureSheet.XSprite cell = textures[b.texture].cell[b.idx];
				Color col = new Color(1f, 1f, 0f, 1f);
				Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(b.loc, b.depth);

				if (screenLoc.X > -50 && screenLoc.X < MapEdit.ScrollManager.screenSize.X + 50 && screenLoc.Y > -50 && screenLoc.Y < MapEdit.ScrollManager.screenSize.Y + 50) {
					SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc + new Vector2(0, 12), new Rectangle?(new Rectangle(1024, 512, 128, 128)), new Color(0f, 0f, 0f, 1f), 0, new Vector2(64, 64), new Vector2(1, 0.5f) * (0.65f + mod), SpriteEffects.None, 1);
					SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc + new Vector2(0, 10), new Rectangle?(new Rectangle(894, 384, 128, 128)), col, 0, new Vector2(64, 64), new Vector2(1, 0.5f) * (0.5f + mod), SpriteEffects.None, 1);

				}
			}
		}

		private void DrawWorldBackground() {
			SpriteTools.BeginOpaque();

			// The backdrop is centred on world point (4200, -200) at depth 5 and sized 4.5 times
			// that depth's scale, so it scrolls slower than the nodes.
			Vector2 loc = MapEdit.ScrollManager.GetScreenLoc(new Vector2(4200, -200), 5);
			SpriteTools.sprite.Draw(worldMapBack, loc, new Rectangle?(new Rectangle(0, 0, worldMapBack.Width, worldMapBack.Height)), Color.White, 0, new Vector2(worldMapBack.Width / 2f, worldMapBack.Height / 2f), MapEdit.ScrollManager.GetSize(5) * 4.5f, SpriteEffects.None, 1);
			SpriteTools.End();
		}
		/// <summary>
		/// Additively draws glow sprites for nodes within 100 px horizontally of the screen. Alpha
		/// fades across the outer 50 px: loc.X = -75 gives (-100+75)/-50 = 0.5, and screen width +
		/// 75 gives 25/50 = 0.5.
		/// </summary>
		private void DrawWorldMapNodeMask() {
			SpriteTools.BeginAdditive();

			for (int a = 0; a < worldMap.layer[1].seg.Length; ++a) {
				WorldMapNode b = (WorldMapNode)worldMap.layer[1].seg[a];
				if (b != null) {
					Vector2 loc = MapEdit.ScrollManager.GetScreenLoc(b.loc, b.depth);
					if (loc.X > -100 && loc.X < MapEdit.ScrollManager.screenSize.X + 100) {
						float alpha = 1;
						if (loc.X < -100 + 50) {
							alpha *= (-100 - loc.X) / -50;
						}
						if (loc.X > MapEdit.ScrollManager.screenSize.X + 100 - 50) {
							alpha *= (MapEdit.ScrollManager.screenSize.X + 100 - loc.X) / 50;
						}
						if (b.map != null) {

							if (visitableNodes.Contains(a)) {
								Game1.drawMgr.GetSpritesTexture().Draw(loc, 46, new Vector2(1, 1) * 2, 0, 1, 1, 1, alpha);
								Game1.drawMgr.GetSpritesTexture().Draw(loc, 27 + a % 4, new Vector2(1, 1) * 5, 0, 1, 1, 1, alpha);


							}

							if (b.visible) {
								Game1.drawMgr.GetSpritesTexture().Draw(loc, 46, new Vector2(1, 1) * 1, 0, 1, 1, 1, alpha);
								Game1.drawMgr.GetSpritesTexture().Draw(loc, 27 + a % 4, new Vector2(1, 1) * 2, 0, 1, 1, 1, alpha);

							}
						} else {
							if (b.visible) {
								Game1.drawMgr.GetSpritesTexture().Draw(loc, 27 + a % 4, new Vector2(1, 1) * 2, 0, 1, 1, 1, alpha);
							}
						}

					}
				}

			}
			SpriteTools.End();
		}

		/// <summary>
		/// Marks every stop's map completed for p.
		/// </summary>
		public void UnlockAllMaps(Player p) {
			for (int a = 0; a < worldMap.layer[1].seg.Length; ++a) {
				WorldMapNode b = (WorldMapNode)worldMap.layer[1].seg[a];
				if (b != null && b.map != null) {
					if (!p.GetCompletedMap(b.map)) {
						p.SetCompletedMap(b.map);
					}
				}
			}
		}

		/// <summary>
		/// First pass hides all nodes and clears each stop's links. The second pass starts from
		/// each stop and follows each neighbor along map-less path points, stepping each time to
		/// the first neighbor other than the one just left. It stops at the next stop, or when a
		/// point has no other neighbor. A link opens if any present player has completed both end
		/// stops. Always returns false.
		/// </summary>
		private bool UpdateVisitableNodes() {
			visitableNodes.Clear();
			for (int a = 0; a < worldMap.layer[1].seg.Length; ++a) {
				WorldMapNode wn = (WorldMapNode)worldMap.layer[1].seg[a];
				if (wn != null) {
					wn.visible = false;
					if (wn.map != null) {
						wn.visitableNeighbors.Clear();
					}
				}
			}
			for (int a = 0; a < worldMap.layer[1].seg.Length; ++a) {
				WorldMapNode wn1 = (WorldMapNode)worldMap.layer[1].seg[a];
				if (wn1 == null || wn1.map == null) {
					continue;
				}

				foreach (int b in wn1.neighbors) {
					List<int> betweenNodes = new List<int>();

					int u = a;
					int v = b;
					WorldMapNode wn2;
					bool b1;
					
					do {
						wn2 = (WorldMapNode)worldMap.layer[1].seg[v];

						betweenNodes.Add(v);

						// For example, stops 2 and 9 joined through path point 7: from a=2, b=7
						// the walk reaches 9 with u=7. If a player completed both, 2 records 7 and
						// 9 records 7, so links hold the adjacent step, not the far stop. Nodes 2,
						// 7 and 9 become visible, and both stops join visitableNodes.
						if (wn2.map != null) {
							for (int h = 0; h < 4; ++h) {
								Character c = Game1.character[h];
								if (!c.exists) {
									continue;
								}
								Player p = Game1.gamerPlayerMap.GetPlayer(c);
								if (p == null) {
									continue;
								}
								if (p.GetCompletedMap(wn1.map) && p.GetCompletedMap(wn2.map)) {
									if (!wn1.visitableNeighbors.Contains(b)) {
										wn1.visitableNeighbors.Add(b);
									}
									if (!wn2.visitableNeighbors.Contains(u)) {
										wn2.visitableNeighbors.Add(u);
									}
									if (!visitableNodes.Contains(a)) {
										visitableNodes.Add(a);
									}
									wn1.visible = true;
									wn2.visible = true;
									foreach (int c1 in betweenNodes) {
										WorldMapNode wn = (WorldMapNode)worldMap.layer[1].seg[c1];
										wn.visible = true;
									}

								}
								if (p.GetCompletedMap(wn2.map) && p.GetCompletedMap(wn1.map)) {
									if (!wn2.visitableNeighbors.Contains(u)) {
										wn2.visitableNeighbors.Add(u);
									}
									if (!visitableNodes.Contains(v)) {
										visitableNodes.Add(v);
									}
								}
							}
							// The walk ends at the first stop, whether or not it was unlocked.
							break;
						}

						b1 = false;
						foreach (int f in wn2.neighbors) {
							if (f == u) {
								continue;
							}
							u = v;
							v = f;
							b1 = true;
							break;
						}
					} while (b1);
				}

			}

			return false;
		}

		/// <summary>
		/// Strips directory and extension, and updates latestMap only if some node uses that map;
		/// otherwise it keeps its value.
		/// </summary>
		internal void SetLatestMap(string path) {
			string path2 = System.IO.Path.GetFileNameWithoutExtension(path);
			WorldMapLayer wl = worldMap.layer[1];
			for (int a = 0; a < wl.seg.Length; ++a) {
				if (wl.seg[a] != null) {
					WorldMapNode wn = (WorldMapNode)wl.seg[a];
					if (wn.map == path2) {
						latestMap = path2;
						break;
					}
				}
			}

		}

		/// <summary>
		/// Copies the world-map position into the character's 3D location with Z = 0 before drawing
		/// it.
		/// </summary>
		internal void DrawChar(int p) {
			Game1.character[p].loc = new Vector3(gameWorldChar[p].loc.X, gameWorldChar[p].loc.Y, 0);
			Game1.character[p].Draw(1);
		}

		/// <summary>
		/// True when any existing character's player has completed both "street" and "hell".
		/// </summary>
		internal bool GetCanWorldMap() {
			for (int a = 0; a < 4; ++a) {
				Character c = Game1.character[a];
				if (c.exists) {
					Player p = Game1.gamerPlayerMap.GetPlayer(c);
					if (p != null && p.GetCompletedMap("street") && p.GetCompletedMap("hell")) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets latestMap as SetLatestMap does, then marks latestMap completed for Game1.player if
		/// it is a node. When p matches no node, the previous latestMap is the one marked.
		/// </summary>
		internal void SetClear(string p) {
			p = System.IO.Path.GetFileNameWithoutExtension(p);
			WorldMapLayer wl = worldMap.layer[1];
			for (int a = 0; a < wl.seg.Length; ++a) {
				if (wl.seg[a] != null) {
					WorldMapNode wn = (WorldMapNode)wl.seg[a];
					if (wn.map == p) {
						latestMap = p;
						break;
					}
				}
			}

			if (GetMapIsNode(Game1.worldMap.latestMap)) {
				Game1.player.SetCompletedMap(Game1.worldMap.latestMap);
			}
		}

		/// <summary>
		/// Matches path exactly, with no extension stripping, and returns that node's title;
		/// otherwise returns latestContextMap unchanged.
		/// </summary>
		internal string GetLatestContextMap(string path, string latestContextMap) {
			WorldMapLayer wl = worldMap.layer[1];
			for (int a = 0; a < wl.seg.Length; ++a) {
				if (wl.seg[a] != null) {
					WorldMapNode wn = (WorldMapNode)wl.seg[a];
					if (wn.map == path) {
						return wn.title;
					}
				}
			}
			return latestContextMap;
		}

		/// <summary>
		/// Copies latestMap so that later changes do not alter what gets sent.
		/// </summary>
		internal void SetNeedsSend() {
			needsSendData = true;
			sendMap = latestMap;
		}

		/// <summary>
		/// A type byte precedes the map string.
		/// </summary>
		internal void SendData(PacketWriter writer) {
			NetPacker.WriteByte(writer, 21);
			writer.Write(sendMap);
		}
		/// <summary>
		/// Writes a type byte, then the slot ID, then the slot's own data. NetReadChar expects the
		/// type byte to have been read already.
		/// </summary>
		internal void NetWriteChar(int cID, PacketWriter writer) {
			NetPacker.WriteByte(writer, 22);
			NetPacker.WriteByte(writer, cID);
			gameWorldChar[cID].NetWrite(writer);
		}

		internal void NetReadChar(PacketReader reader) {
			int cID = NetPacker.ReadByte(reader);
			// An out-of-range slot ID returns before any of the character data is read.
			if (cID < 0 || cID >= gameWorldChar.Length) {
				return;
			}
			gameWorldChar[cID].NetRead(reader);
		}
	}
}
