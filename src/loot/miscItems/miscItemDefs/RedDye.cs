using System;
using CharlieWin.character;
using CharlieWin.player;
using Microsoft.Xna.Framework;
using ClothesEdit.clothes;
namespace CharlieWin.loot.miscItems.miscItemDefs

{
    /// <summary>
    /// Defines a dye item that dyes a clothing piece with set values and re-wears it.
    /// </summary>
    public class RedDye : MiscItemDef
    {
        public RedDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_red_dye,
                CharlieText.item_red_dye_1,
                CharlieText.item_red_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 11.
            Draw(loc, scale, 11);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Values 1.0, 0.1 and 0.1; the method always returns 1.
            clothes.ApplyDye(1.0f, 0.1f, 0.1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
