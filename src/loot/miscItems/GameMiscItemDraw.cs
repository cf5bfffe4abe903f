/*
 * Draws a misc item by passing it to the catalog definition at its def index, which decides how it
 * appears.
 */
namespace CharlieWin.loot.miscItems {
    using Microsoft.Xna.Framework;

    public class GameMiscItemDraw
    {
        public static void Draw(Vector2 loc, float scale, MiscItem miscItem)
        {
            MiscItemCatalog.itemDef[miscItem.def].DrawItem(loc, scale, miscItem);
        }
    }
}
