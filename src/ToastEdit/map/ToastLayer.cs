/*
 * Holds one map layer as 256 fixed slots, each empty or holding a ToastSeg, plus a base depth.
 * Write and Read walk all 256 slots and prefix each with a presence flag, so slot positions
 * survive a round trip. RefreshDepths derives every segment's depth from the layer depth and the
 * flags of the sprite cells, in slot order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit.TextureSheet;
using MapEdit;

using System.IO;

namespace ToastEdit.map
{
    //holds a reference to a texture, we dont save out the actual texture itself. More efficient. 
    public class ToastLayer
    {
        public const int BACK = 0;
        public const int MID = 1;
        public const int FORE = 2;

        /// <summary>
        /// Fixed slot count; the file holds exactly this many presence flags, so changing it breaks
        /// existing files.
        /// </summary>
        public const int SEG_COUNT = 256;
        public ToastSeg[] seg;
        public float depth;

        public ToastLayer()
        {
            seg = new ToastSeg[SEG_COUNT];

        }

        public void Write(BinaryWriter writer, Dictionary<string, XTexture> texture)
        {
            for (int i = 0; i < SEG_COUNT; i++)
            {
                ToastSeg tSeg = seg[i];
                if (tSeg == null)
                {
                    writer.Write(false);
                }
                else
                {
                    writer.Write(true);
                    seg[i].Write(writer, texture);
                }
            }

        }

        /// <summary>
        /// Replaces every slot; a false flag clears the slot to null rather than keeping the old
        /// segment.
        /// </summary>
        public void Read(BinaryReader reader, Dictionary<string, XTexture> texture)
        {
            for (int i = 0; i < SEG_COUNT; i++)
            {
                bool segExists = reader.ReadBoolean();
                if (segExists == false)
                {
                    seg[i] = null;
                }
                else
                {
                    seg[i] = new ToastSeg();
                    seg[i].Read(reader, texture);
                }
            }

        }

        /// <summary>
        /// Walks the slots in order, giving each segment the running depth and only then lowering
        /// it: cell flags 14, 15 and 16 lower it by 0.25, 1 and 2 for later segments. From depth 0,
        /// a flag-15 segment in slot 0 gets 0 and the next segment gets -1. Every segment's texture
        /// name must be a key in textures.
        /// </summary>
        public void RefreshDepths(Dictionary<string, XTexture> textures)
        {
            float currentDepth = depth;
            for (int i = 0; i < seg.Length; i++)
            {
                if (seg[i] != null)
                {
                    seg[i].depth = currentDepth;
                    if (textures[seg[i].texture].cell[seg[i].idx].flags == 14)
                    {
                        currentDepth -= 0.25f;
                    }
                    if (textures[seg[i].texture].cell[seg[i].idx].flags == 15)
                    {
                        currentDepth -= 1f;
                    }
                    if (textures[seg[i].texture].cell[seg[i].idx].flags == 16)
                    {
                        currentDepth -= 2f;
                    }

                }
            }

        }
    }
}
