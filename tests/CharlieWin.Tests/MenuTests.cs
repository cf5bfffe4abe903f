using System.Runtime.CompilerServices;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.menu.msgs;
using Xunit;

namespace CharlieWin.Tests
{
    // Menu's screen changes. new Menu builds every screen, which needs the player slots (the
    // clothes catalog) and the display list melvelinPort.InitVideo makes from the graphics
    // adapter, so the menu here runs over blank screens: what is tested is how Menu.Update moves
    // between them. Once a fade ends, the current screen reads the pads (Game1.player), so each
    // case stops before that.
    [Collection(GameStatics.NAME)]
    public class MenuTests
    {
        static Menu BlankMenu(int curLev)
        {
            Menu menu = (Menu)RuntimeHelpers.GetUninitializedObject(typeof(Menu));
            menu.messageMgr = new MessageMgr();
            menu.stars = new MenuStars();
            menu.keys = new MenuKeys(menu);
            menu.level = new MenuLevel[Menu.LEVEL_UNLOCKS_PAUSE + 1];
            for (int i = 0; i < menu.level.Length; i++)
                menu.level[i] = new MenuLevel { item = new MenuItem[0] };
            menu.curLev = curLev;
            Game1.menu = menu;
            Game1.sceneMgr = new SceneEdit.scene.SceneMgr();
            Game1.frameTime = 1f / 32f;
            GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
            return menu;
        }

        static void Run(Menu menu, int frames)
        {
            for (int i = 0; i < frames; i++)
                menu.Update();
        }

        [Fact]
        public void TransitionsLandOnTheScreenTheCallerNames()
        {
            // Main -> Revamped Configuration: the screen swaps at the middle of the fade (1/8 s),
            // then the new one fades in.
            Menu menu = BlankMenu(Menu.LEVEL_MAIN);
            menu.DoLevelTrans(Menu.LEVEL_CONFIG);
            // A second request while the fade runs is ignored.
            menu.DoLevelTrans(Menu.LEVEL_QUIT);
            Run(menu, 4);
            Assert.Equal(Menu.LEVEL_MAIN, menu.curLev);
            Run(menu, 1);
            Assert.Equal(Menu.LEVEL_CONFIG, menu.curLev);
            Assert.Equal(Menu.TRANS_IN, menu.transMode);

            // A goal goes through a full fade to black; "back to main" lands on Main.
            menu.curLev = Menu.LEVEL_HELP_AND_OPTIONS;
            menu.transMode = Menu.TRANS_NONE;
            menu.DoGoalTrans(Menu.TRANS_GOAL_MAIN);
            Run(menu, 8);
            Assert.Equal(Menu.LEVEL_HELP_AND_OPTIONS, menu.curLev);
            Run(menu, 1);
            Assert.Equal(Menu.LEVEL_MAIN, menu.curLev);
            Assert.Equal(Menu.TRANS_ALL_IN, menu.transMode);
        }
    }
}
