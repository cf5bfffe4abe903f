using System;
using System.Collections.Generic;
using System.Reflection;
using CharlieWin.character;
using CharlieWin.map.specialModes;
using CharlieWin.map.specialModes.guitar;
using CharlieWin.map.specialModes.mode;
using GuitarEdit.guitar;
using CharlieWin.menu;
using Microsoft.Xna.Framework;
using Xunit;

namespace CharlieWin.Tests
{
    // Special modes, through the running program: a level is
    // reached from the menus, then each mode is started by its map-script command from the
    // set-piece maps (a tagged block per mode) and run frame by frame.
    [Collection(RunningGameCollection.NAME)]
    public class SpecialModeJobTests
    {
        readonly RunningGame game;
        public SpecialModeJobTests(RunningGame game) { this.game = game; }

        static readonly MethodInfo updateGame = typeof(Game1).GetMethod("UpdateGame", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo draw = typeof(Game1).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);

        // Modes no map-script command starts: another mode (or a transition, a door, the end of a
        // trial) starts them with specialModeMgr.Init, so they are started that way here.
        static readonly int[] StartedByCode = { 1, 2, 4, 5, 9, 22, 27, 53, 69, 73, 74, 80 };

        [Fact]
        public void EveryModeStartsFromItsMapScriptAndRuns()
        {
            game.ToLocalGame();
            List<string> faults = new List<string>();
            SpecialModeMgr mgr = null;
            game.Do(() => mgr = Game1.map.specialModeMgr);
            for (int n = 0; n < mgr.catalog.mode.Length; n++)
            {
                int m = n;
                string fault = null;
                game.Do(() => fault = Run(m, () =>
                {
                    Game1.frameTime = Game1.realTime = 1f / 30f;
                    // A fresh level each time, entered as EndGame enters one.
                    mgr.mode = -1;
                    GameStateManager.gameState = GameStateManager.GAMESTATE_PLAYING;
                    Game1.Clear();
                    Game1.map.Read("map/data/" + (m < 45 ? "setpieces1" : "setpieces2") + ".zax");
                    Game1.map.transMgr.Clear();
                    Game1.player.MapInit(false);
                    if (Array.IndexOf(StartedByCode, m) >= 0)
                        mgr.Init(m);
                    else
                    {
                        Game1.map.mapScript.Gototag("m" + m);
                        Game1.map.mapScript.reading = true;
                        Game1.map.mapScript.Update();
                    }
                }));
                // trackhum and trackguest are entered through a black-out transition to their map,
                // which loads its group between frames.
                if (fault == null && (m == 26 || m == 30))
                {
                    try { game.WaitFor(() => mgr.mode == m, 30); }
                    catch (Exception) { game.Do(() => fault = "mode " + m + " not entered: trans " + Game1.map.transMgr.trans + " frame " + Game1.map.transMgr.transFrame + " next " + Game1.map.transMgr.nextMap + " mode " + mgr.mode + " state " + GameStateManager.gameState + " pause " + GameStateManager.pause + " map " + Game1.map.GetMapName()); }
                }
                if (fault == null)
                    game.Do(() => fault = Run(m, () =>
                    {
                        Assert.Equal(m, mgr.mode);
                        for (int f = 0; f < 60; f++)
                            Frame();
                        draw.Invoke(game.Game, new object[] { new GameTime() });
                    }));
                if (fault != null)
                    faults.Add(fault);
            }
            game.Do(() => { mgr.mode = -1; GameStateManager.gameState = GameStateManager.GAMESTATE_PLAYING; });
            Assert.True(faults.Count == 0, faults.Count + " modes failed:\n" + string.Join("\n", faults));
        }

        static string Run(int m, Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException ? e.InnerException : e;
                return "mode " + m + " " + Game1.map.specialModeMgr.catalog.mode[m].GetType().Name + ": " + inner.GetType().Name + " " + inner.Message + "\n" + inner.StackTrace;
            }
        }

