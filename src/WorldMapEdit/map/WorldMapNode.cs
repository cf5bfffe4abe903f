/*
 * A world-map segment that also records connections to other nodes by integer index and an
 * optional map name and title. Its binary record puts these extras before the base segment fields,
 * so Read and Write must keep the same order.
 */
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using SheetEdit.TextureSheet;

namespace WorldMapEdit.map
{
    public class WorldMapNode : WorldMapSeg
    {
        public List<int> neighbors;
        public string map;
        public string title;

        public List<int> visitableNeighbors;

        public bool visible;
        public StringBuilder titleStr;
        public StringBuilder drawTitleStr;

        public WorldMapNode()
        {
            neighbors = new List<int>();
            visitableNeighbors = new List<int>();

            map = null;
        }

        /// <summary>
        /// seg must be a WorldMapNode; the neighbor list is copied into a new list so the two nodes
        /// do not share it, while visitableNeighbors, visible and the StringBuilders are not
        /// copied.
        /// </summary>
        internal override void CopyFrom(WorldMapSeg seg)
        {
            WorldMapNode nSeg = (WorldMapNode)seg;
            neighbors = new List<int>();

            foreach (int n in nSeg.neighbors)
            {
                neighbors.Add(n);
            }

            map = nSeg.map;
            title = nSeg.title;

            base.CopyFrom(seg);
        }

        internal override void Read(BinaryReader reader, Dictionary<string, XTexture> t)
        {
            int neighborCount = reader.ReadInt32();

            neighbors = new List<int>();
            for (int i = 0; i < neighborCount; ++i)
            {
                neighbors.Add(reader.ReadInt32());
            }

            // A title is present only when a map name is present, and titleStr is built only in
            // this case.
            if (reader.ReadBoolean())
            {
                map = reader.ReadString();
                title = reader.ReadString();

                titleStr = new StringBuilder(title);
            }
            else
            {
                map = null;
                title = null;
            }

            base.Read(reader, t);
        }

        internal override void Write(BinaryWriter writer, Dictionary<string, XTexture> t)
        {
            writer.Write(neighbors.Count);
            for (int i = 0; i < neighbors.Count; ++i)
            {
                writer.Write(neighbors[i]);
            }

            // Writing false for a missing map also skips the title; a map with a null title is
            // saved as an empty title.
            if (map == null)
            {
                writer.Write(false);
            }
            else
            {
                writer.Write(true);
                writer.Write(map);

                if (title == null)
                {
                    writer.Write("");
                }
                else
                {
                    writer.Write(title);
                }
            }

            base.Write(writer, t);
        }
    }
}
