/*
 * Saves a soul count ahead of the base achievement data and allows an unforced Unlock only at
 * seven souls or more; for example, six does nothing and seven unlocks. A forced unlock ignores
 * the count.
 */
using System.IO;
using CharlieWin.achievements;

namespace CharlieWin.xdktools.achievements.achieves
{
	public class CaptureSouls : AchievementDef
	{
        public int soulCount;

        public override void Read(BinaryReader reader)
        {
            soulCount = reader.ReadInt32();
            base.Read(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(soulCount);
            base.Write(writer);
        }

        public override void Unlock(bool overRide)
        {
            if (overRide)
                base.Unlock(overRide);
            else if (soulCount >= 7)
                base.Unlock(overRide);
        }
	}
}
