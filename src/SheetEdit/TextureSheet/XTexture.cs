using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin;

namespace SheetEdit.TextureSheet
{
    /// <summary>
    /// One texture sheet: its cells, read from one record of gfx/master.zcm, and the texture
    /// "gfx/" + name, loaded and unloaded through the sheet's own ContentManager.
    /// </summary>
    public class XTexture
    {
        /// <summary>
        /// Level art with marker flags (collision, lights, layer bumps), hidden in play.
        /// </summary>
        public const int TYPE_MAP = 2;
        /// <summary>
        /// Actor placement cells named after monster defs, never drawn from the sheet.
        /// </summary>
        public const int TYPE_MOVING = 3;

        public string name;
        public int type;
        public XSprite[] cell;
        public bool neverUnload;
        /// <summary>
        /// Marks the shared "sprites" sheet (set by DrawMgr).
        /// </summary>
        public bool isSpritesTexture;

        ContentManager content;
        Texture2D texture;

        /// <summary>
        /// Reads one record: String name, Int32 type, Int32 cell count, then per cell a Boolean
        /// and, if true, Int32 srcRect X, Y, Width, Height, Single origin X, Y, String name, Int32
        /// flags, Int32 char_ref, Single cVec X, Y, Z. Write mirrors it.
        /// </summary>
        public XTexture(BinaryReader reader, ContentManager content)
        {
            this.content = content;
            name = reader.ReadString();
            type = reader.ReadInt32();
            cell = new XSprite[reader.ReadInt32()];
            for (int i = 0; i < cell.Length; i++)
            {
                if (!reader.ReadBoolean()) continue;
                XSprite c = new XSprite();
                c.srcRect = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                c.origin = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                c.name = reader.ReadString();
                c.flags = reader.ReadInt32();
                c.char_ref = reader.ReadInt32();
                c.cVec = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                cell[i] = c;
            }
        }

        /// <summary>
        /// The "chars" sheet: one cell per monster def, named after it, all on the given texture.
        /// </summary>
        public XTexture(Texture2D texture, string[] defs)
        {
            this.texture = texture;
            name = "chars";
            type = TYPE_MOVING;
            neverUnload = true;
            cell = new XSprite[defs.Length];
            for (int i = 0; i < cell.Length; i++)
            {
                cell[i] = new XSprite();
                cell[i].srcRect = texture.Bounds;
                cell[i].name = defs[i];
            }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(type);
            writer.Write(cell.Length);
            for (int i = 0; i < cell.Length; i++)
            {
                XSprite c = cell[i];
                writer.Write(c != null);
                if (c == null) continue;
                writer.Write(c.srcRect.X);
                writer.Write(c.srcRect.Y);
                writer.Write(c.srcRect.Width);
                writer.Write(c.srcRect.Height);
                writer.Write(c.origin.X);
                writer.Write(c.origin.Y);
                writer.Write(c.name == null ? "" : c.name);
                writer.Write(c.flags);
                writer.Write(c.char_ref);
                writer.Write(c.cVec.X);
                writer.Write(c.cVec.Y);
                writer.Write(c.cVec.Z);
            }
        }

        /// <summary>
        /// Loads the texture if it is not in memory; neverUnload keeps it there for good.
        /// </summary>
        public void LoadContent(bool neverUnload = false)
        {
            if (neverUnload) this.neverUnload = true;
            if (texture == null) texture = content.Load<Texture2D>("gfx/" + name);
        }

        public void UnloadTexture()
        {
            texture = null;
            content.Unload();
        }

        public bool IsContentLoaded()
        {
            return texture != null;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }

        public Rectangle GetSpriteRect(int idx)
        {
            return cell[idx].srcRect;
        }

        /// <summary>
        /// The origin in sheet space; subtract the rect's corner for SpriteBatch.
        /// </summary>
        public Vector2 GetSpriteOrigin(int idx)
        {
            return cell[idx].origin;
        }

        /// <summary>
        /// Draws cell idx centred on its origin at loc, in the batch already begun.
        /// </summary>
        public void Draw(Vector2 loc, int idx, Vector2 scale, float rotation, float r = 1f, float g = 1f, float b = 1f, float a = 1f)
        {
            XSprite c = cell[idx];
            SpriteTools.sprite.Draw(texture, loc, c.srcRect, new Color(r, g, b, a), rotation,
                c.origin - new Vector2(c.srcRect.X, c.srcRect.Y), scale, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// As Draw, mirrored left to right about the origin.
        /// </summary>
        public void DrawFlipped(Vector2 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a)
        {
            XSprite c = cell[idx];
            Vector2 origin = c.origin - new Vector2(c.srcRect.X, c.srcRect.Y);
            origin.X = c.srcRect.Width - origin.X;
            SpriteTools.sprite.Draw(texture, loc, c.srcRect, new Color(r, g, b, a), rotation,
                origin, scale, SpriteEffects.FlipHorizontally, 1f);
        }
    }
}
