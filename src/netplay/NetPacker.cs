/*
 * Each Write here has a matching Read, and nothing in the packet marks a value's type, so the
 * receiver must read the same kinds in the same order the sender wrote them. The integer writers
 * cast without checks and keep only the low bits, so values have to fit the target range: a byte 0
 * to 255, a signed byte -128 to 127, a SmallInt -32768 to 32767.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace CharlieWin.netplay
{
    /// <summary>
    /// Packs values into fewer bytes for network packets. Byte and SByte take one byte each,
    /// SmallInt a 16-bit integer, SmallFloat a 16-bit float, and TinyFloat one byte holding
    /// 0 to about 4 in steps of 1/64 (colours, fades and progress). Vectors travel in full.
    /// </summary>
    public class NetPacker
    {
        private const float TINY_SCALE = 64f;

        public static void WriteByte(PacketWriter writer, int value)
        {
            writer.Write((byte)value);
        }

        public static byte ReadByte(PacketReader reader)
        {
            return reader.ReadByte();
        }

        public static void WriteSByte(PacketWriter writer, int value)
        {
            writer.Write((sbyte)value);
        }

        public static sbyte ReadSByte(PacketReader reader)
        {
            return reader.ReadSByte();
        }

        public static void WriteSmallInt(PacketWriter writer, int value)
        {
            writer.Write((short)value);
        }

        public static short ReadSmallInt(PacketReader reader)
        {
            return reader.ReadInt16();
        }

        /// <summary>
        /// A 16-bit float keeps only about three significant digits, and between 1024 and 2048 its
        /// step is already 1, so it suits small magnitudes.
        /// </summary>
        public static void WriteSmallFloat(PacketWriter writer, float value)
        {
            writer.Write((Half)value);
        }

        public static float ReadSmallFloat(PacketReader reader)
        {
            return (float)reader.ReadHalf();
        }

        public static void WriteTinyFloat(PacketWriter writer, float value)
        {
            // The value is scaled by 64, rounded and clamped to a byte: 1.3 gives 83 and reads
            // back as 1.296875, negatives send 0, and 5 clamps to 255, about 3.98.
            writer.Write((byte)MathHelper.Clamp((float)Math.Round(value * TINY_SCALE), 0f, 255f));
        }

        public static float ReadTinyFloat(PacketReader reader)
        {
            return reader.ReadByte() / TINY_SCALE;
        }

        public static void WriteBoolean(PacketWriter writer, bool value)
        {
            writer.Write(value);
        }

        public static bool ReadBoolean(PacketReader reader)
        {
            return reader.ReadBoolean();
        }

        public static void WriteVec2(PacketWriter writer, Vector2 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
        }

        public static Vector2 ReadVec2(PacketReader reader)
        {
            // C# evaluates arguments left to right, so the first single read becomes X, which
            // matches the order of WriteVec2.
            return new Vector2(reader.ReadSingle(), reader.ReadSingle());
        }

        public static void WriteVec3(PacketWriter writer, Vector3 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
            writer.Write(value.Z);
        }

        public static Vector3 ReadVec3(PacketReader reader)
        {
            return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }
}
