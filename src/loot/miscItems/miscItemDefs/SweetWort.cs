using System;
using CharlieWin.character;
using Microsoft.Xna.Framework;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class SweetWort : MiscItemDef
    {
        public SweetWort()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_sweet_wort,
                CharlieText.item_wort
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 7);
        }

        /// <summary>
        /// The same partner ids 4 and 7 as the other worts produce sweet ale or sweet lager here.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 4)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft(MiscItemCatalog.BEER_SWEET_ALE);
                return CreateLoot(loot, me, p);
                
            }
            if (other.def == 7)
            {
                Loot loot = new Loot();
                // Def 7 gives sweet lager, which matches LagerYeast with def 9.
                loot.food = Game1.food.GetBeerCraft(MiscItemCatalog.BEER_SWEET_LAGER);
                return CreateLoot(loot, me, p);

            }
            // Other partners cannot be combined with this wort.
            return 0;
        }
    }
}
