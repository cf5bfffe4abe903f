/*
 * Builds the in-game pause menu, the revamp configuration submenus and the press-start screen.
 * Each is a MenuLevel subclass that fills item and title in its constructor, then reacts in
 * Select, Cancel and DrawBottomRightButtons before calling the base version. Pause leads to
 * ConfigPause, which opens CheatsPause and UnlocksPause; both return to it through
 * Menu.LEVEL_CONFIG_PAUSE. The shared state is Revamp_Configuration.ini: Pause reads PaxDemoMode
 * from it, and CheatsPause loads its two toggles in Init and writes them back from Update.
 * ConfigPause calls a submenu's Init right after switching to it, so the toggles mirror the file.
 */
using System;
using System.Linq;
using System.Text;
using CharlieWin.character;
using IniParser;
using IniParser.Model;
using CharlieXBLA.xdktools;
using CharlieWin.xdktools;
using CharlieWin.netplay;

namespace CharlieWin.menu.levels
{
    public class Pause : MenuLevel
    {
        /// <summary>
        /// Ids given to the menu items. Select switches on selected, and its cases 0 to 6 line up
        /// with both the item positions and the ids that InitMenu assigns.
        /// </summary>
        public const int RESUME_GAME      = 0;
        public const int EXIT_TO_WORLD_MAP = 1;
		public const int DROP_OUT = 2;
		public const int OPTIONS = 3;
        public const int ACHIEVEMENTS     = 4;
        public const int END_GAME         = 5;

        /// <summary>
        /// Set to false in the constructor. While it is true, SelectedUpdate rebuilds the items
        /// once trial mode ends.
        /// </summary>
        bool trialMenu;

        public Pause()
        {
            trialMenu = false;

            // InitMenu reads Revamp_Configuration.ini, so the file has to be readable whenever a
            // Pause is constructed.
            InitMenu();

            title = new StringBuilder(CharlieText.main);
        }

        /// <summary>
        /// Rebuilds all seven items and recomputes their locks from the current player, session and
        /// map state. Calling it again replaces any earlier items and lock flags.
        /// </summary>
        public void InitMenu()
        {
            // Stays false when no world map exists, which leaves item 1 locked below.
            bool cwm = false;
            if (Game1.worldMap != null)
                cwm = Game1.worldMap.GetCanWorldMap();

            item = new MenuItem[7];
            item[0] = new MenuItem(RESUME_GAME,       CharlieText.resumegame);
            item[1] = new MenuItem(EXIT_TO_WORLD_MAP, CharlieText.exittoworldmap);
            item[2] = new MenuItem(DROP_OUT, "Revamp Configuration");
			item[3] = new MenuItem(OPTIONS, CharlieText.dropout);
			item[4] = new MenuItem(ACHIEVEMENTS, CharlieText.helpandoptions);
            item[5] = new MenuItem(5,                 CharlieText.achievements);
            item[6] = new MenuItem(6,                 CharlieText.exitgame);

            // Counts local slots 0 to 3 whose state is 3; item 3 needs at least two such slots to
            // stay open. Example: slots 0 and 2 in state 3 give playingCount 2, so this check
            // leaves item 3 unlocked.
            int playingCount = 0;
            for (int i = 0; i < 4; i++)
                if (Game1.player.GetLocalPlayer(i).state == 3)
                    playingCount++;
            
            if (playingCount < 2)
                item[3].locked = true;

            // Any netplay session, hosting or joined, locks item 3 whatever the player count.
            if (NetSession.IsHost() || NetSession.IsClient())
                item[3].locked = true;

            // The special-mode check runs only when a map is loaded; with no map this rule adds no
            // lock.
            if (Game1.map != null)
                if (!Game1.map.specialModeMgr.CanJoin())
                    item[3].locked = true;

            // Item 1 is assigned from the world-map query first and then forced locked for a
            // client, so a client never gets item 1 even when GetCanWorldMap is true.
            item[1].locked = !cwm;
            if (NetSession.IsClient())
                item[1].locked = true;

            // Boolean.Parse throws on text other than true or false, so a malformed PaxDemoMode
            // value stops InitMenu with an exception. When the value is true, items 1 and 5 are
            // locked on top of the rules above.
            var parser = new FileIniDataParser();
            IniData data = parser.ReadFile("Revamp_Configuration.ini");
            if (Boolean.Parse(data["Gameplay"]["PaxDemoMode"]))
            {
                item[1].locked = true;
                item[5].locked = true;
            }
        }

