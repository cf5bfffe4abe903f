using System;
using System.Diagnostics;
using System.IO;

namespace CharlieWin
{
    /// <summary>
    /// The start: runs the game, and shows the crash screen for any exception that escapes it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--crash")
            {
                melvelinPort.Crash(false, args[1]);
                return;
            }
            try
            {
                using (Game1 game = new Game1())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                // MonoGame cannot run a second Game in a process that has already run one, so the
                // crash screen runs in a process of its own: this program, started again.
                ProcessStartInfo start = new ProcessStartInfo(Environment.ProcessPath);
                if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet")
                {
                    start.ArgumentList.Add(typeof(Program).Assembly.Location);
                }
                start.ArgumentList.Add("--crash");
                start.ArgumentList.Add(e.ToString());
                Process.Start(start).WaitForExit();
            }
        }
    }
}
