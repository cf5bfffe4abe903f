using System.IO;
using CharlieWin.xdktools;

namespace CharlieWin.achievements
{
	/// <summary>
	/// One achievement of one player. Subclasses that track progress save it ahead of this data
	/// and decide in Unlock when the goal is met.
	/// </summary>
	public class AchievementDef
	{
		public bool unlocked;
		internal bool pending;
		internal PlayerAchievements owner;

		/// <summary>
		/// Remote copies never unlock. In trial mode nothing is awarded: the achievement waits
		/// and the owner is asked to offer the full game.
		/// </summary>
		public virtual void Unlock(bool overRide)
		{
			if (unlocked || owner.remote)
				return;
			if (GuideStuff.GetTrial())
			{
				if (!pending)
				{
					pending = true;
					owner.needsUpsellMsg = true;
				}
				return;
			}
			pending = false;
			unlocked = true;
		}

		public virtual void Read(BinaryReader reader)
		{
			unlocked = reader.ReadBoolean();
		}

		public virtual void Write(BinaryWriter writer)
		{
			writer.Write(unlocked);
		}
	}
}
