namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Trans dye, drawn from sprite 0x13.
    /// </summary>
    public class TransDye : MiscItemDef
    {
        public TransDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_trans_dye, CharlieText.item_trans_dye_1, CharlieText.item_trans_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 0x13);
        }

        /// <summary>
        /// Applies RGB (0.356, 0.807, 0.98) and rewears the garment. It always returns 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0.356f, 0.807f, 0.98f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