        public override void SelectedUpdate()
        {
            // The flag is cleared and the item list rebuilt only when trialMenu is set and
            // GetTrial now returns false. The locks then reflect the unlocked game from this frame
            // on.
            if (trialMenu) // Update all the menu items
                if (!GuideStuff.GetTrial())
                {
                    trialMenu = false;
                    InitMenu();
                }

            base.SelectedUpdate();
        }

        public override void Select(int o)
        {
            // Cases match item positions. base.Select runs after every branch, including unmatched
            // values.
            switch (selected)
            {
                case RESUME_GAME:
                    Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_RESUME);
                    break;
                
                case EXIT_TO_WORLD_MAP:
                    // The confirmation level is told to start on NO. This is set on the level
                    // object stored in Game1.menu.level after the transition is requested.
                    Game1.menu.DoLevelTrans(Menu.LEVEL_EXIT_TO_WORLD_MAP);
                    ((ExitToWorldMap)Game1.menu.level[Menu.LEVEL_EXIT_TO_WORLD_MAP]).selected = ExitToWorldMap.NO;
                    break;

                case DROP_OUT:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG_PAUSE);
                    break;

                case 3: // drop out
                    Game1.menu.DoLevelTrans(11);
                    break;

                case 4: // help and options
                    // HelpAndOptions.Init runs after the transition call, so that level is
                    // prepared again each time it is opened from here.
                    Game1.menu.DoLevelTrans(1);
                    ((HelpAndOptions)Game1.menu.level[Menu.LEVEL_HELP_AND_OPTIONS]).Init();
                    break;

                case 5: // achievements
                    // o is the index passed into Select; it is handed on to ShowAchievements
                    // unchanged.
                    XDKTools.ShowAchievements(o);
                    break;
                
