using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using Microsoft.Xna.Framework;
using Xunit;

namespace CharlieWin.Tests
{
    // The whole program, started as Program.Main starts it, on a thread of its own, under the X
    // display the tests run on (xvfb-run in CI). MonoGame runs one Game per process, so the tests
    // that drive it share this one. Input goes through the X server with xdotool, as a player's
    // would.
    public sealed class RunningGame : IDisposable
    {
        public Game1 Game;
        readonly Thread thread;
        readonly ConcurrentQueue<Action> onGameThread = new ConcurrentQueue<Action>();
        Exception failure;

        public RunningGame()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            ManualResetEventSlim started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new Game1();
                    Game.Components.Add(new Pump(this));
                    started.Set();
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
            });
            thread.Start();
            started.Wait();
            WaitFor(() => Game1.loader != null && Game1.loader.isDone, 120);
        }

        // Runs an action between frames, on the game's thread, and waits for it.
        public void Do(Action action)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Exception thrown = null;
            onGameThread.Enqueue(() => { try { action(); } catch (Exception e) { thrown = e; } finally { done.Set(); } });
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the game thread did not run the action");
            // The game swallows what its frame throws, so the action's failure is handed back here.
            if (thrown != null) throw new Exception("the action failed on the game thread", thrown);
        }

        // Waits for the condition; on a time-out it names the line that waited and what the game
        // was doing.
        public void WaitFor(Func<bool> condition, double seconds, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (failure != null) throw new Exception("the game stopped", failure);
                if (watch.Elapsed.TotalSeconds >= seconds)
                    throw new TimeoutException("timed out waiting at " + Path.GetFileName(file) + ":" + line + ": " + StateNow());
                Thread.Sleep(50);
            }
        }

        static string StateNow()
        {
            try
            {
                return "state " + GameStateManager.gameState + " screen " + Game1.menu.curLev + " trans " + Game1.menu.transMode
                    + " pause " + GameStateManager.pause + " message " + Game1.menu.messageMgr.GetActive()
                    + " map " + Game1.map.GetMapName() + " map trans " + Game1.map.transMgr.trans + " mode " + Game1.map.specialModeMgr.mode
                    + " post " + Game1.map.postScreen.active + "/" + Game1.map.postScreen.mode
                    + " heroes " + Game1.player.heroCount + " hero " + Game1.character[0].exists + " hp " + Game1.character[0].hp + " dying " + Game1.character[0].dyingFrame;
            }
            catch (Exception e) { return "(state not read: " + e.Message + ")"; }
        }

        public void Wait(double seconds) => Thread.Sleep(TimeSpan.FromSeconds(seconds));

        // Brings the game back to how it starts, at Press Start with nobody signed in, from
        // wherever another test left it: out to the main menu, then every profile signed out.
        public void ToPressStart()
        {
            Do(() =>
            {
                CharlieWin.netplay.NetSession.Dispose();
                GameStateManager.pause = false;
                Game1.menu.messageMgr.Kill();
                if (GameStateManager.gameState != GameStateManager.GAMESTATE_MENU)
                {
                    GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
                    Game1.menu.ForceGoalTrans(Menu.TRANS_GOAL_MAIN);
                }
            });
            WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_MENU
                && Game1.menu.transMode == Menu.TRANS_NONE, 30);
            Do(() =>
            {
                foreach (var gamer in System.Linq.Enumerable.ToList(Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers))
                    Microsoft.Xna.Framework.GamerServices.Gamer.SignOut(gamer);
                if (Game1.menu.curLev != Menu.LEVEL_PRESSSTART)
                    Game1.menu.ForceLevelTrans(Menu.LEVEL_PRESSSTART);
            });
            WaitFor(() => Game1.menu.curLev == Menu.LEVEL_PRESSSTART
                && Game1.menu.transMode == Menu.TRANS_NONE, 30);
            Do(() => Game1.menu.messageMgr.Kill());
        }

        // The main menu, signed in, from wherever another test left the game: play ends through the
        // pause menu's Exit game goal, other screens go back through the menu's own transitions,
        // Press Start is pressed through.
        public void ToMainMenu()
        {
            Do(() => Game1.menu.messageMgr.Kill());
            if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
                Do(() => { GameStateManager.Pause(0, false); Game1.menu.ForceGoalTrans(Menu.TRANS_GOAL_ENDGAME); });
            else if (Game1.menu.curLev != Menu.LEVEL_PRESSSTART && Game1.menu.curLev != Menu.LEVEL_MAIN)
                Do(() => Game1.menu.ForceLevelTrans(Menu.LEVEL_MAIN));
            WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_MENU && Game1.menu.transMode == Menu.TRANS_NONE
                && (Game1.menu.curLev == Menu.LEVEL_PRESSSTART || Game1.menu.curLev == Menu.LEVEL_MAIN), 30);
            for (int i = 0; i < 4 && Game1.menu.curLev == Menu.LEVEL_PRESSSTART; i++)
            {
                Wait(1);
                Press("Return");
            }
            WaitFor(() => Game1.menu.curLev == Menu.LEVEL_MAIN && Game1.menu.transMode == Menu.TRANS_NONE, 10);
        }

        // A local game in play with the keyboard player's hero, unpaused and taking Start, with no
        // message up. A game already in play is kept; else Main > Local game > character select
        // starts one as a first game, in hell (with the first levels done, hell opens the world map).
        public void ToLocalGame()
        {
            if (GameStateManager.gameState != GameStateManager.GAMESTATE_PLAYING || !Game1.character[0].exists)
            {
                ToMainMenu();
                Do(() => Game1.menu.level[Menu.LEVEL_MAIN].selected = Main.LOCAL_GAME);
                Press("Return");
                WaitFor(() => Game1.menu.curLev == Menu.LEVEL_CHAR_SELECT && Game1.menu.transMode == Menu.TRANS_NONE, 60);
                Wait(1);
                Press("space");
                WaitFor(() => Game1.character[0].exists, 10);
                Do(() => Game1.gamerPlayerMap.GetPlayer(Game1.character[0]).completedMaps.Clear());
                Press("space");
                WaitFor(() => GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING, 30);
            }
            Do(() => { Game1.menu.messageMgr.Kill(); if (GameStateManager.pause) GameStateManager.Unpause(); });
            WaitFor(() => GameStateManager.unpauseFrame <= 0, 5);
        }

        // Presses and releases keys on the game's window, holding each for a few frames.
        public void Press(params string[] keys)
        {
            foreach (string key in keys)
            {
                Hold(key, 200);
                Thread.Sleep(300);
            }
        }

        // Holds a key down on the game's window for a while (a stick held, for example).
        public static void Hold(string key, int ms)
        {
            Xdotool("search --sync --onlyvisible --name . windowfocus --sync keydown " + key);
            Thread.Sleep(ms);
            Xdotool("keyup " + key);
        }

        public static void Xdotool(string args)
        {
            Process process = Process.Start(new ProcessStartInfo("xdotool", args) { RedirectStandardError = true });
            process.WaitForExit();
        }

        // Calls a method by name, public or not: an object's own, or a type's static one.
        public static object Call(object o, string name, params object[] args)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (o is Type ? BindingFlags.Static : BindingFlags.Instance);
            return ((o as Type) ?? o.GetType()).GetMethods(flags).First(m => m.Name == name && m.GetParameters().Length == args.Length)
                .Invoke(o is Type ? null : o, args);
        }

        // Sends the party to a map with a black-out transition, once any transition under way has
        // ended; a map already open is opened again only when asked.
        public void OpenMap(string map, bool again)
        {
            WaitFor(() => Game1.map.transMgr.trans == 0, 30);
            if (!again && Game1.map.GetMapName() == map) return;
            Do(() => Game1.map.transMgr.DoBlackTrans(map));
            WaitFor(() => Game1.map.transMgr.trans == 0 && Game1.map.GetMapName() == map, 30);
        }

        public void Dispose()
        {
            Do(() => Game.Exit());
            thread.Join(TimeSpan.FromSeconds(30));
        }

        class Pump : GameComponent
        {
            readonly RunningGame owner;
            public Pump(RunningGame owner) : base(owner.Game) { this.owner = owner; }
            public override void Update(GameTime gameTime)
            {
                while (owner.onGameThread.TryDequeue(out Action action)) action();
            }
        }
    }

    [CollectionDefinition(NAME)]
    public class RunningGameCollection : ICollectionFixture<RunningGame>
    {
        public const string NAME = "running game";
    }
}
