/*
 * Runs the front-end menu as a set of screens held in one array, indexed by the LEVEL_ constants,
 * with one screen current at a time. Each frame Update advances the transition state machine,
 * picks the backdrop scene and music for the current screen, updates the star effect, and updates
 * the screens unless a message box is active. Draw then renders the current screen, the stars, any
 * fade overlay and the messages. DoLevelTrans and ForceLevelTrans swap one screen for another.
 * DoGoalTrans and ForceGoalTrans fade fully to black and then carry out a larger action, such as
 * returning to the main menu, hosting or joining a network session, resuming play or quitting.
 * Goals that need content loaded hold the screen black and retry every frame until loading is
 * done.
 */
using System.Text;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using CharlieWin.xdktools;
using CharlieWin.loading;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieXBLA.xdktools;
using IniParser;
using CharlieWin.menu.levels;
using CharlieWin.menu.msgs;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.menu
{
    public class Menu
    {
        /// <summary>
        /// Each LEVEL_ value is the index of its screen in the level array, so the array order must
        /// match these numbers; index 24 has no constant.
        /// </summary>
        public const int LEVEL_PAUSE = 0;
        public const int LEVEL_HELP_AND_OPTIONS = 1;
        public const int LEVEL_QUIT = 2;
        public const int LEVEL_CONTROLS = 3;
        public const int LEVEL_MAIN = 4;
        public const int LEVEL_CHAR_SELECT = 5;
        public const int LEVEL_WORLD_MAP = 6;
        public const int LEVEL_LEADERBOARD = 7;
        public const int LEVEL_PRESSSTART = 8;
        public const int LEVEL_UPSELL = 9;
        public const int LEVEL_END_GAME = 10;
        public const int LEVEL_DROP_OUT = 11;
        public const int LEVEL_MULTIPLAYER = 12;
        public const int LEVEL_END_GAME_JOIN_INVITED = 13;
        public const int LEVEL_END_LOBBY = 14;
        public const int LEVEL_SETTINGS = 15;
        public const int LEVEL_EXIT_TO_WORLD_MAP = 16;
        public const int LEVEL_REMOTE_PAUSE = 17;
        public const int LEVEL_MULTIPLAYER_CUSTOM = 18;
        public const int LEVEL_CREDITS = 19;
        public const int LEVEL_HOW_TO_PLAY = 20;
        public const int LEVEL_ONLINE_QUIT = 21;
        public const int LEVEL_DITCH_WORLD_MAP = 22;
        public const int LEVEL_CONTROLS_MOUSE = 23;
        public const int LEVEL_CONFIG = 25;
        public const int LEVEL_CHEATS = 26;
        public const int LEVEL_TEXTURE_MENU = 27;
        public const int LEVEL_CHEATS_PAUSE = 28;
        public const int LEVEL_CONFIG_PAUSE = 29;
        public const int LEVEL_UNLOCKS_PAUSE = 30;

        // No level of this build is the time-trial-over screen, so no curLev ever matches it.
        public const int TIME_TRIAL_OVER_ID = -1;

        /// <summary>
        /// transMode values: TRANS_OUT followed by TRANS_IN swaps the current screen for
        /// transGoalLevel, while TRANS_ALL_IN and TRANS_ALL_OUT fade the whole display from and to
        /// black.
        /// </summary>
        public const int TRANS_NONE = 0;
        public const int TRANS_ALL_IN = 1;
        public const int TRANS_ALL_OUT = 2;
        public const int TRANS_OUT = 3;
        public const int TRANS_IN = 4;

        /// <summary>
        /// Values for transSpecialGoal, acted on by Update once a TRANS_ALL_OUT fade reaches black.
        /// </summary>
        public const int TRANS_GOAL_QUIT = 0;
        public const int TRANS_GOAL_NEWGAME = 1;
        public const int TRANS_GOAL_ENDGAME = 2;
        public const int TRANS_GOAL_RESUME = 3;
        public const int TRANS_GOAL_CHAR_SELECT = 4;
        public const int TRANS_GOAL_MAIN = 5;
        public const int TRANS_GOAL_WORLD_MAP = 6;
        public const int TRANS_GOAL_WORLD_MAP_JUMP = 7;
        public const int TRANS_GOAL_MULTIPLAYER_CHAR_SELECT = 8;
        public const int TRANS_GOAL_ENDGAME_JOIN_INVITED = 9;
        public const int TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PUBLIC = 10;
        public const int TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PRIVATE = 11;
        public const int TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PARTY = 12;

        GamePadState[] pgs;
        public MessageMgr messageMgr;
        public MenuStars stars;
        /// <summary>
        /// Filled in the constructor with "x0" to "x999", so a count in that range can be shown by
        /// index without building a new string; it is static, so every Menu shares it.
        /// </summary>
        public static StringBuilder[] comboStr;
        
        public int transMode;
        /// <summary>
        /// Screen that becomes current when a TRANS_OUT phase ends.
        /// </summary>
        public int transGoalLevel = -1;
        /// <summary>
        /// TRANS_GOAL_ value carried out when a TRANS_ALL_OUT fade ends; it is left unchanged
        /// afterwards.
        /// </summary>
        public int transSpecialGoal = -1;
        /// <summary>
        /// Progress of the current transition phase, counted up from 0; a phase ends once it passes
        /// 1.
        /// </summary>
        public float transFrame;
        public MenuKeys keys;
        public float goalTime;
        /// <summary>
        /// Running time, wrapped in Update so it stays below 20π.
        /// </summary>
        public float sceneFrame;

        public MenuLevel[] level = {
            new Pause(),
            new HelpAndOptions(),
            new Quit(),
            new Controls(),
            new Main(),
            new CharSelect(),
            new WorldMapLev(),
            new MenuLeaderboard(),
            new PressStart(),
            new Upsell(),
            new EndGame(),
            new DropOut(),
            new Multiplayer(),
            new EndGameJoinInvited(),
            new EndLobby(),
            new Settings(),
            new ExitToWorldMap(),
            new RemotePause(),
            new MultiplayerCustom(),
            new Credits(),
            new HowToPlay(),
            new OnlineQuit(),
            new DitchWorldMap(),
            new MouseControls(),
            new Gameplay(),
            new Config(),
            new Cheats(),
            new TextureMenu(),
            new CheatsPause(),
            new ConfigPause(),
            new UnlocksPause()
        };

        /// <summary>
        /// Index into level of the screen that is updated as current and drawn; the constructor
        /// replaces this starting value with LEVEL_PRESSSTART.
        /// </summary>
        public int curLev = LEVEL_MAIN;
        public static StringBuilder leftStr = new StringBuilder("<");
        public static StringBuilder rightStr = new StringBuilder(">");
        public static StringBuilder freeStr = new StringBuilder(CharlieText.free);
        public int owner = -1;

        /// <summary>
        /// Starts on the press-start screen fading in from black, and places the shared scene
        /// camera at a fixed menu view.
        /// </summary>
        public Menu(GameServiceContainer gameServiceContainer)
        {
            messageMgr = new MessageMgr();
            pgs = new GamePadState[4];

            keys = new MenuKeys(this);

            curLev = Menu.LEVEL_PRESSSTART;
            transMode = TRANS_ALL_IN;
            transFrame = 0;

            SceneEdit.scene.SceneCam.location = new Vector3(206.8653f, 707.9991f, -34.65184f);
            SceneEdit.scene.SceneCam.rotation = -0.73608303f;

            comboStr = new StringBuilder[1000];
            for (int i = 0; i < comboStr.Length; i++) {
                comboStr[i] = new StringBuilder("x" + i);
            }

            stars = new MenuStars();

            ((Upsell)level[LEVEL_UPSELL]).Init(gameServiceContainer);
        }

        /// <summary>
        /// Ignored while any transition runs, so a second request cannot restart or redirect a fade
        /// that is already under way.
        /// </summary>
        public void DoLevelTrans(int level)
        {
            if (transMode == TRANS_NONE)
            {
                transGoalLevel = level;
                transMode = TRANS_OUT;
                transFrame = 0;
            }
        }

        /// <summary>
        /// Overrides whatever transition is running and restarts from transFrame 0; if a
        /// TRANS_ALL_OUT was running, its goal is never carried out, because transMode no longer
        /// reaches that branch.
        /// </summary>
        public void ForceLevelTrans(int level)
        {
            transGoalLevel = level;
            transMode = TRANS_OUT;
            transFrame = 0;
        }

        /// <summary>
        /// Advances the menu by one frame of Game1.frameTime, in this order: backdrop and music
        /// choice, the transition step, the reset for a newly current screen, the stars and finally
        /// the screens.
        /// </summary>
        public void Update()
        {
            // Kept so that a screen change made below by either kind of transition can be detected
            // after the switch.
            int prevLev = curLev;
            sceneFrame += Game1.frameTime;
            // Wraps after ten full turns of 2π, keeping the value bounded.
            if (sceneFrame > MathHelper.Pi * 20) {
                sceneFrame -= MathHelper.Pi * 20;
            }
            messageMgr.Update();
            // Maps the current screen to a backdrop number for sceneMgr; screens not listed, such
            // as the main menu, fall to the default of 1.
            int lev = 0;
            switch (curLev) {
                case LEVEL_PRESSSTART:
                    lev = 0;
                    break;
                case LEVEL_HELP_AND_OPTIONS:
                case LEVEL_SETTINGS:
                case LEVEL_CREDITS:
                case LEVEL_HOW_TO_PLAY:
                    lev = 2;
                    break;
                case LEVEL_CONTROLS:
                case LEVEL_LEADERBOARD:
                    lev = 4;
                    break;
                case LEVEL_CHAR_SELECT:
                case LEVEL_END_LOBBY:
                    lev = 1;
                    break;
                case LEVEL_MULTIPLAYER:
                case LEVEL_END_GAME_JOIN_INVITED:
                case LEVEL_MULTIPLAYER_CUSTOM:
                    lev = 3;
                    break;
                default:
                    lev = 1;
                    break;
            }

            // While fading to black the backdrop is forced to 4, the same value the controls and
            // leaderboard screens use.
            if (transMode == TRANS_ALL_OUT) {
                lev = 4;
            }

            Game1.sceneMgr.SetLev(lev);

            // Music is chosen only while the game is in the menu state, so screens shown over
            // gameplay leave the current track alone.
            if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU) {
                if (curLev == LEVEL_CHAR_SELECT || curLev == LEVEL_END_LOBBY) {
                    CharlieWin.sfx.Music.SetMusic(1);
                } else if (curLev == LEVEL_WORLD_MAP) {
                    CharlieWin.sfx.Music.SetMusic(29);
                } else {
                    CharlieWin.sfx.Music.SetMusic(27);
                }
            }

            // Each phase counts transFrame up by frameTime times a rate: with a frameTime of 1/60,
            // the rate of 8 ends a screen-swap phase on the 8th frame, and the rate of 4 ends a
            // full fade on about the 16th.
            switch (transMode) {
                case TRANS_OUT:
                    transFrame += Game1.frameTime * 8;
                    if (transFrame > 1) {
                        transMode = TRANS_IN;
                        // The screen changes only when the outgoing phase completes, and the
                        // incoming phase then starts again from 0.
                        curLev = transGoalLevel;
                        transFrame = 0;
                    }
                    break;
                case TRANS_IN:
                    transFrame += Game1.frameTime * 8;
                    if (transFrame > 1) {
                        transMode = TRANS_NONE;
                    }
                    break;
                case TRANS_ALL_IN:
                    transFrame += Game1.frameTime * 4;
                    if (transFrame > 1) {
                        transMode = TRANS_NONE;
                    }
                    break;
                case TRANS_ALL_OUT:
                    transFrame += Game1.frameTime * 4;
                    if (transFrame > 1) {
                        switch (transSpecialGoal) {
                            case TRANS_GOAL_ENDGAME_JOIN_INVITED:
                            case TRANS_GOAL_ENDGAME:
                                // Accepting an invite from inside a game: waits for loading,
                                // closes any running session, starts the player write, and clears
                                // game and player state. It then joins the invited session and
                                // lands on character select.
                                if (transSpecialGoal == TRANS_GOAL_ENDGAME_JOIN_INVITED) {
                                    if (AllLoaded()) {
                                        PresenceMgr.SetMode(PresenceMgr.MAINMENU);
                                        if (NetSession.IsActive()) {
                                            NetSession.Dispose();
                                        }

                                        Game1.player.ThreadedPlayerWrite();
                                        Game1.Clear();
                                        Game1.map.transMgr.Clear();
                                        Game1.player.Reset();
                                        Game1.gamerPlayerMap.Reset();
                                        transMode = TRANS_ALL_IN;
                                        GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
                                        transFrame = 0;
                                        curLev = LEVEL_CHAR_SELECT;
                                        NetSession.JoinInvite(Game1.inviteAcceptedEventArgs);
                                        PresenceMgr.SetMode(PresenceMgr.LOBBY);
                                        CheckSignedInToLive();
                                    } else {
                                        // Not loaded yet: setting transFrame to 1 keeps the screen
                                        // fully black and makes the next frame's step pass 1
                                        // again, so the load check repeats every frame.
                                        transFrame = 1;
                                    }
                                } else {
                                    // Plain end of game: saves the players and fades back in to
                                    // the main menu with play unpaused.
                                    Game1.player.WritePlayers();
                                    PresenceMgr.SetMode(PresenceMgr.MAINMENU);
                                    curLev = LEVEL_MAIN;

                                    transMode = TRANS_ALL_IN;
                                    GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
                                    GameStateManager.pause = false;
                                    transFrame = 0;
                                }

                                // Runs for both end-game branches, even while the invite branch is
                                // still waiting on loading, and sets both the current and next
                                // backdrop to 1 at once.
                                Game1.sceneMgr.currentLev = Game1.sceneMgr.nextLev = 1;

                                break;
                            case TRANS_GOAL_QUIT:
                                // The fade stays at black, and transMode is not changed; quitting
                                // is left to whatever reads Game1.needsQuit.
                                Game1.needsQuit = true;
                                break;
                            case TRANS_GOAL_RESUME:
                                GameStateManager.pause = false;
                                // If NetSession.remotePause is set, fades in the remote-pause
                                // screen instead; otherwise the game is unpaused.
                                if (NetSession.remotePause) {
                                    transFrame = 0;
                                    transMode = TRANS_IN;
                                    curLev = LEVEL_REMOTE_PAUSE;
                                } else {
                                    GameStateManager.Unpause();
                                }
                                break;
                            case TRANS_GOAL_CHAR_SELECT:
                            case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT:
                            case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PUBLIC:
                            case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PRIVATE:
                            case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PARTY:
                                // Loading must finish before any session work starts. The inner
                                // switch then quick-finds a session or hosts a public, private or
                                // party one; for local character select (the default case) it
                                // disposes any session.
                                if (AllLoaded()) {
                                    switch (transSpecialGoal) {
                                        case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT:
                                            NetSession.QuickFind(Game1.mainPlayerIndex);
                                            break;
                                        case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PRIVATE:
                                            NetSession.Host(false, Game1.mainPlayerIndex);
                                            break;
                                        case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PARTY:
                                            NetSession.Host(false, Game1.mainPlayerIndex);
                                            NetSession.partyMode = true;
                                            break;
                                        case TRANS_GOAL_MULTIPLAYER_CHAR_SELECT_HOST_PUBLIC:
                                            NetSession.Host(true, Game1.mainPlayerIndex);
                                            break;
                                        default:
                                            NetSession.Dispose();
                                            break;
                                    }

                                    PresenceMgr.SetMode(PresenceMgr.LOBBY);
                                    curLev = LEVEL_CHAR_SELECT;
                                    transMode = TRANS_ALL_IN;
                                    transFrame = 0;

                                    Game1.player.Reset();
                                    Game1.gamerPlayerMap.Reset();
                                    CheckSignedInToLive();
                                } else {
                                    // Same wait-and-retry as in the invite branch.
                                    transFrame = 1;
                                }
                                break;
                            case TRANS_GOAL_MAIN:
                                PresenceMgr.SetMode(PresenceMgr.MAINMENU);
                                curLev = LEVEL_MAIN;
                                transMode = TRANS_ALL_IN;
                                transFrame = 0;
                                break;
                            case TRANS_GOAL_WORLD_MAP:
                                // Clears team-ups and saves the players, then returns to the world
                                // map in menu state; after that it reinitialises Game1.worldMap
                                // and calls DeathReset on the players.
                                Game1.ClearTeamups();
                                Game1.player.WritePlayers();
                                GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
                                curLev = LEVEL_WORLD_MAP;
                                transMode = TRANS_ALL_IN;
                                transFrame = 0;

                                Game1.worldMap.Init();
                                Game1.player.DeathReset();
                                break;
                            case TRANS_GOAL_WORLD_MAP_JUMP:
                                // Jumps into the next map: once its content is loaded, starts the
                                // map's world transition and switches the game to playing,
                                // unpaused; until then the screen stays black and the check
                                // repeats.
                                if (WorldLoaded()) {
                                    Game1.map.transMgr.Clear();
                                    Game1.map.transMgr.WorldTransIn();
                                    GameStateManager.gameState = GameStateManager.GAMESTATE_PLAYING;
                                    GameStateManager.pause = false;
                                } else {
                                    transFrame = 1;
                                }
                                break;
                        }
                    }
                    break;
            }

            // Catches every screen change made above, whether from a swap or a goal. Leaving the
            // upsell screen unloads its content, and the new screen's alpha restarts from 0.
            if (curLev != prevLev) {
                if (prevLev == LEVEL_UPSELL) {
                    ((Upsell)level[LEVEL_UPSELL]).Unload();
                }
                level[curLev].alpha = 0;
            }

            // Sparkles are spawned only on screens missing from this list; on listed screens
            // create is false, which also sets vis to false so the two tracking glows fade out.
            stars.Update((curLev != Menu.LEVEL_CREDITS
               && curLev != Menu.LEVEL_PRESSSTART
               && curLev != Menu.LEVEL_CHAR_SELECT
               && curLev != Menu.LEVEL_CONTROLS
               && curLev != Menu.LEVEL_UPSELL
               && curLev != Menu.LEVEL_WORLD_MAP
               && curLev != Menu.LEVEL_HOW_TO_PLAY
               && curLev != Menu.LEVEL_LEADERBOARD));

            // While a message box is active no screen is updated, although the transition step
            // above still runs.
            if (!messageMgr.GetActive()) {
                UpdateLevel();
            }
        }

        /// <summary>
        /// Shows the offline-profile message when the main player's gamer is signed in but not to
        /// Live; nothing is shown when GetSignedInGamerAtIndex returns null.
        /// </summary>
        private void CheckSignedInToLive()
        {
            SignedInGamer gamer = GuideStuff.GetSignedInGamerAtIndex(Game1.mainPlayerIndex);
            if (gamer != null && !gamer.IsSignedInToLive) {
                Game1.menu.messageMgr.AddMsg(CharlieText.profile_offline, new string[] { CharlieText.profile_offline_1, CharlieText.profile_offline_2, CharlieText.profile_offline_3 });
            }
        }

        /// <summary>
        /// Returns false while a background texture load runs. Otherwise it reads PaxDemoMode from
        /// Revamp_Configuration.ini, selects the demo or normal load group, and returns false if
        /// that leaves a load running. Callers retry every frame, so the file is read again on each
        /// attempt, and bool.Parse throws if the value is not true or false.
        /// </summary>
        private bool AllLoaded()
        {
            if (BackgroundTextureLoad.active == true) {
                return false;
            }

            IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
            IniParser.Model.IniData data;
            data = parser.ReadFile("Revamp_Configuration.ini");

            if (bool.Parse(data["Gameplay"]["PaxDemoMode"])) {
                Game1.loadGroupCatalog.SetGroupFromMap("pdemohell", false, true);
            } else {
                Game1.loadGroupCatalog.SetGroupFromMap("hell", false, true);
            }

            if (BackgroundTextureLoad.active == true) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as AllLoaded, but for the map named by transMgr.nextMap.
        /// </summary>
        private bool WorldLoaded()
        {
            if (BackgroundTextureLoad.active == true) {
                return false;
            }

            Game1.loadGroupCatalog.SetGroupFromMap(Game1.map.transMgr.nextMap);

            if (BackgroundTextureLoad.active == true) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every screen is updated every frame, not only curLev, and each receives its own index.
        /// </summary>
        private void UpdateLevel()
        {
            for (int i = 0; i < level.Length; i++) {
                level[i].Update(i);
            }
        }

        /// <summary>
        /// Linear blend from (640,360) at transFrame 0 to (359,245) at 1; at 0.5 it gives
        /// (499.5,302.5).
        /// </summary>
        public Vector2 GetScreenOrig()
        {
            Vector2 normal = new Vector2(640, 360);
            Vector2 goal = new Vector2(359, 245);
            return normal + (goal - normal) * transFrame;
        }

        /// <summary>
        /// Blends from 1 at transFrame 0 down to 0.25 at 1; at 0.5 it gives 0.625.
        /// </summary>
        public float GetScreenSize()
        {
            float goal = 1;
            float normal = 0.25f;

            return goal + (normal - goal) * transFrame;
        }

        /// <summary>
        /// All drawing happens in one alpha sprite batch, and the early return below still ends
        /// that batch.
        /// </summary>
        public void Draw()
        {
            SpriteTools.BeginAlpha();

            // Over gameplay that is paused locally or remotely, darkens the screen: lightly (alpha
            // 0.25) for a client whose pause is not remote, otherwise heavily (0.9).
            if ((GameStateManager.pause || NetSession.remotePause) && GameStateManager.gameState != GameStateManager.GAMESTATE_MENU) {
                if (NetSession.IsClient() == true && NetSession.remotePause == false) {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0, 0, 0, 0.25f));
                } else {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0, 0, 0, 0.9f));
                }

                // When the pause came from the guide, only the dark overlay is drawn and no menu
                // screen.
                if (GameStateManager.pause == true && GameStateManager.pauseGuideInduced == true) {
                    SpriteTools.End();
                    return;
                }
            }

            level[curLev].Draw();

            stars.Draw();

            // Full fades draw black over everything except messages. transFrame is the black alpha
            // when fading out and 1 - transFrame when fading in, so 0.25 into a fade-in leaves the
            // screen 75% black. Screen-swap phases draw no overlay here.
            if (transMode == TRANS_ALL_IN || transMode == TRANS_ALL_OUT) {
                float alpha = transFrame;
                if (transMode == TRANS_ALL_IN) {
                    alpha = 1 - transFrame;
                }

                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0, 0, 0, alpha));
            }

            // Drawn last, so messages sit above the fade and are never darkened by it.
            messageMgr.Draw();

             SpriteTools.End();
        }

        /// <summary>
        /// Starts a fade to black with goal p only when no transition is running; ForceGoalTrans
        /// below starts it regardless and replaces any transition in progress.
        /// </summary>
        internal void DoGoalTrans(int p)
        {
            if (transMode == TRANS_NONE) {
                transMode = TRANS_ALL_OUT;
                transSpecialGoal = p;
                transFrame = 0;
            }
        }

        internal void ForceGoalTrans(int p)
        {
            transMode = TRANS_ALL_OUT;
            transSpecialGoal = p;
            transFrame = 0;
        }

        /// <summary>
        /// Button hints for the current screen, hidden while a message box is up.
        /// </summary>
        internal void DrawBottomRightButtons()
        {
            if (messageMgr.GetActive() == false) {
                level[curLev].DrawBottomRightButtons();
            }
        }
    }
}
