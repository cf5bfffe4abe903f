using System.IO;
using CharlieWin.menu.msgs;
using CharlieWin.xdktools.achievements.achieves;

namespace CharlieWin.achievements
{
	/// <summary>
	/// A player's 30 achievements, saved with the player. Slots 4, 7, 10 and 11 track progress.
	/// </summary>
	public class PlayerAchievements
	{
		public AchievementDef[] achievement;
		internal bool remote;
		internal bool needsUpsellMsg;

		public PlayerAchievements(Player p)
		{
			achievement = new AchievementDef[30];
			for (int i = 0; i < achievement.Length; i++)
			{
				switch (i)
				{
					case 4: achievement[i] = new AkimboMachetes(); break;
					case 7: achievement[i] = new CaptureSouls(); break;
					case 10: achievement[i] = new Teamup(); break;
					case 11: achievement[i] = new BurnElectrocuteMeltPoison(); break;
					default: achievement[i] = new AchievementDef(); break;
				}
				achievement[i].owner = this;
			}
		}

		/// <summary>
		/// Marks the copy held for a player on another machine; it never unlocks anything here.
		/// </summary>
		public void SetAsRemote()
		{
			remote = true;
		}

		/// <summary>
		/// Shows the upsell message once for achievements refused in trial mode.
		/// </summary>
		public void Update()
		{
			if (needsUpsellMsg)
			{
				needsUpsellMsg = false;
				Game1.menu.messageMgr.AddMsg(CharlieText.achievement_upsell, new string[] { CharlieText.achievement_upsell_1, CharlieText.achievement_upsell_2 }, false, false, 0, Msg.RETRY_UPSELL_ACHIEVOS);
			}
		}

		/// <summary>
		/// Tries again to award every achievement that is still waiting.
		/// </summary>
		public void PushRetry()
		{
			for (int i = 0; i < achievement.Length; i++)
			{
				if (achievement[i].pending)
					achievement[i].Unlock(true);
			}
		}

		public void Read(BinaryReader reader)
		{
			for (int i = 0; i < achievement.Length; i++)
			{
				achievement[i].Read(reader);
			}
		}

		public void Write(BinaryWriter writer)
		{
			for (int i = 0; i < achievement.Length; i++)
			{
				achievement[i].Write(writer);
			}
		}
	}
}
