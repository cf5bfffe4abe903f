/*
 * White dye applies full white, RGB (1, 1, 1), to a garment for p, then rewears it on me at
 * clothesIdx so the colour shows; Combine returns 1 on every call. It is not usable, and combining
 * it with another misc item keeps the base result of 0.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// White dye, drawn from sprite 10.
    /// </summary>
    public class WhiteDye : MiscItemDef
    {
        public WhiteDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_white_dye, CharlieText.item_white_dye_1, CharlieText.item_white_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 10);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(1f, 1f, 1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
