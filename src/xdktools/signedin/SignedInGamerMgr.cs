/*
 * Keeps one GamerData slot for each controller index from 0 to 3 and routes sign-in and sign-out
 * events to the slot that matches PlayerIndex. Each Update clears every active flag, updates the
 * slots of players who count as present, then resets checkFrame on any slot left inactive. While a
 * countdown is positive, it also checks whether any signed-in gamer has lost the Live sign-in and
 * shows a message if so. CatchChange closes the session and returns to press-start.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using CharlieWin.menu;

namespace CharlieWin.xdktools.signedin
{
	public class SignedInGamerMgr
	{
		public GamerData[] gamerData;
		
		public SignedInGamerMgr()
		{	
			gamerData = new GamerData[4];
			
			for (int i = 0; i < gamerData.Length; i++)
			{
				gamerData[i] = new GamerData(i);
			}
		}
		
		public void ProcessSignIn(SignedInGamer signedIn)
		{
			gamerData[(int) signedIn.PlayerIndex].SetSignedIn(signedIn);
		}
		
		/// <summary>
		/// Sign-outs are ignored while the press-start screen is showing.
		/// </summary>
		public void ProcessSignOut(SignedInGamer signedOut)
		{
			if (Game1.menu.curLev != Menu.LEVEL_PRESSSTART)
				gamerData[(int) signedOut.PlayerIndex].SetSignedOut(signedOut);
		}
		
		internal void Update()
		{
			// Assume none are active
			for (int i = 0; i < gamerData.Length; i++)
			{
				gamerData[i].active = false;
			}
			
			if (GameStateManager.checkDisconnectFrame > 0)
			{
				// The countdown drops by realTime each frame; setting it to 0 when a sign-in is
				// lost stops further checks, and the break limits the warning to one message.
				GameStateManager.checkDisconnectFrame -= Game1.realTime;
				
				foreach (SignedInGamer s in Gamer.SignedInGamers)
				{
					if (!s.IsSignedInToLive)
					{
						GameStateManager.checkDisconnectFrame = 0;
						
						Game1.menu.messageMgr.AddMsg(CharlieText.disconnected_from_xbox_live, new string[]
						{
							CharlieText.disconnected_from_xbl_1,
							CharlieText.disconnected_from_xbl_2,
							"",
							CharlieText.checkxboxlive1,
							CharlieText.checkxboxlive2
						}, true, false);
						
						break;
					}
				}
			}
			
			
			for (int i = 0; i < GameStateManager.MAX_PLAYERS; i++)
			{
				Player player = Game1.player.GetLocalPlayer(i);
				if (player.state != Player.PLAYERSTATE_NONE)
				{
					// Player active in world
					UpdateGamerData(i);
				}
				else if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
				{
					// In the menu, a player who is not in the world still counts if they are the
					// main player, or if they are active in the session at character select.
					if (Game1.mainPlayerIndex == i)
					{
						UpdateGamerData(i);
					}
					else if (Game1.menu.curLev == Menu.LEVEL_CHAR_SELECT && CharlieWin.netplay.NetSession.IsActive()
						&& CharlieWin.netplay.NetSession.IsPlayerActive(player))
					{
						UpdateGamerData(i);
					}
				}
			}
			
			for (int i = 0; i < gamerData.Length; i++)
			{
				if (!gamerData[i].active)
				{
					gamerData[i].checkFrame = 0;
				}
			}
		}
		
		private void UpdateGamerData(int idx)
		{
			// Guards the index because the loop runs up to MAX_PLAYERS while the array holds four
			// slots.
			if (idx > -1 && idx < gamerData.Length)
				gamerData[idx].Update(this);
		}
		
		/// <summary>
		/// Called on a sign-in change: any pending invite is consumed, the net session is closed
		/// and the game returns to the press-start screen with a message.
		/// </summary>
		public void CatchChange()
		{	
			if (Game1.handlingInvite > 0)
			{
				try
				{
					// Joining and then disposing at once uses up the pending invite; any exception
					// is swallowed so the reset below still runs.
					NetworkSession ns = NetworkSession.JoinInvited(1);
					ns.Dispose();
				}
				catch
				{
				}
				
				Game1.handlingInvite = 0;
			}
			
			CharlieWin.netplay.NetSession.Dispose();
			
			GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
			Game1.menu.ForceLevelTrans(Menu.LEVEL_PRESSSTART);
			
			Game1.menu.messageMgr.AddMsg(CharlieText.signinchange1, new string[]
			{
				CharlieText.signinchange2,
				CharlieText.signinchange3,
				"",
				CharlieText.signinchange4,
				CharlieText.signinchange5,
			}, true, false);
		}
		
		internal void Reset()
		{
			for (int i = 0; i < gamerData.Length; i++)
			{
				gamerData[i].Reset();
			}
		}
	}
}
