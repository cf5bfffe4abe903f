/*
 * Defines a dye item that sets all three dye values of a clothing piece to full and re-wears it.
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
    public class WhiteDye: MiscItemDef
    {
        public WhiteDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_white_dye,
                CharlieText.item_white_dye_1,
                CharlieText.item_white_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 10.
            Draw(loc, scale, 10);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // 1.0 on every channel; the method always returns 1 after re-wearing the piece at
            // clothesIdx.
            clothes.ApplyDye(1.0f, 1.0f, 1.0f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
