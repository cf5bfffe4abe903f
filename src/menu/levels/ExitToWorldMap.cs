/*
 * Confirmation menu that asks whether to leave the current level for the world map. Yes starts the
 * world-map goal transition. When a net session is active, it first flags a world-map transition
 * to send over the network. No and Cancel both return to the pause menu.
 */
using System;
using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using System.Text;
 
namespace CharlieWin.menu.levels {
    public class ExitToWorldMap : MenuLevel {
        public const Int32 YES = 0;
        public const Int32 NO = 1;
 
        public ExitToWorldMap()
            : base() {
            item = new MenuItem[] {
				new MenuItem(YES,CharlieText.yes),
				new MenuItem(NO,CharlieText.no),
			};
            title = new StringBuilder(CharlieText.exittoworldmapq);
            infos = new StringBuilder[] { new StringBuilder(CharlieText.dropoutw1), new StringBuilder(CharlieText.dropoutw2) };
            off = new Vector2(-20.0f, 200.0f);
            showTitle = true;
        }
 
        /// <summary>
        /// The o argument names the local input that confirmed. It is mapped to its local player
        /// and then to that player's gamer, whose ID both tags the network transition and becomes
        /// the menu owner.
        /// </summary>
        public override void Select(Int32 o) {
            switch (selected) {
                case YES:
                    // The transition manager only gets the gamer ID in a hosted or joined session;
                    // local games skip this step.
                    if(NetSession.IsHost() || NetSession.IsClient()) {
                        int gamerID = Game1.gamerPlayerMap.GetPlayerGamer(Game1.player.GetLocalPlayer(o)).ID;
                        Game1.map.transMgr.SetNeedsSendWorldMapTrans(gamerID);
                    }
                    // Every machine goes to the world map; only hosts and local games record the
                    // choosing gamer as menu owner.
                    if (CharlieWin.netplay.NetSession.IsClient()) {
                        Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_WORLD_MAP);
                    } else {
                        Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_WORLD_MAP);
                        Game1.menu.owner = Game1.gamerPlayerMap.GetPlayerGamer(Game1.player.GetLocalPlayer(o)).ID;
                    }
                        
                    break;
 
                case NO:
                    Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
                    break;
            }
            base.Select(o);
        }
 
        public override void Cancel(Int32 o) {
            Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
            base.Cancel(o);
        }
    }
}
