using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.settings;
using IniParser;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static CharlieWin.Tests.RunningGame;

namespace CharlieWin.Tests
{
    // Menus, settings, saving and quitting, through the running program:
    // each test brings the game to the screen it needs through the menus, drives it with key
    // presses, and puts back the files it changes (config.ini, controls.ini, the saves and the
    // Revamp ini).
    [Collection(RunningGameCollection.NAME)]
    public class SettingsJobTests
    {
        readonly RunningGame game;
        public SettingsJobTests(RunningGame game) { this.game = game; }

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        static T Get<T>(Type t, string name) => (T)t.GetField(name, Any).GetValue(null);
        static string ConfigFile(string name) => Path.Combine(melvelinPort.ConfigDir, name);
        static string SaveFile(string name) => Path.Combine(melvelinPort.SaveDir, name);
        // Read on the game's thread, which writes the file every frame while a Revamp screen shows.
        string Ini { get { string text = null; game.Do(() => text = File.ReadAllText("Revamp_Configuration.ini")); return text; } }

        // Moves the highlight of the current screen to a row and accepts it with Space; a row that
        // leads to another screen is pressed again if the press was missed.
        void Choose(int level, int row, bool stays = false)
        {
            game.WaitFor(() => Game1.menu.curLev == level && Game1.menu.transMode == Menu.TRANS_NONE, 10);
            game.Do(() => Game1.menu.level[level].selected = row);
            for (int i = 0; i < 3; i++)
            {
                game.Press("space");
                if (stays) return;
                Stopwatch watch = Stopwatch.StartNew();
                while (watch.Elapsed.TotalSeconds < 2)
                {
                    if (Game1.menu.curLev != level || Game1.menu.transMode != Menu.TRANS_NONE || GameStateManager.gameState != GameStateManager.GAMESTATE_MENU && !GameStateManager.pause) return;
                    Thread.Sleep(50);
                }
            }
        }

        // Presses a key until the condition holds: for toggles and clamped choices, where a press
        // too many does nothing, as a press can be missed when frames run long.
        void PressUntil(string key, Func<bool> condition)
        {
            for (int i = 0; i < 6; i++)
            {
                game.Press(key);
                Stopwatch watch = Stopwatch.StartNew();
                while (watch.Elapsed.TotalSeconds < 1.5)
                {
                    if (condition()) return;
                    Thread.Sleep(100);
                }
            }
            Assert.True(condition(), "pressed " + key);
        }

        void On(int level, [CallerLineNumber] int line = 0) =>
            game.WaitFor(() => Game1.menu.curLev == level && Game1.menu.transMode == Menu.TRANS_NONE, 10, line: line);

        // Pause (Start/Enter), the items of a one-player game, resume with Back, the pause on lost
        // focus when the setting is on, and the in-game Revamp unlocks.
        [Fact]
        public void PauseMenuOpensResumesAndPausesOnLostFocus()
        {
            game.ToLocalGame();
            game.Press("Return");
            On(Menu.LEVEL_PAUSE);
            Assert.True(GameStateManager.pause);
            MenuItem[] items = Game1.menu.level[Menu.LEVEL_PAUSE].item;
            Assert.Equal(7, items.Length);
            Assert.True(items[3].locked, "drop out needs two players");
            Assert.False(items[0].locked);

            // Revamp configuration > Unlocks > Give 1,000 Dollars.
            float cash = Game1.player.GetMainPlayer().cash;
            Choose(Menu.LEVEL_PAUSE, 2);
            Choose(Menu.LEVEL_CONFIG_PAUSE, 1);
            Choose(Menu.LEVEL_UNLOCKS_PAUSE, 0, true);
            game.WaitFor(() => Game1.player.GetMainPlayer().cash == cash + 1000, 5);
            game.Press("Escape");
            On(Menu.LEVEL_CONFIG_PAUSE);
            game.Press("Escape");
            On(Menu.LEVEL_PAUSE);

            game.Press("Escape");
            game.WaitFor(() => !GameStateManager.pause, 10);

            int setting = melvelinPort.PauseOnLostFocus;
            // What the window losing and taking focus sets.
            object platform = typeof(Game).GetField("Platform", Any).GetValue(game.Game);
            PropertyInfo isActive = platform.GetType().GetProperty("IsActive", Any);
            Action<bool> setActive = on => isActive.SetValue(platform, on);
            try
            {
                game.Do(() => { melvelinPort.PauseOnLostFocus = 1; setActive(false); });
                game.Wait(0.5);
                Assert.False(GameStateManager.pause, "off: losing focus does not pause");
                game.Do(() => melvelinPort.PauseOnLostFocus = 0);
                game.WaitFor(() => GameStateManager.pause && Game1.menu.curLev == Menu.LEVEL_PAUSE, 5);
            }
            finally
            {
                game.Do(() => { setActive(true); melvelinPort.PauseOnLostFocus = setting; });
            }
            game.Wait(0.5);
            game.Press("Escape");
            game.WaitFor(() => !GameStateManager.pause, 10);
        }