        // Song rules: a press on a gem's beat hits it, a press with no gem near misses,
        // gems let pass count as missed, and the difficulty steps down one level a frame while
        // the hit rate is low, thinning the gems ahead.
        [Fact]
        public void RhythmTrackCountsHitsAndMissesAndAdaptsTheDifficulty()
        {
            game.ToLocalGame();
            game.Do(() =>
            {
                TrackMgr track = Game1.map.specialModeMgr.trackMgr;
                track.Init(GuitarMgr.SONG_HUM);
                GuitarMgr song = track.guitarMgr;
                CharTrack lane = track.charTrack[0];
                CharKeys keys = Game1.character[0].charKeys;
                int row = CharTrack.RowFromChar(Game1.character[0]);
                Node first = song.eventRows[row][0];
                try
                {
                    keys.Clear();
                    song.currentTime = first.beats * 30f / song.bpm;
                    Press(keys, first.eventType);
                    lane.Update(song);
                    Assert.Equal(1, lane.hitCount);
                    Assert.Equal(CharTrack.NODE_STATUS_HIT, lane.nodeStatus[0]);
                    Assert.True(lane.successAudio);

                    keys.Clear();
                    song.currentTime = (first.beats + 2) * 30f / song.bpm;
                    Press(keys, first.eventType);
                    lane.Update(song);
                    Assert.Equal(1, lane.missedCount);
                    Assert.False(lane.successAudio);

                    keys.Clear();
                    song.currentTime = (first.beats + 40) * 30f / song.bpm;
                    lane.Update(song);
                    Assert.Equal(10, lane.missedCount);
                    Assert.Equal(CharTrack.DIFFICULTY_NORMAL, lane.difficulty);
                    lane.Update(song);
                    Assert.Equal(CharTrack.DIFFICULTY_EASY, lane.difficulty);
                    lane.Update(song);
                    Assert.Equal(CharTrack.DIFFICULTY_VERY_EASY, lane.difficulty);
                    for (int i = 0; i < song.eventRows[row].Count; i++)
                        if (song.eventRows[row][i].beats > first.beats + 50)
                            Assert.Equal(song.eventRows[row][i].beats % 8 != 0, lane.nodeStatus[i] == CharTrack.NODE_STATUS_DISABLED);
                }
                finally
                {
                    keys.Clear();
                    lane.Reset();
                    track.active = track.preparing = false;
                }
            });
        }

        static void Press(CharKeys keys, Node.Event e)
        {
            keys.keyJump = e == Node.Event.A;
            keys.keyAttack = e == Node.Event.X;
            keys.keyStrong = e == Node.Event.Y;
            keys.keyGrab = e == Node.Event.B;
        }

        // Ring PvP: the ring map's script starts the match; the intro fills every
        // fighter's HP, the last one standing wins (one knocked to exactly 0 HP is down too), the
        // winner screen shows, and afterwards the HP each had on entry is given back and the party
        // is sent to the ring's hall.
        [Fact]
        public void RingFightEndsWithAWinnerAndRestoresHitPoints()
        {
            game.ToLocalGame();
            SpecialModeMgr mgr = null;
            RingMode ring = null;
            game.Do(() =>
            {
                mgr = Game1.map.specialModeMgr;
                Game1.frameTime = Game1.realTime = 1f / 30f;
                mgr.mode = -1;
                Game1.Clear();
                Game1.player.MapInit(false);
                Game1.character[1].Init(Game1.character[0].loc + new Vector3(300, 0, 0), -1, "lester", Character.Team.GoodGuys);
                Game1.character[2].Init(Game1.character[0].loc + new Vector3(600, 0, 0), -1, "lester", Character.Team.GoodGuys);
                Game1.character[0].hp = 40;
                Game1.character[1].hp = 30;
                Game1.character[2].hp = 20;
                Game1.map.Read("map/data/ring.zax");
                Game1.map.transMgr.Clear();
                Assert.Equal(SpecialModeCatalog.MODE_RING_MODE, mgr.mode);
                ring = (RingMode)mgr.catalog.mode[SpecialModeCatalog.MODE_RING_MODE];
                Assert.Equal("bar", ring.outMap);

                for (int f = 0; f < 150; f++)
                    Frame();
                Assert.Equal(2, ring.mode);
                Assert.Equal(Game1.character[0].GetMaxHP(), Game1.character[0].hp);

                // All standing: no winner yet; with one of the two opponents down, still none.
                Frame();
                Assert.Equal(2, ring.mode);
                Game1.character[1].hp = -1;
                Frame();
                Assert.Equal(2, ring.mode);
                // The last opponent is left with exactly 0 HP.
                Game1.character[2].hp = 0;
            });
            game.WaitFor(() => ring.mode == 1, 5);
            game.Do(() =>
            {
                Assert.True(Game1.map.postScreen.active);

                Game1.frameTime = Game1.realTime = 1f / 30f;
                for (int f = 0; f < 330 && Game1.map.transMgr.trans == 0; f++)
                    Frame();
                Assert.Equal(40, Game1.character[0].hp);
                Assert.Equal(30, Game1.character[1].hp);
                Assert.Equal(20, Game1.character[2].hp);
                Assert.Equal("bar", Game1.map.transMgr.nextMap);
                Assert.NotEqual(0, Game1.map.transMgr.trans);
            });
            // The black out lands in the bar.
            game.WaitFor(() => Game1.map.GetMapName() == "bar" && mgr.mode != SpecialModeCatalog.MODE_RING_MODE, 20);
            game.Do(() => Game1.character[1].exists = Game1.character[2].exists = false);
        }

