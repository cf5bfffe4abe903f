/*
 * Defines a dye item that dyes a clothing piece with one channel full and the others low, then
 * re-wears it.
 */
using System;
using CharlieWin.character;
using CharlieWin.player;
using Microsoft.Xna.Framework;
using ClothesEdit.clothes;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class GreenDye: MiscItemDef
    {
        public GreenDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_green_dye,
                CharlieText.item_green_dye_1,
                CharlieText.item_green_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 14.
            Draw(loc, scale, 14);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // The second value is full and the other two are 0.1; the method always returns 1.
            clothes.ApplyDye(0.1f, 1.0f, 0.1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
