/*
 * Leaderboard page made of ten blank items that serve as row slots, with the leaderboard flag set.
 * The data comes from Game1.leader, which the main menu starts reading before it enters this page.
 */
using System;
using MapEdit;
using CharlieWin.text;
using CharlieWin.leaderboards;
using CharlieWin.xdktools;
using System.Text;
// Leaderboard Menu

namespace CharlieWin.menu.levels {
	public class MenuLeaderboard : MenuLevel {
		public MenuLeaderboard() {
			leaderboard = true;
			item = new MenuItem[10];
			for(Int32 n=0;n<item.Length;n++) {
				item[n] = new MenuItem(n,"");
			}
			title = new StringBuilder(CharlieText.leaderboard);
		}
 
		public override void DrawBottomRightButtons() {
			// The gamercard button is shown only when the leaderboard state is anything other than
			// CantRead.
			if(Game1.leader.state != LeaderBoard.LeaderState.CantRead) {
				BottomRightMessage.DrawButton(BottomRightMessage.Button.A,BottomRightMessage.Msg.ViewGamercard,1);
			}
			BottomRightMessage.DrawButton(BottomRightMessage.Button.B,BottomRightMessage.Msg.Back,0);
			if(GuideStuff.GetTrial()) {
				BottomRightMessage.DrawButton(BottomRightMessage.Button.X,BottomRightMessage.Msg.UnlockFullGame,2);
			}
		}
 
		public override void Cancel(Int32 o) {
            // Return to the pause menu while a game is being played, otherwise to the main menu.
            if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
            {
				Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
			} else {
				Game1.menu.DoLevelTrans(Menu.LEVEL_MAIN);
			}
			base.Cancel(o);
		}
	}
}
