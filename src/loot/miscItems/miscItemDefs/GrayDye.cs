namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Gray dye, drawn from sprite 0x15.
    /// </summary>
    public class GrayDye : MiscItemDef
    {
        public GrayDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_grey_dye, CharlieText.item_grey_dye_1, CharlieText.item_grey_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 0x15);
        }

        /// <summary>
        /// Applies an even mid-dark gray of 0.25 on each channel and rewears the garment. It always
        /// returns 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0.25f, 0.25f, 0.25f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
