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
    /// <summary>
    /// Defines a dye item that dyes a clothing piece with set values and re-wears it.
    /// </summary>
    public class PurpleDye : MiscItemDef
    {
        public PurpleDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_purple_dye,
                CharlieText.item_purple_dye_1,
                CharlieText.item_purple_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 16.
            Draw(loc, scale, 16);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Values 0.7, 0.1 and 1.0; the method always returns 1.
            clothes.ApplyDye(0.7f, 0.1f, 1.0f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
