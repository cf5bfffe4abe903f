using Microsoft.Xna.Framework.GamerServices;

namespace CharlieWin.xdktools
{
	/// <summary>
	/// Small helpers over the Guide: trial state, whether the Guide overlay is up, and the
	/// signed-in gamer on a controller slot.
	/// </summary>
	public class GuideStuff
	{
		public static bool GetTrial()
		{
			return Guide.IsTrialMode;
		}

		public static bool GuideNotVisible()
		{
			return !Guide.IsVisible;
		}

		/// <summary>
		/// Null when nobody is signed in on that slot, including for indices outside 0 to 3.
		/// </summary>
		public static SignedInGamer GetSignedInGamerAtIndex(int idx)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			{
				if ((int)gamer.PlayerIndex == idx)
					return gamer;
			}
			return null;
		}
	}
}