        // Help & options: How to Play opens and closes; the credits roll, run faster while down is
        // held and backwards while up is held.
        [Fact]
        public void HelpPagesOpenAndCreditsScrollFasterAndBackwards()
        {
            game.ToMainMenu();
            Choose(Menu.LEVEL_MAIN, Main.HELP_AND_OPTIONS);
            Choose(Menu.LEVEL_HELP_AND_OPTIONS, HelpAndOptions.HOW_TO_PLAY);
            On(Menu.LEVEL_HOW_TO_PLAY);
            game.Press("Escape");
            Choose(Menu.LEVEL_HELP_AND_OPTIONS, HelpAndOptions.CREDITS);
            On(Menu.LEVEL_CREDITS);

            FieldInfo frameField = typeof(Credits).GetField("frame", Any);
            Func<float> frame = () => (float)frameField.GetValue(Game1.menu.level[Menu.LEVEL_CREDITS]);
            float f0 = frame();
            game.Wait(1);
            float rolled = frame() - f0;
            Assert.True(rolled > 10, "rolls by itself");
            f0 = frame();
            Hold("s", 1000);
            Assert.True(frame() - f0 > 3 * rolled, "down speeds it up");
            f0 = frame();
            Hold("w", 1000);
            Assert.True(frame() < f0, "up runs it backwards");

            game.Press("Escape");
            On(Menu.LEVEL_HELP_AND_OPTIONS);
            game.Press("Escape");
            On(Menu.LEVEL_MAIN);
        }

        // Settings: a volume and blood colour changed on screen take effect at once, Back applies
        // the video choice and writes config.ini, and the file reads back the same at a start.
        [Fact]
        public void SettingsAreAppliedWrittenToConfigIniAndReadBack()
        {
            string saved = File.ReadAllText(ConfigFile("config.ini"));
            try
            {
                game.ToMainMenu();
                Choose(Menu.LEVEL_MAIN, Main.HELP_AND_OPTIONS);
                Choose(Menu.LEVEL_HELP_AND_OPTIONS, HelpAndOptions.SETTINGS);
                On(Menu.LEVEL_SETTINGS);
                MenuLevel settings = Game1.menu.level[Menu.LEVEL_SETTINGS];
                int sound = settings.item[menu.levels.Settings.SOUND].selX;
                game.Do(() => settings.selected = menu.levels.Settings.SOUND);
                game.Press(sound > 0 ? "Left" : "Right");
                int want = sound > 0 ? sound - 1 : 1;
                game.WaitFor(() => melvelinPort.CurrentSoundVolume == want, 5);
                int blood = settings.item[menu.levels.Settings.BLOOD].selX;
                game.Do(() => settings.selected = menu.levels.Settings.BLOOD);
                PressUntil(blood == 0 ? "Right" : "Left", () => Game1.settings.bloodType == 1 - blood);

                Choose(Menu.LEVEL_SETTINGS, menu.levels.Settings.BACK);
                On(Menu.LEVEL_HELP_AND_OPTIONS);
                string written = File.ReadAllText(ConfigFile("config.ini"));
                Assert.Contains("sound_volume=" + want, written);
                Assert.Contains("nintenblood=" + (blood == 0), written);
                Assert.Contains("window_mode=" + melvelinPort.CurrentWindowMode, written);

                // What the next start reads.
                game.Do(() =>
                {
                    melvelinPort.CurrentSoundVolume = 3;
                    Game1.settings.bloodType = blood;
                    Call(typeof(melvelinPort), "LoadVideoConfig", 0, 0);
                });
                Assert.Equal(want, melvelinPort.CurrentSoundVolume);
                Assert.Equal(1 - blood, Game1.settings.bloodType);
                game.Press("Escape");
                On(Menu.LEVEL_MAIN);
            }
            finally
            {
                File.WriteAllText(ConfigFile("config.ini"), saved);
                game.Do(() => Call(typeof(melvelinPort), "LoadVideoConfig", 0, 0));
            }
        }

