namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Red wort, drawn from sprite 4.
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
            Draw(loc, scale, 4);
        }

        /// <summary>
        /// Red wort checks for def 2 and 6, which are gold and red barley rather than yeast. On a
        /// match it gives beer 0 or 4.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 2)
            {
                Loot add = new Loot();
                add.food = Game1.food.GetBeerCraft(0);
                return CreateLoot(add, me, p);
            }
            if (other.def == 6)
            {
                Loot loot2 = new Loot();
                loot2.food = Game1.food.GetBeerCraft(4);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
