/*
 * White malt is a brewing malt. Its Combine, documented below, makes a wort from a barley, adds it
 * through CreateLoot, and returns CreateLoot's 1 or 0; other partners give 0. It is flagged
 * brewOnly, is not usable, and is priced at 5.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Brewing malt, drawn from sprite 4.
    /// </summary>
    public class WhiteMalt : MiscItemDef
    {
        public WhiteMalt()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_white_malt, CharlieText.item_malt_1, CharlieText.item_malt_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 4);
        }

        /// <summary>
        /// White malt with gold barley (2) gives rich wort (10), and with red barley (6) it gives
        /// sweet wort (9).
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 2)
            {
                Loot add = new Loot();
                // 10 is MISC_ITEM_RICH_WORT, the same result GoldBarley gives for this pairing, so
                // the order of combining does not matter.
                add.miscItem = new MiscItem(10, 0);
                return CreateLoot(add, me, p);
            }
            if (other.def == 6)
            {
                Loot loot2 = new Loot();
                loot2.miscItem = new MiscItem(9, 0);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
