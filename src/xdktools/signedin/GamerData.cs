using Microsoft.Xna.Framework.GamerServices;

namespace CharlieWin.xdktools.signedin
{
	/// <summary>
	/// Sign-in state of one controller slot. While the slot is in use, a sign-out or a different
	/// profile signing in on it is handed to the manager as a sign-in change.
	/// </summary>
	public class GamerData
	{
		public bool active;
		/// <summary>
		/// Time the slot has been in use; zero means the profile is taken afresh on the next
		/// Update.
		/// </summary>
		public float checkFrame;
		private int idx;
		private bool changed;
		private string gamertag;

		public GamerData(int idx)
		{
			this.idx = idx;
		}

		public void SetSignedIn(SignedInGamer gamer)
		{
			changed = true;
		}

		public void SetSignedOut(SignedInGamer gamer)
		{
			changed = true;
		}

		internal void Update(SignedInGamerMgr mgr)
		{
			active = true;
			SignedInGamer gamer = GuideStuff.GetSignedInGamerAtIndex(idx);
			string current = (gamer != null ? gamer.Gamertag : null);
			if (checkFrame <= 0)
			{
				gamertag = current;
				changed = false;
			}
			checkFrame += Game1.realTime;
			if (changed)
			{
				changed = false;
				if (gamertag != null && gamertag != current)
				{
					gamertag = current;
					mgr.CatchChange();
				}
			}
		}

		internal void Reset()
		{
			active = false;
			checkFrame = 0;
			changed = false;
			gamertag = null;
		}
	}
}
