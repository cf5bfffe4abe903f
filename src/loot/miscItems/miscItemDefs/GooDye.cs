namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Goo dye, drawn from sprite 19.
    /// </summary>
    public class GooDye : MiscItemDef
    {
        public GooDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_goo_dye, CharlieText.item_goo_dye_1, CharlieText.item_goo_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 19);
        }

        /// <summary>
        /// Applies a random colour, each channel from 0 to 1, and rewears the garment. It always
        /// returns 1.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(Rand.GetRandomFloat(0.0f, 1.0f), Rand.GetRandomFloat(0.0f, 1.0f), Rand.GetRandomFloat(0.0f, 1.0f), p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
