using System.IO;
using Microsoft.Xna.Framework;

namespace xCharEdit.Character
{
    /// <summary>
    /// One pose: the parts placed around the character's anchor. A part idx below 0 is an empty
    /// slot, idx from Character.TRIGGER_PART_REF (1000) up is a trigger point, anything else a
    /// sprite cell.
    /// </summary>
    public class Frame
    {
        public int parts;
        public Part[] part = new Part[0];

        public Part[] GetPartArray()
        {
            return part;
        }

        /// <summary>
        /// A part blends into the next frame only when that frame has the same sprite in the same
        /// slot.
        /// </summary>
        public static bool CanLerp(Frame frame, Frame next, int idx)
        {
            if (frame == null || next == null)
                return false;
            if (idx >= frame.parts || idx >= next.parts)
                return false;
            return frame.part[idx].idx == next.part[idx].idx;
        }

        public static Vector2 LerpLoc(Vector2 a, Vector2 b, float lerp)
        {
            return a + (b - a) * lerp;
        }

        /// <summary>
        /// Turns the short way round, so 6.2 to 0.1 passes through 0 rather than through pi.
        /// </summary>
        public static float LerpRotation(float a, float b, float lerp)
        {
            while (b - a > MathHelper.Pi)
                b -= MathHelper.TwoPi;
            while (a - b > MathHelper.Pi)
                b += MathHelper.TwoPi;
            return a + (b - a) * lerp;
        }

        public static Vector2 LerpScale(Vector2 a, Vector2 b, float lerp)
        {
            return a + (b - a) * lerp;
        }

        internal void Read(BinaryReader reader)
        {
            parts = reader.ReadInt32();
            part = new Part[parts];
            for (int i = 0; i < parts; i++)
            {
                part[i] = new Part();
                part[i].Read(reader);
            }
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(parts);
            for (int i = 0; i < parts; i++)
                part[i].Write(writer);
        }
    }

    /// <summary>
    /// One placed part. flip is 0 or 1, compared with the character's facing.
    /// </summary>
    public class Part
    {
        public int idx = -1;
        public Vector2 location;
        public float rotation;
        public Vector2 scaling = Vector2.One;
        public int flip;

        internal void Read(BinaryReader reader)
        {
            idx = reader.ReadInt32();
            location = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            rotation = reader.ReadSingle();
            scaling = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            flip = reader.ReadInt32();
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(idx);
            writer.Write(location.X);
            writer.Write(location.Y);
            writer.Write(rotation);
            writer.Write(scaling.X);
            writer.Write(scaling.Y);
            writer.Write(flip);
        }
    }
}
