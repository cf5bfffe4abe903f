/*
 * Tracks six separate effect flags, each set by its own method, which then tries an unforced
 * Unlock, so the achievement unlocks on whichever call completes the set. The flags are saved in a
 * fixed order ahead of the base data, and Read must use that same order.
 */
using System.IO;
using CharlieWin.achievements;

namespace CharlieWin.xdktools.achievements.achieves
{
    public class BurnElectrocuteMeltPoison : AchievementDef
    {
        public bool burn;
        public bool zap;
        public bool melt;
        public bool poison;
        public bool explode;
        public bool shatter;

        public override void Read(BinaryReader reader)
        {
            burn = reader.ReadBoolean();
            zap = reader.ReadBoolean();
            melt = reader.ReadBoolean();
            poison = reader.ReadBoolean();
            explode = reader.ReadBoolean();
            shatter = reader.ReadBoolean();
            base.Read(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(burn);
            writer.Write(zap);
            writer.Write(melt);
            writer.Write(poison);
            writer.Write(explode);
            writer.Write(shatter);
            base.Write(writer);
        }

        /// <summary>
        /// Setting a flag that is already true only retries the unlock.
        /// </summary>
        public void Burn()
        {
            burn = true;
            Unlock(false);
        }

        public void Zap()
        {
            zap = true;
            Unlock(false);
        }

        public void Melt()
        {
            melt = true;
            Unlock(false);
        }

        public void Poison()
        {
            poison = true;
            Unlock(false);
        }

        public void Explode()
        {
            explode = true;
            Unlock(false);
        }

        public void Shatter()
        {
            shatter = true;
            Unlock(false);
        }

        /// <summary>
        /// An unforced unlock needs all six flags, so a call made while any flag is still false
        /// does nothing; a forced unlock skips the check.
        /// </summary>
        public override void Unlock(bool overRide)
        {
            if (overRide)
                base.Unlock(overRide);
            else if (burn && zap && melt && poison && explode && shatter)
                base.Unlock(overRide);
        }
    }
}
