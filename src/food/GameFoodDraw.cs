/*
 * Draws one food item's sprite from the "food" texture sheet, using the food's image index to pick
 * its source rectangle and origin, at the given position, scale and alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using SheetEdit.TextureSheet;

using FoodEdit.food;

namespace CharlieWin.food
{
    public class GameFoodDraw
    {
        private const string FOOD = "food";

        public static void DrawFood(Vector2 loc, float scale, Food food, float alpha)
        {
            XTexture tex = Game1.textures[FOOD];
            Texture2D realTex = tex.GetTexture();
            int image = food.image;

            Rectangle rect = tex.GetSpriteRect(image);
            Vector2 orig = tex.GetSpriteOrigin(image);

            // Subtracting the rectangle's corner makes the origin relative to the source
            // rectangle. Example: origin (130, 70) with a rectangle at (100, 50) gives (30, 20).
            orig.X -= rect.X;
            orig.Y -= rect.Y;

            SpriteTools.sprite.Draw(realTex, loc, rect, new Color(1f, 1f, 1f, alpha), 0.0f, orig, scale, SpriteEffects.None, 1.0f);
        }
    }
}
