using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MapEdit
{
    /// <summary>
    /// The game camera. scroll is the world point at the centre of the screen and zoom is where
    /// the camera stands on the depth axis (negative, in front of the play plane at depth 0), so a
    /// layer at depth d is drawn at GetSize(d) = 8 / (d - zoom) times the world size, scaled to the
    /// screen height from 720 lines: at zoom -8 the play plane is drawn 1:1 on a 1280x720 layout,
    /// as the character select podiums expect. A world point (X, Y, Z) with Z as height lands
    /// where the 2D point (X, Y - Z) does.
    /// </summary>
    public static class ScrollManager
    {
        public static Vector2 scroll;
        public static Vector2 screenSize;
        public static float zoom;

        /// <summary>
        /// GetSize of the whole depths 0 to 7, refreshed by UpdateCannedValues.
        /// </summary>
        public static float[] cannedDepth = new float[8];

        /// <summary>
        /// Depth of the back layer the camera is framed against.
        /// </summary>
        public const float BACK = 0f;

        public static void Init(GraphicsDevice device, Vector2 _screenSize)
        {
            screenSize = _screenSize;
            Reset();
        }

        /// <summary>
        /// Camera to the map origin at the normal game zoom.
        /// </summary>
        public static void Reset()
        {
            scroll = new Vector2();
            zoom = -12f;
            UpdateCannedValues();
        }

        public static void UpdateCannedValues()
        {
            for (int i = 0; i < cannedDepth.Length; i++)
                cannedDepth[i] = GetSize(i);
        }

        /// <summary>
        /// Screen pixels per world unit at this depth. depth must differ from zoom.
        /// </summary>
        public static float GetSize(float depth)
        {
            return 8f / (depth - zoom) * (screenSize.Y / 720f);
        }

        public static Vector2 GetScreenLoc(Vector2 loc, float depth)
        {
            return (loc - scroll) * GetSize(depth) + screenSize / 2f;
        }

        public static Vector2 GetScreenLoc(Vector2 loc)
        {
            return GetScreenLoc(loc, 0f);
        }

        public static Vector2 GetScreenLoc(Vector3 loc, float depth)
        {
            return GetScreenLoc(new Vector2(loc.X, loc.Y - loc.Z), depth);
        }

        public static Vector2 GetScreenLoc(Vector3 loc)
        {
            return GetScreenLoc(loc, 0f);
        }

        /// <summary>
        /// Inverse of GetScreenLoc: the world point under a screen point at this depth.
        /// </summary>
        public static Vector2 GetRealLoc(Vector2 loc, float depth)
        {
            return (loc - screenSize / 2f) / GetSize(depth) + scroll;
        }

        public static Vector2 GetRealLoc(Vector2 loc)
        {
            return GetRealLoc(loc, 0f);
        }

        /// <summary>
        /// Eases scroll and zoom from orig to dest; prog runs from 0 to 1.
        /// </summary>
        public static void SetSmoothPan(Vector2 origVec, float origZoom, Vector2 destVec, float destZoom, float prog)
        {
            float p = IxdaRo.Trig.GetCosProg(prog);
            scroll = origVec + (destVec - origVec) * p;
            zoom = origZoom + (destZoom - origZoom) * p;
        }
    }
}
