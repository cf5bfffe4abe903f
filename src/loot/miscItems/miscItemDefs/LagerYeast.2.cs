/*
 * Defines a brewing-only yeast item that turns one of four other misc items into a crafted beer.
 */
using System;
using CharlieWin.character;
using Ebony;
using Microsoft.Xna.Framework;
using CharlieWin.player.food.food;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class LagerYeast : MiscItemDef
    {
        public LagerYeast()
        {
            combinable = true;
            usable = false;
            // Brewing-only, like the barley, malt and wort items.
            brewOnly = true;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_lager_yeast,
                CharlieText.item_yeast_1,
                CharlieText.item_yeast_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 9.
            Draw(loc, scale, 9);
        }

        /// <summary>
        /// Partner def 3 gives HOP, 9 RED_WHEAT, 8 PILSNER and 10 PALE_ALE; any other def returns 0
        /// and creates nothing. Defs 3, 9 and 10 are the items RedBarley and WhiteMalt produce, so
        /// those grains feed this yeast. Each match returns CreateLoot's result for a Loot holding
        /// only the beer.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 3)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.HOP);
                return CreateLoot(loot, me, p);
            }
            if (other.def == 9)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.RED_WHEAT);
                return CreateLoot(loot, me, p);
            }
            if (other.def == 8)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.PILSNER);
                return CreateLoot(loot, me, p);
            }
            if (other.def == 10)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.PALE_ALE);
                return CreateLoot(loot, me, p);
            }
            return 0;
        }
    }
}
