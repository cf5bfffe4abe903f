global using IxdaRo;
using Microsoft.Xna.Framework;

namespace IxdaRo
{
    /// <summary>
    /// Trigonometry utilities.
    /// </summary>
    public class Trig
    {
        public const float PI = (float)System.Math.PI;
        public const float twoPI = PI * 2f;

        /// <summary>
        /// Cosine ease: 0 at prog 0, 1 at prog 1, slow at both ends.
        /// </summary>
        public static float GetCosProg(float prog)
        {
            return (1f - (float)System.Math.Cos(prog * PI)) / 2f;
        }

        /// <summary>
        /// Get distance from 2 Vector2s
        /// </summary>
        /// <param name="v1">Point 1</param>
        /// <param name="v2">Point 2</param>
        public static float GetDist(Vector2 v1, Vector2 v2)
        {
            return (v2 - v1).Length();
        }

        /// <summary>
        /// Get angle from 2 Vector2s
        /// </summary>
        /// <param name="v1">Point 1</param>
        /// <param name="v2">Point 2</param>
        public static float GetAngle(Vector2 v1, Vector2 v2)
        {
            // Angles start at the -X direction as 0, then -Y is pi/2, +X is pi and +Y is 3pi/2, so
            // results fall in [0, 2pi).
            float pi = (float)System.Math.PI;
            Vector2 v = new Vector2(v2.X - v1.X, v2.Y - v1.Y);

            // The chain below only gives these values when both components are nonzero, so exact
            // axis directions return here.
            if (v.X == 0f)
            {
                if (v.Y < 0f)
                    return pi * 0.5f;
                if (v.Y > 0f)
                    return pi * 1.5f;
            }

            if (v.Y == 0f)
            {
                if (v.X < 0f)
                    return 0f;

                if (v.X > 0f)
                    return pi;
            }

            float a;
            {
                a = (float)System.Math.Atan(System.Math.Abs(v.Y) / System.Math.Abs(v.X));

                // Each step works on the value left by the one before, so their order matters. For
                // (1,1): a = pi/4, then 3pi/4, then 5pi/4.
                if (v.X < 0 || v.Y > 0)
                {
                    a = pi - a;
                }
                if (v.X < 0 || v.Y < 0)
                {
                    a = pi + a;
                }
                if (v.X > 0 || v.Y < 0)
                {
                    a = pi * 2 - a;
                }
                if (a < 0)
                {
                    a = a + pi * 2;
                }
            }

            // Equal points give 0/0, so they end here with NaN.
            return a;

        }
    }
}
