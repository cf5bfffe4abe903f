/*
 * Saves a kill count ahead of the base achievement data and lets an unforced Unlock succeed only
 * once that count reaches six; a forced unlock always goes through.
 */
using System.IO;
using CharlieWin.achievements;

namespace CharlieWin.xdktools.achievements.achieves
{
	public class AkimboMachetes : AchievementDef
	{
        public int killCount;

        public override void Read(BinaryReader reader)
        {
            killCount = reader.ReadInt32();
            base.Read(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(killCount);
            base.Write(writer);
        }

        public override void Unlock(bool overRide)
		{
			if (overRide)
				base.Unlock(overRide);
            else if (killCount >= 6)
                base.Unlock(overRide);
		}	    
	}
}
