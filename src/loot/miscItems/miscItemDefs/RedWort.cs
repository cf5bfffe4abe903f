/*
 * Red wort is the last step before beer. Its Combine, documented below, turns it and a yeast into
 * a beer built by Game1.food.GetBeerCraft using the BEER_ ids. The beer goes into the inventory
 * through CreateLoot, whose result is returned, and other partners give 0.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Red wort, drawn from sprite 2.
    /// </summary>
    public class RedWort : MiscItemDef
    {
        public RedWort()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_red_wort, CharlieText.item_wort });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 2);
        }

        /// <summary>
        /// With ale yeast (4) it gives red ale (4), and with lager yeast (7) it gives red lager (0).
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 4)
            {
                Loot add = new Loot();
                // 4 is BEER_RED_ALE.
                add.food = Game1.food.GetBeerCraft(4);
                return CreateLoot(add, me, p);
            }
            if (other.def == 7)
            {
                Loot loot2 = new Loot();
                // 0 is BEER_RED_LAGER.
                loot2.food = Game1.food.GetBeerCraft(0);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
