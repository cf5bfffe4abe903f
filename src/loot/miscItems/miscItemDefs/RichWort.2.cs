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
    public class RichWort : MiscItemDef
    {
        public RichWort()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5;
            // Only two strings; the second, item_wort, is shared with the other worts.
            SetString(new String[] 
            {
                CharlieText.item_rich_wort,
                CharlieText.item_wort
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 8.
            Draw(loc, scale, 8);
        }

        /// <summary>
        /// Def 4 gives SMASH_ALE and def 7 gives PALE_ALE; other defs return 0. PALE_ALE is also
        /// what LagerYeast gives with item 10, so two recipes reach it.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 4)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.SMASH_ALE);
                return CreateLoot(loot, me, p);

            }
            if (other.def == 7)
            {
                Loot loot = new Loot();
                loot.food = Game1.food.GetBeerCraft((int)BeerType.PALE_ALE);
                return CreateLoot(loot, me, p);

            }

            return 0;
        }
    }
}
