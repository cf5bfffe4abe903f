/*
 * Special mode that stores a playthrough number through SetPlaythrough (InternetIn passes 1) and
 * reports it from GetPlaythroughOnDoor.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.map.specialModes.mode
{
    public class Internet : SpecialMode
    {
        int playthrough;

        public override void Init()
        {
            base.Init();
        }

        public void SetPlaythrough(int i)
        {
            playthrough = i;
        }

        internal override int GetPlaythroughOnDoor()
        {
            return playthrough;
        }
    }
}
