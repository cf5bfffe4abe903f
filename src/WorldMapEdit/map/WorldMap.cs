/*
 * Holds a world map as three segment layers (map art, nodes, foreground), animates and draws them
 * through a sprite batch, and saves or loads them as binary data. Drawing runs in two passes.
 * Draw(textures, layer) culls and draws some segments at once and queues animated ones into a
 * y-sorted list. DrawItems then renders that list so lower segments overlap higher ones. A shared
 * clock, delta, advanced by Update, drives every wobble, sprinkle and twinkle formula. Loading
 * reads the layers in order and then recomputes segment depths, which the file does not store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CharlieWin;
using SheetEdit.TextureSheet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;

namespace WorldMapEdit.map
{
    public class WorldMap
    {
        public const int LAYER_MAP = 0;
        public const int LAYER_NODES = 1;
        public const int LAYER_FORE = 2;

        /// <summary>
        /// Three layers indexed by the LAYER_ constants, created once in the constructor and
        /// refilled in place by ReadData.
        /// </summary>
        public WorldMapLayer[] layer;

        /// <summary>
        /// Animation clock in the units of Game1.frameTime, advanced and wrapped by Update and read
        /// by DrawSeg.
        /// </summary>
        public float delta;

        public float tR;
        public float tG;
        public float tB;
        public float bR;
        public float bG;
        public float bB;
        public float contrast;
        public float brite;

        public int level;

        public const int COL_NONE = 0;
        public const int COL_FULL = 1;

        public const string WEAPONS = "weapons";
        public const string SMASHABLES = "smashables";

        private const int MAX_OBJECTS = 4096;

        /// <summary>
        /// Draw queue: drawObj holds entries in insertion order, list holds indices into drawObj
        /// sorted by y, and totalObjs counts both.
        /// </summary>
        int totalObjs;
        DrawableItem[] drawObj = new DrawableItem[1024 * 4];
        int[] list = new int[1024 * 4];

        public WorldMap()
        {
            layer = new WorldMapLayer[3];

            for (int i = 0; i < layer.Length; ++i)
            {
                layer[i] = new WorldMapLayer(i);
            }

            layer[LAYER_MAP].depth = 0;
            layer[LAYER_NODES].depth = 0;
            layer[LAYER_FORE].depth = -1;

            // Replaces the 4096-entry array from the field initializer, so AddItem accepts at most
            // 1024 items even though list keeps 4096 slots.
            drawObj = new DrawableItem[1024];
            totalObjs = 0;
        }

        public void RefreshDepths(Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < layer.Length; ++i)
            {
                layer[i].RefreshDepths(textures);
            }
        }

        /// <summary>
        /// Queues every non-null map-layer segment whatever its flags, keyed on its y position, as
        /// an alternative to the filtered queueing in Draw.
        /// </summary>
        public void MakeDrawList()
        {
            WorldMapLayer myLayer = layer[WorldMap.LAYER_MAP];

            for (int i = 0; i < myLayer.seg.Length; ++i)
            {
                WorldMapSeg seg = myLayer.seg[i];

                if (seg != null)
                {
                    AddItem(seg.loc.Y, i, DrawableItem.TYPE_MAP);
                }
            }
        }

        /// <summary>
        /// Insertion sort: the new entry goes into drawObj at the next free slot, and its index is
        /// spliced into list before the first entry with a larger y. For example, with queued y
        /// values 10 and 30, adding y = 20 shifts 30 right and places the new index at position 1.
        /// </summary>
        public void AddItem(float y, int idx, int type)
        {
            // Once the queue is full, further items are dropped silently and are not drawn by
            // DrawItems.
            if (totalObjs >= drawObj.Length)
            {
                return;
            }

            int newIdx = totalObjs;
            drawObj[newIdx].Set(type, idx, y);

            bool found = false;
            for (int i = 0; i < totalObjs; i++)
            {
                // Strict greater-than places an item with the same y after the existing ones, so
                // equal-y items draw in the order they were added.
                if (drawObj[list[i]].y > y)
                {
                    found = true;
                    for (int j = totalObjs + 1; j > i; j--)
                    {
                        list[j] = list[j - 1];
                    }
                    list[i] = newIdx;
                    break;
                }
            }
            // No queued item has a larger y, so the new index is appended at the end.
            if (!found)
            {
                list[totalObjs] = newIdx;
            }

            totalObjs++;
        }
        /// <summary>
        /// Draws visible nodes immediately in slot order, bypassing the y-sorted queue; the cast
        /// relies on WorldMapLayer giving non-back layers WorldMapNode storage.
        /// </summary>
        public void DrawNodes(Dictionary<string, XTexture> textures)
        {
            WorldMapLayer mapLayer = layer[WorldMap.LAYER_NODES];

            for (int i = 0; i < mapLayer.seg.Length; i++)
            {
                WorldMapNode seg = (WorldMapNode)mapLayer.seg[i];

                if (seg != null)
                {
                    if (seg.visible)
                    {
                        DrawSeg(seg, textures);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the queue, then for one layer either draws each segment at once or queues it for
        /// DrawItems, depending on the layer and the cell's flag.
        /// </summary>
        public void Draw(Dictionary<string, XTexture> textures, int layer)
        {
            // Fixed at true, so segments using the "entities" texture are never drawn by this
            // method.
            bool editMode = true;
            totalObjs = 0;

            WorldMapLayer myLayer = this.layer[layer];
            Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            for (int i = 0; i < myLayer.seg.Length; i++)
            {
                WorldMapSeg seg = myLayer.seg[i];

                if (seg == null)
                {
                    continue;
                }

                // The dictionary lookup throws if the segment's texture name is not loaded, and
                // seg.idx must be a valid cell index in that texture.
                XSprite cell = textures[seg.texture].cell[seg.idx];

                Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);

                // Culls horizontally only, with a 200-pixel margin beyond each screen edge so
                // partly visible sprites are still drawn.
                if (screenLoc.X <= -200 || screenLoc.X >= ScrollManager.screenSize.X + 200 || (seg.texture == "entities" && editMode))
                {
                    continue;
                }

                // Foreground segments are drawn at once as black silhouettes, ignoring cell flags
                // and the queue.
                if (layer == LAYER_FORE)
                {
                    Vector2 scaling = seg.scaling;
                    color = new Color(0, 0, 0, 1.0f);
                    float rot = seg.rotation;

                    // Converts the cell's origin from sheet coordinates to coordinates within its
                    // source rectangle, then mirrors it when flipped so the pivot stays on the
                    // same visible point.
                    Vector2 origin = cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y);
                    if (seg.flip == 1)
                    {
                        origin.X = cell.srcRect.Width - origin.X;
                    }

                    DrawSprite(seg, textures, screenLoc, cell, color, rot, origin, scaling);
                    continue;
                }

                // Wave-back and twinkle cells draw at once; the listed animated flags are queued
                // for DrawItems; cells with any other flag are neither drawn nor queued here.
                switch (cell.flags)
                {
                    case XSprite.FLAG_WAVE_BACK:
                    case XSprite.FLAG_TWINKLE:
                        DrawSeg(seg, textures);
                        break;
                    case XSprite.FLAG_SPIN:
                    case XSprite.FLAG_BOUNCE_UP_DOWN:
                    case XSprite.FLAG_SHAKE:
                    case XSprite.FLAG_FADE:
                    case XSprite.FLAG_SLIDE:
                    case XSprite.FLAG_BOUNCE:
                    case XSprite.FLAG_SPIN_SLIGHT:
                    case XSprite.FLAG_SPRINKLES:
                    case XSprite.FLAG_TWINKLE_SLOW:
                        // The queue stores only the slot index i, and DrawItems looks it up in the
                        // map layer's segments.
                        AddItem(seg.loc.Y, i, DrawableItem.TYPE_MAP);
                        break;
                }
            }
        }

        /// <summary>
        /// Walks list in sorted order, so lower y draws first and later entries overlap it; the
        /// queue must be filled beforehand by Draw, MakeDrawList or AddItem, and only Draw or
        /// ClearItems empties it.
        /// </summary>
        public void DrawItems(Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < totalObjs; i++)
            {
                switch (drawObj[list[i]].type)
                {
                    case DrawableItem.TYPE_MAP:
                        DrawSeg(layer[WorldMap.LAYER_MAP].seg[drawObj[list[i]].idx], textures);
                        break;
                    case DrawableItem.TYPE_CHAR:
                        // Character entries call back into the global Game1.worldMap with the
                        // stored index.
                        Game1.worldMap.DrawChar(drawObj[list[i]].idx);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one segment with a per-flag animation applied to origin, rotation, scaling or
        /// colour; the phase mixes delta with the segment's position so neighbouring sprites move
        /// out of step.
        /// </summary>
        private void DrawSeg(WorldMapSeg seg, Dictionary<string, XTexture> textures)
        {
            XSprite cell = textures[seg.texture].cell[seg.idx];
            Vector2 scaling = seg.scaling;
            Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);

            float rot = seg.rotation;
            Vector2 origin = cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y);

            if (seg.flip == 1)
            {
                origin.X = cell.srcRect.Width - origin.X;
            }

            switch (cell.flags)
            {
                case XSprite.FLAG_SPRINKLES:
                    {
                        // The phase is the fractional part, e.g. delta 1.3 at loc (10, 5) gives
                        // 1.3 + 2 + 1 = 4.3, so 0.3; the origin moves by (0.3 − 0.5) × 20 = −4 and
                        // the alpha is 0.3, rising to 0.5 and then fading.
                        float adjust = delta + seg.loc.X / 5 + seg.loc.Y / 5;
                        adjust = adjust - (int)adjust;
                        origin.Y += ((adjust - 0.5f) * 20);

                        if (adjust < 0.5f)
                        {
                            color = new Color(1.0f, 1.0f, 1.0f, adjust);
                        }
                        else
                        {
                            color = new Color(1.0f, 1.0f, 1.0f, 1.0f - adjust);
                        }
                        break;
                    }
                case XSprite.FLAG_TWINKLE:
                    {
                        // Draws three copies whose phases sit one third apart, each drifting
                        // horizontally by up to ±50 pixels and fading in and out.
                        for (int i = 0; i < 3; ++i)
                        {
                            float adjust = delta + seg.loc.X / 5 + seg.loc.Y / 5;
                            adjust *= 3;
                            adjust = adjust - (int)adjust;
                            adjust /= 3;
                            adjust += i / 3.0f;
                            adjust = adjust - (int)adjust;

                            origin = cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y);
                            origin.X -= ((adjust - 0.5f) * 100);

                            if (adjust < 0.5f)
                            {
                                color = new Color(1.0f, 1.0f, 1.0f, adjust * 7);
                            }
                            else
                            {
                                color = new Color(1.0f, 1.0f, 1.0f, (1.0f - adjust) * 7);
                            }

                            // adjust × 7 goes well above full alpha, so this cap at 200 of 255
                            // keeps the brightest copies slightly transparent.
                            if (color.A > 200)
                            {
                                color.A = 200;
                            }

                            DrawSprite(seg, textures, screenLoc, cell, color, rot, origin, scaling);
                        }
                        // Returns so the shared DrawSprite call at the end does not draw a fourth
                        // copy.
                        return;
                    }
                case XSprite.FLAG_TWINKLE_SLOW:
                    {
                        // Moves the origin around a circle of radius 5, at twice the rate of the
                        // other phase-based effects.
                        float adjust = delta * 2.0f + seg.loc.X / 5 + seg.loc.Y / 5;
                        origin += new Vector2((float)Math.Cos(adjust), (float)Math.Sin(adjust)) * 5;
                    }
                    break;
                case XSprite.FLAG_SLIDE:
                    {
                        float adjust = delta + seg.loc.X / 5 + seg.loc.Y / 5;
                        // Circular drift of radius 5, moved down 5 pixels, plus a rotation sway of
                        // up to ±0.1 radians.
                        origin += new Vector2((float)Math.Cos(adjust), (float)Math.Sin(adjust)) * 5.0f;
                        origin.Y += 5;
                        rot += (float)(Math.Cos(adjust) * 0.1f);
                    }
                    break;
                case XSprite.FLAG_BOUNCE:
                    {
                        rot += (float)(Math.Cos(delta * 4.0f + seg.idx) * 0.02f);
                        // Cosine minus 0.7 is positive only near the top of each cycle, so the
                        // sprite grows by at most 0.3 × 0.04 = 1.2 % in brief pulses.
                        float scale = (float)Math.Cos(delta * 8.0f + seg.idx) - 0.7f;
                        if (scale > 0)
                        {
                            scaling *= (1 + scale * 0.04f);
                        }
                    }
                    break;
                case XSprite.FLAG_SHAKE:
                    {
                        rot += (float)(Math.Cos(delta + seg.loc.Y) * 0.06f);
                    }
                    break;
                case XSprite.FLAG_SPIN:
                    {
                        // Sways by up to ±0.1 radians and tints by x position: the green channel
                        // is 0.5 plus half the fractional part of x/10, at quarter alpha.
                        rot += (float)(Math.Cos(delta * 0.5f + seg.loc.Y) * 0.1f);
                        float adjust = (seg.loc.X / 10);
                        adjust = adjust - (int)adjust;
                        adjust = 0.5f + adjust * 0.5f;
                        color = new Color(1.0f, adjust, 0.5f, 0.25f);
                    }
                    break;
                case XSprite.FLAG_SPIN_SLIGHT:
                    {
                        // The red channel pulses between 0 and 1 over time, shifted by x position,
                        // at quarter alpha.
                        float adjust = (float)Math.Cos(delta + seg.loc.X / 10);
                        adjust = 0.5f + adjust * 0.5f;
                        color = new Color(adjust, 1.0f, 0.5f, 0.25f);
                    }
                    break;
                case XSprite.FLAG_FADE:
                    {
                        // Fade cells are drawn black.
                        color = new Color(0, 0, 0, 1.0f);
                    }
                    break;
            }
            DrawSprite(seg, textures, screenLoc, cell, color, rot, origin, scaling);
        }

        /// <summary>
        /// Multiplies the scale by the depth's size factor from ScrollManager, mirrors horizontally
        /// when flip is non-zero, and draws at layer depth 1.0.
        /// </summary>
        private void DrawSprite(WorldMapSeg seg, Dictionary<string, XTexture> textures, Vector2 loc, XSprite cell, Color c, float r, Vector2 o, Vector2 scale)
        {
            SpriteTools.sprite.Draw(textures[seg.texture].GetTexture(), loc, cell.srcRect, c, r, o, scale * ScrollManager.GetSize(seg.depth), seg.flip == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1.0f);
        }

        /// <summary>
        /// True for map cells with collision, pass-through, slope, hazard, back-zelda or back-base
        /// flags, and for any moving texture; false otherwise.
        /// </summary>
        private bool GetNoDraw(XTexture texture, WorldMapSeg seg, int layer)
        {
            switch (texture.type)
            {
                case XTexture.TYPE_MAP:
                    {
                        switch (texture.cell[seg.idx].flags)
                        {
                            case XSprite.FLAG_PASS_THROUGH:
                            case XSprite.FLAG_PASS_THROUGH_DOWN:
                            case XSprite.FLAG_PASS_THROUGH_LEFT:
                            case XSprite.FLAG_PASS_THROUGH_RIGHT:
                            case XSprite.FLAG_PASS_THROUGH_UP_DOWN:
                            case XSprite.FLAG_DANGEROUS:
                            case XSprite.FLAG_SPIKES_LARGE:
                            case XSprite.FLAG_SPIKES_MEDIUM:
                            case XSprite.FLAG_SPIKES_SMALL:
                            case XSprite.FLAG_SPIKES_CROSS:
                            case XSprite.FLAG_BLOCKING_ONEWAY:
                            case XSprite.FLAG_BLOCKING_ONEWAY_CRATE:
                            case XSprite.FLAG_SLOPE_45DEG:
                            case XSprite.FLAG_SLOPE_10_SHORT:
                            case XSprite.FLAG_SLOPE_10_LONG:
                            case XSprite.FLAG_SLOPE_30DEG:
                                return true;
                            case XSprite.FLAG_BACK_ZELDA:
                            case XSprite.FLAG_BACK_ZELDA_SMALL:
                                return true;
                            case XSprite.FLAG_BACK_BASE:
                            case XSprite.FLAG_BACK_BASE_FULL:
                            case XSprite.FLAG_BACK_BASE_BUSH:
                            case XSprite.FLAG_DANGEROUS_GAP:
                                return true;
                            default:
                                break;
                        }

                        break;
                    }

                case XTexture.TYPE_MOVING:
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// True for map cells flagged back-zelda, for any moving texture, and for textures named by
        /// the SMASHABLES or WEAPONS constants.
        /// </summary>
        private bool GetMapNoDraw(XTexture texture, WorldMapSeg seg, int layer)
        {
            switch (texture.type)
            {
                case XTexture.TYPE_MAP:
                    {
                        int flag = texture.cell[seg.idx].flags;
                        if (flag == XSprite.FLAG_BACK_ZELDA || flag == XSprite.FLAG_BACK_ZELDA_SMALL)
                        {
                            return true;
                        }

                        break;
                    }

                case XTexture.TYPE_MOVING:
                    {
                        return true;
                    }
            }

            if (texture.name == SMASHABLES || texture.name == WEAPONS)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Advances the clock by the frame time and subtracts 62.82 once it passes that value, so
        /// delta stays small.
        /// </summary>
        public void Update()
        {
            delta += Game1.frameTime;

            if (delta > 62.82f)
            {
                delta -= 62.82f;
            }
        }

        public void Write(string path, Dictionary<string, XTexture> textures)
        {
            // Writes the layers in index order; Read must load the same number of layers in the
            // same order.
            BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.OpenOrCreate, FileAccess.Write));
            WriteData(writer, textures);
            writer.Close();
        }
        public void WriteData(BinaryWriter writer, Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < layer.Length; ++i)
            {
                layer[i].Write(writer, textures);
            }
        }

        public void ReadData(BinaryReader reader, Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < layer.Length; ++i)
            {
                layer[i].Read(reader, textures);
            }

            // Depths are not stored in the file, so they are rebuilt from the loaded segments'
            // cell flags.
            RefreshDepths(textures);
        }

        public void Read(string path, Dictionary<string, XTexture> texture)
        {
            BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
            ReadData(reader, texture);
            reader.Close();
        }

        /// <summary>
        /// Appends the same layer data to a caller-owned writer without opening or closing a file.
        /// </summary>
        internal void WriteMaster(BinaryWriter writer, Dictionary<string, XTexture> textures)
        {
            WriteData(writer, textures);
        }

        /// <summary>
        /// Empties the queue by resetting the count; old entries are overwritten by later AddItem
        /// calls.
        /// </summary>
        internal void ClearItems()
        {
            totalObjs = 0;
        }

        /// <summary>
        /// One queued draw: what kind of thing to draw (map segment or character), its index, and
        /// the y value used as the sort key.
        /// </summary>
        public struct DrawableItem
        {
            public const int TYPE_MAP = 0;
            public const int TYPE_CHAR = 1;

            public int type;
            public int idx;
            public float y;

            public void Set(int type, int idx, float y)
            {
                this.type = type;
                this.idx = idx;
                this.y = y;
            }
        }
    }
}
