namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Gray dye, drawn from sprite 20.
    /// </summary>
    public class GrayDye : MiscItemDef
    {
        public GrayDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_gray_dye, CharlieText.item_gray_dye_1, CharlieText.item_gray_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 20);
        }

        /// <summary>
        /// Applies an even mid gray of 0.5 on each channel and rewears the garment. It always
        /// returns 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0.5f, 0.5f, 0.5f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
