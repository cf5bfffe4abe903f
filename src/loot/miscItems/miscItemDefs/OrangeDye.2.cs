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
    public class OrangeDye: MiscItemDef
    {
        public OrangeDye()
        {
            combinable = true;
            usable = false;
            price = 5;
            SetString(new String[] 
            {
                CharlieText.item_orange_dye,
                CharlieText.item_orange_dye_1,
                CharlieText.item_orange_dye_2
            });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Item sprite index 12.
            Draw(loc, scale, 12);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            // Values 1.0, 0.7 and 0.1; the method always returns 1.
            clothes.ApplyDye(1.0f, 0.7f, 0.1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
