using Xunit;

namespace CharlieWin.Tests
{
    // Tests that set the game's statics (Game1.*, ScrollManager, catalogs) run one at a time.
    [CollectionDefinition(NAME)]
    public class GameStatics
    {
        public const string NAME = "game statics";
    }
}
