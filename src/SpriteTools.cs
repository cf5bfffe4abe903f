using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin
{
    /// <summary>
    /// The one shared SpriteBatch and the blend modes it is begun with. Tints are passed as plain
    /// (non-premultiplied) colours, so the alpha batch blends non-premultiplied; BeginPMAlpha is
    /// for art that is already premultiplied. Every Begin must be closed by End.
    /// </summary>
    public class SpriteTools
    {
        public static SpriteBatch sprite;

        /// <summary>
        /// Takes away source times its alpha from what is already drawn.
        /// </summary>
        static BlendState subtractive = new BlendState
        {
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaSourceBlend = Blend.SourceAlpha,
            AlphaDestinationBlend = Blend.One
        };

        public static void Init(GraphicsDevice device)
        {
            sprite = new SpriteBatch(device);
        }

        public static void BeginAlpha(Effect effect = null)
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, effect);
        }

        public static void BeginPMAlpha(Effect effect = null)
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
        }

        public static void BeginAdditive(Effect effect = null)
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, effect);
        }

        public static void BeginSubtractive(Effect effect = null)
        {
            sprite.Begin(SpriteSortMode.Deferred, subtractive, null, null, null, effect);
        }

        public static void BeginOpaque(Effect effect = null)
        {
            sprite.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
        }

        public static void End()
        {
            sprite.End();
        }
    }
}
