/*
 * Holds one world-map layer as a fixed array of 1024 optional segment slots, serializes each slot
 * as a presence flag followed by the segment's own data, and assigns draw depths in slot order.
 * The back layer stores plain WorldMapSeg objects, and every other layer stores WorldMapNode
 * objects, both in memory and when reading.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SheetEdit.TextureSheet;
using System.IO;

namespace WorldMapEdit.map
{
    public class WorldMapLayer
    {
        public const int BACK = 0;
        public const int MID = 1;
        public const int FORE = 2;

        public const int SEG_COUNT = 1024;

        public WorldMapSeg[] seg;
        public float depth;
        int layer;

        public WorldMapLayer(int layer)
        {
            this.layer = layer;

            // For non-back layers the array type is WorldMapNode[], so storing a plain WorldMapSeg
            // there throws ArrayTypeMismatchException.
            if (layer == BACK)
            {
                seg = new WorldMapSeg[SEG_COUNT];
            }
            else
            {
                seg = new WorldMapNode[SEG_COUNT];
            }
        }

        /// <summary>
        /// Always writes exactly SEG_COUNT presence flags, so Read can recover which slots were
        /// empty.
        /// </summary>
        public void Write(BinaryWriter writer, Dictionary<string, XTexture> texture)
        {
            for (int i = 0; i < SEG_COUNT; i++)
            {
                if (seg[i] == null)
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
        /// Recreates the segment type that matches the layer before reading its data, and clears
        /// slots whose flag is false.
        /// </summary>
        public void Read(BinaryReader reader, Dictionary<string, XTexture> texture)
        {
            for (int i = 0; i < SEG_COUNT; i++)
            {
                if (reader.ReadBoolean())
                {
                    if (layer == BACK)
                    {
                        seg[i] = new WorldMapSeg();
                    }
                    else
                    {
                        seg[i] = new WorldMapNode();
                    }
                    seg[i].Read(reader, texture);
                }
                else
                {
                    seg[i] = null;
                }
            }
        }

        /// <summary>
        /// Depth carries forward in slot order: each segment takes the current depth, and
        /// base-bush, base and full-base cells lower it for later slots by 0.25, 1 and 2. For
        /// example, from depth 0 the slots base, plain, bush, plain get 0, −1, −1 and −1.25.
        /// </summary>
        public void RefreshDepths(Dictionary<string, XTexture> textures)
        {
            float curDepth = depth;

            for (int i = 0; i < seg.Length; ++i)
            {
                if (seg[i] != null)
                {
                    seg[i].depth = curDepth;
                    if (textures[seg[i].texture].cell[seg[i].idx].flags == XSprite.FLAG_BACK_BASE_BUSH)
                    {
                        curDepth -= 0.25f;
                    }

                    if (textures[seg[i].texture].cell[seg[i].idx].flags == XSprite.FLAG_BACK_BASE)
                    {
                        curDepth -= 1.0f;
                    }

                    if (textures[seg[i].texture].cell[seg[i].idx].flags == XSprite.FLAG_BACK_BASE_FULL)
                    {
                        curDepth -= 2.0f;
                    }
                }
            }
        }
    }
}
