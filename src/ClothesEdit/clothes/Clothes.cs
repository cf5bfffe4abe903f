/*
 * Represents one garment as an ordered list of coloured layers plus a name, level and vertical
 * offset, and moves it between memory, disk and the network. Read and Write use a file whose path
 * is remembered for the parameterless Write. ReadMaster and WriteMaster put the identical field
 * sequence into a stream the caller owns, so all four must keep the same order. NetWrite and
 * NetRead exchange only layer colours and attributes, so both sides must already hold the same
 * layers. ApplyDye blends a colour into the layers and flags the owning player for a network
 * resend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Net;
using System.Text;
using CharlieWin.netplay;
using CharlieWin.sfx;
using CharlieWin;

namespace ClothesEdit.clothes {
    public class Clothes {

        public const int TYPE_CLOTHES = 0;
        public const int TYPE_HAT = 1;
        public const int TYPE_GLOVES = 2;
        public const int TYPE_SHOES = 3;

        public int type;
        public bool altImg;

        public List<ClothesLayer> layer;
        /// <summary>
        /// Set by Read(p) and Write(p) and used by the parameterless Write. The copy constructor
        /// and CopyFrom do not carry it over, so a copy needs Write(p) before Write().
        /// </summary>
        string path;

        public ClothesAttribs attribs;
        public int clothesCatalogIdx; // clothing index in the clothes catalog

        public Clothes() {
            layer = new List<ClothesLayer>();
            attribs = new ClothesAttribs();
        }

        public void AddLayer(string clothes) {
            ClothesLayer layer = new ClothesLayer(clothes);
            this.layer.Add(layer);
        }

        /// <summary>
        /// File layout, shared with Write and the master stream methods: int type, bool altImg, int
        /// layer count, each layer as ClothesLayer reads it, then the name string, int level and
        /// int yOffset. The layer list is cleared first, so loading into a used object replaces its
        /// layers rather than appending to them.
        /// </summary>
        internal void Read(string p) {
            path = p;
            BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));

            type = reader.ReadInt32();
            altImg = reader.ReadBoolean();

            int count = reader.ReadInt32();
            layer.Clear();
            for (int i = 0; i < count; i++) {
                layer.Add(new ClothesLayer(reader));
            }

            attribs.name = new StringBuilder(reader.ReadString());
            attribs.level = reader.ReadInt32();
            attribs.yOffset = reader.ReadInt32();

            reader.Close();
        }

        internal void Write(string p) {
            path = p;
            Write();
        }

        /// <summary>
        /// Builds each layer afresh from the source layer, and new attributes from the source
        /// attributes. clothesCatalogIdx and path are left at their defaults.
        /// </summary>
        public Clothes(Clothes clothes) {
            type = clothes.type;
            altImg = clothes.altImg;

            layer = new List<ClothesLayer>();
            attribs = new ClothesAttribs();

            for (int i = 0; i < clothes.layer.Count; i++) {
                layer.Add(new ClothesLayer(clothes.layer[i]));
            }

            attribs = new ClothesAttribs(clothes.attribs);
        }

        /// <summary>
        /// Swaps in a new layer list rather than clearing the existing one, so any other holder of
        /// the old list keeps the old layers. clothesCatalogIdx and path stay unchanged.
        /// </summary>
        internal void CopyFrom(Clothes clothes) {
            type = clothes.type;
            altImg = clothes.altImg;

            layer = new List<ClothesLayer>();
            foreach (ClothesLayer l in clothes.layer) {
                layer.Add(new ClothesLayer(l));
            }

            attribs = new ClothesAttribs(clothes.attribs);
        }

        /// <summary>
        /// Requires path to be set first by Read(p) or Write(p).
        /// </summary>
        internal void Write() {
            BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.OpenOrCreate, FileAccess.Write));
            writer.Write(type);
            writer.Write(altImg);
            writer.Write(layer.Count);
            foreach (ClothesLayer cl in layer) {
                cl.Write(writer);
            }
            writer.Write(attribs.name.ToString());
            writer.Write(attribs.level);
            writer.Write(attribs.yOffset);
            writer.Close();
        }

        /// <summary>
        /// Writes the same field sequence as the single-file format into a stream the caller opens
        /// and closes, so many garments can follow one another. ReadMaster must consume them in the
        /// same order.
        /// </summary>
        internal void WriteMaster(BinaryWriter writer) {
            writer.Write(type);
            writer.Write(altImg);
            writer.Write(layer.Count);
            foreach (ClothesLayer cl in layer) {
                cl.Write(writer);
            }
            writer.Write(attribs.name.ToString());
            writer.Write(attribs.level);
            writer.Write(attribs.yOffset);
        }

        internal void ReadMaster(BinaryReader reader) {
            type = reader.ReadInt32();
            altImg = reader.ReadBoolean();

            int count = reader.ReadInt32();
            layer.Clear();
            for (int i = 0; i < count; i++) {
                layer.Add(new ClothesLayer(reader));
            }

            attribs.name = new StringBuilder(reader.ReadString());
            attribs.level = reader.ReadInt32();
            attribs.yOffset = reader.ReadInt32();
        }

        internal void SetRandomColor() {
            for (int i = 0; i < layer.Count; i++) {
                if (layer[i] != null)
                    layer[i].SetRandomColor();
            }
        }

        /// <summary>
        /// Sends the layer count, then four packed colour values per layer in r, g, b, a order,
        /// then the attributes. Layer names and colour ranges are not sent, so NetRead pairs
        /// colours with layers by position.
        /// </summary>
        internal void NetWrite(PacketWriter writer) {
            NetPacker.WriteByte(writer, layer.Count);
            for (int i = 0; i < layer.Count; i++) {
                NetPacker.WriteTinyFloat(writer, layer[i].r);
                NetPacker.WriteTinyFloat(writer, layer[i].g);
                NetPacker.WriteTinyFloat(writer, layer[i].b);
                NetPacker.WriteTinyFloat(writer, layer[i].a);
            }
            attribs.NetWrite(writer);
        }

        internal bool NetRead(PacketReader reader) {
            // On a layer-count mismatch, the four colour values per layer and the attributes are
            // still read so the packet position moves past them. The method then returns false without applying
            // anything.
            int count = NetPacker.ReadByte(reader);
            if (count != layer.Count) {
                for (int i = 0; i < count; i++) {
                    NetPacker.ReadTinyFloat(reader);
                    NetPacker.ReadTinyFloat(reader);
                    NetPacker.ReadTinyFloat(reader);
                    NetPacker.ReadTinyFloat(reader);
                }
                new ClothesAttribs().NetRead(reader);
                return false;
            }
            else {
                for (int i = 0; i < count; i++) {
                    layer[i].r = NetPacker.ReadTinyFloat(reader);
                    layer[i].g = NetPacker.ReadTinyFloat(reader);
                    layer[i].b = NetPacker.ReadTinyFloat(reader);
                    layer[i].a = NetPacker.ReadTinyFloat(reader);
                }
                attribs.NetRead(reader);
                return true;
            }
        }

        /// <summary>
        /// Compares the name, the layer count and, position by position, each layer's name and its
        /// min and max colour bounds. Current colours, type, altImg, level and yOffset are ignored.
        /// The empty branch lets a matching layer fall through to the next one, and the first
        /// differing layer returns false.
        /// </summary>
        internal bool CheckEquals(Clothes clothes) {
            if (attribs.name.Equals(clothes.attribs.name) &&
                layer.Count == clothes.layer.Count) {
                for (int i = 0; i < layer.Count; i++) {
                    if (layer[i].name == clothes.layer[i].name &&
                        layer[i].minR == clothes.layer[i].minR &&
                        layer[i].minG == clothes.layer[i].minG &&
                        layer[i].minB == clothes.layer[i].minB &&
                        layer[i].minA == clothes.layer[i].minA &&
                        layer[i].maxR == clothes.layer[i].maxR &&
                        layer[i].maxG == clothes.layer[i].maxG &&
                        layer[i].maxB == clothes.layer[i].maxB &&
                        layer[i].maxA == clothes.layer[i].maxA) {

                    }
                    else {
                        return false;
                    }
                }
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Hair layers named in the case list keep their colour. Every other layer moves a third of
        /// the way toward the dye in r, g and b, and alpha is unchanged. For example, r 0.9 with
        /// dye r 0.0 becomes (1.8 + 0) / 3 = 0.6, and a second dye gives 0.4.
        /// </summary>
        internal void ApplyDye(float r, float g, float b, Player p) {
            Sound.PlaySnd(Sound.Category.FX, "chunk");
            for (int i = 0; i < layer.Count; i++) {
                switch (layer[i].name) {
                    case "hat_charliehair":
                    case "hat_lesterhair":
                    case "hat_kellyhair":
                    case "hat_rcharliehair":
                    case "hat_rlesterhair":
                    case "hat_rkellyhair":
                    case "hat_dcharliehair":
                    case "hat_dlesterhair":
                    case "hat_dkellyhair":
                    case "hat_mcharliehair":
                    case "hat_mlesterhair":
                    case "hat_mkellyhair":
                        break;
                    default:
                        layer[i].r = (layer[i].r * 2 + r) / 3;
                        layer[i].g = (layer[i].g * 2 + g) / 3;
                        layer[i].b = (layer[i].b * 2 + b) / 3;
                        break;
                }
            }
            // The owning player is flagged for a clothes network write only while a session is
            // hosted or joined.
            if (NetSession.IsHost() || NetSession.IsClient()) {
                p.net.needsNetWriteClothes = true;
            }
        }
    }
}
