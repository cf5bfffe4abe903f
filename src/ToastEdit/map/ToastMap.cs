/*
 * Holds a pseudo-isometric map made of one ToastLayer plus colour, brite and contrast settings,
 * and draws and serialises it. ReadData loads the layer and settings, then recomputes segment
 * depths, because depth is not stored in the file. Update advances the delta clock, which Draw
 * turns into swaying and spinning rotations for cells with certain flag values. Every method that
 * looks up a segment's texture expects its name to be a key in the dictionary passed in.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using SheetEdit.TextureSheet;
using MapEdit;
using CharlieWin;
using ToastEdit.map;


namespace ToastEdit.map
{
    //toast is the pseudo iso map type
    public class ToastMap
    {

        public const int COL_NONE = 0;
        public const int COL_FULL = 1;

        public const String WEAPONS = "weapons";
        public const String SMASHABLES = "smashables";

        public ToastLayer layer;
        /// <summary>
        /// Animation clock in the units of Game1.frameTime; Update keeps it near or below 62.82,
        /// and Draw uses it as a phase.
        /// </summary>
        public float delta;
        public float tR, tG, tB;
        public float bR, bG, bB;
        public float contrast;
        public float brite;


        public int level;

        public ToastMap()
        {
            layer = new ToastLayer();
            layer.depth = 0;
        }
        /// <summary>
        /// Each pass restarts from layer.depth and reads only texture flags, so all three passes
        /// assign the same depths.
        /// </summary>
        public void RefreshDepths(Dictionary<string, XTexture> textures)
        {
            for (int i = 0; i < 3; i++)
            {
                layer.RefreshDepths(textures);
            }
        }

        public void Draw(Dictionary<string, XTexture> textures, bool bannerOnly)
        {
            // noSkin is never set to false here, so segments from the "entities" texture are
            // always skipped.
            bool noSkin = true;
            ToastLayer l = layer;
            Color color = new Color(1, 1, 1, 1);
            for (int i = 0; i < l.seg.Length; i++)
            {
                ToastSeg s = l.seg[i];
                if (s == null)
                    continue;

                XSprite spTemp = textures[s.texture].cell[s.idx];

                Vector2 sclVector = s.scaling;
                color = new Color(1f, 1f, 1f, 1f);
                Vector2 offset = ScrollManager.GetScreenLoc(s.loc, s.depth);
                float rotTemp = s.rotation;


                if ((s.texture == "entities") && (noSkin == true))
                    continue;

                // With bannerOnly, only cells whose flags are 0 are drawn.
                bool doDraw = true;
                if (bannerOnly && spTemp.flags != 0)
                    doDraw = false;
                float brt = 1f;
                // Flag values 28 to 33 add motion to the rotation. Most sway by cos(delta + loc.Y
                // / 10) times an amplitude in radians (0.10, 0.05 or 0.01); 29 shifts that phase
                // by 0.5, and 30 spins steadily by delta / 10. A flipped segment turns the other
                // way. brt stays 1, so color remains opaque white.
                switch (spTemp.flags)
                {
                    case 28:
                        rotTemp += (float)Math.Cos(delta + s.loc.Y / 10) * (s.flip == 0 ? 0.10f : -0.10f);
                        color = new Color(brt, brt, brt, 1);
                        break;
                    case 32:
                        rotTemp += (float)Math.Cos(delta + s.loc.Y / 10) * (s.flip == 0 ? 0.05f : -0.05f);
                        color = new Color(brt, brt, brt, 1);
                        break;
                    case 29:
                        rotTemp += (float)Math.Cos(delta + 0.5f + s.loc.Y / 10) * (s.flip == 0 ? 0.10f : -0.10f);
                        color = new Color(brt, brt, brt, 1);
                        break;
                    case 31:
                        rotTemp += (float)Math.Cos(delta + s.loc.Y / 10) * (s.flip == 0 ? 0.10f : -0.10f);
                        color = new Color(brt, brt, brt, 1);
                        break;
                    case 30:
                        rotTemp += (float)(delta / 10) * (s.flip == 0 ? 1 : -1);
                        color = new Color(brt, brt, brt, 1);
                        break;
                    case 33:
                        rotTemp += (float)Math.Cos(delta + s.loc.Y / 10) * (s.flip == 0 ? 0.01f : -0.01f);
                        color = new Color(brt, brt, brt, 1);
                        break;
                    default:
                        break;
                }
                // The origin is in sheet coordinates, so it is made relative to the source
                // rectangle and mirrored across its width when flipped. With srcRect.X 100, width
                // 40 and origin.X 110, orgTemp.X is 10, or 30 when flipped.
                Vector2 orgTemp = spTemp.origin - new Vector2(spTemp.srcRect.X, spTemp.srcRect.Y);
                if (s.flip == 1)
                {
                    orgTemp.X = spTemp.srcRect.Width - orgTemp.X;
                }
                // Both the screen position and the size factor come from ScrollManager using the
                // segment's depth, so depths set by RefreshDepths affect where and how large it
                // appears.
                if (doDraw)
                    SpriteTools.sprite.Draw(textures[s.texture].GetTexture(),
                        offset, spTemp.srcRect,
                        color, rotTemp, orgTemp, sclVector * ScrollManager.GetSize(s.depth),
                        s.flip != 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
            }

        }

        /// <summary>
        /// For texture type 2, returns true when the cell's flags are 1 to 16, 19 or 23 to 27; any
        /// type 3 texture gives true, and everything else gives false. The layer argument is not
        /// read.
        /// </summary>
        private bool GetNoDraw(XTexture texture, ToastSeg seg, int layer)
        {
            switch (texture.type)
            {
                case 2:

                    switch (texture.cell[seg.idx].flags)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 23:
                        case 25:
                        case 26:
                        case 27:
                            return true;

                        case 13:
                        case 24:
                            return true;

                        case 14:
                        case 15:
                        case 16:
                        case 19:
                            return true;
                    }
                    break;

                case 3:
                    return true;

            }

            return false;
        }

        /// <summary>
        /// Returns true for type 2 cells flagged 13 or 24, for any type 3 texture, and for any
        /// texture named by SMASHABLES or WEAPONS; otherwise false.
        /// </summary>
        private bool GetMapNoDraw(XTexture texture, ToastSeg seg, int layer)
        {
            switch (texture.type)
            {
                case 2:
                    int flag = texture.cell[seg.idx].flags;
                    if (flag == 13 || flag == 24)
                    {
                        return true;
                    }
                    break;

                case 3:
                    return true;
            }
            if (texture.name == SMASHABLES ||
                texture.name == WEAPONS)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subtracting 62.82 rather than resetting to zero keeps the overshoot: with delta 62.81
        /// and frameTime 0.02 the next value is 0.01.
        /// </summary>
        public void Update()
        {
            delta += Game1.frameTime;
            if (delta > 62.82f)
            {
                delta -= 62.82f;
            }
        }

        /// <summary>
        /// OpenOrCreate does not truncate, so when the existing file is longer than the new data,
        /// its trailing bytes remain after it.
        /// </summary>
        public void Write(String path, Dictionary<String, XTexture> textures)
        {
            BinaryWriter writer = new BinaryWriter(File.Open(path,
                    FileMode.OpenOrCreate, FileAccess.Write));
            WriteData(writer, textures);
            writer.Close();
        }

        /// <summary>
        /// Format: the layer's 256 slots, then tR, tG, tB, bR, bG, bB, brite and contrast as
        /// floats; ReadData reads them in the same order.
        /// </summary>
        public void WriteData(BinaryWriter writer, Dictionary<string, XTexture> textures)
        {
            layer.Write(writer, textures);
            writer.Write(this.tR);
            writer.Write(this.tG);
            writer.Write(this.tB);
            writer.Write(this.bR);
            writer.Write(this.bG);
            writer.Write(this.bB);
            writer.Write(this.brite);
            writer.Write(this.contrast);
        }

        public void ReadData(BinaryReader reader, Dictionary<string, XTexture> textures)
        {
            layer.Read(reader, textures);
            this.tR = reader.ReadSingle();
            this.tG = reader.ReadSingle();
            this.tB = reader.ReadSingle();
            this.bR = reader.ReadSingle();
            this.bG = reader.ReadSingle();
            this.bB = reader.ReadSingle();
            this.brite = reader.ReadSingle();
            this.contrast = reader.ReadSingle();
            // Depth is not part of the file, so it is rebuilt from texture flags after loading.
            RefreshDepths(textures);
        }

        public void Read(String path, Dictionary<String, XTexture> texture)
        {
            BinaryReader reader = new BinaryReader(File.Open(
                path, FileMode.Open, FileAccess.Read));
            ReadData(reader, texture);
            reader.Close();
        }


        /// <summary>
        /// Draws the segment in slot idx alone, tinted grey by brite, without the flip or the
        /// flag-driven motion that Draw applies; the slot must hold a segment.
        /// </summary>
        internal void DrawSeg(Dictionary<string, XTexture> textures, int idx, float brite)
        {
            ToastLayer l = layer;
            ToastSeg s = l.seg[idx];

            float scl = 1;
            XTexture t = textures[s.texture];
            XSprite sp = t.cell[s.idx];
            SpriteTools.sprite.Draw(t.GetTexture(),
                    ScrollManager.GetScreenLoc(s.loc, s.depth), sp.srcRect,
                    new Color(brite, brite, brite, 1),
                    s.rotation, sp.origin - new Vector2(sp.srcRect.X, sp.srcRect.Y),
                    s.scaling * ScrollManager.GetSize(s.depth) * scl, SpriteEffects.None, 1);

        }

        /// <summary>
        /// Writes the same bytes as WriteData into a stream the caller owns and closes.
        /// </summary>
        internal void WriteMaster(BinaryWriter writer, Dictionary<string, XTexture> textures)
        {
            WriteData(writer, textures);
        }
    }
}
