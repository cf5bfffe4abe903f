/*
 * Red barley is a brewing grain. Its item-with-item Combine makes a wort, adds it to the player's
 * inventory through CreateLoot, and returns what CreateLoot reports: 1 on success, otherwise 0.
 * Any partner other than the two malts gives 0 and creates nothing.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Brewing grain, drawn from sprite 5.
    /// </summary>
    public class RedBarley : MiscItemDef
    {
        public RedBarley()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_red_barley, CharlieText.item_barley_1, CharlieText.item_barley_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 5);
        }

        /// <summary>
        /// Red barley with aged malt (1) gives red wort (3), and with white malt (5) it gives
        /// sweet wort (9).
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 1)
            {
                Loot add = new Loot();
                // 3 is MISC_ITEM_RED_WORT, the same result AgedMalt gives for this pairing, so the
                // order of combining does not matter.
                add.miscItem = new MiscItem(3, 0);
                return CreateLoot(add, me, p);
            }
            if (other.def == 5)
            {
                Loot loot2 = new Loot();
                loot2.miscItem = new MiscItem(9, 0);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
