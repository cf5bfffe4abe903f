/*
 * Sets the presence text shown for each signed-in gamer who is not a guest, picking one of six
 * status strings by mode index. Both SetMode overloads turn local questing or lobby modes into
 * their online versions while a net session is hosted or joined. They store the result in shared
 * static fields and then write a string for each gamer. SetIdle and Resume switch one player to
 * the idle text and back to the stored status. Init must run first, because every method indexes
 * the array it fills.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.GamerServices;

namespace CharlieXBLA.xdktools {
	public class PresenceMgr {
		public static void Init() {			
            // The array order matches the mode constants IDLE (0) through LOBBY_LIVE (5), so a
            // mode value is used directly as the index; the two questing entries end in ": " so
            // the area name can be appended.
            strings = new string[]{
                "Idle",
                "Main Menu",
                "Questing (Local): ",
                "Questing (Online): ",
                "In Lobby (Local)",
                "In Lobby (Online)"
            };
        }
        public const int IDLE = 0;
        public const int MAINMENU = 1;
        public const int QUESTING = 2;
        public const int QUESTING_LIVE = 3;
        public const int LOBBY = 4;
        public const int LOBBY_LIVE = 5;
        static string[] strings;
        /// <summary>
        /// Holds the mode after the online rewrite, so Resume can rebuild the string later.
        /// </summary>
        public static int saveMode;
        /// <summary>
        /// Set only by the two-argument SetMode; the one-argument overload appends whatever value
        /// the last such call stored.
        /// </summary>
        public static string saveArea;
        public static void SetMode( int mode ) {
            // For example, SetMode(QUESTING) while hosting stores 3, so gamers see strings[3],
            // "Questing (Online): ", followed by the area.
            if (CharlieWin.netplay.NetSession.IsHost() || CharlieWin.netplay.NetSession.IsClient()) {
                switch (mode) {
                    case PresenceMgr.QUESTING: mode = PresenceMgr.QUESTING_LIVE; break;
                    case PresenceMgr.LOBBY: mode = PresenceMgr.LOBBY_LIVE; break;
                    default: break;
                }
            }
            saveMode = mode;
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers ) {
                if (signedInGamer.IsGuest) continue;
                int p = (int)signedInGamer.PlayerIndex;
                CharlieWin.Player player = CharlieWin.Game1.player.GetLocalPlayer(p);
                int presenceMode = mode;
                // A signed-in gamer with no matching local player gets the idle string.
                if (player == null) presenceMode = 0;
                else {
                    switch (presenceMode) {
                        case PresenceMgr.MAINMENU:
                            // Only the main player shows "Main Menu"; every other local player
                            // shows "Idle".
                            if( player.ID != CharlieWin.Game1.mainPlayerIndex ) presenceMode = 0;
                            break;
                        case PresenceMgr.QUESTING:
                        case PresenceMgr.QUESTING_LIVE:
                        case PresenceMgr.LOBBY:
                        case PresenceMgr.LOBBY_LIVE:
                            // In questing or lobby modes, a player whose state is 0 shows "Idle"
                            // unless it is the main player.
                            if(player.state == 0 && player.ID != CharlieWin.Game1.mainPlayerIndex) presenceMode = 0;
                            break;
                        default:
                            break;
                    }
                }
                string savePath = strings[ presenceMode ];
                // The suffix test reads saveMode rather than presenceMode, so the area is appended
                // for every gamer in a questing mode.
                if ( saveMode == PresenceMgr.QUESTING || saveMode == PresenceMgr.QUESTING_LIVE ) savePath += saveArea;
                signedInGamer.Presence.SetPresenceModeStringEXT( savePath );            
            }
        }
        public static void SetIdle( CharlieWin.Player p ) {
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers) {
                if (signedInGamer.IsGuest) continue;
                // The gamer is matched to the Player by comparing its PlayerIndex, as an int, with
                // the player's ID.
                if( (int)signedInGamer.PlayerIndex == p.ID ) signedInGamer.Presence.SetPresenceModeStringEXT( PresenceMgr.strings[ 0 ] );
            }
        }
        public static void Resume( CharlieWin.Player p ) {
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers) {
                if (signedInGamer.IsGuest) continue;
                if ((int)signedInGamer.PlayerIndex == p.ID) {
                    // Rebuilds the text from the shared mode and area without the per-player
                    // checks, so this gamer gets the stored mode's string even where SetMode gave
                    // them "Idle".
                    string savePath = PresenceMgr.strings[PresenceMgr.saveMode];
                    if ( PresenceMgr.saveMode == PresenceMgr.QUESTING || PresenceMgr.saveMode == PresenceMgr.QUESTING_LIVE ) savePath += PresenceMgr.saveArea;
                    signedInGamer.Presence.SetPresenceModeStringEXT( savePath );
                }
            }
        }
        public static void SetMode( int mode, string area ) {
            if (CharlieWin.netplay.NetSession.IsHost() || CharlieWin.netplay.NetSession.IsClient()) {
                switch (mode) {
                    case PresenceMgr.QUESTING: mode = PresenceMgr.QUESTING_LIVE; break;
                    case PresenceMgr.LOBBY: mode = PresenceMgr.LOBBY_LIVE; break;
                    default: break;
                }
            }
            saveMode = mode;
            saveArea = area;
            foreach ( SignedInGamer signedInGamer in SignedInGamer.SignedInGamers ) {
                if (signedInGamer.IsGuest) continue;
                int p = (int)signedInGamer.PlayerIndex;
                CharlieWin.Player player = CharlieWin.Game1.player.GetLocalPlayer(( int )signedInGamer.PlayerIndex );
                int presenceMode = mode;
                if( player == null ) { presenceMode = 0; }
                else {
                    switch (presenceMode) {
                        case PresenceMgr.QUESTING:
                        case PresenceMgr.QUESTING_LIVE:
                        case PresenceMgr.LOBBY:
                        case PresenceMgr.LOBBY_LIVE:
                            // Unlike the one-argument overload, there is no main-player exception
                            // here and no main-menu filter, so any player whose state is 0 shows
                            // "Idle".
                            if(player.state == 0) presenceMode = 0;
                            break;
                        default:
                            break;
                    }
                }
                string savePath = strings[ presenceMode ];
                if ( saveMode == PresenceMgr.QUESTING || saveMode == PresenceMgr.QUESTING_LIVE ) savePath += saveArea;
                signedInGamer.Presence.SetPresenceModeStringEXT( savePath );            
            }
        }
	}
}
