/*
 * Defines a dye item that, instead of recolouring, passes the clothing piece to InvFunc.TrySwap
 * and reports the outcome.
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
    public class TransDye : MiscItemDef
    {
        public TransDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_trans_dye,
                CharlieText.item_trans_dye_1,
                CharlieText.item_trans_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 18.
            Draw(loc, scale, 18);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Returns 1 when TrySwap succeeds and 0 otherwise; unlike the colour dyes, there is no
            // ApplyDye call and no re-wear here.
            if (InvFunc.TrySwap(me, p, clothes, clothesIdx))
            {
                return 1;
            }
            return 0;
        }
    }
}