        // Controls and mouse controls: a key and a mouse button bound on screen are written to
        // controls.ini and used in play; reset to defaults brings the defaults back.
        [Fact]
        public void KeyAndMouseButtonRebindAreSavedUsedAndReset()
        {
            string saved = File.ReadAllText(ConfigFile("controls.ini"));
            try
            {
                game.ToMainMenu();
                Choose(Menu.LEVEL_MAIN, Main.HELP_AND_OPTIONS);
                Choose(Menu.LEVEL_HELP_AND_OPTIONS, HelpAndOptions.CONTROLS);
                On(Menu.LEVEL_CONTROLS);
                Choose(Menu.LEVEL_CONTROLS, Controls.JUMPACCEPT);
                game.WaitFor(() => Game1.menu.level[Menu.LEVEL_CONTROLS].moveLocked, 5);
                game.Press("h");
                game.WaitFor(() => File.ReadAllText(ConfigFile("controls.ini")).Contains("kb_JumpAccept=H"), 5);
                Assert.Equal(Keys.H, Get<Keys[]>(typeof(melvelinPort), "kbBindings")[0]);
                game.Wait(0.5);
                Choose(Menu.LEVEL_CONTROLS, Controls.RESETCONTROLS);
                game.WaitFor(() => File.ReadAllText(ConfigFile("controls.ini")).Contains("kb_JumpAccept=Space"), 5);
                game.Press("Escape");

                Choose(Menu.LEVEL_HELP_AND_OPTIONS, HelpAndOptions.CONTROLS_MOUSE);
                On(Menu.LEVEL_CONTROLS_MOUSE);
                Choose(Menu.LEVEL_CONTROLS_MOUSE, MouseControls.JUMPACCEPT);
                game.WaitFor(() => Game1.menu.level[Menu.LEVEL_CONTROLS_MOUSE].moveLocked, 5);
                Xdotool("mousemove 640 360");
                Thread.Sleep(200);
                Xdotool("mousedown 2");
                Thread.Sleep(300);
                Xdotool("mouseup 2");
                game.WaitFor(() => File.ReadAllText(ConfigFile("controls.ini")).Contains("m_JumpAccept=2"), 5);
                // The middle button was GrabCancel's: the two swap.
                Assert.Contains("m_GrabCancel=-1", File.ReadAllText(ConfigFile("controls.ini")));
                game.Wait(0.5);
                Choose(Menu.LEVEL_CONTROLS_MOUSE, MouseControls.RESETCONTROLS);
                game.WaitFor(() => File.ReadAllText(ConfigFile("controls.ini")).Contains("m_JumpAccept=-1"), 5);
                game.Press("Escape");
                On(Menu.LEVEL_HELP_AND_OPTIONS);
                game.Press("Escape");
                On(Menu.LEVEL_MAIN);

                // In play the bound key jumps (menus keep their fixed keys).
                game.Do(() => melvelinPort.BindKey(melvelinPort.InputAction.JumpAccept, Keys.H));
                game.ToLocalGame();
                Xdotool("search --sync --onlyvisible --name . windowfocus --sync keydown h");
                try
                {
                    game.Wait(0.3);
                    bool jump = false;
                    game.Do(() => { jump = melvelinPort.GetInputDigital(0, melvelinPort.InputAction.JumpAccept); });
                    Assert.True(jump, "H is jump in play");
                }
                finally
                {
                    Xdotool("keyup h");
                }
            }
            finally
            {
                game.Do(() => { melvelinPort.ResetKeyboardControls(); melvelinPort.ResetMouseControls(); });
                File.WriteAllText(ConfigFile("controls.ini"), saved);
                game.Do(() => Call(typeof(melvelinPort), "LoadControlConfig"));
            }
        }

