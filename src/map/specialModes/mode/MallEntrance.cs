/*
 * Sets camera mode 6 through GetCamSpecial. The static GetYFromX gives a vertical camera offset
 * that grows as the horizontal scroll nears the middle of the span between 3250 and 7250, and is 0
 * outside that span.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using MapEdit;
using CharlieWin;
using CharlieWin.character;
using MapEdit.map;
using CharlieWin.netplay;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace CharlieWin.map.specialModes.mode
{
    public class MallEntrance : SpecialMode
    {
        internal override float GetCeilingHeight()
        {
            return base.GetCeilingHeight();
        }

        public override int GetCamSpecial()
        {
            return 6;
        }
        
        public static float GetYFromX()
        {
            float x1 = 7250f;
            float x2 = 3250f;
            float mid = (x1 + x2) / 2;

            if (MapEdit.ScrollManager.scroll.X < x1 &&
                MapEdit.ScrollManager.scroll.X > x2)
            {
                float scrollX = MapEdit.ScrollManager.scroll.X;
                float mul = 0;
                if (scrollX > x2 && scrollX <= mid)
                {
                    // Here mid is 5250, so a scroll of 4250 gives mul = 1000 / 2000 = 0.5 and an
                    // offset of -450.
                    mul = (scrollX - x2) / (mid - x2);
                }

                if (scrollX < x1 && scrollX >= mid)
                {
                    mul = (x1 - scrollX) / (x1 - mid);
                }
                // The 0.6 cap keeps the offset from going past -540 near the middle.
                if (mul > 0.6f)
                {
                    mul = 0.6f;
                }
                return mul * -900;
            }
            else
            {
                return 0f;
            }
        }
    }
}
