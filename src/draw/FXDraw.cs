/*
 * Holds global screen-effect state in static fields. mode takes one of the FX_ constants, and the
 * burst fields describe a single pending burst. The enable flags are read by other drawing code
 * such as BloomDraw.Update. The trip methods forward to one TripDraw created in Init, which must
 * run before them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using MapEdit.map;
using CharlieWin.draw;
using MapEdit;

namespace CharlieWin.draw
{
    public class FXDraw
    {
        public const int FX_NONE = 0;
        public const int FX_BURST = 1;
        public const int FX_MOTION_BLUR = 2;
        public const int FX_TRIP = 3;
        public const int FX_BURST_BLAST = 4;
        public const int FX_AGUA = 5;

        public static int mode;

        public static Vector2 burstVec;
        public static float burstVal;
        public static bool burstBlast;

        public static bool motionBlurEnable;

        public static bool bloomEnable;
        
        static TripDraw tripDraw;

        public static void Init()
        {
            tripDraw = new TripDraw();
        }

        /// <summary>
        /// Overload for a burst without blast.
        /// </summary>
        public static void SetBurst(Vector2 loc, float val)
        {
            SetBurst(loc, val, false);
        }

        public static void SetBurst(Vector2 loc, float val,bool blast)
        {
            // Each call overwrites the previous burst, so only the latest location, strength and
            // blast flag are kept.
            burstVec = loc;
            burstVal = val;
            burstBlast = blast;
        }

        internal static void UpdateTrip()
        {
            tripDraw.UpdateTrip();
        }

        internal static void DrawTripBg(RenderTarget2D burstTarg, RenderTarget2D auxTarg, bool p)
        {
            tripDraw.DrawTripBg(burstTarg, auxTarg, p);
        }

        internal static void DrawTrip(GraphicsDevice GraphicsDevice, RenderTarget2D burstTarg, RenderTarget2D auxTarg)
        {
            tripDraw.DrawTrip(GraphicsDevice, burstTarg, auxTarg);
        }
    }
}