        // Revamped configuration: the Cheats toggle and the PAX demo toggle are written to the
        // ini as they change and read where the game reads them; the restart notice comes and
        // goes; a custom texture is copied in and the original restored.
        [Fact]
        public void RevampedConfigurationTogglesWriteTheIniAndSwapTextures()
        {
            string ini = Ini;
            string tex = "Content/gfx/charlie.xnb";
            byte[] original = File.ReadAllBytes(tex);
            try
            {
                game.ToMainMenu();
                Choose(Menu.LEVEL_MAIN, 6);
                Choose(Menu.LEVEL_CONFIG, 1);
                On(Menu.LEVEL_CHEATS);
                game.Do(() => Game1.menu.level[Menu.LEVEL_CHEATS].selected = 0);
                PressUntil("Left", () => Ini.Contains("allBandsUnlocked = false"));
                PressUntil("Right", () => Ini.Contains("allBandsUnlocked = true"));
                bool unlocked = false;
                game.Do(() => unlocked = Game1.player.GetMainPlayer().GetAnyBandUnlocked());
                Assert.True(unlocked);
                PressUntil("Left", () => Ini.Contains("allBandsUnlocked = false"));
                PressUntil("Escape", () => Game1.menu.curLev == Menu.LEVEL_CONFIG);

                // Gameplay: the notice, then the PAX toggle; the pause menu reads it.
                Choose(Menu.LEVEL_CONFIG, 0);
                game.WaitFor(() => Game1.menu.messageMgr.GetActive(), 5);
                game.Wait(2.5);
                game.Press("space");
                game.WaitFor(() => !Game1.menu.messageMgr.GetActive(), 5);
                game.Do(() => Game1.menu.level[24].selected = 0);
                PressUntil("Right", () => Ini.Contains("PaxDemoMode = true"));
                Pause pause = (Pause)Game1.menu.level[Menu.LEVEL_PAUSE];
                game.Do(() => pause.InitMenu());
                Assert.True(pause.item[1].locked && pause.item[5].locked);
                PressUntil("Left", () => Ini.Contains("PaxDemoMode = false"));
                game.Do(() => pause.InitMenu());
                Assert.False(pause.item[5].locked);
                PressUntil("Escape", () => Game1.menu.curLev == Menu.LEVEL_CONFIG);

                // Textures: Custom/<name>.xnb over Content/gfx/charlie.xnb, backup in IMPORTANT/.
                Directory.CreateDirectory("Custom");
                Directory.CreateDirectory("IMPORTANT");
                File.Delete("IMPORTANT/charlie.xnb");
                File.Delete("IMPORTANT/hat_charliehair.xnb");
                File.WriteAllBytes("Custom/CustomCharlieTexture.xnb", new byte[] { 1, 2, 3 });
                Choose(Menu.LEVEL_CONFIG, 2);
                game.WaitFor(() => Game1.menu.messageMgr.GetActive(), 5);
                game.Wait(2.5);
                game.Press("space");
                game.WaitFor(() => !Game1.menu.messageMgr.GetActive(), 5);
                game.Do(() => Game1.menu.level[Menu.LEVEL_TEXTURE_MENU].selected = 0);
                PressUntil("Right", () => Ini.Contains("CustomCharlieActive = true"));
                game.Do(() => Game1.menu.level[Menu.LEVEL_TEXTURE_MENU].Select(0));
                On(Menu.LEVEL_CONFIG);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(tex));
                Assert.Equal(original, File.ReadAllBytes("IMPORTANT/charlie.xnb"));
                Choose(Menu.LEVEL_CONFIG, 2);
                game.WaitFor(() => Game1.menu.messageMgr.GetActive(), 5);
                game.Wait(2.5);
                game.Press("space");
                game.WaitFor(() => !Game1.menu.messageMgr.GetActive(), 5);
                game.Do(() => Game1.menu.level[Menu.LEVEL_TEXTURE_MENU].selected = 0);
                PressUntil("Left", () => Ini.Contains("CustomCharlieActive = false"));
                game.Do(() => { Game1.menu.level[Menu.LEVEL_TEXTURE_MENU].selected = 5; Game1.menu.level[Menu.LEVEL_TEXTURE_MENU].Select(0); });
                On(Menu.LEVEL_CONFIG);
                Assert.Equal(original, File.ReadAllBytes(tex));
                game.Press("Escape");
                On(Menu.LEVEL_MAIN);
            }
            finally
            {
                // Off the Revamp screens first: while one shows it rewrites the file every frame.
                game.Do(() => { Game1.menu.messageMgr.Kill(); Game1.menu.ForceLevelTrans(Menu.LEVEL_MAIN); });
                game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_MAIN && Game1.menu.transMode == Menu.TRANS_NONE, 10);
                game.Do(() => File.WriteAllText("Revamp_Configuration.ini", ini));
                File.WriteAllBytes(tex, original);
                File.Delete("IMPORTANT/charlie.xnb");
                File.Delete("IMPORTANT/hat_charliehair.xnb");
                File.Delete("Custom/CustomCharlieTexture.xnb");
            }
        }

        // Drop-in and drop-out. Only one input device exists under Xvfb (the keyboard), so the
        // second player's A press is given to the code it reaches, PlayerMgr.InGameCharSelectUpdate;
        // the drop-out goes through the pause menu as that player.
        [Fact]
        public void SecondPlayerDropsInAndOutAgain()
        {
            game.ToLocalGame();
            Player p1 = null;
            game.Do(() =>
            {
                p1 = Game1.player.GetLocalPlayer(1);
                // The level's opening set piece refuses joins; the join waits for it to end.
                Game1.map.specialModeMgr.Kill();
                p1.keyA = true;
                Game1.player.InGameCharSelectUpdate();
            });
            Assert.Equal(2, p1.state);
            game.Do(() => { p1.keyA = true; Game1.player.InGameCharSelectUpdate(); });
            Assert.Equal(3, p1.state);
            Assert.True(Game1.gamerPlayerMap.GetLocalPlayerGamer(p1).exists);

            game.Do(() => GameStateManager.Pause(1, false));
            On(Menu.LEVEL_PAUSE);
            Assert.Equal(1, Game1.menu.owner);
            Assert.False(Game1.menu.level[Menu.LEVEL_PAUSE].item[3].locked);
            game.Do(() => { Game1.menu.level[Menu.LEVEL_PAUSE].selected = 3; Game1.menu.level[Menu.LEVEL_PAUSE].Select(1); });
            On(Menu.LEVEL_DROP_OUT);
            game.Do(() => { Game1.menu.level[Menu.LEVEL_DROP_OUT].selected = DropOut.YES; Game1.menu.level[Menu.LEVEL_DROP_OUT].Select(1); });
            game.WaitFor(() => !GameStateManager.pause, 10);
            Assert.Equal(0, p1.state);
            Assert.Equal(3, Game1.player.GetLocalPlayer(0).state);
        }

        // Saving: in trial no storage device is given, so the settings save is not loaded; with
        // the game marked paid (by this test) the device comes and a save written reads back the
        // same. A save that can't be read raises the storage message, which Back clears, and
        // leaves the defaults.
        [Fact]
        public void SavesLoadOnlyWhenPaidAndReadBackTheSame()
        {
            game.ToMainMenu();
            byte[] scores = File.Exists(SaveFile("scores.sav")) ? File.ReadAllBytes(SaveFile("scores.sav")) : null;
            byte[] gameSav = File.Exists(SaveFile("game.sav")) ? File.ReadAllBytes(SaveFile("game.sav")) : null;
            Player main = Game1.player.GetMainPlayer();
            Store store = main.store;
            try
            {
                game.Do(() =>
                {
                    Game1.settings.beatGame = true;
                    store.Write(Store.STORE_SETTINGS);
                    Game1.settings.beatGame = false;
                    File.Delete(SaveFile("game.sav"));
                    store.Write(Store.STORE_GAME, true, false);
                });

                game.Do(() => { store.Reset(); store.GetDevice(false); });
                game.Wait(0.5);
                Assert.False(store.pendingDevice || store.hasDevice, "no device in trial");
                Assert.False(Game1.settings.beatGame);

                Guide.IsTrialMode = false;
                game.Do(() => { store.Reset(); store.GetDevice(false); });
                game.WaitFor(() => store.hasDevice, 5);
                Assert.True(Game1.settings.beatGame, "paid: the settings save is loaded");

                byte[] first = null;
                game.Do(() =>
                {
                    main.score_damage = 4242;
                    main.score_looted = 77;
                    store.Write(Store.STORE_GAME, true, false);
                    first = File.ReadAllBytes(SaveFile("game.sav"));
                    main.score_damage = main.score_looted = 0;
                    store.Read(Store.STORE_GAME);
                });
                Assert.False(store.CheckFailedRead(Store.STORE_GAME));
                Assert.Equal(4242, main.score_damage);
                Assert.Equal(77, main.score_looted);
                game.Do(() => { File.Delete(SaveFile("game.sav")); store.Write(Store.STORE_GAME, true, false); });
                Assert.Equal(first, File.ReadAllBytes(SaveFile("game.sav")));

                File.WriteAllBytes(SaveFile("game.sav"), new byte[] { 1, 2 });
                game.Do(() => store.Read(Store.STORE_GAME));
                game.WaitFor(() => Game1.menu.messageMgr.GetActive(), 5);
                // One damaged at its end marker: none of what was read before it is kept, the
                // defaults are.
                first[^1] = (byte)'x';
                File.WriteAllBytes(SaveFile("game.sav"), first);
                game.Do(() => store.Read(Store.STORE_GAME));
                Assert.Equal(0, main.score_damage);
                game.Wait(2.5);
                game.Press("Escape");
                game.WaitFor(() => !Game1.menu.messageMgr.GetActive(), 5);
                Assert.True(store.abandonedDevice);
            }
            finally
            {
                Guide.IsTrialMode = true;
                game.Do(() => { Game1.menu.messageMgr.Kill(); store.Reset(); Game1.settings.beatGame = false; main.score_damage = main.score_looted = 0; });
                if (scores != null) File.WriteAllBytes(SaveFile("scores.sav"), scores); else File.Delete(SaveFile("scores.sav"));
                if (gameSav != null) File.WriteAllBytes(SaveFile("game.sav"), gameSav); else File.Delete(SaveFile("game.sav"));
            }
        }

        // Quit: in trial Main's Exit is the unlock item and does not quit; the Quit screen goes
        // through Upsell in trial and its Back quits. The quit flag is caught before the game
        // acts on it, as the game is shared.
        [Fact]
        public void QuitGoesThroughUpsellInTrial()
        {
            game.ToMainMenu();
            QuitCatcher catcher = null;
            game.Do(() => { catcher = new QuitCatcher(game.Game); game.Game.Components.Add(catcher); });
            try
            {
                Choose(Menu.LEVEL_MAIN, Main.DLC_OR_QUIT, true);
                game.Wait(1);
                Assert.Equal(Menu.LEVEL_MAIN, Game1.menu.curLev);
                Assert.False(catcher.quit);

                Guide.IsTrialMode = false;
                game.Wait(0.3);
                Choose(Menu.LEVEL_MAIN, Main.DLC_OR_QUIT);
                On(Menu.LEVEL_QUIT);
                Guide.IsTrialMode = true;
                Choose(Menu.LEVEL_QUIT, Quit.YES);
                On(Menu.LEVEL_UPSELL);
                Assert.True(((Upsell)Game1.menu.level[Menu.LEVEL_UPSELL]).quitOut);
                game.Press("Escape");
                game.WaitFor(() => catcher.quit, 10);
            }
            finally
            {
                Guide.IsTrialMode = true;
                ((Upsell)Game1.menu.level[Menu.LEVEL_UPSELL]).quitOut = false;
                game.Do(() => Game1.menu.ForceGoalTrans(Menu.TRANS_GOAL_MAIN));
                game.WaitFor(() => Game1.menu.curLev == Menu.LEVEL_MAIN && Game1.menu.transMode == Menu.TRANS_NONE, 10);
                game.Do(() => game.Game.Components.Remove(catcher));
            }
        }

        // Runs after Game1's own update each frame and takes the quit request away.
        class QuitCatcher : GameComponent
        {
            public volatile bool quit;
            public QuitCatcher(Game g) : base(g) { }
            public override void Update(GameTime gameTime)
            {
                if (Game1.needsQuit)
                {
                    quit = true;
                    Game1.needsQuit = false;
                }
            }
        }

        // Binding conflicts: an input already bound elsewhere moves to the other action (the pad
        // glyph with it), and the mouse reset keeps a slot for every keyboard action, so play
        // input for the move and look keys still reads.
        [Fact]
        public void RebindingSwapsConflictsAndResetKeepsEverySlot()
        {
            string controls = File.ReadAllText(ConfigFile("controls.ini"));
            try
            {
                game.Do(() =>
                {
                    melvelinPort.ResetGamePadControls();
                    melvelinPort.ResetKeyboardControls();
                    melvelinPort.ResetMouseControls();
                    Assert.Equal((int)melvelinPort.InputAction.JumpAccept, melvelinPort.BindKey(melvelinPort.InputAction.GrabCancel, Keys.Space));
                    Keys[] kb = Get<Keys[]>(typeof(melvelinPort), "kbBindings");
                    Assert.Equal(Keys.Space, kb[1]);
                    Assert.Equal(Keys.E, kb[0]);

                    Assert.Equal((int)melvelinPort.InputAction.GrabCancel, melvelinPort.BindButton(melvelinPort.InputAction.JumpAccept, Buttons.B));
                    Buttons[] gp = Get<Buttons[]>(typeof(melvelinPort), "gpBindings");
                    char[] glyph = Get<char[]>(typeof(melvelinPort), "gpText");
                    Assert.Equal(Buttons.A, gp[1]);
                    Assert.Equal('ɀ', glyph[1]);
                    Assert.Equal('Ɂ', glyph[0]);

                    melvelinPort.ResetMouseControls();
                    Assert.Equal(Get<Keys[]>(typeof(melvelinPort), "kbBindings").Length, Get<int[]>(typeof(melvelinPort), "mBindings").Length);
                    int state = GameStateManager.gameState;
                    bool paused = GameStateManager.pause;
                    GameStateManager.gameState = GameStateManager.GAMESTATE_PLAYING;
                    GameStateManager.pause = false;
                    try
                    {
                        melvelinPort.GetInputDigital(0, melvelinPort.InputAction.Look_DOWN);
                        melvelinPort.GetInputClicked(0, melvelinPort.InputAction.Move_UP);
                    }
                    finally
                    {
                        GameStateManager.gameState = state;
                        GameStateManager.pause = paused;
                    }
                });
            }
            finally
            {
                game.Do(() =>
                {
                    melvelinPort.ResetGamePadControls();
                    melvelinPort.ResetKeyboardControls();
                    melvelinPort.ResetMouseControls();
                    File.WriteAllText(ConfigFile("controls.ini"), controls);
                    Call(typeof(melvelinPort), "LoadControlConfig");
                });
            }
        }

        // Help & options opened from the pause menu before Main ever opened it lists the rows of
        // the pause menu's owner (the keyboard's, with Mouse controls): its Credits row opens the
        // credits.
        [Fact]
        public void HelpFromThePauseMenuListsTheRowsItsOwnerSelects()
        {
            game.ToLocalGame();
            // The rows as the start built them, before there was a menu.
            game.Do(() => { Menu menu = Game1.menu; Game1.menu = null; ((HelpAndOptions)menu.level[Menu.LEVEL_HELP_AND_OPTIONS]).Init(); Game1.menu = menu; });
            game.Press("Return");
            Choose(Menu.LEVEL_PAUSE, 4);
            On(Menu.LEVEL_HELP_AND_OPTIONS);
            Choose(Menu.LEVEL_HELP_AND_OPTIONS, Array.FindIndex(Game1.menu.level[Menu.LEVEL_HELP_AND_OPTIONS].item, i => i.idx == HelpAndOptions.CREDITS));
            On(Menu.LEVEL_CREDITS);
            game.Press("Escape");
            On(Menu.LEVEL_HELP_AND_OPTIONS);
            game.Press("Escape");
            On(Menu.LEVEL_PAUSE);
            game.Press("Escape");
            game.WaitFor(() => !GameStateManager.pause, 10);
        }
    }

    // The crash screen: the built program started in a copy of its folder with one data file
    // broken, on an X display of its own (so its windows take no key presses from the other
    // tests), with its own settings and save folders.
    public class CrashScreenTests
    {
        [Fact]
        public void BrokenDataFileShowsTheCrashWindowAndWritesCrashTxt()
        {
            string root = Path.Combine(Path.GetTempPath(), "crashtest-" + Guid.NewGuid().ToString("N"));
            string run = Path.Combine(root, "run");
            Copy(AppContext.BaseDirectory, run);
            File.WriteAllBytes(Path.Combine(run, "weapons/master.zwx"), new byte[] { 1, 2, 3 });
            string config = Path.Combine(root, "config", Path.GetFileName(melvelinPort.ConfigDir));
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "config.ini"), "window_mode=1\ndisplay_width=1280\ndisplay_height=720\n");

            int display = 150;
            while (File.Exists("/tmp/.X" + display + "-lock")) display++;
            Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + display + " -screen 0 1280x720x24 -nolisten tcp") { RedirectStandardError = true });
            Process program = null;
            try
            {
                SpinWait.SpinUntil(() => File.Exists("/tmp/.X11-unix/X" + display), 10000);
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "CharlieWin.dll") { WorkingDirectory = run, RedirectStandardOutput = true, RedirectStandardError = true };
                start.Environment["DISPLAY"] = ":" + display;
                start.Environment["XDG_CONFIG_HOME"] = Path.Combine(root, "config");
                start.Environment["XDG_DATA_HOME"] = Path.Combine(root, "data");
                start.Environment["ALSOFT_DRIVERS"] = "null";
                program = Process.Start(start);

                string crash = Path.Combine(root, "data", Path.GetFileName(melvelinPort.SaveDir), "crash.txt");
                bool window = false;
                Stopwatch watch = Stopwatch.StartNew();
                while (!window && watch.Elapsed.TotalSeconds < 90)
                {
                    Thread.Sleep(500);
                    ProcessStartInfo search = new ProcessStartInfo("xdotool", "search --name \"OH FOR THE LOVE-A PETE\"") { RedirectStandardOutput = true, RedirectStandardError = true };
                    search.Environment["DISPLAY"] = ":" + display;
                    Process p = Process.Start(search);
                    window = p.StandardOutput.ReadToEnd().Trim().Length > 0;
                    p.WaitForExit();
                }
                Assert.True(window, "the crash window appears");
                string text = File.ReadAllText(crash);
                Assert.Contains("WeaponCatalog.Read", text);
                Assert.Contains("Exception", text);
            }
            finally
            {
                if (program != null && !program.HasExited) program.Kill(true);
                xvfb.Kill();
                xvfb.WaitForExit();
                Directory.Delete(root, true);
            }
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
