/*
 * Sets camera mode 5 through GetCamSpecial. The static GetYFromX gives a vertical camera offset
 * that grows as the horizontal scroll nears the middle of the span between 2855 and 5280, and is 0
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
    public class LiveDevilEntrance : SpecialMode
    {
        internal override float GetCeilingHeight()
        {
            return base.GetCeilingHeight();
        }

        public override int GetCamSpecial()
        {
            return 5;
        }
        
        public static float GetYFromX()
        {
            float x1 = 5280f;
            float x2 = 2855f;
            float mid = (x1 + x2) / 2;

            if (MapEdit.ScrollManager.scroll.X < x1 &&
                MapEdit.ScrollManager.scroll.X > x2)
            {
                float scrollX = MapEdit.ScrollManager.scroll.X;
                float mul = 0;
                if (scrollX > x2 && scrollX <= mid)
                {
                    // On the rising half, mid is 4067.5, so a scroll of 3461.25 gives mul = 606.25
                    // / 1212.5 = 0.5.
                    mul = (scrollX - x2) / (mid - x2);
                }

                if (scrollX < x1 && scrollX >= mid)
                {
                    mul = (x1 - scrollX) / (x1 - mid);
                }
                // The 0.6 cap flattens the peak, so the returned offset never goes past -540.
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
