/*
 * Asks a local player to confirm dropping out. Yes calls DropOut on that player and starts goal
 * transition 3; No and Cancel return to the pause level.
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
    public class DropOut : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        public DropOut()
        {
            item = new MenuItem[]
            {
                new MenuItem(YES, CharlieText.yes),
                new MenuItem(NO, CharlieText.no),
            };

            title = new StringBuilder(CharlieText.dropoutq);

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
                    // o is used as the local player index, so it decides which player drops out.
                    Game1.player.GetLocalPlayer(o).DropOut();
                    // The drop-out runs before the transition is requested.
                    Game1.menu.DoGoalTrans(3);
                    break;
                case NO:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
            base.Cancel(o);
        }
    }
}
