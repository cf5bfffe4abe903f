/*
 * Black dye recolours a garment. Combine applies RGB (0, 0, 0) for player p, then rewears the
 * garment at clothesIdx on me so the new colour shows, and returns 1 on every call.
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.player;
    using ClothesEdit.clothes;
    using Microsoft.Xna.Framework;

    public class BlackDye : MiscItemDef
    {
        public BlackDye()
        {
            combinable = true;
            usable = false;
            price = 5f;
            SetString(new string[] { CharlieText.item_black_dye, CharlieText.item_black_dye_1, CharlieText.item_black_dye_2 });
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            // Sprite 0x11 is 17.
            Draw(loc, scale, 0x11);
        }

        public override int Combine(Character me, Player p, MiscItem item, Clothes clothes, int clothesIdx)
        {
            clothes.ApplyDye(0f, 0f, 0f, p);
            InvFunc.RewearClothes(me, clothes, clothesIdx);
            return 1;
        }
    }
}
