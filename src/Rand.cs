using System;
using Microsoft.Xna.Framework;

namespace CharlieWin
{
    /// <summary>
    /// Shared random helpers over one Random, set by Game1.Initialize. Ranges take the minimum
    /// first; GetRandomInt leaves out its maximum, as Random.Next does.
    /// </summary>
    public class Rand
    {
        public static Random rand;

        /// <summary>
        /// A float from min up to max; min may be larger than max.
        /// </summary>
        public static float GetRandomFloat(float min, float max)
        {
            return min + (float)rand.NextDouble() * (max - min);
        }

        /// <summary>
        /// An int from min up to max - 1, so GetRandomInt(0, 3) gives 0, 1 or 2.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return rand.Next(min, max);
        }

        public static Vector2 GetRandomVec2(float minX, float maxX, float minY, float maxY)
        {
            return new Vector2(GetRandomFloat(minX, maxX), GetRandomFloat(minY, maxY));
        }

        /// <summary>
        /// Each axis from -range up to range.
        /// </summary>
        public static Vector3 GetRandomVec3(float range)
        {
            return GetRandomVec3(range, range, range);
        }

        /// <summary>
        /// Each axis from minus its range up to its range.
        /// </summary>
        public static Vector3 GetRandomVec3(float x, float y, float z)
        {
            return GetRandomVec3(-x, x, -y, y, -z, z);
        }

        public static Vector3 GetRandomVec3(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            return new Vector3(GetRandomFloat(minX, maxX), GetRandomFloat(minY, maxY), GetRandomFloat(minZ, maxZ));
        }

        /// <summary>
        /// True with the given chance, e.g. CoinToss(0.25f) is true one time in four.
        /// </summary>
        public static bool CoinToss(float chance)
        {
            return rand.NextDouble() < chance;
        }
    }
}
