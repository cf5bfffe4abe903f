/*
 * Gold barley combines with aged malt (1) into bitter wort (8) and with white malt (5) into rich
 * wort (10). Each result is added to the inventory via CreateLoot and its 1 or 0 is returned,
 * while any other item gives 0.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    public class GoldBarley : MiscItemDef
    {
        public GoldBarley()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_gold_barley, CharlieText.item_barley_1, CharlieText.item_barley_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 1);
        }

        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 1)
            {
                Loot add = new Loot();
                add.miscItem = new MiscItem(8, 0);
                return CreateLoot(add, me, p);
            }
            if (other.def == 5)
            {
                Loot loot2 = new Loot();
                loot2.miscItem = new MiscItem(10, 0);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
