/*
 * Confirms ending the current game from the pause menu. Yes disposes the network session and
 * starts the end-game goal transition; No returns to the pause level.
 */
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class EndGame : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        public EndGame()
        {
            // YES and NO are both the item IDs and the values that selected is compared against in
            // Select.
            item = new MenuItem[]
            {
                new MenuItem(YES, CharlieText.yes),
                new MenuItem(NO, CharlieText.no),
            };

            title = new StringBuilder(CharlieText.exitgameq);

            infos = new StringBuilder[]
            {
                new StringBuilder(CharlieText.dropoutw1),
                new StringBuilder(CharlieText.dropoutw2), 
            };

            off = new Vector2(-20, 200);

            showTitle = true;
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                case YES:
                    // Disposes before requesting the transition, the same order DitchWorldMap and
                    // EndLobby use.
                    CharlieWin.netplay.NetSession.Dispose();
                    Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_ENDGAME);
                    break;
                case NO:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
                    break;
            }
            base.Select(o);
        }

        /// <summary>
        /// Cancel does the same as NO and goes back to the pause level.
        /// </summary>
        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
            base.Cancel(o);
        }
    }
}
