namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.loot;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Rich wort, drawn from sprite 12.
    /// </summary>
    public class RichWort : MiscItemDef
    {
        public RichWort()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5f;
            SetString(new string[] { CharlieText.item_rich_wort, CharlieText.item_wort });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 12);
        }

        /// <summary>
        /// With ale yeast (3)… Red wort (3) here yields rich ale (7), and lager yeast (7) yields
        /// rich lager (3).
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 3)
            {
                Loot add = new Loot();
                add.food = Game1.food.GetBeerCraft(7);
                return CreateLoot(add, me, p);
            }
            if (other.def == 7)
            {
                Loot loot2 = new Loot();
                loot2.food = Game1.food.GetBeerCraft(3);
                return CreateLoot(loot2, me, p);
            }
            return 0;
        }
    }
}
