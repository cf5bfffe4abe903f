/*
 * Menu shown under the remotelypaused title, with a single Leave item. Selecting it opens the
 * OnlineQuit confirmation with NO preselected.
 */
using System.Linq;
using System.Text;
using CharlieWin.xdktools;

namespace CharlieWin.menu.levels
{
    public class RemotePause : MenuLevel
    {
        public const int EXIT_GAME      = 0;

        public RemotePause()
        {
            item = new MenuItem[1];
            item[0] = new MenuItem(EXIT_GAME, CharlieText.leave);
            title = new StringBuilder(CharlieText.remotelypaused);

            showTitle = true;

            off = new Microsoft.Xna.Framework.Vector2(-50, 150);
        }

        public override void DrawBottomRightButtons()
        {
            // No B prompt is drawn, and Cancel only calls the base, so backing out does not leave
            // this level here.
            BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 0);
            if (GuideStuff.GetTrial())
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
        }

        public override void Select(int o)
        {
            if(selected == EXIT_GAME)
            {
                Game1.menu.DoLevelTrans(Menu.LEVEL_ONLINE_QUIT);
                ((OnlineQuit)Game1.menu.level[Menu.LEVEL_ONLINE_QUIT]).selected = OnlineQuit.NO;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            base.Cancel(o);
        }
    }
}
