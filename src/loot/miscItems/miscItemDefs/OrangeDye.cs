namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Orange dye, drawn from sprite 13.
    /// </summary>
    public class OrangeDye : MiscItemDef
    {
        public OrangeDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_orange_dye, CharlieText.item_orange_dye_1, CharlieText.item_orange_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 13);
        }

        /// <summary>
        /// Applies RGB (0.88, 0.46, 0.29) and rewears the garment so it redraws. It always returns
        /// 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0.88f, 0.46f, 0.29f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
