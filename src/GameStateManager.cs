/*
 * Holds the game's mode, pause state and playthrough as static fields shared across the game, and
 * switches pause on and off. Pause records its frame and guide flag, pauses the map's special mode
 * manager, gives the menu to the pausing player, tells an active net session and opens the pause
 * menu. Unpause clears the flag and resumes the special mode manager.
 */
using CharlieWin;
using CharlieWin.menu.levels;
using CharlieWin.netplay;

namespace CharlieWin
{
    public class GameStateManager
    {

        public const int GAMESTATE_MENU = 0;
        public const int GAMESTATE_ATTRACT = 1;
        public const int GAMESTATE_PLAYING = 2;
        public const int GAMESTATE_ENDGAME = 3;

        public const int MAX_PLAYERS = 4;

        public static int gameState = GAMESTATE_MENU;
        public static bool pause = false;
        public const int PLAYTHROUGH_NORMAL = 0;
        public const int PLAYTHROUGH_CHAOS = 1;
        public const int PLAYTHROUGH_TOTAL_ANARCHY = 2;
        public static int playthrough = 0;

        public static bool pauseGuideInduced;

        public static bool shownAchievementNag = false;
        public static float checkDisconnectFrame;
        public static float pauseFrame;
        public static float unpauseFrame;
        public static bool submissionTempMode = true;

        public static string[] playthroughStr = new string[] { "1_", "2_", "3_" };
        public const string WON_GAME_STR = "***wongame***";

        internal static void Unpause()
        {
            GameStateManager.unpauseFrame = 1f;
            GameStateManager.pause = false;
            Game1.map.specialModeMgr.Unpause();
        }

        internal static void Pause(int pauser, bool IsGuideInduced)
        {
            // While either of these transitions is under way the call does nothing, so pause state
            // and menu stay untouched.
            if (!(Game1.menu.transMode == 2 && Game1.menu.transSpecialGoal == 6) && Game1.map.transMgr.trans != 5)
            {
                GameStateManager.pauseFrame = 1f;
                GameStateManager.pauseGuideInduced = IsGuideInduced;
                GameStateManager.pause = true;
                Game1.menu.transMode = 1;
                // Level 0 must stay the pause menu, because the cast below assumes it.
                Game1.menu.curLev = 0;
                Game1.map.specialModeMgr.Pause();
                Game1.menu.owner = pauser;
                if (NetSession.IsActive())
                {
                    NetSession.Pause(pauser);
                }
                ((CharlieWin.menu.levels.Pause)Game1.menu.level[0]).InitMenu();
            }
        }

        /// <summary>
        /// Scales a level number by playthrough, truncating toward zero: level 10 gives 10, 25 + 6
        /// = 31, or 40 + 2 = 42.
        /// </summary>
        internal static int GetPlaythroughAdjustedLevel(int level)
        {
            switch (GameStateManager.playthrough)
            {

                case 0:
                    return level;

                case 1:
                    return 25 + (int)((float)level * 0.6f);

                case 2:
                    return 40 + (int)((float)level * 0.2f);

                // Values other than 0, 1 and 2 leave the level unchanged, as in a normal
                // playthrough.
                default:
                    return level;
            }
        }
    }
}
