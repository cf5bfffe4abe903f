/*
 * Routes the revamp settings menu. Gameplay, Cheats and Textures each start a transition to their
 * own level and then call that level's Init; Back and Cancel return to the main menu.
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
    public class Config : MenuLevel
    {
        public Config()
        {
            item = new MenuItem[]
            {
                new MenuItem(0, "Gameplay"),
                new MenuItem(1, "Cheats"),
                new MenuItem(2, "Textures"),
                new MenuItem(3, CharlieText.back),
            };

            title = new StringBuilder("Revamped Configuration");
            showTitle = true;
            off = new Vector2(-50, 150);
        }

        /// <summary>
        /// Adds nothing to the base update, because the four items are fixed text.
        /// </summary>
        public override void Update(int ID)
        {
            base.Update(ID);
        }

        public override void DrawBottomRightButtons()
        {
            if (selected < 4 || selected == 9)
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A,
                    BottomRightMessage.Msg.Accept, (int)BottomRightMessage.position.middle);

            BottomRightMessage.DrawButton(BottomRightMessage.Button.B,
                BottomRightMessage.Msg.Back, (int)BottomRightMessage.position.left);
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                // In each branch the transition starts before Init, so the target level's data is
                // loaded in this same call, ahead of that level's next Update.
                case 0:
                    // Level 24 is cast to Gameplay on the next line, so the entry at that index in
                    // Game1.menu.level must be a Gameplay instance or the cast throws
                    // InvalidCastException.
                    Game1.menu.DoLevelTrans(24);
                    ((levels.Gameplay)Game1.menu.level[24]).Init();
                    break;

                case 1:
                    // Cheats.Init must run before Cheats.Update sees the level visible, because
                    // that Update writes the toggle states back to the configuration file.
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CHEATS);
                    ((levels.Cheats)Game1.menu.level[Menu.LEVEL_CHEATS]).Init();
                    break;

                case 2:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_TEXTURE_MENU);
                    ((levels.TextureMenu)Game1.menu.level[Menu.LEVEL_TEXTURE_MENU]).Init();
                    break;

                // The Back item; unlike Cancel, it does not call store.Write(0).
                case 3:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
                    break;
            }

            base.Select(o);
        }

        /// <summary>
        /// Cancel and the Back item both return to the main menu. Cancel also calls store.Write(0) on
        /// the main player.
        /// </summary>
        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
            Game1.player.GetMainPlayer().store.Write(0);
            base.Cancel(o);
        }
    }
}
