/*
 * A single placed sprite on the world map: texture name, cell index, position, rotation, scaling
 * and flip, with a binary record and a field copy. Depth, flag and cVec are not stored, so a
 * loaded segment gets cVec (−1, −1, −1) and its depth from the owning layer's RefreshDepths.
 */
using System.IO;
using System;
using System.Collections.Generic;
using SheetEdit.TextureSheet;
using Microsoft.Xna.Framework;

namespace WorldMapEdit.map
{
    public class WorldMapSeg
    {
        public Vector2 loc;
        public int idx;
        public string texture;

        public float rotation;
        public Vector2 scaling;

        public Vector3 cVec;
        public int flag;
        public int flip;

        public float depth;

        /// <summary>
        /// Copies every field except depth; a null source is ignored, and any exception during the
        /// copy is caught and discarded.
        /// </summary>
        internal virtual void CopyFrom(WorldMapSeg seg)
        {
            if (seg != null)
            {
                try
                {
                    loc = seg.loc;
                    idx = seg.idx;
                    texture = seg.texture;

                    rotation = seg.rotation;
                    scaling = seg.scaling;
                    cVec = seg.cVec;

                    flip = seg.flip;
                    flag = seg.flag;
                }
                catch (Exception)
                {
                }
            }
        }

        internal virtual void Read(BinaryReader reader, Dictionary<string, XTexture> t)
        {
            idx = reader.ReadInt32();
            loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            rotation = reader.ReadSingle();
            scaling = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            texture = reader.ReadString();
            // cVec is not part of the file, so every loaded segment gets the fixed value (−1, −1,
            // −1).
            cVec = new Vector3(-1, -1, -1);
            flip = reader.ReadInt32();
        }

        /// <summary>
        /// Field order must match Read: idx, loc, rotation, scaling, texture, flip; texture must be
        /// non-null, since BinaryWriter rejects a null string.
        /// </summary>
        internal virtual void Write(BinaryWriter writer, Dictionary<string, XTexture> t)
        {
            writer.Write(idx);
            writer.Write(loc.X);
            writer.Write(loc.Y);
            writer.Write(rotation);
            writer.Write(scaling.X);
            writer.Write(scaling.Y);
            writer.Write(texture);
            writer.Write(flip);
        }
    }
}
