using Microsoft.Xna.Framework;

namespace CharlieWin
{
    /// <summary>
    /// Screen shake. quake is the seconds of shake left and also its strength; the camera adds
    /// GetQuakeVec to its scroll each frame.
    /// </summary>
    public class QuakeManager
    {
        public static float quake;

        /// <summary>
        /// A weaker quake never cuts short a stronger one already running.
        /// </summary>
        public static void SetQuake(float q)
        {
            if (q > quake) quake = q;
        }

        public static void UpdateQuake()
        {
            quake -= Game1.frameTime;
            if (quake < 0f) quake = 0f;
        }

        public static Vector2 GetQuakeVec()
        {
            if (quake <= 0f) return Vector2.Zero;
            return quake * Rand.GetRandomVec2(-5f, 5f, -5f, 5f);
        }
    }
}
