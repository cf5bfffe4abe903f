/*
 * Ends the current sprite batch and reopens it with a tint effect whose r, g and b parameters
 * Begin sets. End reopens a plain alpha batch. Both calls assume a batch is already open, and Init
 * must load the effect before Begin is used.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace CharlieWin.draw
{
    class TintDraw
    {
        static Effect tintEffect;

        internal static void Init(ContentManager Content)
        {
            tintEffect = Content.Load<Effect>("fx/tint");
        }

        internal static void Begin( float r, float g, float b )
        {
            SpriteTools.End();
            tintEffect.Parameters["r"].SetValue(r);
            tintEffect.Parameters["g"].SetValue(g);
            tintEffect.Parameters["b"].SetValue(b);
            SpriteTools.BeginAlpha( tintEffect );
        }

        internal static void End()
        {
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }
    }
}
