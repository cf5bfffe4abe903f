/*
 * Asks whether to leave the lobby while the character select screen shows behind it. Yes disposes
 * the network session and starts the end-game goal transition; No and Cancel return to character
 * select.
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
    public class EndLobby : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        public EndLobby()
        {
            item = new MenuItem[]
            {
                new MenuItem(YES, CharlieText.yes),
                new MenuItem(NO, CharlieText.no),
            };

            title = new StringBuilder(CharlieText.leavelobby);

            off = new Vector2(-20, 200);

            showTitle = true;
        }

        public override void SelectedDraw(float alpha)
        {
            // The character select level is drawn first so this menu and its overlay sit on top of
            // it.
            Game1.menu.level[Menu.LEVEL_CHAR_SELECT].Draw();

            // Unlike DitchWorldMap, the overlay uses a fixed 0.7 opacity that is not scaled by the
            // level's alpha.
            SpriteTools.sprite.Draw(Game1.nullTex,
                new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),
                new Color(0, 0, 0, 0.7f));
            base.SelectedDraw(alpha);
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                case YES:
                    CharlieWin.netplay.NetSession.Dispose();
                    Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_ENDGAME);
                    break;
                case NO:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CHAR_SELECT);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(Menu.LEVEL_CHAR_SELECT);
            base.Cancel(o);
        }
    }
}
