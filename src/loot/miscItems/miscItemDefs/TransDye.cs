namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Trans dye, drawn from sprite 18.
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
            Draw(loc, scale, 18);
        }

        /// <summary>
        /// Applies no colour: it swaps the stats with the worn item through TrySwap, and returns 0
        /// when the swap fails.
        /// </summary>
        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            if (InvFunc.TrySwap(me, p, clothes, clothesIdx))
            {
                return 1;
            }
            return 0;
        }
    }
}