                case 6: // exit game
                    // As with the world-map exit, EndGame's selection is reset to NO after
                    // switching to it.
                    Game1.menu.DoLevelTrans(Menu.LEVEL_END_GAME);
                    ((EndGame)Game1.menu.level[Menu.LEVEL_END_GAME]).selected = EndGame.NO;
                    break;
            }
            base.Select(o);
        }

        public override void DrawBottomRightButtons()
        {
            // The Accept and Resume prompts always show. The Unlock Full Game prompt on X appears
            // only while GetTrial returns true.
            BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Resume, 0);
            if (GuideStuff.GetTrial())
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
        }

        public override void Cancel(int o)
        {
            // Backing out of the pause menu uses the same resume goal transition as RESUME_GAME.
            Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_RESUME);
            base.Cancel(o);
        }
    }

    /// <summary>
    /// Two ON/OFF toggles backed by the [Cheats] section of Revamp_Configuration.ini, plus a Back
    /// item. A toggle's selX is 0 for its first label (OFF) and 1 for its second (ON).
    /// </summary>
    public class CheatsPause : MenuLevel
    {
        public CheatsPause()
        {
            item = new MenuItem[3];
            item[0] = new MenuItem(0, "Unlock All Bands: OFF", "Unlock All Bands: ON");
            item[1] = new MenuItem(1, "Money Never Decreases: OFF", "Money Never Decreases: ON");
            item[2] = new MenuItem(2, CharlieText.back);
            title = new StringBuilder("Cheats");

            showTitle = true;

            off = new Microsoft.Xna.Framework.Vector2(-50, 150);
        }

        /// <summary>
        /// Loads selX from the file: true gives 1 (ON) and false gives 0. Boolean.Parse throws on
        /// any other text. ConfigPause.Select calls this on entry, so the toggles start from the
        /// file each time.
        /// </summary>
        public void Init()
        {
            var parser = new FileIniDataParser();
            IniData data = parser.ReadFile("Revamp_Configuration.ini");

            if (Boolean.Parse(data["Cheats"]["allBandsUnlocked"]))
                item[0].selX = 1;
            else
                item[0].selX = 0;

            if (Boolean.Parse(data["Cheats"]["moneyNeverDecreases"]))
                item[1].selX = 1;
            else
                item[1].selX = 0;
        }

        /// <summary>
        /// While alpha is above zero, each Update call writes both toggles back to the file,
        /// reading and rewriting it once per key. Because each write starts from a fresh read, the
        /// other keys in the file are kept.
        /// </summary>
        public override void Update(int ID)
        {
            // Write values to ini files
            if (alpha > 0)
            {
                if (item[0].selX == 0) // allBandsUnlocked
                {
                    var parser = new FileIniDataParser();
                    IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["allBandsUnlocked"] = "false";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
                    var parser = new FileIniDataParser();
                    IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["allBandsUnlocked"] = "true";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }

                if (item[1].selX == 0) // moneyNeverDecreases
                {
                    var parser = new FileIniDataParser();
                    IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["moneyNeverDecreases"] = "false";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
                else
                {
                    var parser = new FileIniDataParser();
                    IniData data = parser.ReadFile("Revamp_Configuration.ini");
                    data["Cheats"]["moneyNeverDecreases"] = "true";
                    parser.WriteFile("Revamp_Configuration.ini", data);
                }
            }
            base.Update(ID);
        }

        public override void DrawBottomRightButtons()
        {
            // Items 0 to 2 all pass the selected < 4 test, so Accept is drawn for each of them.
            if (selected < 4 || selected == 9)
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0);
            if (GuideStuff.GetTrial())
                BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                // Back (item 2) returns to ConfigPause. The toggles need no action here because
                // Update already persists them.
                case 2:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG_PAUSE);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            // Cancel also writes the main player's store with 0, which the Back path in Select
            // does not do.
            Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG_PAUSE);
            Game1.player.GetMainPlayer().store.Write(0);
            base.Cancel(o);
        }
    }

    /// <summary>
    /// Hub between Pause and the two revamp submenus, Cheats and Unlocks.
    /// </summary>
    public class ConfigPause : MenuLevel
    {
        public ConfigPause()
        {
            item = new MenuItem[3];
            item[0] = new MenuItem(0, "Cheats");
			item[1] = new MenuItem(1, "Unlocks");
            item[2] = new MenuItem(2, CharlieText.back);
            title = new StringBuilder("Revamped Configuration");

            showTitle = true;

            off = new Microsoft.Xna.Framework.Vector2(-50, 150);
        }

        public override void Update(int ID)
        {
            if (alpha > 0)
            {
                
            }
            base.Update(ID);
        }

        public override void DrawBottomRightButtons()
        {
            if (selected < 4 || selected == 9)
                BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
            BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0);
        }

        public override void Select(int o)
        {
            switch (selected)
            {
                // The transition is requested first and Init then runs on the target level, so
                // CheatsPause reloads from the INI each time it is entered.
                case 0:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CHEATS_PAUSE);
                    ((CheatsPause)Game1.menu.level[Menu.LEVEL_CHEATS_PAUSE]).Init();
                    break;
                case 1:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_UNLOCKS_PAUSE);
                    ((UnlocksPause)Game1.menu.level[Menu.LEVEL_UNLOCKS_PAUSE]).Init();
                    break;
                case 2:
                    // Goes to menu level 0 by number. Cancel does the same and also writes the
                    // store.
                    Game1.menu.DoLevelTrans(0);
                    break;
            }
            base.Select(o);
        }

        public override void Cancel(int o)
        {
            Game1.menu.DoLevelTrans(0);
            Game1.player.GetMainPlayer().store.Write(0);
            base.Cancel(o);
        }
    }

	/// <summary>
	/// Gives the main player money or followers on Select. It keeps no state of its own, and Init
	/// does nothing.
	/// </summary>
	public class UnlocksPause : MenuLevel
	{
		public UnlocksPause()
		{
			item = new MenuItem[3];
			item[0] = new MenuItem(0, "Give 1,000 Dollars");
			item[1] = new MenuItem(1, "Give Followers (Level Up)");
			item[2] = new MenuItem(2, CharlieText.back);
			title = new StringBuilder("Unlocks");

			showTitle = true;

			off = new Microsoft.Xna.Framework.Vector2(-50, 150);
		}

		public void Init()
		{

		}

		public override void Update(int ID)
		{
			if (alpha > 0)
			{
				
			}
			base.Update(ID);
		}

		public override void DrawBottomRightButtons()
		{
			if (selected < 4 || selected == 9)
				BottomRightMessage.DrawButton(BottomRightMessage.Button.A, BottomRightMessage.Msg.Accept, 1);
			BottomRightMessage.DrawButton(BottomRightMessage.Button.B, BottomRightMessage.Msg.Back, 0);
			if (GuideStuff.GetTrial())
				BottomRightMessage.DrawButton(BottomRightMessage.Button.X, BottomRightMessage.Msg.UnlockFullGame, 2);
		}

		public override void Select(int o)
		{
			switch (selected)
			{
				case 0:
					// Each press adds 1000 through AddCash, so repeated presses stack.
					Game1.player.GetMainPlayer().AddCash(1000);
					break;
				case 1:
					// Looks up the main player's character in Game1.character by charIdx and
					// passes it to AddFollower with true and 100000.
					var player = Game1.player.GetMainPlayer();
					var chara = Game1.character[Game1.player.GetMainPlayer().charIdx];
					player.squiddlus.AddFollower(chara, true, 100000);
					break;
				case 2:
					Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG_PAUSE);
					break;
			}
			base.Select(o);
		}

		public override void Cancel(int o)
		{
			Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG_PAUSE);
			Game1.player.GetMainPlayer().store.Write(0);
			base.Cancel(o);
		}
	}


    /// <summary>
    /// Single-item title screen; it marks itself with pressStartScreen.
    /// </summary>
    public class PressStart : MenuLevel
    {
        public const int PRESS_START   = 0;
        public PressStart()
        {
            item = new MenuItem[]
            {
                new MenuItem(PRESS_START, CharlieText.pressstart),
            };
            pressStartScreen = true;
            title = new StringBuilder(CharlieText.main);
        }

        public override void SelectedUpdate()
        {
            // Runs each time the level updates while selected, setting owner to -1 before
            // base.SelectedUpdate.
            Game1.menu.owner = -1;
            base.SelectedUpdate();
        }

        public override void Select(int o)
        {    
            switch (selected)
            {
                case PRESS_START:
                    // o is the index that pressed. A gamer signed in at that index becomes the
                    // main player.
                    if (GuideStuff.GetSignedInGamerAtIndex(o) != null)
                    {              
                        Game1.mainPlayerIndex = o;
                        Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
                        PresenceMgr.SetMode(PresenceMgr.MAINMENU);

                        // These calls happen after mainPlayerIndex has been set to o.
                        Game1.player.GetMainPlayer().store.Reset();
                        Game1.player.GetMainPlayer().store.GetDevice(false);

                        // In trial mode, settings and the main player are reset on every
                        // successful press from this screen.
                        if (GuideStuff.GetTrial())
                        {
                            Game1.settings.Reset();
                            Game1.player.ResetPlayer(Game1.player.GetMainPlayer());
                        }
                    }
                    else
                    {
                        // With no gamer signed in at o and the guide not already open, a notice is
                        // queued only if no message is active. The one-pane sign-in guide is shown
                        // in either case.
                        if (GuideStuff.GuideNotVisible())
                        {
                            if (!Game1.menu.messageMgr.GetActive())
                            {
                                Game1.menu.messageMgr.AddMsg(CharlieText.no_profile_signed_in, new string[] { CharlieText.not_signed_in_1, CharlieText.not_signed_in_2 }, false, false, 0, 5);
                                Game1.mainPlayerIndex = o;
                            }

                            Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, false);
                        }
                    }

                    break;
            }
            base.Select(o);
        }

        public override void DrawBottomRightButtons()
        {
        }

        public override void Cancel(int o)
        {
            base.Cancel(o);
        }
    }
}
