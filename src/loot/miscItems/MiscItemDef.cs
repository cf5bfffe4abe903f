/*
 * Base for every misc item definition. Subclasses set the flags, price and text in their
 * constructor and override only the hooks they need. Both Combine overloads and Use return 0 by
 * default, and DrawItem, Write, Read and Copy do nothing, so a definition responds only to the
 * actions it overrides. Brewing definitions put their product into the player's inventory through
 * CreateLoot. The shared Draw helper enlarges icons by 1.5.
 */
namespace CharlieWin.loot.miscItems {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;
    using System.IO;
    using System.Text;

    public class MiscItemDef
    {
        /// <summary>
        /// Use reports 1 (DESTROY) or 0 (NONE), and Combine reports the matching pair, 1 (COMBINE)
        /// or 0 (FAIL).
        /// </summary>
        public const int USE_RESULT_NONE = 0;
        public const int USE_RESULT_DESTROY = 1;
        public const int COMBINE_RESULT_FAIL = 0;
        public const int COMBINE_RESULT_COMBINE = 1;
        private const string MISC_ITEMS = "miscitems";
        public StringBuilder[] strs;
        public bool usable;
        public bool combinable;
        public bool brewOnly;
        public float price;

        public virtual int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            return 0;
        }

        public virtual int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            return 0;
        }

        /// <summary>
        /// Adds add to p's inventory, then passes the result of AddLoot to JumpToAdd along with me.
        /// Returns 1 only when JumpToAdd reports true, otherwise 0.
        /// </summary>
        public int CreateLoot(Loot add, Character me, Player p)
        {
            if (p.inv.JumpToAdd(p.inv.AddLoot(add, true), me))
            {
                return 1;
            }
            return 0;
        }

        public void Draw(Vector2 loc, float scale, int idx)
        {
            // The icon is drawn at 1.5 times scale on both axes; for example, scale 2 draws at 3.
            // idx is a sprite index in the misc items sheet, not the def id.
            Game1.textures["miscitems"].Draw(loc, idx, new Vector2(1f, 1f) * scale * 1.5f, 0f, 1f, 1f, 1f, 1f);
        }

        public virtual void DrawItem(Vector2 loc, float scale, MiscItem miscItem = null)
        {
        }

        internal virtual void Write(BinaryWriter writer, MiscItem miscItem)
        {
        }

        internal virtual void Read(BinaryReader reader, MiscItem miscItem)
        {
        }

        internal virtual void Copy(MiscItem dest, MiscItem src)
        {
        }

        public virtual int Use(Character me, Player p, MiscItem miscItem)
        {
            return 0;
        }

        /// <summary>
        /// Replaces strs with a StringBuilder copy of each string, in the same order.
        /// </summary>
        public void SetString(string[] str)
        {
            strs = new StringBuilder[str.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                strs[i] = new StringBuilder(str[i]);
            }
        }
    }
}
