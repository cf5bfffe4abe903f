/*
 * Defines a brewing-only barley item that combines into intermediate brewing items rather than
 * straight into beer.
 */
using System;
using CharlieWin.character;
using Ebony;
using Microsoft.Xna.Framework;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class RedBarley : MiscItemDef
    {
        public RedBarley()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_red_barley,
                CharlieText.item_barley_1,
                CharlieText.item_barley_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 5.
            Draw(loc, scale, 5);
        }

        /// <summary>
        /// Partner def 1 yields misc item 3 and def 5 yields item 9; LagerYeast then turns 3 into
        /// HOP and 9 into RED_WHEAT. Other partners return 0 and create nothing.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 1)
            {
                Loot loot = new Loot();
                loot.miscItem = new MiscItem(3);
                return CreateLoot(loot, me, p);
                
            }
            if (other.def == 5)
            {
                Loot loot = new Loot();
                loot.miscItem = new MiscItem(9);
                return CreateLoot(loot, me, p);
            }
            return 0;
        }
    }
}
