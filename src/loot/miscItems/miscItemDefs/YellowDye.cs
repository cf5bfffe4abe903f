namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Yellow dye, drawn from sprite 13.
    /// </summary>
    public class YellowDye : MiscItemDef
    {
        public YellowDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_yellow_dye, CharlieText.item_yellow_dye_1, CharlieText.item_yellow_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 13);
        }

        /// <summary>
        /// Applies RGB (1, 1, 0.1) and rewears the garment so it redraws. It always returns 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(1f, 1f, 0.1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
