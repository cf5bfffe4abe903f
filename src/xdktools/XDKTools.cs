using System.Collections.Generic;
using System.Linq;
using CharlieWin.achievements;

namespace CharlieWin.xdktools
{
	/// <summary>
	/// Calls into the console's own overlays.
	/// </summary>
	public class XDKTools
	{
		/// <summary>
		/// Shows the achievements of the player on controller slot playerIndex as a message: how
		/// many are unlocked of how many, then the unlocked ones by number, ten to a line.
		/// </summary>
		public static void ShowAchievements(int playerIndex)
		{
			AchievementDef[] achievement = Game1.player.GetLocalPlayer(playerIndex).achievements.achievement;
			int[] unlocked = Enumerable.Range(0, achievement.Length).Where(i => achievement[i].unlocked).ToArray();
			List<string> lines = new List<string> { unlocked.Length + " of " + achievement.Length + " unlocked" };
			for (int i = 0; i < unlocked.Length; i += 10)
				lines.Add(string.Join(", ", unlocked.Skip(i).Take(10)));
			Game1.menu.messageMgr.AddMsg(CharlieText.achievements, lines.ToArray());
		}
	}
}
