/*
 * Defines a brewing-only wort item that turns into beer when combined with item def 4 or 7.
 */
using System;
using CharlieWin.character;
using Ebony;
using Microsoft.Xna.Framework;
using CharlieWin.player.food.food;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class RedWort : MiscItemDef
    {
        public RedWort()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5;
            // Only two strings; the second, item_wort, is shared with the other worts.
            SetString(new String[] 
            {
                CharlieText.item_red_wort,
                CharlieText.item_wort
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 2.
            Draw(loc, scale, 2);
        }

        /// <summary>
        /// Def 4 gives AMBER and def 7 gives HOP; other defs return 0. The same partners on
        /// RichWort give SMASH_ALE and PALE_ALE, so the wort chosen decides the beer.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 4)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.AMBER);
                return CreateLoot(loot, me, p);
                
            }
            if (other.def == 7)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.HOP);
                return CreateLoot(loot, me, p);

            }
            return 0;
        }
    }
}
