/*
 * Top-level main menu whose entries follow the order of the constants, so each constant doubles as
 * an index into item. InitMenu rebuilds the list whenever SelectedUpdate sees the trial state
 * change. It then locks entries according to the PaxDemoMode config key and trial mode.
 * LockedSelect gives the locked online entry its response. Select starts goal or level
 * transitions, shows messages, or opens system screens.
 */
using System;
using CharlieWin.xdktools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Text;
using IniParser;
using IniParser.Model;

namespace CharlieWin.menu.levels {
	public class Main : MenuLevel {
		public const Int32 LOCAL_GAME = 0;
		public const Int32 XBOX_LIVE_GAME = 1;
		public const Int32 ACHIEVEMENTS = 2;
		public const Int32 LEADERBOARDS = 3;
		public const Int32 HELP_AND_OPTIONS = 4;
		public const Int32 DLC_OR_QUIT = 5;
		public const Int32 QUIT = 6;

		/// <summary>
		/// The trial state the current item list was built for; SelectedUpdate compares it with
		/// GuideStuff.GetTrial to decide when to rebuild.
		/// </summary>
		bool trialMenu;

 
		public Main()
			: base() {
			trialMenu = false;
			InitMenu();
			title = new StringBuilder(CharlieText.main);
		}

		private void InitMenu() {
			if(trialMenu) {
                item = new MenuItem[] {
					new MenuItem(LOCAL_GAME,CharlieText.localgame),
					new MenuItem(XBOX_LIVE_GAME,CharlieText.xboxlivegame),
					new MenuItem(ACHIEVEMENTS,CharlieText.achievements),
					new MenuItem(LEADERBOARDS,CharlieText.leaderboards),
					new MenuItem(HELP_AND_OPTIONS,CharlieText.helpandoptions),
					new MenuItem(DLC_OR_QUIT,CharlieText.exitgame),
                    new MenuItem(6, "Revamped Configuration"),
				};
            } else {
				item = new MenuItem[] {
					new MenuItem(LOCAL_GAME,CharlieText.localgame),
					new MenuItem(XBOX_LIVE_GAME,CharlieText.xboxlivegame),
					new MenuItem(ACHIEVEMENTS,CharlieText.achievements),
					new MenuItem(LEADERBOARDS,CharlieText.leaderboards),
					new MenuItem(HELP_AND_OPTIONS,CharlieText.helpandoptions),
					new MenuItem(DLC_OR_QUIT,CharlieText.exitgame),
                    new MenuItem(6, "Revamped Configuration"),
				};
			}
            FileIniDataParser parser = new FileIniDataParser();
            var data = parser.ReadFile("Revamp_Configuration.ini");
            // Demo mode locks every entry except local game, exit and configuration, and the
            // stored value must parse as true or false.
            if (Boolean.Parse(data["Gameplay"]["PaxDemoMode"])) {
                item[XBOX_LIVE_GAME].locked = true;
                item[ACHIEVEMENTS].locked = true;
                item[LEADERBOARDS].locked = true;
                item[HELP_AND_OPTIONS].locked = true;
            } 

			// In trial mode the online entry is locked but also marked clickable while locked.
			if(trialMenu) {
				item[XBOX_LIVE_GAME].locked = true;
    			item[XBOX_LIVE_GAME].lockedClickable = true;
			}
		}
 
		public override void SelectedUpdate() {
			// The owner is reset on every update, so no player keeps menu ownership while the main
			// menu is showing.
			Game1.menu.owner = -1;
			if(trialMenu) {
				if(!GuideStuff.GetTrial()) {
					trialMenu = false;
					InitMenu();
				}
			} else {
				if(GuideStuff.GetTrial()) {
					trialMenu = true;
					InitMenu();
				}
			}
			base.SelectedUpdate();
		}
        

		public override void LockedSelect(Int32 o) {
			Int32 sel = selected;
			switch(sel) {
				case XBOX_LIVE_GAME:
					if(GuideStuff.GetTrial()) {
						// In trial mode the locked online entry leads to the upsell screen; otherwise
						// a sign-in message is shown.
						Game1.menu.DoLevelTrans(Menu.LEVEL_UPSELL);
					} else {
						Game1.menu.messageMgr.AddMsg(CharlieText.sorry,
							new String[] {
									CharlieText.must_be_signed_in_feature_1,
									CharlieText.must_be_signed_in_feature_2,
									CharlieText.must_be_signed_in_feature_3,
								});
					}
					break;
			}
		}

		public override void Select(Int32 o) {
			switch (selected) {
				case LOCAL_GAME:
					Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_CHAR_SELECT);
				break;
 
				case XBOX_LIVE_GAME:
					// The checks run in order: no signed-in gamer at index o, then the
					// online-sessions privilege, then Live sign-in. A gamer who is signed in to
					// Live but lacks the privilege gets the generic feature message.
					SignedInGamer gamer = GuideStuff.GetSignedInGamerAtIndex(o);
					if(gamer == null) {
						Game1.menu.messageMgr.AddMsg(CharlieText.sorry,
							new String[] {
									CharlieText.must_be_signed_in_feature_1,
									CharlieText.must_be_signed_in_feature_2,
									CharlieText.must_be_signed_in_feature_3,
								});
					} else if(gamer.Privileges.AllowOnlineSessions) {
						Game1.menu.DoLevelTrans(Menu.LEVEL_MULTIPLAYER);
					} else if(!gamer.IsSignedInToLive) {
						Game1.menu.messageMgr.AddMsg(CharlieText.sorry,
							new String[] {
									CharlieText.must_be_signed_in_xbl_1,
									CharlieText.must_be_signed_in_xbl_2
								});
					} else {
						Game1.menu.messageMgr.AddMsg(CharlieText.sorry,
							new String[] {
									CharlieText.must_be_signed_in_feature_1,
									CharlieText.must_be_signed_in_feature_2,
									CharlieText.must_be_signed_in_feature_3,
								});
					}
					break;
 
				case ACHIEVEMENTS:
					XDKTools.ShowAchievements(o);
					break;
 
				case LEADERBOARDS:
					Game1.menu.DoLevelTrans(Menu.LEVEL_LEADERBOARD);
					// The filter and first read are set right after the transition, so the
					// leaderboard page opens on filter 0 with data requested for input o.
					Game1.leader.filter = 0;
					Game1.leader.Read(0,o);
				break;
 
				case HELP_AND_OPTIONS:
					Game1.menu.DoLevelTrans(Menu.LEVEL_HELP_AND_OPTIONS);
                    ((HelpAndOptions)Game1.menu.level[Menu.LEVEL_HELP_AND_OPTIONS]).Init();
				break;
 
				case DLC_OR_QUIT:
					// In trial mode this entry clears simulated trial mode instead of quitting. If
					// setting that property throws, a sign-in message is shown in its place.
					if(trialMenu) {
						try {
							Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false;
						} catch(Exception) {
							Game1.menu.messageMgr.AddMsg(CharlieText.sorry,
								new String[] {
										CharlieText.must_be_signed_in_xbl_1,
										CharlieText.must_be_signed_in_xbl_2
									});
						}
					} else {
						Game1.menu.DoLevelTrans(Menu.LEVEL_QUIT);
					}
				break;
                
				case 6:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_CONFIG);
				break;
			}
			base.Select(o);
		}
 
		public override void Cancel(Int32 o) {
			Game1.menu.DoLevelTrans(Menu.LEVEL_PRESSSTART);
			Game1.mainPlayerIndex = -1;
			base.Cancel(o);
		}
	}
}
