/*
 * Stores one placed sprite: texture name and cell index, map position, rotation, scaling, flip and
 * a computed depth. Read and Write move the stored fields one by one in the same order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using System.IO;
using SheetEdit.TextureSheet;

namespace ToastEdit.map
{
    //holds a vector to a texture and an atribute set
    public class ToastSeg
    {
        public Vector2 loc;		//location on map
        public int idx;			//tile index
        public String texture;	//Which texture to use
        public float rotation;  //texture rotation 
        public Vector2 scaling;	//texture scaling
        public Vector3 cVec;
        public int flag;
        public int flip;
        /// <summary>
        /// Not stored in the file; ToastLayer.RefreshDepths assigns it.
        /// </summary>
        public float depth;


        /// <summary>
        /// A null source leaves this segment unchanged; depth is not copied, so it keeps its own
        /// value until depths are refreshed.
        /// </summary>
        internal void CopyFrom(ToastSeg seg)
        {
            if (seg == null)
                return;

            try
            {
                this.loc = seg.loc;
                this.idx = seg.idx;
                this.texture = seg.texture;
                this.rotation = seg.rotation;
                this.scaling = seg.scaling;
                this.cVec = seg.cVec;
                this.flip = seg.flip;
                this.flag = seg.flag;
            }
            catch { }
        }

        internal void Read(System.IO.BinaryReader reader, Dictionary<string, XTexture> t)
        {
            idx = reader.ReadInt32();
            loc = new Vector2(
            reader.ReadSingle(),
            reader.ReadSingle());
            rotation = reader.ReadSingle();

            scaling = new Vector2(
                reader.ReadSingle(),
                reader.ReadSingle());

            texture = reader.ReadString();

            // cVec is not in the file and is reset to (-1, -1, -1) on every read; flag is not
            // read, so it keeps whatever the object already held.
            cVec = new Vector3(-1, -1, -1);
            flip = reader.ReadInt32();

        }

        /// <summary>
        /// The order must match Read: idx, loc, rotation, scaling, texture, flip. The dictionary
        /// argument is not used.
        /// </summary>
        internal void Write(BinaryWriter writer, Dictionary<string, XTexture> t)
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
