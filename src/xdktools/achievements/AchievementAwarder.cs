/*
 * Unlocks one achievement index for every local, playing, non-remote player; passing false keeps
 * each achievement's own condition in force.
 */
using CharlieWin.character;

namespace CharlieWin.xdktools.achievements
{
	public class AchievementAwarder
	{
		public static void AwardAll(int achievement)
		{
			for (int i = 0; i < GameStateManager.MAX_PLAYERS; i++)
			{
                Player player = Game1.player.GetLocalPlayer(i);
				if (player != null && player.state == Player.PLAYERSTATE_PLAYING && player.remote == false)
					player.achievements.achievement[achievement].Unlock(false);
			}
		}
	}
}
