using System;

namespace CharlieWin
{
    /// <summary>
    /// The start: runs the game, and shows the crash screen for any exception that escapes it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                using (Game1 game = new Game1())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                melvelinPort.Crash(false, e.ToString());
            }
        }
    }
}
