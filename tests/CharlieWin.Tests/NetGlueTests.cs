using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace CharlieWin.Tests
{
    // NetPacker packs the values of every game packet; a packet goes out as the writer's bytes
    // (SendData takes them) and comes in as a reader filled with them (ReceiveData).
    public class NetGlueTests
    {
        static PacketReader Deliver(PacketWriter writer)
        {
            PacketReader reader = new PacketReader();
            reader.Fill(writer.Take());
            return reader;
        }

        [Fact]
        public void FractionsAndVectorsKeepTheirRangeEdgesInTheirBytes()
        {
            PacketWriter writer = new PacketWriter();
            NetPacker.WriteSmallFloat(writer, 65504f);
            NetPacker.WriteSmallFloat(writer, -65504f);
            NetPacker.WriteTinyFloat(writer, 0f);
            // Steps of 1/64, rounded to the nearest.
            NetPacker.WriteTinyFloat(writer, 0.3f);
            NetPacker.WriteTinyFloat(writer, 255f / 64f);
            NetPacker.WriteTinyFloat(writer, 10f);
            NetPacker.WriteTinyFloat(writer, -1f);
            NetPacker.WriteVec2(writer, new Vector2(float.MaxValue, -0.001f));
            NetPacker.WriteVec3(writer, new Vector3(-123456.78f, float.MinValue, 1e-20f));
            // Two bytes a SmallFloat, one a TinyFloat, vectors in full.
            Assert.Equal(2 * 2 + 5 + 8 + 12, writer.Length);

            PacketReader reader = Deliver(writer);
            Assert.Equal(65504f, NetPacker.ReadSmallFloat(reader));
            Assert.Equal(-65504f, NetPacker.ReadSmallFloat(reader));
            Assert.Equal(0f, NetPacker.ReadTinyFloat(reader));
            Assert.Equal(19f / 64f, NetPacker.ReadTinyFloat(reader));
            Assert.Equal(255f / 64f, NetPacker.ReadTinyFloat(reader));
            // Out of range clamps to the ends rather than wrapping round.
            Assert.Equal(255f / 64f, NetPacker.ReadTinyFloat(reader));
            Assert.Equal(0f, NetPacker.ReadTinyFloat(reader));
            Assert.Equal(new Vector2(float.MaxValue, -0.001f), NetPacker.ReadVec2(reader));
            Assert.Equal(new Vector3(-123456.78f, float.MinValue, 1e-20f), NetPacker.ReadVec3(reader));
            Assert.Equal(reader.Length, reader.BaseStream.Position);
        }
    }
}
