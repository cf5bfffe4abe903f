/*
 * Owns the debug menu categories, the console and per-player debug objects, along with global
 * static debug flags. Update runs the netFighter cycle, where the host jumps to a random map from
 * a fixed list after a set time. DebugMapJump does the map change: a host records it for clients,
 * and a client only applies it when the network delivered it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CharlieWin.netplay;

namespace CharlieWin.debug
{
	public class DebugMgr
	{
		/// <summary>
		/// Keyed by the int constants below; DebugMapJump casts the MAPJUMP entry back to MapJump
		/// to read its map names.
		/// </summary>
		public Dictionary<int,debugCategory.DebugCategory> debugOptions;

		public DebugConsole console;
		
		/// <summary>
		/// Empty until InitPlayers runs, which needs Game1.player to be ready.
		/// </summary>
		public PlayerDebug[] playerDebug = new PlayerDebug[4];
		
		public const int PLAYERSTUFF = 0;
		public const int MAPJUMP = 1;
		public const int SPAWNEMY = 2;
		public const int SPECIALMODES = 3;
		public const int SPAWNWEAPON = 4;
		public const int GLOBALSTUFF = 5;
		
		
		public DebugMgr()
		{
			debugOptions = new Dictionary<int, debugCategory.DebugCategory>();
			debugOptions.Add(PLAYERSTUFF, new debugCategory.PlayerStuff());
			debugOptions.Add(MAPJUMP, new debugCategory.MapJump());
			debugOptions.Add(SPAWNEMY, new debugCategory.Spawnemy());
			debugOptions.Add(SPECIALMODES, new debugCategory.SpecialModes());
			debugOptions.Add(SPAWNWEAPON, new debugCategory.SpawnWeapon());
			debugOptions.Add(GLOBALSTUFF, new debugCategory.GlobalStuff());
			console = new DebugConsole();
		}
		
		public static bool vidRecordMode = false;
		
		public static bool godMode = false;
		public static bool stepEnabled = false;
		public static bool stepping = false; //are we paused
		public static bool step = false; //step through one frame
		public static bool lagToggle = false;
		public static bool dataFlood = false;
		
		private static float netFighterFrame = 0;
		public static bool netFighter = false;
		
		public static bool noThrottleFix = false;
		
		public const bool autoQuickStartMultiplayer = false;

		public static bool showWaterMark = true;
		public static string watermark = "CM Revamped 1.17";
		public static bool showThrottleStuff = false;
		
		public void AddConsole(string s)
		{
			console.AddLine(s);
		}
		
		public void Update()
		{
			// Only a host with netFighter on cycles maps; clients get the change through the
			// sendMapChange that DebugMapJump sets.
			if(!netFighter || !NetSession.IsHost())
				return;
			
			netFighterFrame += Game1.realTime;
			
			// The counter grows by Game1.realTime and triggers once it passes 300.
			if(netFighterFrame > 300)
			{
				int mapnum = Rand.GetRandomInt(0,10);
				// Random values 0 through 9 are remapped to fixed map indices; any other value
				// passes through unchanged.
				switch(mapnum)
				{
					case 0:
						mapnum = 4;
						break;
					case 1:
						mapnum = 12;
						break;
					case 2:
						mapnum = 18;
						break;
					case 3:
						mapnum = 29;
						break;
					case 4:
						mapnum = 5;
						break;
					case 5:
						mapnum = 0;
						break;
					case 6:
						mapnum = 53;
						break;
					case 7:
						mapnum = 43;
						break;
					case 8:
						mapnum = 38;
						break;
					case 9:
						mapnum = 36;
						break;
				}
				DebugMapJump(mapnum,false);
				
				// Reset after the jump so the next jump waits a full 300 again.
				netFighterFrame = 0;
			}
		}
		
		internal void Draw()
		{
		}
		
		internal void InitPlayers()
		{
			for(int k=0;k<playerDebug.Length;k++)
				playerDebug[k] = new PlayerDebug(k,Game1.player.GetLocalPlayer(k));
		}
		
		/// <summary>
		/// i indexes MapJump's option list; netInduced is true when the change came from the host.
		/// </summary>
		internal void DebugMapJump(int i, bool netInduced)
		{
			if(NetSession.IsHost())
			{
				NetSession.netGame.sendMapChange = i;
			}
			
			// A client ignores its own local jumps so it stays in step with the host.
			if(NetSession.IsClient() && !netInduced)
			{
				return;
			}
			
			Game1.Clear();
			
			debugCategory.MapJump mj = (debugCategory.MapJump)debugOptions[MAPJUMP];
			// Marks the map completed by name, then loads the file of the same name.
			Game1.player.SetCompletedMap(mj.debugOptions[i].ToString());
			Game1.map.Read("map/data/" + mj.debugOptions[i].ToString() + ".zax");
			MapEdit.ScrollManager.Reset();
			Game1.player.LeftMapInit();
		}
	}
}
