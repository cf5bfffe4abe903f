using System.Collections.Generic;
using System.IO;
using SheetEdit.TextureSheet;

namespace MapEdit.map
{
    /// <summary>
    /// One of a map's three layers (0 back, 1 play, 2 fore): a fixed row of seg slots, empty ones
    /// null, and the depth its segs start from.
    /// </summary>
    public class Layer
    {
        /// <summary>
        /// Files store one presence flag for every slot, so changing this breaks existing maps.
        /// Scripts and platforms refer to segs by slot.
        /// </summary>
        public const int SEG_COUNT = 1024;

        public Seg[] seg;
        public float depth;

        public Layer()
        {
            seg = new Seg[SEG_COUNT];
        }

        /// <summary>
        /// Writes a bool per slot, followed by the seg when present, so empty slots keep their
        /// places on reload.
        /// </summary>
        public void Write(BinaryWriter writer, Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < SEG_COUNT; i++)
            {
                writer.Write(seg[i] != null);
                if (seg[i] != null)
                    seg[i].Write(writer, textures);
            }
        }

        public void Read(BinaryReader reader, Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < SEG_COUNT; i++)
            {
                if (reader.ReadBoolean())
                {
                    seg[i] = new Seg();
                    seg[i].Read(reader, textures);
                }
                else
                {
                    seg[i] = null;
                }
            }
        }

        /// <summary>
        /// Sets each seg's height to the floor under it, so pieces standing on raised collision
        /// are drawn up on it. Needs the map's collision grid loaded.
        /// </summary>
        public void AdjustHeights(Dictionary<string, XTexture> textures, Map map)
        {
            for (int i = 0; i < seg.Length; i++)
            {
                if (seg[i] != null)
                    seg[i].height = map.GetGround(new Microsoft.Xna.Framework.Vector3(seg[i].loc.X, seg[i].loc.Y, 0f));
            }
        }

        /// <summary>
        /// Gives depths in slot order, starting from the layer's depth: each layer bump marker
        /// brings every later seg nearer (bump 0.25, 4x bump 1, 8x bump 2), so slot order sets the
        /// stacking, as on the world map.
        /// </summary>
        public void RefreshDepths(Dictionary<string, XTexture> textures)
        {
            float curDepth = depth;

            for (int i = 0; i < seg.Length; i++)
            {
                if (seg[i] == null)
                    continue;
                seg[i].depth = curDepth;
                switch (textures[seg[i].texture].cell[seg[i].idx].flags)
                {
                    case XSpriteFlags.MAP_FLAGS_LAYERBUMP:
                        curDepth -= 0.25f;
                        break;
                    case XSpriteFlags.MAP_FLAGS_4XLAYERBUMP:
                        curDepth -= 1f;
                        break;
                    case XSpriteFlags.MAP_FLAGS_8XLAYERBUMP:
                        curDepth -= 2f;
                        break;
                }
            }
        }
    }
}
