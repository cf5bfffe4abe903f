/*
 * Requires both hosting and joining: Host and Join each set their own flag and try an unforced
 * Unlock, which succeeds only once both flags are true, whichever comes first. Both flags are
 * saved, host then join, ahead of the base data.
 */
using System.IO;
using CharlieWin.achievements;

namespace CharlieWin.xdktools.achievements.achieves
{
	public class Teamup : AchievementDef
	{
        public bool host;
        public bool join;

        public override void Read(BinaryReader reader)
        {
            host = reader.ReadBoolean();
            join = reader.ReadBoolean();
            base.Read(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(host);
            writer.Write(join);
            base.Write(writer);
        }

        public void Host()
        {
            host = true;
            Unlock(false);
        }

        public void Join()
        {
            join = true;
            Unlock(false);
        }

        public override void Unlock(bool overRide)
        {
            if (overRide)
                base.Unlock(overRide);
            else if (host && join)
                base.Unlock(overRide);
        }
	}
}
