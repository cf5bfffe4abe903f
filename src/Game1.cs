/*
 * Runs the game's main loop on the XNA Game class. Initialize builds the shared catalogs and
 * managers, LoadContent creates textures, effects, three screen-sized render targets and sixteen
 * character slots, and each frame Update and then Draw branch on GameStateManager.gameState. Most
 * state sits in public static fields, so other code reaches the map, characters, particles and
 * managers through Game1. frameTime holds the scaled simulation step and realTime the clamped wall
 * step, and UpdateGame rescales frameTime for slow motion around revives and executions.
 * Game-state updates and drawing wait for loader.isDone, while network invites are handled through
 * a timed countdown checked in every Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

using SheetEdit.TextureSheet;
using FoodEdit.food;
using SceneEdit;
using SceneEdit.scene;
using MapEdit;
using MapEdit.map;
using WeaponEdit.weapons;
using CharlieWin.ai;
using CharlieWin.attact;
using CharlieWin.character;
using CharlieWin.character.fore;
using CharlieWin.chars.script;
using CharlieWin.clothes;
using CharlieWin.debug;
using CharlieWin.director;
using CharlieWin.draw;
using CharlieWin.endgame;
using CharlieWin.loading;
using CharlieWin.loading.loadgroup;
using CharlieWin.loot;
using CharlieWin.loot.miscItems;
using CharlieWin.localization;
using CharlieWin.magic;
using CharlieWin.map;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.monster;
using CharlieWin.netplay;
using CharlieWin.particles;
using CharlieWin.player;
using CharlieWin.player.squiddlus;
using CharlieWin.settings;
using CharlieWin.sfx;
using CharlieWin.smashable;
using CharlieWin.text;
using CharlieWin.texturesheet;
using CharlieWin.world;
using CharlieWin.worldmap;
using CharlieWin.xdktools;
using CharlieWin.xdktools.signedin;
using CharlieWin.leaderboards;

namespace CharlieWin
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Owns the device settings; the video setup and the multisampling change in Initialize
        /// both act on it.
        /// </summary>
        GraphicsDeviceManager graphics;

        /// <summary>
        /// Texture lookup handed to every map.Draw layer call in DrawGame and DrawAuxGame.
        /// </summary>
        public static Dictionary<String, XTexture> textures;
        public static Texture2D skaLogoTex = null;
        public static Texture2D msLogoTex = null;
        public static Texture2D trrLogoTex = null;
        public static Texture2D esrbLogoTex = null;
        public static Texture2D nullTex;
        public static Texture2D skullsTex;
        public static Texture2D gamepadTex;
        public static Texture2D gifSplodeTex;

        /// <summary>
        /// Polled at the start of each Update, which then calls Exit.
        /// </summary>
        public static bool needsQuit = false;

        public static xCharEdit.Character.CharDef[] charDef;
        public static CharlieWin.map.GameMap map;

        /// <summary>
        /// Sixteen slots allocated in LoadContent. Slots 0-3 are handled apart from 4-15
        /// throughout: only 0-3 are checked for charDefib, executing, charTeamup and controlIdx,
        /// while slots 4 and up get HP bars, stomp arrows and the canStompled/executed test.
        /// </summary>
        public static CharlieWin.character.Character[] character;
        public static Texture2D glowTexture;

        public static ForeCharMgr foreCharMgr;

        public static SpriteFont jpTextTex;

        public static Texture2D attribsTex;

        public static CharDefList charDefList;
        public static SceneEdit.scene.SceneMgr sceneMgr;
        public static CamMgr camMgr;

        public static LoadGroupCatalog loadGroupCatalog;

        /// <summary>
        /// Simulation step in seconds for the current frame. It is the elapsed time capped at 1/30
        /// s, zeroed while debug-stepping, divided by 5 during slowTime, and scaled again for parts
        /// of UpdateGame.
        /// </summary>
        public static float frameTime;
        /// <summary>
        /// The same capped step before slow-motion scaling. The pause, unpause and invite
        /// countdowns use it, so they run at wall-clock pace even in slow motion.
        /// </summary>
        public static float realTime;

        /// <summary>
        /// Seconds of slow motion left. While it is positive, Update divides frameTime by 5 and
        /// UpdateGame skips its own quarter-speed scaling.
        /// </summary>
        public static float slowTime;

        public static DebugMgr debug;

        public static CharlieWin.particles.ParticleManager pMan;
        public static SmashManager sMan;

        public static ClothesCatalog clothes;

        public static CharlieWin.world.LevelManager levelMgr;

        public static Texture2D staresTex;

        /// <summary>
        /// Screen-sized targets created in LoadContent. In DrawGame the world is drawn into
        /// mainTarg, auxTarg holds the bloom composite that is graded to the screen, and burstTarg
        /// receives the graded frame when a second full-screen effect pass follows. DrawMenu uses
        /// mainTarg and auxTarg with the roles swapped.
        /// </summary>
        public RenderTarget2D burstTarg;
        public RenderTarget2D mainTarg;
        public RenderTarget2D auxTarg;
        /// <summary>
        /// Stays -1 until HandleInvite stores the invited gamer's controller index for an invite to
        /// a session other than the current one.
        /// </summary>
        public static int mainPlayerIndex = -1;
        public static LensFlareDraw lensFlareDraw;

        public Effect threshEffect;
        public Effect floorEffect;
        public Effect burstEffect;
        public Effect burstBlastEffect;
        public Effect mainEffect;
        public Effect bloomTintEffect;

        public static Menu menu;

        public static BossToast bossToast;

        EffectPass pass;

        public static PlayerMgr player;
        public static SpriteFont font;
        public static MonsterMgr monsterMgr;
        public static GameWorldMap worldMap;

        public static MapFX mapFx;
        public static LeaderBoard leader;
        public static CharlieWin.settings.Settings settings;
        public static Loader loader;
        public Attract attract;
        public static CharlieWin.endgame.EndGame endGame;
        public static PlayerCamRender camPhoneRender;

        public static WeaponCatalog weapons;

        public static DrawMgr drawMgr;

        public static MapEdit.character.ActorMgr actorMgr;

        public static FoodCatalog food;

        public static GamerPlayerMapMgr gamerPlayerMap;

        public static LootMgr lootMgr;

        public static float uberInFrame = 0f;

        /// <summary>
        /// The GamerServicesComponent is added here so that the Guide, SignedInGamer and
        /// NetworkSession calls made later have gamer services running.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Guards the one-time event subscription in Update, so the invite and sign-in handlers are
        /// attached once, after loading ends, even though the check runs every frame.
        /// </summary>
        bool inviteHandled = false;
        public static InviteAcceptedEventArgs inviteAcceptedEventArgs;
        /// <summary>
        /// Countdown in seconds that HandleInvite starts at 2. Update acts each time it crosses
        /// zero, Draw skips DrawGame while it is above 0, and Draw shows a dimmed overlay while it
        /// is above 0.1.
        /// </summary>
        public static float handlingInvite = 0;
        public SignedInGamerMgr signedInGamerMgr;
        public static LocString locString;

        /// <summary>
        /// Handler for NetworkSession.InviteAccepted. It only stores the event data and starts the
        /// countdown, and the menu and session work happens in Update once the countdown runs out.
        /// Example: an invite accepted now is acted on after about 2 s of realTime.
        /// </summary>
        public void HandleInvite(object sender, EventArgs e)
        {
            handlingInvite = 2f;
            inviteAcceptedEventArgs = (InviteAcceptedEventArgs)e;
            if (!inviteAcceptedEventArgs.IsCurrentSession)
            {
                mainPlayerIndex = (int)inviteAcceptedEventArgs.Gamer.PlayerIndex;
            }
        }

        /// <summary>
        /// Forwards sign-in changes to SignedInGamerMgr. Update attaches this handler and SignedOut
        /// only after loading has finished.
        /// </summary>
        public void SignedIn(Object sender, SignedInEventArgs e)
        {
            signedInGamerMgr.ProcessSignIn(e.Gamer);
        }

        public void SignedOut(Object sender, SignedOutEventArgs e)
        {
            signedInGamerMgr.ProcessSignOut(e.Gamer);
        }

        /// <summary>
        /// Shuts down after the base class. Sound is disposed, then a leaderboard writer thread
        /// that is still running gets up to 5000 ms to finish through Join, and Abort is called on
        /// it if it is alive after that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            Sound.Dispose();


            if (leader != null && leader.writerThread != null &&
                leader.writerThread.IsAlive)
            {
                leader.writerThread.Join(5000);
                if (leader.writerThread.IsAlive)
                {
                    leader.writerThread.Abort();
                }
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Reading a static member of CharlieText runs that type's static initialisation now
            // instead of at first use later; the value itself is discarded.
            String dummyString = CharlieText.acceptinvitation;

            TextureMap.Init();

            // Every Rand helper used by the update and draw code below draws from this one
            // System.Random.
            Rand.rand = new System.Random();

            ScriptCommandParser.Init();
            HighScores.Init();

            drawMgr = new DrawMgr();

            charDefList = new CharDefList();

            levelMgr = new LevelManager();

            camMgr = new CamMgr();

            lootMgr = new LootMgr();

            BackgroundTextureLoad.Init();

            CharStats.PopulateLevelFac();

            InvFunc.Init();

            debug = new DebugMgr();

            locString = new LocString();
            clothes = new ClothesCatalog();
            // Clothes, food and weapon data are read from their files here, during Initialize,
            // before any graphics content is loaded.
            clothes.Read();

            food = new FoodCatalog();
            food.Read("food/master.zfx");

            SquiddleCatalog.Init();

            EmailBank.Init();

            player = new PlayerMgr();
            // InitPlayers is called only after the PlayerMgr has been assigned to player.
            debug.InitPlayers();

            BottomRightMessage.Init();

            leader = new LeaderBoard();

            signedInGamerMgr = new SignedInGamerMgr();
            endGame = new CharlieWin.endgame.EndGame(Services);
            weapons = new WeaponCatalog();
            weapons.Read("weapons/master.zwx");

            loadGroupCatalog = new LoadGroupCatalog();

            sceneMgr = new SceneMgr();

            gamerPlayerMap = new GamerPlayerMapMgr();

            settings = new CharlieWin.settings.Settings();

            // Video setup takes the GraphicsDeviceManager before SceneScroll and BloomDraw set
            // themselves up against GraphicsDevice at the screen size.
            melvelinPort.InitVideo(this, graphics);

            SceneScroll.Init(GraphicsDevice, MapEdit.ScrollManager.screenSize);
            BloomDraw.Init(GraphicsDevice, Content);
            FXDraw.bloomEnable = true;

            ParticleCatalog.Init();
            MiscItemCatalog.Init();

            pMan = new ParticleManager();
            sMan = new SmashManager();
            Magic.Init();
            CamSpot.Init();

            // Multisampling is switched off and applied with ApplyChanges after the video setup
            // above.
            graphics.PreferMultiSampling = false;
            graphics.ApplyChanges();

            attract = new Attract();

            // The menu is built after the other managers, and base.Initialize then initialises the
            // components and calls LoadContent.
            menu = new Menu(Services);

            base.Initialize();
        }
        
        /// <summary>
        /// Shortcut to the active MapEdit map inside the GameMap. DrawGame and DrawCharMarkers use
        /// it for weather, ground height, the water-pit flag and the delta timer that drives the
        /// arrow bobbing.
        /// </summary>
        public static MapEdit.map.Map Map() {
            return map.Map();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // SpriteTools is set up first, ahead of the draw helpers below and the Begin/End pairs
            // used by every draw method.
            SpriteTools.Init(GraphicsDevice);

            MotionBlur.Init(Content, GraphicsDevice);
            TintDraw.Init(Content);
            AguaDraw.Init(Content);

            SquiddleCatalog.render = new SquidRender(GraphicsDevice);

            camPhoneRender = new PlayerCamRender(GraphicsDevice);

            lensFlareDraw = new LensFlareDraw();

            // All three targets share the ScrollManager.screenSize dimensions, truncated to int,
            // which is why every full-screen copy in DrawGame and DrawMenu can use one screen
            // rectangle for both source and destination.
            mainTarg = new RenderTarget2D(GraphicsDevice, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
            burstTarg = new RenderTarget2D(GraphicsDevice, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
            auxTarg = new RenderTarget2D(GraphicsDevice, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);

            // The world map draws with the same mainTarg and auxTarg instead of owning its own
            // targets.
            worldMap = new GameWorldMap(GraphicsDevice, mainTarg, auxTarg);

            skaLogoTex = Content.Load<Texture2D>("gfx/skalogo");
            msLogoTex = Content.Load<Texture2D>("gfx/mslogo");
            esrbLogoTex = Content.Load<Texture2D>("gfx/esrb");
            trrLogoTex = Content.Load<Texture2D>("gfx/trrlogo");
            nullTex = Content.Load<Texture2D>("gfx/1x1");
            gamepadTex = Content.Load<Texture2D>("gfx/gamepad");

            burstEffect = Content.Load<Effect>("fx/burst");
            burstBlastEffect = Content.Load<Effect>("fx/burstblast");
            mainEffect = Content.Load<Effect>("fx/main");

            bloomTintEffect = Content.Load<Effect>("fx/bloomtint");

            mapFx = new MapFX(bloomTintEffect);
            bossToast = new BossToast(GraphicsDevice, Content);

            CharlieWin.text.Text.Init(Content.Load<Texture2D>("gfx/text"));
            FXDraw.Init();

            font = Content.Load<SpriteFont>("fonts/Arial");

            actorMgr = new MapEdit.character.ActorMgr();

            // Sixteen character slots are allocated once and reused. Clear only marks them
            // non-existent, and each Character is constructed with its own slot index.
            character = new CharlieWin.character.Character[16];
            foreCharMgr = new ForeCharMgr();
            for (int i = 0; i < character.Length; ++i)
            {
                character[i] = new CharlieWin.character.Character(i);
            }

            // Created last; Update and Draw route to the loader until isDone is set.
            loader = new Loader(Content, Services);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Advances the world by one frame for the playing state and the attract demo. It can stop
        /// early on pause, slows the whole world to a quarter step while a revive or execution is
        /// running, and then gives the characters involved an extra update at 90% of the saved
        /// step, so those pairs play out faster than their surroundings. frameTime is restored
        /// before returning.
        /// </summary>
        private void UpdateGame(GameTime gameTime)
        {
            // Losing focus while unpaused pauses the game, but only when
            // melvelinPort.PauseOnLostFocus is 0.
            if (!IsActive && !GameStateManager.pause)
            {
                if (melvelinPort.PauseOnLostFocus == 0)
                {
                    GameStateManager.Pause(0, false);
                }
            }

            // A client stops only on NetSession.remotePause; any other instance stops on either
            // its own pause or the remote one.
            if (NetSession.IsClient())
            {
                if (NetSession.remotePause) return;
            }
            else
            {
                if (GameStateManager.pause) return;
                if (NetSession.remotePause) return;
            }

            // The incoming step is saved so the scaling below can be undone at the end; no return
            // follows this point, so the restore always runs.
            float oldFrameTime = frameTime;
            bool charStepping = false;
            // charStepping is set when a slot 0-3 has an active revive (charDefib), or when a slot
            // 4 and up is in a canStompled animation and is being executed (executed above -1).
            for (int i = 0; i < character.Length; ++i)
            {
                if (!character[i].exists) continue;
                if (i < 4)
                {
                    if (character[i].charDefib.active)
                    {
                        charStepping = true;
                    }
                }
                else
                {
                    if (character[i].cAnim.canStompled)
                    {
                        if (character[i].executed > -1)
                        {
                            charStepping = true;
                        }
                    }
                }
            }

            // GlobalAI, bloom and the post screen are updated before the slow-down, at the
            // unscaled step, and they keep running while a boss toast freezes the rest of the
            // world.
            GlobalAI.Update();
            BloomDraw.Update();
            if (map.postScreen.active)
            {
                map.postScreen.Update();
            }
            // When charStepping is set and no slowTime is running, the world steps at a quarter
            // speed. Example: a 1/30 s frame becomes about 0.0083 s.
            if (charStepping)
            {
                if (slowTime <= 0)
                {
                    frameTime *= .25f;
                }
            }
            // The trip and agua effect updates run at the step as scaled above.
            if (FXDraw.mode == FXDraw.FX_TRIP)
                FXDraw.UpdateTrip();
            if (FXDraw.mode == FXDraw.FX_AGUA)
                AguaDraw.Update();

            // While a boss toast is active, only the toast advances: actors, map, characters,
            // particles, smashables, loot, fore characters and the camera stay frozen.
            if (bossToast.IsActive())
            {
                bossToast.Update();
            }
            else
            {
                actorMgr.Update(gameTime);
                map.Update();

                for (int i = 0; i < character.Length; ++i)
                {
                    if (character[i].exists)
                    {
                        character[i].Update();
                    }
                }

                pMan.UpdateParticles();

                sMan.UpdateSmashes();

                lootMgr.Update();

                foreCharMgr.Update(gameTime);

                camMgr.Update();
            }

            // The extra updates below run at 90% of the saved step, on top of the normal update
            // above. Example: saved step 1/30 s with charStepping set means the world moves 0.0083
            // s while the pair moves about 0.0083 + 0.03 s.
            frameTime = oldFrameTime * 0.9f;

            for (int i = 0; i < 4; ++i)
            {
                if (!character[i].exists) continue;
                if (character[i].charDefib.active)
                {
                    // The reviving character and its target slot (charDefib.targ) both get the
                    // extra step.
                    character[i].Update();
                    character[character[i].charDefib.targ].Update();
                }

                // Only slots that are executing another character go on; executing holds the
                // target's slot index, and -1 or lower means none.
                if (character[i].executing <= -1) continue;

                // Every live blood particle of the six listed types gets an extra update too, so
                // blood advances at the same pace as the execution pair.
                for (int j = 0; j < pMan.particle.Length; j++)
                {
                    if (pMan.particle[j].exists)
                    {
                        switch (pMan.particle[j].type)
                        {
                            case ParticleCatalog.BLOOD:
                            case ParticleCatalog.BLOOD_SPRAY:
                            case ParticleCatalog.BLOOD_STREAM:
                            case ParticleCatalog.BLOOD_SMASH:
                            case ParticleCatalog.BLOODBIT:
                            case ParticleCatalog.BLOOD_MIST:
                                pMan.particle[j].Update();
                                break;
                        }
                    }
                }

                // The executor and target get their extra step only while the target is in a
                // canStompled animation.
                if (!character[character[i].executing].cAnim.canStompled) continue;

                character[i].Update();
                // The Update call above can change executing, so the index is checked again before
                // it is used.
                if (character[i].executing > -1)
                    character[character[i].executing].Update();
            }

            frameTime = oldFrameTime;
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The frame is wrapped in a try with an empty catch.
            try
            {
                // Input is read before anything else, so this frame's updates see current input.
                melvelinPort.UpdateInput(IsActive);
                // Exit is requested here, but the rest of this frame still runs.
                if (needsQuit)
                {
                    Exit();
                }
                frameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Steps are capped at 0.0333333351 s (1/30 s). Example: a 100 ms stall advances
                // the game by only about 33 ms.
                if (frameTime > 0.0333333351f)
                {
                    frameTime = 0.0333333351f;
                }

                realTime = frameTime;

                // With debug stepping on, time stands still except for one frame per request: a
                // set step flag is consumed and lets this frame run at its normal step, and any
                // other frame runs with both steps at 0.
                if (DebugMgr.stepEnabled && DebugMgr.stepping)
                {
                    if (DebugMgr.step)
                    {
                        DebugMgr.step = false;
                    }
                    else
                    {
                        frameTime = 0f;
                        realTime = 0f;
                    }
                }

                if (BackgroundTextureLoad.needsRemoval) { BackgroundTextureLoad.RemoveFlagged(); }

                // pauseFrame counts down only while paused and unpauseFrame only while running,
                // both at the unscaled realTime. DrawGame lowers gamma by unpauseFrame * 0.1 while
                // the latter is positive.
                if (GameStateManager.pause)
                {
                    if (GameStateManager.pauseFrame > 0.0)
                    {
                        GameStateManager.pauseFrame -= realTime;
                    }
                }
                else if (GameStateManager.unpauseFrame > 0.0)
                {
                    GameStateManager.unpauseFrame -= realTime;
                }

                // slowTime is reduced by the step before the step is divided, so it counts down at
                // the normal rate. Example: slowTime 0.5 at 30 fps lasts 15 frames, each
                // simulating 1/150 s.
                if (slowTime > 0)
                {
                    slowTime -= frameTime;
                    frameTime /= 5;
                }


                // Leaderboard, network session, background texture loading and sign-in tracking
                // update every frame, during loading as well.
                leader.Update();

                NetSession.Update();
                BackgroundTextureLoad.Update();
                signedInGamerMgr.Update();

                // A pause started by the system Guide is lifted once the Guide is no longer
                // visible.
                if (GameStateManager.pause && GameStateManager.pauseGuideInduced && GuideStuff.GuideNotVisible())
                {
                    GameStateManager.Unpause();
                }

                // Past this point the game has finished loading; the else branch below only plays
                // music and advances the loader.
                if (loader.isDone)
                {
                    if (!inviteHandled)
                    {
                        NetworkSession.InviteAccepted += HandleInvite;
                        inviteHandled = true;
                        SignedInGamer.SignedIn += SignedIn;
                        SignedInGamer.SignedOut += SignedOut;
                    }
                    // The invite work runs only when the countdown crosses zero, and only if the
                    // Guide is not showing at that moment.
                    if (handlingInvite > 0)
                    {
                        handlingInvite -= realTime;
                        if (handlingInvite <= 0)
                        {
                            // Re-armed to 0.1 s, so the block runs again 0.1 s later unless other
                            // code changes handlingInvite. Because Draw's overlay needs a value
                            // above 0.1, the overlay stops showing after the first expiry.
                            handlingInvite = 0.1f;
                            if (!Guide.IsVisible)
                            {
                                // During play the game pauses at once, and the menu jumps straight
                                // to the join-invited level with prevLev set to 0.
                                if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
                                {
                                    menu.messageMgr.Kill();
                                    GameStateManager.Pause(-1, false);
                                    ((EndGameJoinInvited)menu.level[Menu.LEVEL_END_GAME_JOIN_INVITED]).prevLev = 0;
                                    menu.curLev = Menu.LEVEL_END_GAME_JOIN_INVITED;
                                }
                                else if (!GameStateManager.pause && !NetSession.remotePause && (GameStateManager.gameState != GameStateManager.GAMESTATE_MENU))
                                {

                                }
                                else
                                {
                                    menu.messageMgr.Kill();
                                    // Skipped when the menu is already transitioning out with the
                                    // join-invited goal, so the transition is not started twice.
                                    if (menu.transMode != Menu.TRANS_ALL_OUT || (menu.transSpecialGoal != Menu.TRANS_GOAL_ENDGAME_JOIN_INVITED))
                                    {
                                        if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
                                        {
                                            switch (menu.curLev)
                                            {
                                                case Menu.LEVEL_CHAR_SELECT:
                                                    // An invite into the session being joined from
                                                    // character select is handled in place: the invited
                                                    // gamer is added to the local gamers, player and
                                                    // gamer mappings are reset, and the join is retried
                                                    // with everyone.
                                                    if (inviteAcceptedEventArgs.IsCurrentSession)
                                                    {
                                                        try
                                                        {
                                                            List<SignedInGamer> sig = new List<SignedInGamer>();
                                                            foreach (var sess in NetSession.session.LocalGamers)
                                                            {
                                                                sig.Add(sess.SignedInGamer);
                                                            }
                                                            sig.Add(inviteAcceptedEventArgs.Gamer);
                                                            player.Reset();
                                                            gamerPlayerMap.Reset();
                                                            NetSession.JoinInvite(sig);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            string message = e.Message;
                                                            menu.messageMgr.AddMsg(CharlieText.join_failed, new String[] { CharlieText.checkxboxlive1, CharlieText.checkxboxlive2 }, false, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ((EndGameJoinInvited)menu.level[Menu.LEVEL_END_GAME_JOIN_INVITED]).prevLev = menu.curLev;
                                                        // EndGameJoinInvited is told which level to return
                                                        // to before the transition starts.
                                                        menu.DoLevelTrans(Menu.LEVEL_END_GAME_JOIN_INVITED);
                                                    }

                                                    break;
                                                case Menu.LEVEL_WORLD_MAP:
                                                case Menu.LEVEL_DITCH_WORLD_MAP:
                                                    ((EndGameJoinInvited)menu.level[Menu.LEVEL_END_GAME_JOIN_INVITED]).prevLev = menu.curLev;
                                                    menu.DoLevelTrans(Menu.LEVEL_END_GAME_JOIN_INVITED);

                                                    break;
                                                // Any other menu level leaves through a goal
                                                // transition aimed at the join-invited level.
                                                default:
                                                    menu.DoGoalTrans(Menu.TRANS_GOAL_ENDGAME_JOIN_INVITED);
                                                    break;
                                                case Menu.LEVEL_END_GAME_JOIN_INVITED:
                                                    break;
                                            }
                                        }
                                        else if (menu.curLev != Menu.LEVEL_END_GAME_JOIN_INVITED && menu.transMode == Menu.TRANS_NONE)
                                        {
                                            menu.DoLevelTrans(Menu.LEVEL_END_GAME_JOIN_INVITED);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    Sound.Update();

                    player.Update();

                    Player.UberUpdate();

                    debug.Update();

                    switch (GameStateManager.gameState)
                    {
                        case GameStateManager.GAMESTATE_MENU:
                            BloomDraw.Update();

                            sceneMgr.Update();
                            // The scene camera follows the menu's background video, and the video
                            // time is capped at the current scene's duration so it never runs past
                            // the scene's end.
                            SceneCam.Update(sceneMgr.video, sceneMgr.video.scenes[sceneMgr.curScene], true, frameTime);
                            if (sceneMgr.video.time > sceneMgr.video.scenes[sceneMgr.curScene].duration)
                            {
                                sceneMgr.video.time = sceneMgr.video.scenes[sceneMgr.curScene].duration;
                            }

                            menu.Update();
                            // Bloom drawing is switched off for menu levels 5, 9, 14 and 20,
                            // chosen by index.
                            switch (menu.curLev)
                            {
                                case 5:
                                case 9:
                                case 14:
                                case 20:
                                    BloomDraw.canDraw = false;
                                    break;
                            }
                            break;
                        case GameStateManager.GAMESTATE_PLAYING:
                            UpdateGame(gameTime);

                            // Only the host or an offline game acts on GetDeadStates. The end-game
                            // test covers UpdateGame having already switched the state during this
                            // frame.
                            if (!NetSession.IsClient() && GameStateManager.gameState != GameStateManager.GAMESTATE_ENDGAME && gamerPlayerMap.GetDeadStates())
                            {
                                // menu.owner ends as the gamer ID of the highest-numbered local
                                // player (0-3) still in PLAYERSTATE_PLAYING, because later matches
                                // overwrite earlier ones.
                                for (int i = 0; i < 4; ++i)
                                {
                                    if (player.GetLocalPlayer(i).state == Player.PLAYERSTATE_PLAYING)
                                    {
                                        menu.owner = gamerPlayerMap.GetPlayerGamer(player.GetLocalPlayer(i)).ID;
                                    }
                                }
                                if (NetSession.IsHost())
                                {
                                    map.transMgr.SetNeedsSendWorldMapTrans(menu.owner);
                                }
                                map.transMgr.DoExitTrans();
                                // The active check means the obliterated post screen is started
                                // once, not again on every frame while GetDeadStates stays true.
                                if (!NetSession.IsClient() && !map.postScreen.active)
                                {
                                    map.postScreen.Init(PostScreen.MODE_OBLITERATED);
                                }
                            }
                            // The pause menu updates on top of the game while either a local or a
                            // remote pause is active.
                            if (GameStateManager.pause || NetSession.remotePause)
                            {
                                menu.Update();
                            }
                            break;
                        case GameStateManager.GAMESTATE_ATTRACT:
                            attract.Update();
                            // Only the demo screen of the attract mode runs the game simulation.
                            if (attract.screen == Attract.Screen.Demo)
                            {
                                UpdateGame(gameTime);
                            }
                            break;
                        case GameStateManager.GAMESTATE_ENDGAME:
                            endGame.Update();
                            break;
                    }

                    if (Music.isInited) Music.Update();
                }
                else
                {
                    // While loading, the mood track starts once Music reports ready, and the
                    // loader advances on every frame.
                    if (Music.isReady)
                    {
                        Sound.Update();
                        Music.SetMusic(Music.TRACK_MOOD);
                        Music.Update();
                        

                    }
                    loader.Update();
                }

                try
                {
                    base.Update(gameTime);
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the world layers without binding a render target, so the caller chooses the
        /// target. It follows the first part of DrawGame's layer order (back, map layers 0-2,
        /// subtractive floor blood, additive floor weather, glow and buffs, then sprites and map
        /// layer 2-3) and ends with glow layer 1 and the current map's alpha weather in an additive
        /// batch. It leaves out fore characters, splats, stares, lens flare, bloom, grading and the
        /// post effects.
        /// </summary>
        public static void DrawAuxGame()
        {
            SpriteTools.BeginAlpha();

            map.specialModeMgr.DrawBack();

            map.Draw(0, 1, textures);
            map.Draw(1, 2, textures);

            SpriteTools.End();

            SpriteTools.BeginSubtractive();

            pMan.DrawFloorblood();

            SpriteTools.End();

            SpriteTools.BeginAdditive();

            Map().weatherMgr.DrawFloor();
            if (map.transMgr.GetDrawOther())
            {
                map.map[1 - map.curMap].weatherMgr.DrawFloor();
            }

            map.glowMgr.Draw(drawMgr.GetSpritesTexture(), glowTexture, 0);
            for (int i = 0; i < character.Length; ++i)
            {
                if (!character[i].exists) continue;
                character[i].draw.DrawBuffs();
            }

            SpriteTools.End();

            SpriteTools.BeginAlpha();

            drawMgr.Draw(0);
            map.Draw(2, 3, textures);

            SpriteTools.End();

            SpriteTools.BeginAdditive();
            map.glowMgr.Draw(drawMgr.GetSpritesTexture(), glowTexture, 1);
            Map().weatherMgr.DrawAlpha();
            SpriteTools.End();
        }

        /// <summary>
        /// Renders one playing or demo frame. It picks a full-screen effect mode, draws the world
        /// in blend-mode layers into mainTarg, runs bloom into auxTarg, then grades auxTarg with
        /// mainEffect onto either the back buffer or burstTarg. If burstTarg was used, a final
        /// effect pass copies it to the screen, and the HUD is drawn last.
        /// </summary>
        private void DrawGame()
        {
            // The mode is chosen fresh each frame, and later checks override earlier ones: agua
            // beats trip, trip beats burst, and motion blur applies only when nothing else was
            // chosen. Example: a burst during an agua section draws as FX_AGUA.
            FXDraw.mode = FXDraw.FX_NONE;
            if (camMgr.freakMode == CamMgr.FREAK_ON)
            {
                // In freak mode every frame sets a new burst: a random offset scaled by 0.2 around
                // the screen centre (0.5, 0.5), with a strength between 0.1 and 0.2.
                FXDraw.SetBurst(Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 0.2f + new Vector2(.5f, .5f), Rand.GetRandomFloat(0.1f, 0.2f));
            }
            if (FXDraw.burstVal > 0f)
            {
                if (FXDraw.burstBlast) FXDraw.mode = FXDraw.FX_BURST_BLAST; else FXDraw.mode = FXDraw.FX_BURST;
            }

            if (map.specialModeMgr.IsTrip())
            {
                FXDraw.mode = FXDraw.FX_TRIP;
            }

            if (map.specialModeMgr.IsAgua())
            {
                FXDraw.mode = FXDraw.FX_AGUA;
            }

            if (FXDraw.mode == FXDraw.FX_NONE)
            {
                if (FXDraw.motionBlurEnable)
                {
                    FXDraw.mode = FXDraw.FX_MOTION_BLUR;
                }
            }

            // Passes that render into their own targets (the special-mode aux pass, squid render,
            // motion blur setup, trip) run before mainTarg is bound, because binding a new target
            // replaces the current one.
            if (map.specialModeMgr.GetAuxDraw())
            {
                map.specialModeMgr.AuxPrepare(auxTarg, GraphicsDevice);
            }

            SquiddleCatalog.render.Prepare(GraphicsDevice);
            if (FXDraw.mode == FXDraw.FX_MOTION_BLUR)
            {
                MotionBlur.Setup(GraphicsDevice);
            }

            if (FXDraw.mode == FXDraw.FX_TRIP)
            {
                FXDraw.DrawTrip(GraphicsDevice, burstTarg, auxTarg);
            }

            GraphicsDevice.SetRenderTarget(mainTarg);
            GraphicsDevice.Clear(Color.Black);

            SpriteTools.BeginAlpha();

            if (FXDraw.mode == FXDraw.FX_TRIP)
                FXDraw.DrawTripBg(burstTarg, auxTarg, false);
            else
                map.specialModeMgr.DrawBack();

            // Map layers are drawn as ranges: 0-1 and 1-2 go under the floor effects, and 2-3 goes
            // over the sprites drawn by drawMgr.
            map.Draw(0, 1, textures);
            map.Draw(1, 2, textures);

            if (map.specialModeMgr.GetAuxDraw())
            {
                map.specialModeMgr.AuxDraw(auxTarg, GraphicsDevice);
            }

            SpriteTools.End();

            // Floor blood is drawn with a subtractive blend, so it darkens whatever the map layers
            // put underneath.
            SpriteTools.BeginSubtractive();

            pMan.DrawFloorblood();

            SpriteTools.End();

            SpriteTools.BeginAdditive();

            Map().weatherMgr.DrawFloor();
            // During a map transition, the map at index 1 - curMap (the other one of the pair)
            // also draws its weather, so both maps show while they blend.
            if (map.transMgr.GetDrawOther())
            {
                map.map[1 - map.curMap].weatherMgr.DrawFloor();
            }

            map.glowMgr.Draw(drawMgr.GetSpritesTexture(), glowTexture, 0);

            for (int i = 0; i < character.Length; ++i)
            {
                if (!character[i].exists) continue;
                character[i].draw.DrawBuffs();
            }

            SpriteTools.End();

            SpriteTools.BeginAlpha();

            drawMgr.Draw(0);
            map.Draw(2, 3, textures);

            foreCharMgr.Draw();

            Map().weatherMgr.DrawAlpha();
            if (map.transMgr.GetDrawOther())
            {
                map.map[1 - map.curMap].weatherMgr.DrawAlpha();
            }

            // Camera splats and stares are drawn inside the alpha batch, on top of the fore
            // characters and weather.
            pMan.DrawCamSplats();

            if (camMgr.staresFrame > 0)
            {
                camMgr.DrawStares();
            }

            SpriteTools.End();

            SpriteTools.BeginAdditive();

            lensFlareDraw.Draw();

            map.glowMgr.Draw(drawMgr.GetSpritesTexture(), glowTexture, 1);

            if (FXDraw.mode == FXDraw.FX_TRIP)
                FXDraw.DrawTripBg(burstTarg, auxTarg, true);

            Map().weatherMgr.DrawAdditive();
            if (map.transMgr.GetDrawOther())
            {
                map.map[1 - map.curMap].weatherMgr.DrawAdditive();
            }

            SpriteTools.End();

            // The special-mode foreground is drawn outside any SpriteTools batch, after the
            // additive layer has ended.
            map.specialModeMgr.DrawFore();

            // Bloom combines mainTarg into auxTarg; everything graded to the screen below reads
            // from auxTarg.
            BloomDraw.Draw(auxTarg, mainTarg);

            // The camera-phone view is prepared from auxTarg before the grading pass, so it gets
            // the bloomed but ungraded frame.
            if (camPhoneRender.Active())
            {
                camPhoneRender.Prepare(graphics.GraphicsDevice, auxTarg);
            }

            // Modes that need a second full-screen pass (burst, burst blast, agua, motion blur)
            // and boss-toast captures send the graded frame to burstTarg; otherwise it goes
            // straight to the back buffer.
            if (FXDraw.mode == FXDraw.FX_BURST || FXDraw.mode == FXDraw.FX_AGUA || FXDraw.mode == FXDraw.FX_BURST_BLAST || bossToast.needsShot || FXDraw.mode == FXDraw.FX_MOTION_BLUR)
            {
                GraphicsDevice.SetRenderTarget(burstTarg);
            }
            else
            {
                GraphicsDevice.SetRenderTarget(null);
            }

            // SetGradients loads mapFx with the map's grading, and the loop below adjusts it for
            // revives, executions, the grindhouse transition, the obliterated screen and the
            // unpause fade.
            map.SetGradients(mapFx);

            float grind = map.transMgr.GetGrindhouseAlpha();
            for (int i = 0; i < 4; ++i)
            {
                if (character[i].exists)
                {
                    // An active revive removes all saturation and lowers each burn channel to
                    // -0.5.
                    if (character[i].charDefib.active)
                    {
                        mapFx.sat = 0f;
                        mapFx.burnR = -.5f;
                        mapFx.burnG = -.5f;
                        mapFx.burnB = -.5f;
                    }
                    if (character[i].executing > -1)
                    {
                        // An execution whose target is in a canStompled animation with hp 0 or
                        // above removes saturation and sets burn to -2 with a red-weighted tint.
                        if (character[character[i].executing].cAnim.canStompled && character[character[i].executing].hp >= 0f)
                        {
                            mapFx.sat = 0f;
                            mapFx.burnR = -2f;
                            mapFx.burnG = -2f;
                            mapFx.burnB = -2f;
                            mapFx.tR = 1f;
                            mapFx.bR = 1f;
                            mapFx.tG = .3f;
                            mapFx.tB = .3f;
                            mapFx.bG = .5f;
                            mapFx.bB = .5f;
                        }
                    }
                }
                // Each pass of this slot loop subtracts grind * 0.35 from every burn channel and
                // grind * 0.125 from saturation, and saturation is clamped at 0.
                if (grind > 0)
                {
                    mapFx.burnR -= grind * .35f;
                    mapFx.burnG -= grind * .35f;
                    mapFx.burnB -= grind * .35f;
                    mapFx.sat -= grind * .125f;
                    if (mapFx.sat < 0f)
                    {
                        mapFx.sat = 0f;
                    }
                }
                if (map.postScreen.active && map.postScreen.mode == PostScreen.MODE_OBLITERATED)
                {
                    // The obliterated value removes saturation one for one (floored at 0) and dims
                    // brightness by a fifth of it, never below 0.8.
                    float oblit = map.postScreen.GetObliteratedVal();
                    mapFx.sat -= oblit;
                    if (mapFx.sat < 0f) mapFx.sat = 0f;
                    mapFx.brite -= oblit * .2f;
                    if (mapFx.brite < .8f) mapFx.brite = .8f;
                }

                if (GameStateManager.unpauseFrame > 0)
                {
                    mapFx.gamma -= GameStateManager.unpauseFrame * .1f;
                }
            }
            mapFx.Prepare(mainEffect);

            SpriteTools.BeginOpaque(mainEffect);

            // The grindhouse transition shakes the image upward by grindAwayVert pixels. Example:
            // grind 1 always subtracts 20, and on half the frames a further Rand.GetRandomInt(0,
            // 10) is subtracted on top.
            int grindAwayVert = 0;
            grind = map.transMgr.GetTransGrindhouseAlpha();
            if (grind > 0.5f)
            {
                if (Rand.CoinToss(0.5f))
                {
                    grindAwayVert -= Rand.GetRandomInt(0, (int)((grind - 0.5f) * 20f));
                }
            }
            if (grind > 0f)
            {
                grindAwayVert -= (int)(grind * 20f);
            }

            // auxTarg is drawn shifted up by grindAwayVert pixels through mainEffect, which
            // applies the grading prepared above.
            SpriteTools.sprite.Draw(auxTarg,
                new Rectangle(0, grindAwayVert, (int)ScrollManager.screenSize.X,
                    (int)ScrollManager.screenSize.Y), Color.White);
            // The strip uncovered at the bottom is filled with the top rows of auxTarg, so the
            // image wraps. Example: grindAwayVert -25 draws source rows 0-24 into the last 25 rows
            // of the screen.
            if (grindAwayVert < 0)
            {
                SpriteTools.sprite.Draw(auxTarg,
                new Rectangle(0, (int)ScrollManager.screenSize.Y + grindAwayVert, (int)ScrollManager.screenSize.X,
                    -grindAwayVert), new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                    -grindAwayVert), Color.White);
            }
            SpriteTools.End();
            // A sprite is stretched across the bottom edge of the shifted image, with its alpha at
            // grind * 2, which reaches full strength at grind 0.5.
            if (grind > 0f)
            {
                SpriteTools.BeginAlpha();
                drawMgr.GetSpritesTexture().Draw(new Vector2(ScrollManager.screenSize.X / 2,
                    ScrollManager.screenSize.Y + grindAwayVert), 77, new Vector2(ScrollManager.screenSize.X / 200, 0.25f),
                    0f, 0f, 0f, 0f, grind * 2f);
                SpriteTools.End();
            }

            // For a boss toast, the graded frame in burstTarg is captured by Prepare and then
            // copied to the back buffer, since nothing else would put it on screen.
            if (bossToast.needsShot)
            {
                bossToast.Prepare(GraphicsDevice, burstTarg);
                GraphicsDevice.SetRenderTarget(null);

                SpriteTools.BeginOpaque();

                SpriteTools.sprite.Draw(burstTarg,
                    new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                        (int)ScrollManager.screenSize.Y), Color.White);

                SpriteTools.End();
            }

            // Revive and execution pairs are drawn again after grading, on the current target with
            // no effect, so they stand out ungraded against the desaturated or red-tinted scene.
            for (int i = 0; i < 4; ++i)
            {
                if (!character[i].exists) continue;
                if (character[i].charDefib.active)
                {
                    SpriteTools.BeginAlpha();
                    character[i].Draw(1f);
                    character[character[i].charDefib.targ].Draw(1f);
                    SpriteTools.End();
                }

                // Only slots executing a target that is in a canStompled animation with hp 0 or
                // above go on to redraw the pair and its blood.
                if ((character[i].executing <= -1 || !character[character[i].executing].cAnim.canStompled) ||
                    !(character[character[i].executing].hp >= 0f)) continue;

                SpriteTools.BeginAlpha();

                // The target is drawn first, so the executing character appears on top of it.
                character[character[i].executing].Draw(1f);
                character[i].Draw(1f);

                // Blood particles with draw value 3 need a subtractive batch and the others need
                // alpha. closedForBlood tracks which batch is open, so the batch is switched only
                // when the blend changes, and the End after the loop closes whichever batch is
                // open.
                bool closedForBlood = false;
                for (int j = 0; j < pMan.particle.Length; j++)
                {
                    if (!pMan.particle[j].exists) continue;
                    switch (pMan.particle[j].type)
                    {
                        case ParticleCatalog.BLOOD:
                        case ParticleCatalog.BLOOD_SPRAY:
                        case ParticleCatalog.BLOOD_STREAM:
                        case ParticleCatalog.BLOOD_SMASH:
                        case ParticleCatalog.BLOODBIT:
                        case ParticleCatalog.BLOOD_MIST:
                            if (pMan.particle[j].draw == 3)
                            {
                                if (!closedForBlood)
                                {
                                    closedForBlood = true;
                                    SpriteTools.End();
                                    SpriteTools.BeginSubtractive();
                                }
                            }
                            else
                            {
                                if (closedForBlood)
                                {
                                    closedForBlood = false;
                                    SpriteTools.End();
                                    SpriteTools.BeginAlpha();
                                }
                            }
                            pMan.particle[j].Draw(1f);
                            break;
                    }
                }

                SpriteTools.End();
            }

            // Each post mode draws burstTarg to the back buffer through its own effect. Motion
            // blur also binds blurTarg to texture slot 1 for the effect and clears the slot
            // afterwards.
            if (FXDraw.mode == FXDraw.FX_MOTION_BLUR)
            {
                GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Textures[1] = MotionBlur.blurTarg;
                SpriteTools.BeginAlpha(MotionBlur.blurEffect);
                SpriteTools.sprite.Draw(burstTarg,
                    new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                        (int)ScrollManager.screenSize.Y), Color.White);

                SpriteTools.End();
                GraphicsDevice.Textures[1] = null;
            }
            else if (FXDraw.mode == FXDraw.FX_AGUA)
            {
                GraphicsDevice.SetRenderTarget(null);
                AguaDraw.Begin();
                SpriteTools.sprite.Draw(burstTarg,
                    new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                        (int)ScrollManager.screenSize.Y), Color.White);
                AguaDraw.End();
            }
            else if (FXDraw.mode == FXDraw.FX_BURST)
            {
                GraphicsDevice.SetRenderTarget(null);
                //burstVec, burstVal
                burstEffect.Parameters["centerX"].SetValue(FXDraw.burstVec.X);
                burstEffect.Parameters["centerY"].SetValue(FXDraw.burstVec.Y);
                burstEffect.Parameters["val"].SetValue(FXDraw.burstVal);
                SpriteTools.BeginAlpha(burstEffect);

                SpriteTools.sprite.Draw(burstTarg,
                    new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                        (int)ScrollManager.screenSize.Y), Color.White);

                SpriteTools.End();
            }
            else if (FXDraw.mode == FXDraw.FX_BURST_BLAST)
            {
                GraphicsDevice.SetRenderTarget(null);
                //burstVec, burstVal
                burstBlastEffect.Parameters["alpha"].SetValue(FXDraw.burstVal * .8f);
                burstBlastEffect.Parameters["centerX"].SetValue(FXDraw.burstVec.X);
                burstBlastEffect.Parameters["centerY"].SetValue(FXDraw.burstVec.Y);
                burstBlastEffect.Parameters["val"].SetValue((.25f - FXDraw.burstVal) * 3f + .5f);
                SpriteTools.BeginAlpha(burstBlastEffect);

                SpriteTools.sprite.Draw(burstTarg,
                    new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                        (int)ScrollManager.screenSize.Y), Color.White);

                SpriteTools.End();
            }

            if (GameStateManager.gameState == GameStateManager.GAMESTATE_ATTRACT)
            {
                attract.Draw();
            }

            DrawHud();
        }

        /// <summary>
        /// Clears the world including carried body parts and smashables.
        /// </summary>
        public static void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Resets the world by marking pooled objects as non-existent instead of freeing them, so
        /// the arrays keep their sizes. Particles, floor blood, characters, actors and loot are
        /// always cleared, along with the fore characters and the post screen. With
        /// keepCarriedBodyParts set, smashables whose carried value is 0 or above and body parts
        /// flagged carried stay alive.
        /// </summary>
        public static void Clear(bool keepCarriedBodyParts)
        {
            for (int i = 0; i < pMan.particle.Length; ++i)
            {
                pMan.particle[i].exists = false;
            }

            for (int i = 0; i < pMan.floorBlood.Length; ++i)
            {
                pMan.floorBlood[i].exists = false;
            }

            for (int i = 0; i < character.Length; ++i)
            {
                character[i].exists = false;
            }
            foreCharMgr.Clear();
            map.postScreen.active = false;

            for (int i = 0; i < sMan.smashable.Length; ++i)
            {
                if (keepCarriedBodyParts)
                {
                    if (sMan.smashable[i].carried < 0)
                    {
                        sMan.smashable[i].exists = false;
                    }
                }
                else
                {
                    sMan.smashable[i].exists = false;
                }
            }

            for (int i = 0; i < actorMgr.actor.Length; ++i)
            {
                actorMgr.actor[i].exists = false;
            }

            for (int i = 0; i < lootMgr.loot.Length; ++i)
            {
                lootMgr.loot[i].exists = false;
            }

            for (int i = 0; i < pMan.bodyPartMgr.bodyPart.Length; ++i)
            {
                if (keepCarriedBodyParts)
                {
                    if (!pMan.bodyPartMgr.bodyPart[i].carried)
                    {
                        pMan.bodyPartMgr.bodyPart[i].exists = false;
                    }
                }
                else
                {
                    pMan.bodyPartMgr.bodyPart[i].exists = false;
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // While a background texture load is active, only its screen (and the writing-players
            // sprite when that alpha is between 0 and 5) is drawn, and the rest of Draw, including
            // base.Draw and the mouse, is skipped.
            if (BackgroundTextureLoad.active)
            {
                BackgroundTextureLoad.Draw();

                if (BackgroundTextureLoad.writingPlayersAlpha > 0 && BackgroundTextureLoad.writingPlayersAlpha < 5f)
                {
                    BackgroundTextureLoad.DrawWritingPlayers(drawMgr.GetSpritesTexture());
                }
                return;
            }

            if (loader.isDone)
            {
                // The draw list is built before any state-specific drawing that reads it.
                drawMgr.CreateList();
                switch (GameStateManager.gameState)
                {
                    case GameStateManager.GAMESTATE_MENU:
                        DrawMenu();
                        debug.console.Draw();
                        break;
                    case GameStateManager.GAMESTATE_PLAYING:
                        // With a prepared boss toast, the game is drawn only on frames where
                        // FrameOut returns true, and the toast is always drawn over it.
                        if (bossToast.IsActive() && bossToast.isPrepared)
                        {
                            if (bossToast.FrameOut())
                            {
                                DrawGame();
                            }
                            bossToast.Draw();
                        }
                        else
                        {
                            // While an invite countdown is pending, the game frame is not drawn.
                            if (handlingInvite <= 0)
                                DrawGame();
                        }
                        if (GameStateManager.pause || NetSession.remotePause)
                        {
                            // The pause menu renders as its owner when one is set (player 0
                            // otherwise), and the rendering player is put back to 0 afterwards.
                            melvelinPort.RenderingPlayer = (menu.owner > -1) ? menu.owner : 0;

                            menu.Draw();

                            SpriteTools.BeginAlpha();
                            menu.DrawBottomRightButtons();
                            NetSession.DrawMessages();
                            SpriteTools.End();

                            melvelinPort.RenderingPlayer = 0;
                        }
                        debug.console.Draw();
                        break;
                    case GameStateManager.GAMESTATE_ATTRACT:
                        if (attract.screen == Attract.Screen.Demo)
                        {
                            DrawGame();
                        }
                        else
                        {
                            GraphicsDevice.Clear(Color.Black);
                            attract.Draw();
                            DrawHud();
                        }
                        break;
                    case GameStateManager.GAMESTATE_ENDGAME:
                        GraphicsDevice.Clear(Color.Black);
                        endGame.Draw(GraphicsDevice, mainTarg);
                        DrawHud();
                        break;
                }
            }
            else
            {
                loader.Draw();

            }

            // The invite overlay dims the screen to 85% black and draws two sprites from the
            // sprite sheet at its centre, offset 80 pixels down, with the countdown value passed
            // into each draw. It shows only while the countdown is above 0.1, which means during
            // the first 2-second wait.
            if (handlingInvite > .1f)
            {
                SpriteTools.BeginAlpha();
                SpriteTools.sprite.Draw(nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, 0.85f));
                XTexture spritesTexture = drawMgr.GetSpritesTexture();
                spritesTexture.Draw(ScrollManager.screenSize / 2 + new Vector2(0, 1) * 80, 14, new Vector2(1f, 1f) * 0.45f, handlingInvite, 1f, 1f, 1f, 0.1f);
                spritesTexture.Draw(ScrollManager.screenSize / 2 + new Vector2(0, 1) * 80, 157, new Vector2(1f, 1f) * 0.4f, handlingInvite, 1f, 1f, 1f, 1f);
                SpriteTools.End();
            }

            if (BackgroundTextureLoad.writingPlayersAlpha > 0 && BackgroundTextureLoad.writingPlayersAlpha < 5f)
            {
                BackgroundTextureLoad.DrawWritingPlayers(drawMgr.GetSpritesTexture());
            }

            base.Draw(gameTime);

            melvelinPort.DrawMouse();
        }

        /// <summary>
        /// Ends every teamup that is active or starting in slots 0-3. Each such character returns
        /// to idle on the ground at the map's ground height, and in an offline game a character
        /// with controlIdx -1 is also removed.
        /// </summary>
        public static void ClearTeamups()
        {
            for (int i = 0; i < 4; ++i)
            {
                if (character[i].charTeamup.state == CharTeamup.STATE_ACTIVE ||
                    character[i].charTeamup.state == CharTeamup.STATE_IN)
                {
                    character[i].charTeamup.state = CharTeamup.STATE_OFF;
                    character[i].cAnim.SetAnimation("idle");
                    character[i].state = Character.STATE_GROUND;
                    character[i].loc.Z = Map().GetGround(character[i].loc);
                    if (!NetSession.IsActive() && character[i].controlIdx == -1)
                    {
                        character[i].exists = false;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a menu frame. The scene (skipped for character select, end lobby and both
        /// world-map levels) and the menu go into auxTarg, bloom combines it into mainTarg, and
        /// mainTarg is graded to the back buffer, with buttons and, on the world map only, network
        /// messages drawn on top.
        /// </summary>
        private void DrawMenu()
        {
            GraphicsDevice.SetRenderTarget(auxTarg);
            GraphicsDevice.Clear(Color.Black);

            if (menu.curLev != Menu.LEVEL_CHAR_SELECT && menu.curLev != Menu.LEVEL_END_LOBBY && menu.curLev != Menu.LEVEL_WORLD_MAP && menu.curLev != Menu.LEVEL_DITCH_WORLD_MAP)
            {
                sceneMgr.Draw(graphics.GraphicsDevice);
            }

            melvelinPort.RenderingPlayer = (menu.owner > -1) ? menu.owner : 0;

            menu.Draw();

            melvelinPort.RenderingPlayer = 0;

            BloomDraw.Draw(mainTarg, auxTarg);

            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);

            mapFx.ResetAll();
            // Character select is graded with no burn; every other level gets a burn between -0.9
            // and -1 picked again each frame, which makes the image flicker.
            if (menu.curLev == Menu.LEVEL_CHAR_SELECT)
            {
                mapFx.burnR = 0f;
                mapFx.burnG = 0f;
                mapFx.burnB = 0f;
            }
            else
            {
                float grind = Rand.GetRandomFloat(0.9f, 1f);
                mapFx.burnR = -grind;
                mapFx.burnG = -grind;
                mapFx.burnB = -grind;
            }
            mapFx.Prepare(mainEffect);

            SpriteTools.BeginOpaque(mainEffect);

            SpriteTools.sprite.Draw(mainTarg,
                new Rectangle(0, 0, (int)ScrollManager.screenSize.X,
                    (int)ScrollManager.screenSize.Y), Color.White);

            SpriteTools.End();

            SpriteTools.BeginAlpha();
            
            menu.DrawBottomRightButtons();

            if (menu.curLev == Menu.LEVEL_WORLD_MAP)
            {
                NetSession.DrawMessages();
            }

            SpriteTools.End();
        }

        /// <summary>
        /// Draws everything that sits over the graded frame in a single alpha batch: cinema bars,
        /// debug output, character markers, transition overlays, player HUDs, the post screen and
        /// network messages.
        /// </summary>
        private void DrawHud()
        {
            SpriteTools.BeginAlpha();
            map.specialModeMgr.DrawCinemaBars();

            debug.Draw();

            float fade = 1f;
            // Character markers are hidden by the special mode, in the end game, and whenever the
            // obliterated value is above 0.
            if (!map.specialModeMgr.GetHideCharMarkers())
            {
                if (GameStateManager.gameState != GameStateManager.GAMESTATE_ENDGAME)
                {
                    if (!(map.postScreen.GetObliteratedVal() > 0f))
                    {
                        DrawCharMarkers();
                    }
                }
            }

            if (!(GameStateManager.gameState == GameStateManager.GAMESTATE_ENDGAME))
            {
                map.transMgr.grindDraw.Draw();
            }

            if (map.transMgr.trans == TransitionMgr.TRANS_WHITE_OUT)
            {
                // White-out fades to white with alpha transFrame / 3.
                float a = map.transMgr.transFrame / 3f;
                SpriteTools.sprite.Draw(nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, a));
            }
            else if (map.transMgr.trans == TransitionMgr.TRANS_WHITE_IN || map.transMgr.trans == TransitionMgr.TRANS_WHITE_MID_IN)
            {
                // During white-in, the HUD alpha is clamped to 0..1 and a white overlay of the
                // remainder is drawn. Example: HUD alpha 0.25 gives a white overlay at 0.75.
                fade = map.transMgr.GetHUDAlpha();
                if (fade > 1f)
                {
                    fade = 1f;
                }
                if (fade < 0f)
                {
                    fade = 0f;
                }
                if (fade < 1f)
                {
                    fade = 1f - fade;
                    SpriteTools.sprite.Draw(nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, fade));
                }
            }
            else
            {
                // Otherwise the same clamped HUD alpha drives a black overlay, which attract and
                // end game skip by forcing fade to 1.
                fade = map.transMgr.GetHUDAlpha();
                if (fade > 1f)
                {
                    fade = 1f;
                }
                if (fade < 0f)
                {
                    fade = 0f;
                }
                if (GameStateManager.gameState == GameStateManager.GAMESTATE_ATTRACT || GameStateManager.gameState == GameStateManager.GAMESTATE_ENDGAME)
                {
                    fade = 1f;
                }
                if (fade < 1f)
                {
                    fade = 1f - fade;
                    SpriteTools.sprite.Draw(nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, fade));
                }
            }
            map.specialModeMgr.DrawMarkers();

            // Player.Draw needs loading finished and no background load, while GameDraw runs on
            // every call.
            if (loader.isDone && !BackgroundTextureLoad.active)
            {
                player.Draw();
            }

            player.GameDraw();

            if (map.postScreen.active)
            {
                map.postScreen.Draw();
            }

            NetSession.DrawMessages();

            SpriteTools.End();
        }


        /// <summary>
        /// Draws the on-screen markers: bobbing arrows over shop buyers, X-action prompts, tinted
        /// markers over slots 0-3, and HP bars and stomp arrows for slots 4 and up. It changes
        /// melvelinPort.RenderingPlayer along the way, and ends with it set to the value of the
        /// last character drawn.
        /// </summary>
        private void DrawCharMarkers()
        {
            // Video record mode and the debug camera's hidden HUD turn off every marker.
            if (DebugMgr.vidRecordMode || DebugCam.hideHud)
            {
                return;
            }

            if (map.shopsEnabled)
            {
                for (int i = 0; i < actorMgr.actor.Length; ++i)
                {
                    if (!actorMgr.actor[i].exists) continue;
                    if (!actorMgr.actor[i].buyer) continue;

                    int anim = actorMgr.actor[i].anim;
                    // The unsigned cast folds both bounds into one test: the result is true for
                    // any anim outside 14..16. Example: anim 13 gives (uint)(-1), a huge value, so
                    // it passes, while anim 15 gives 1 and is skipped.
                    if (((uint)(anim - 14) > 2u))
                    {
                        if (map.specialModeMgr.GetHomeDoors())
                        {
                            // With home doors, each buyer belongs to the slot given by its X
                            // position in 1280-unit strips, less one. Example: X 2600 gives 2 - 1
                            // = slot 1, and X 1000 gives -1, which is skipped; the buyer is also
                            // skipped when that slot has no character.
                            int who = (int)(actorMgr.actor[i].loc.X / 1280f) - 1;
                            if (!(who >= 0 && who < 4 && character[who].exists))
                            {
                                continue;
                            }
                        }
                        if (actorMgr.actor[i].anim == 105)
                        {
                            // noGoldenTicket is true when no player has the golden ticket, and
                            // then the arrow for buyer 105 is hidden. The same pattern follows
                            // for anim 109 and the scale relic (noScaleRelic).
                            bool noGoldenTicket = true;
                            for (int j = 0; j < 4; ++j)
                            {
                                if (character[j].exists && character[j].stats.relics.GetGoldenTicket())
                                {
                                    noGoldenTicket = false;
                                }
                            }

                            if (noGoldenTicket)
                            {
                                continue;
                            }
                        }
                        else if (actorMgr.actor[i].anim == 109)
                        {
                            bool noScaleRelic = true;
                            for (int j = 0; j < 4; ++j)
                            {
                                if (character[j].exists && character[j].stats.relics.GetScale())
                                {
                                    noScaleRelic = false;
                                }
                            }

                            if (noScaleRelic)
                            {
                                continue;
                            }
                        }

                        float alpha = 1f;

                        // The arrow bobs in step with the map's delta timer: its fractional part,
                        // after scaling by 5, rises from 0 to 1, and alpha follows a triangle wave
                        // that peaks at 1 halfway through.
                        float arrowCnt = Map().delta / (float)(Math.PI * 2f);
                        arrowCnt *= 5f;
                        arrowCnt -= (int)arrowCnt;
                        if (arrowCnt < .5f)
                        {
                            alpha = arrowCnt;
                        }
                        else
                        {
                            alpha = 1f - arrowCnt;
                        }

                        alpha *= 2f;

                        // Arrow height runs from 320 down to 300 over each cycle. Example: a
                        // fraction of 0.3 gives alpha 0.6 and height 314.
                        arrowCnt *= -20;
                        arrowCnt += 320f;

                        Vector2 arrowDest = ScrollManager.GetScreenLoc(actorMgr.actor[i].loc +
                                                                       new Vector3(0f, 0f, arrowCnt), 0);
                        SpriteTools.sprite.Draw(attribsTex, arrowDest, new Rectangle(768, 128, 128, 128), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(64, 96), 0.5f, SpriteEffects.None, 1f);
                    }
                }
            }
            // In the plus-four focus mode, slots 4-7 show X-action prompts, rendered as the player
            // mapped to that character (player 0 when no player or a negative ID is found).
            if (map.specialModeMgr.IsPlusFourCharFocus())
            {
                for (int i = 4; i < 8; ++i)
                {
                    if (!character[i].exists) continue;

                    Player player = gamerPlayerMap.GetPlayer(character[i]);
                    if (player != null)
                        melvelinPort.RenderingPlayer = (player.ID >= 0) ? player.ID : 0;
                    else
                        melvelinPort.RenderingPlayer = 0;

                    character[i].draw.DrawXAction();
                }
            }

            for (int i = 0; i < character.Length; ++i)
            {
                if (!character[i].exists) continue;
                if (i < 4)
                {
                    melvelinPort.RenderingPlayer = character[i].controlIdx;

                    bool visible = true;
                    // On water-pit maps, a character more than 100 units below ground level gets
                    // no marker or prompt.
                    if (character[i].loc.Z < -100f && Map().waterpits)
                    {
                        visible = false;
                    }

                    if (!visible) continue;
                    float markerHeight = 300f;
                    float red = 0.2f;
                    float green = 1f;
                    float blue = 0.2f;
                    // Each character definition (defIdx 0-4) has its own marker height and tint;
                    // any other value keeps the defaults of 300 and green.
                    switch (character[i].defIdx)
                    {
                        case 0:
                            markerHeight = 280f;
                            red = 0.2f;
                            green = 1f;
                            blue = 0.2f;
                            break;
                        case 1:
                            markerHeight = 380f;
                            red = 1f;
                            green = 0.2f;
                            blue = 0.3f;
                            break;
                        case 2:
                            markerHeight = 250f;
                            red = 1f;
                            green = 1f;
                            blue = 0.0f;
                            break;
                        case 3:
                            markerHeight = 340f;
                            red = 1f;
                            green = 0.5f;
                            blue = 0.0f;
                            break;
                        case 4:
                            markerHeight = 280;
                            red = 1f;
                            green = 0.9f;
                            blue = 0.9f;
                            break;
                    }
                    // On an incline, the marker height is corrected by the incline's Y difference
                    // at the character's X.
                    if (map.specialModeMgr.IsIncline())
                    {
                        markerHeight -= map.specialModeMgr.InclineDifY(character[i].loc.X);
                    }
                    Vector2 markerLoc = ScrollManager.GetScreenLoc(character[i].loc +
                                              new Vector3(0f, 0f, markerHeight), 0);
                    // For these two animations, the X-action prompt is placed at the character (40
                    // units below its position when grabbedstomped, at the marker when bittenrun),
                    // with X clamped to stay 100 pixels inside each screen edge.
                    switch (character[i].cAnim.animName)
                    {
                        case "grabbedstomped":
                            character[i].charUpdate.xActionVec = ScrollManager.GetScreenLoc(character[i].loc + new Vector3(0, 0, -40), 0);
                            if (character[i].charUpdate.xActionVec.X < 100)
                            {
                                character[i].charUpdate.xActionVec.X = 100;
                            }
                            if (character[i].charUpdate.xActionVec.X > ScrollManager.screenSize.X - 100)
                            {
                                character[i].charUpdate.xActionVec.X = ScrollManager.screenSize.X - 100;
                            }
                            character[i].charUpdate.xActionMod = 5;
                            break;
                        case "bittenrun":
                            character[i].charUpdate.xActionVec = markerLoc;
                            if (character[i].charUpdate.xActionVec.X < 100)
                            {
                                character[i].charUpdate.xActionVec.X = 100;
                            }
                            if (character[i].charUpdate.xActionVec.X > ScrollManager.screenSize.X - 100)
                            {
                                character[i].charUpdate.xActionVec.X = ScrollManager.screenSize.X - 100;
                            }
                            character[i].charUpdate.xActionMod = 5;
                            break;
                    }
                    // The marker is drawn at 60% alpha from the same atlas cell as the arrows, at
                    // half scale, with the origin at (64, 96) so it sits above the point.
                    SpriteTools.sprite.Draw(attribsTex, markerLoc, new Rectangle?(new Rectangle(768, 128, 128, 128)), new Color(red, green, blue, 0.6f), 0f, new Vector2(64f, 96f), 0.5f, SpriteEffects.None, 1f);
                    character[i].draw.DrawXAction();
                }
                else
                {
                    // Slots 4 and up are rendered as player i % 4, so slot 6 uses player 2.
                    melvelinPort.RenderingPlayer = i % 4;

                    if (character[i].draw.GetDrawHPBar())
                    {
                        character[i].draw.DrawHPBar();
                    }

                    // A downed character in a canStompled animation that is not being executed
                    // gets an arrow only when no slot 0-3 has it as its stomp target.
                    if (character[i].cAnim.canStompled && character[i].downFrame > 0f)
                    {
                        if (character[i].executed < 0)
                        {
                            bool foundEnemy = false;
                            for (int j = 0; j < 4; ++j)
                            {
                                if (!character[j].exists) continue;
                                if (character[j].charUpdate.FindStompTarg() == i)
                                {
                                    foundEnemy = true;
                                }
                            }
                            if (!foundEnemy)
                            {
                                float alpha = 1f;

                                // Same bobbing as the shop arrows, but four times faster (scale
                                // 20) and lower: height runs from 120 down to 100.
                                float arrowCnt = Map().delta / (float)(Math.PI * 2f);
                                arrowCnt *= 20f;
                                arrowCnt -= (int)arrowCnt;
                                if (arrowCnt < .5f)
                                {
                                    alpha = arrowCnt;
                                }
                                else
                                {
                                    alpha = 1f - arrowCnt;
                                }

                                alpha *= 2f;

                                arrowCnt *= -20;
                                arrowCnt += 120f;

                                Vector2 arrowDest = ScrollManager.GetScreenLoc(character[i].loc +
                                                                           new Vector3(0f, 0f, arrowCnt), 0);
                                SpriteTools.sprite.Draw(attribsTex, arrowDest, new Rectangle(768, 128, 128, 128), new Color(1f, 1f, 1f, alpha), 0f, new Vector2(64, 96), 0.5f, SpriteEffects.None, 1f);
                            }
                        }

                    }
                }
            }
        }
    }
}
