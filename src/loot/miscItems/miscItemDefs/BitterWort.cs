/*
 * Bitter wort is the step between grain and beer. Combined with ale yeast (4) it gives bitter ale
 * (beer 5), and with lager yeast (7) it gives bitter lager (beer 1). The beer is built by
 * GetBeerCraft and stored via CreateLoot, whose result is returned; other items give 0.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    public class BitterWort : MiscItemDef
    {
        public BitterWort()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            // Passes only two text entries, while the malt and yeast definitions pass three.
            SetString(new string[] { CharlieText.item_bitter_wort, CharlieText.item_wort });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 6);
        }

        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 4)
            {
                Loot add = new Loot();
                add.food = Game1.food.GetBeerCraft(5);
                return CreateLoot(add, me, p);
            }
            if (other.def == 7)
            {
                Loot loot2 = new Loot();
                loot2.food = Game1.food.GetBeerCraft(1);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
