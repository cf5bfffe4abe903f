/*
 * Purple dye recolours clothing through the clothes overload of Combine, which is described below.
 * Combining it with another misc item keeps the base result of 0. It is not usable and, unlike the
 * brewing items, not brewOnly.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    public class PurpleDye : MiscItemDef
    {
        public PurpleDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_purple_dye, CharlieText.item_purple_dye_1, CharlieText.item_purple_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Sprite 0x10 is 16.
            Draw(loc, scale, 0x10);
        }

        /// <summary>
        /// Applies RGB (0.7, 0.1, 1) and rewears the garment so it redraws. It always returns
        /// 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0.7f, 0.1f, 1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
