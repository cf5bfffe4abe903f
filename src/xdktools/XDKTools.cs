namespace CharlieWin.xdktools
{
	/// <summary>
	/// Calls into the console's own overlays.
	/// </summary>
	public class XDKTools
	{
		/// <summary>
		/// Opens the system achievements overlay for the player on controller slot playerIndex.
		/// This platform has no such overlay, so nothing is shown; the player's achievements
		/// are still kept in their save.
		/// </summary>
		public static void ShowAchievements(int playerIndex)
		{
		}
	}
}
