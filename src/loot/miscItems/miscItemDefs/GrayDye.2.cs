/*
 * Defines a dye item that sets a clothing piece's dye to 0.5 on all three channels and re-wears
 * it.
 */
using System;
using CharlieWin.character;
using CharlieWin.player;
using Ebony;
using Microsoft.Xna.Framework;
using CharlieWin.sound;
using ClothesEdit.clothes;
using CharlieWin.steam;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    public class GrayDye: MiscItemDef
    {
        public GrayDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_gray_dye,
                CharlieText.item_gray_dye_1,
                CharlieText.item_gray_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 20.
            Draw(loc, scale, 20);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Equal values on all three channels; the method returns 1 every time, after
            // re-wearing the piece at clothesIdx.
            clothes.ApplyDye(0.5f, 0.5f, 0.5f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
