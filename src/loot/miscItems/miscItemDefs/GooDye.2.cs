/*
 * Defines a dye item that, when combined with a clothing piece, gives it a random colour and
 * re-wears it at the same slot index.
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
    public class GooDye: MiscItemDef
    {
        public GooDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_goo_dye,
                CharlieText.item_goo_dye_1,
                CharlieText.item_goo_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 19.
            Draw(loc, scale, 19);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Each of the three ApplyDye values is drawn on its own from 0 to 1, so the result
            // varies per use; the method returns 1 in every case.
            clothes.ApplyDye(Rand.GetRandomFloat(0.0f, 1.0f), Rand.GetRandomFloat(0.0f, 1.0f), Rand.GetRandomFloat(0.0f, 1.0f), p);
            // The dyed piece is worn again at clothesIdx.
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
