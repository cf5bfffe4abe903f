/*
 * Asks whether to leave the game while the world map is showing, with the map drawn behind a dark
 * overlay. Yes disposes the network session and starts the end-game goal transition; No and Cancel
 * go to level 6.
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
    public class DitchWorldMap : MenuLevel
    {
        public const int YES = 0;
        public const int NO = 1;

        public DitchWorldMap()
        {
            item = new MenuItem[]
            {
                new MenuItem(YES, CharlieText.yes),
                new MenuItem(NO, CharlieText.no),
            };

            title = new StringBuilder(CharlieText.leave_game);

            infos = new StringBuilder[]
            {
                new StringBuilder(CharlieText.dropoutw1),
                new StringBuilder(CharlieText.dropoutw2),
            };

            off = new Vector2(-20, 200);

            showTitle = true;
        }

        public override void Draw()
        {
            // The world map is drawn first so the overlay and the menu cover it.
            Game1.worldMap.Draw();

            // Overlay opacity is the level's alpha times 0.85, so it fades along with the menu and
            // never fully hides the map.
            SpriteTools.sprite.Draw(Game1.nullTex,
                new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),
                new Color(0, 0, 0, alpha * 0.85f));
            base.Draw();
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                case YES:
                    // The session is disposed before the goal transition is requested.
                    CharlieWin.netplay.NetSession.Dispose();
                    Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_ENDGAME);
                    break;
                case NO:
                    Game1.menu.DoLevelTrans(6);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(6);
            base.Cancel(o);
        }
    }
}
