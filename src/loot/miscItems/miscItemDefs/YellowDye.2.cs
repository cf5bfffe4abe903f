/*
 * Defines a dye item that dyes a clothing piece with set values and re-wears it.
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
    public class YellowDye: MiscItemDef
    {
        public YellowDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_yellow_dye,
                CharlieText.item_yellow_dye_1,
                CharlieText.item_yellow_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 13.
            Draw(loc, scale, 13);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Values 1.0, 1.0 and 0.1; the method always returns 1.
            clothes.ApplyDye(1.0f, 1.0f, 0.1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