        // Ending: the good ending's script command marks the game won, hands over to the
        // credits after 12 s, and when the 220 s slideshow is over the party lands in the internet
        // map with its arrival mode.
        [Fact]
        public void GoodEndingMarksTheWinRunsTheCreditsAndLandsInTheInternet()
        {
            game.ToLocalGame();
            game.Do(() =>
            {
                SpecialModeMgr mgr = Game1.map.specialModeMgr;
                Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[0]);
                bool beat = Game1.settings.beatGame;
                try
                {
                    Game1.frameTime = Game1.realTime = 1f / 30f;
                    mgr.mode = -1;
                    Game1.Clear();
                    Game1.map.Read("map/data/setpieces2.zax");
                    Game1.map.transMgr.Clear();
                    Game1.player.MapInit(false);
                    Game1.map.mapScript.Gototag("m78");
                    Game1.map.mapScript.reading = true;
                    Game1.map.mapScript.Update();
                    Assert.Equal(SpecialModeCatalog.MODE_GOOD_CREDITS_START, mgr.mode);
                    Assert.Contains(player.flags, f => f.EndsWith("***wongame***"));

                    for (int f = 0; f < 370 && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING; f++)
                        Frame();
                    Assert.Equal(GameStateManager.GAMESTATE_ENDGAME, GameStateManager.gameState);
                    Assert.True(Game1.settings.beatGame);

                    Game1.frameTime = 1f;
                    for (int f = 0; f < 230 && GameStateManager.gameState == GameStateManager.GAMESTATE_ENDGAME; f++)
                        Game1.endGame.Update();
                    Game1.frameTime = 1f / 30f;
                    Assert.Equal(GameStateManager.GAMESTATE_PLAYING, GameStateManager.gameState);
                    Assert.Equal("internet", Game1.map.GetMapName());
                    Assert.Equal(SpecialModeCatalog.MODE_INTERNET_IN, mgr.mode);
                    for (int f = 0; f < 30; f++)
                        Frame();
                }
                finally
                {
                    // Leave the profile unwon for the other tests' new games.
                    Game1.frameTime = 1f / 30f;
                    player.flags.RemoveAll(f => f.EndsWith("***wongame***"));
                    Game1.settings.beatGame = beat;
                }
            });
        }

        void Frame()
        {
            updateGame.Invoke(game.Game, new object[] { new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 30.0)) });
        }

        // A player's way into a set piece: walking right out of the home hall leads to
        // the set-piece hall, its first door to the first hall of set pieces, and that hall's
        // sixth door to the map whose script starts the boss toast once the party is in.
        [Fact]
        public void TheHomeHallLeadsThroughTwoDoorsToABossToast()
        {
            game.ToLocalGame();
            game.OpenMap("homehall", true);
            Through("homehall", 7600, "d", "setpiecehall");
            Through("setpiecehall", 640, "u", "setpiecehall1");
            Through("setpiecehall1", 5 * 1280 + 640, "u", "setpiece10");
            game.WaitFor(() => Game1.map.specialModeMgr.mode == SpecialModeCatalog.MODE_BOSSTOAST, 10);
        }

        // A ride entered by its door ends by itself: once the hero has boarded a car (to it, then
        // the attack key), the highway's map gets everyone out and the hero walks on.
        [Fact]
        public void TheHighwayRideFromItsDoorEndsByItselfAndTheHeroWalksOn()
        {
            game.ToLocalGame();
            game.OpenMap("setpiecehall1", true);
            Through("setpiecehall1", 640, "u", "setpiece0");
            game.WaitFor(() => Game1.map.specialModeMgr.mode == SpecialModeCatalog.MODE_HIGHWAY, 10);
            // The hero's car waits in slot 4 until the hero boards it.
            Character hero = Game1.character[0], car = Game1.character[4];
            for (int i = 0; i < 40 && car.exists; i++)
                if (Math.Abs(car.loc.Y - hero.loc.Y) > 35) RunningGame.Hold(car.loc.Y < hero.loc.Y ? "w" : "s", 80);
                else if (Math.Abs(car.loc.X - hero.loc.X) > 70) RunningGame.Hold(car.loc.X < hero.loc.X ? "a" : "d", 80);
                else game.Press("u");
            game.WaitFor(() => Game1.map.specialModeMgr.mode == -1, 40);
            float x = hero.loc.X;
            RunningGame.Hold("d", 1000);
            Assert.True(hero.loc.X > x + 100, "the hero did not walk after the ride");
        }

        // In map, the hero stands at x and holds key (a door takes a quarter second) until the
        // way out there leads to next.
        void Through(string map, float x, string key, string next)
        {
            game.WaitFor(() => Game1.map.GetMapName() == map && Game1.map.transMgr.trans == 0, 30);
            game.Do(() => Game1.character[0].loc = new Vector3(x, 700, 0));
            for (int i = 0; i < 5 && Game1.map.GetMapName() == map && Game1.map.transMgr.trans == 0; i++)
                RunningGame.Hold(key, 500);
            game.WaitFor(() => Game1.map.GetMapName() == next && Game1.map.transMgr.trans == 0, 30);
        }
    }
}
