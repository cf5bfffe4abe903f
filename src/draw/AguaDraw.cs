/*
 * Wraps a shader-driven sprite pass: Init loads the effect, Update accumulates a time value each
 * frame, and Begin hands that value to the shader and opens the batch that End closes.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.draw
{
    public class AguaDraw
    {
        private static Effect aguaEffect;
        private static float delta;

        internal static void Init(ContentManager Content)
        {
            aguaEffect = Content.Load<Effect>("fx/agua");
        }

        internal static void Update()
        {
            // The random factor makes each frame's step vary.
            delta += Game1.frameTime * Rand.GetRandomFloat(1f, 5f);
        }

        internal static void Begin()
        {
            aguaEffect.Parameters["delta"].SetValue(delta);

            SpriteTools.BeginAlpha(aguaEffect);
          
        }

        internal static void End()
        {
            SpriteTools.End();
        }
    }
}
