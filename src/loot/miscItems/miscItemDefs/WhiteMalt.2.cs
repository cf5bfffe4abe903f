/*
 * Defines a brewing-only malt item that combines into intermediate brewing items rather than beer.
 */
using System;
using CharlieWin.character;
using Ebony;
using Microsoft.Xna.Framework;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class WhiteMalt : MiscItemDef
    {
        public WhiteMalt()
        {
            combinable = true;
            usable = false;
            brewOnly = true;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_white_malt,
                CharlieText.item_malt_1,
                CharlieText.item_malt_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 4.
            Draw(loc, scale, 4);
        }

        /// <summary>
        /// Def 6 yields misc item 9 and def 2 yields item 10; LagerYeast turns 9 into RED_WHEAT and
        /// 10 into PALE_ALE. Item 9 is also RedBarley's result with def 5, so two recipes make it.
        /// Other partners return 0.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, MiscItem other)
        {
            if (other.def == 6)
            {
                Loot loot = new Loot();
                loot.miscItem = new MiscItem(9);
                return CreateLoot(loot, me, p);

            }
            if (other.def == 2)
            {
                Loot loot = new Loot();
                loot.miscItem = new MiscItem(10);
                return CreateLoot(loot, me, p);

            }
            return 0;
        }
    }
}
