/*
 * Starts a fresh game: it clears global state and the player's progress, chooses one of two map
 * sets, reads the matching map, sets the state to playing and, on a host, notifies the session.
 * The host's SetSendNewGame call comes before the map is read, and NetSession.NewGame comes only
 * after the state is set to playing.
 */
using System;
using CharlieWin.character;
using CharlieWin.netplay;

namespace CharlieWin.world
{
	public class LevelManager
	{
		public void NewGame(bool netInduced, bool forceInternet)
		{	
			NetSession.LocalSwitchCheck();
			
			Game1.Clear();
			
			GameStateManager.playthrough = 0;
			Game1.player.NewGame();
			Game1.worldMap.latestMap = null;
			Game1.map.ResetShopInventory();
			
			
			// A networked start takes its choice from forceInternet, while a local start sets net
			// when any playing character has the won-game flag built from the first playthrough
			// string.
			bool net = false;
			
			if (netInduced)
			{
				net = forceInternet;
			}
			else
			{
				for (int i = 0; i < 4; i++)
				{
					Character character = Game1.character[i];
					
					Player player = Game1.gamerPlayerMap.GetPlayer(character);
					
					if (player != null && player.state == Player.PLAYERSTATE_PLAYING
						&& player.flags.Contains(GameStateManager.playthroughStr[0] + "***wongame***"))
					{
						net = true;
					}
				}	
			}
			
			if (NetSession.IsHost())
			{
				NetSession.netGame.SetSendNewGame(net);		
			}
			
			if (!NetSession.IsActive())
			{
				IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
				IniParser.Model.IniData data = parser.ReadFile("Revamp_Configuration.ini");
				if (Boolean.Parse(data["Gameplay"]["PaxDemoMode"]))
				{
					Game1.map.Read("map/data/pdemohell.zax");
				}
				else if (net)
				{
					Game1.map.Read("map/data/internet.zax");
				}
				else
				{
					Game1.map.Read("map/data/hell.zax");
				}
				
				Game1.map.specialModeMgr.Init(net ? 74 : 2);
				Game1.map.transMgr.Clear();
			}
			else
			{
				if (net)
				{
					Game1.map.Read("map/data/internet.zax");
				}
				else
				{
					Game1.map.Read("map/data/hell.zax");
				}
				
				Game1.map.specialModeMgr.Init(net ? 74 : 2);
				Game1.map.transMgr.Clear();
			}
			
			GameStateManager.gameState = GameStateManager.GAMESTATE_PLAYING;
			GameStateManager.pause = false;
			
			if (NetSession.IsHost())
			{
				NetSession.NewGame();
			}
			
			Game1.player.NewGameCharsInit();
		}
	}
}
