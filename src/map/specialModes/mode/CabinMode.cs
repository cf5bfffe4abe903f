/*
 * Sets up the cabin map mode: a fixed ceiling height, a camera special code, a plain background,
 * and a helper that derives a vertical offset from the camera's x position.
 */
using Microsoft.Xna.Framework;
using CharlieWin;

namespace CharlieWin.map.specialModes.mode
{
    public class CabinMode : SpecialMode
    {
        internal override float GetCeilingHeight()
        {
            return 200f;
        }

        public override int GetCamSpecial()
        {
            return 3;
        }

        internal override void DrawBack()
        {
            Game1.map.mapBack.Draw(0, 1f); // no lines/textures
        }

        public static float GetYFromX()
        {
            float rightGround = 2900f;
            float rightGroundPeak = 1775f;

            // Returns a tent-shaped offset from the camera's current x, not from an argument. It
            // is 0 outside 1775 to 2900 and falls linearly to -200 at the midpoint 2337.5. For
            // camX 2056.25 the fraction is 281.25 / 562.5 = 0.5, giving -100.
            float peakP = (rightGround + rightGroundPeak) / 2;

            float camX = MapEdit.ScrollManager.scroll.X;

            if (camX < rightGround && camX > rightGroundPeak)
            {
                float z = camX;
                float zAdjust = 0;
                if (z > rightGroundPeak && z <= peakP)
                {
                    zAdjust = (z - rightGroundPeak) / (peakP - rightGroundPeak);
                }
                if (z < rightGround && z >= peakP)
                {
                    zAdjust = (rightGround - z) / (rightGround - peakP);
                }

                return zAdjust * -200f;
            }
            else
            {
                return 0;
            }
        }
    }
}
