/*
 * Confirms accepting an invitation, which ends the current game. Yes starts the end-game-and-join
 * goal transition; No and Cancel return to prevLev.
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
    public class EndGameJoinInvited : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        /// <summary>
        /// Level to return to on No or Cancel. Nothing in this class assigns it, so it stays 0
        /// unless set from outside.
        /// </summary>
        public int prevLev;

        public EndGameJoinInvited()
        {
            item = new MenuItem[]
            {
                new MenuItem(YES, CharlieText.yes),
                new MenuItem(NO, CharlieText.no),
            };

            title = new StringBuilder(CharlieText.acceptinvitation);

            infos = new StringBuilder[]
            {
                new StringBuilder(CharlieText.join_you_sure_1),
                new StringBuilder(CharlieText.join_you_sure_2),
                new StringBuilder(CharlieText.join_you_sure_3),
            };

            off = new Vector2(-20, 200);

            showTitle = true;
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                // Both answers clear handlingInvite, as does Cancel.
                case YES:
                    // Yes does not touch the network session here; the goal transition handles
                    // what follows.
                    Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_ENDGAME_JOIN_INVITED);
                    Game1.handlingInvite = 0;
                    break;
                case NO:
                    Game1.menu.DoLevelTrans(prevLev);
                    Game1.handlingInvite = 0;
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(prevLev);
            Game1.handlingInvite = 0;
            base.Cancel(o);
        }
    }
}
