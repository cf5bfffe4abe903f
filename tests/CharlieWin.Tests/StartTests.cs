using CharlieWin.menu;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace CharlieWin.Tests
{
    [Collection(RunningGameCollection.NAME)]
    public class StartTests
    {
        readonly RunningGame game;
        public StartTests(RunningGame game) { this.game = game; }

        // Boot, loading, Press Start with sign-in, and the main menu.
        [Fact]
        public void GameLoadsAndStartWithSignInOpensTheMainMenu()
        {
            game.ToPressStart();
            Assert.Equal(GameStateManager.GAMESTATE_MENU, GameStateManager.gameState);
            Assert.Empty(Gamer.SignedInGamers);
            game.Wait(3);

            // No profile yet: the press brings up the message and the sign-in.
            game.Press("Return");
            game.WaitFor(() => Gamer.SignedInGamers.Count == 1, 10);
            Assert.Equal(Menu.LEVEL_PRESSSTART, Game1.menu.curLev);

            game.Press("Return");
            game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_MAIN, 10);
        }
    }
}
