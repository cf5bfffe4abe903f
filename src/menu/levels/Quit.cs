/*
 * Confirms quitting from the main menu. YES ends the game, or in trial mode first opens the Upsell
 * level with quitOut set. NO and Cancel both return to Menu.LEVEL_MAIN.
 */
using System.Linq;
using System.Text;
using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class Quit : MenuLevel
    {
        public const int YES = 0;
        public const int NO  = 1;

        public Quit()
        {
            item = new MenuItem[]
            {
                new MenuItem(YES, CharlieText.yes),
                new MenuItem(NO,  CharlieText.no),
            };
            title = new StringBuilder(CharlieText.quitq);
            off = new Microsoft.Xna.Framework.Vector2(-20, 200);

            showTitle = true;
        }
        
        public override void Select(int o)
        {
            switch (selected)
            {
                case YES:

                    // quitOut is set before the transition, so the Upsell level already holds it
                    // when it is shown.
                    if (GuideStuff.GetTrial())
                    {
                        ((Upsell)Game1.menu.level[Menu.LEVEL_UPSELL]).quitOut = true;
                        Game1.menu.DoLevelTrans(Menu.LEVEL_UPSELL);
                    }
                    else
                        Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_QUIT);

                    break;
                case NO:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
            base.Cancel(o);
        }
    }
}
