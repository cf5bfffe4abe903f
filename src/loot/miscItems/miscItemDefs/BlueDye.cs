/*
 * Blue dye applies RGB (0.1, 0.2, 1) to a garment for player p, then rewears it at clothesIdx on
 * me so the new colour shows; its Combine returns 1 on every call. Combining it with another misc
 * item keeps the base result of 0.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    public class BlueDye : MiscItemDef
    {
        public BlueDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_blue_dye, CharlieText.item_blue_dye_1, CharlieText.item_blue_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            Draw(loc, scale, 15);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0.1f, 0.2f, 1f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
