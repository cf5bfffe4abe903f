/*
 * Aged malt is a brewing ingredient: combined with gold barley (2) it yields bitter wort (8), and
 * with red barley (6) it yields red wort (3). The result goes into the player's inventory through
 * CreateLoot, whose 1 or 0 is returned. Any other item returns 0 without creating loot.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    public class AgedMalt : MiscItemDef
    {
        public AgedMalt()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_aged_malt, CharlieText.item_malt_1, CharlieText.item_malt_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 0);
        }

        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 2)
            {
                Loot add = new Loot();
                add.miscItem = new MiscItem(8, 0);
                return CreateLoot(add, me, p);
            }
            if (other.def == 6)
            {
                Loot loot2 = new Loot();
                loot2.miscItem = new MiscItem(3, 0);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
