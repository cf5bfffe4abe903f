/*
 * Describes one color layer of a clothing item: a current RGBA tint plus per-channel minimum and
 * maximum bounds that SetRandomColor draws from. A layer can be created by name, copied field by
 * field, or read from a binary stream in the order Write uses.
 */
using System.IO;

namespace ClothesEdit.clothes
{
    public class ClothesLayer
    {
        public string name;
        public float r;
        public float g;
        public float b;
        public float a;
        public float minR;
        public float minG;
        public float minB;
        public float minA;
        public float maxR;
        public float maxG;
        public float maxB;
        public float maxA;

        /// <summary>
        /// Tint, minimums and maximums all start at 1, so each channel's random range is collapsed
        /// to 1 until the bounds are changed.
        /// </summary>
        public ClothesLayer(string name)
        {
            this.name = name;
            minR = r = 1;
            minG = g = 1;
            minB = b = 1;
            minA = a = 1;

            maxR = 1;
            maxG = 1;
            maxB = 1;
            maxA = 1;
        }

        /// <summary>
        /// Reads in Write's order: name, the current r, g, b and a, then the four maxima, then the
        /// four minima. Reading minima before maxima would swap the bounds.
        /// </summary>
        public ClothesLayer(System.IO.BinaryReader reader)
        {
            name = reader.ReadString();
            r = reader.ReadSingle();
            g = reader.ReadSingle();
            b = reader.ReadSingle();
            a = reader.ReadSingle();
            maxR = reader.ReadSingle();
            maxG = reader.ReadSingle();
            maxB = reader.ReadSingle();
            maxA = reader.ReadSingle();
            minR = reader.ReadSingle();
            minG = reader.ReadSingle();
            minB = reader.ReadSingle();
            minA = reader.ReadSingle();
        }

        public ClothesLayer(ClothesLayer clothesLayer)
        {
            name = clothesLayer.name;
            r = clothesLayer.r;
            g = clothesLayer.g;
            b = clothesLayer.b;
            a = clothesLayer.a;
            minR = clothesLayer.minR;
            minG = clothesLayer.minG;
            minB = clothesLayer.minB;
            minA = clothesLayer.minA;
            maxR = clothesLayer.maxR;
            maxG = clothesLayer.maxG;
            maxB = clothesLayer.maxB;
            maxA = clothesLayer.maxA;
        }

        /// <summary>
        /// Must stay in step with the reading constructor above; maxima are written before minima.
        /// </summary>
        internal void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(r);
            writer.Write(g);
            writer.Write(b);
            writer.Write(a);
            writer.Write(maxR);
            writer.Write(maxG);
            writer.Write(maxB);
            writer.Write(maxA);
            writer.Write(minR);
            writer.Write(minG);
            writer.Write(minB);
            writer.Write(minA);
        }

        /// <summary>
        /// Draws each channel independently between its own minimum and maximum.
        /// </summary>
        internal void SetRandomColor()
        {
            r = CharlieWin.Rand.GetRandomFloat(minR, maxR);
            g = CharlieWin.Rand.GetRandomFloat(minG, maxG);
            b = CharlieWin.Rand.GetRandomFloat(minB, maxB);
            a = CharlieWin.Rand.GetRandomFloat(minA, maxA);
        }
    }
}
