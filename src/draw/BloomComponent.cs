/*
 * Draw builds each frame in three render-target passes. First it copies the source into a
 * quarter-size target and subtracts the threshold there. Next it shrinks that result into an
 * eighth-size target. Last it redraws the source and adds the small target on top. The two work
 * targets are made on the first Draw and reused after that. Dispose frees them along with the
 * white pixel and the sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.draw
{
    /// <summary>
    /// Bloom without shaders: the bright part of the frame (each channel less a threshold) is
    /// taken at a quarter size, halved again to soften it, and added back over the frame,
    /// stretched with linear filtering.
    /// </summary>
    public class BloomComponent
    {
        const float THRESHOLD = 0.25f;

        GraphicsDevice device;
        SpriteBatch spriteBatch;
        Texture2D white;
        RenderTarget2D extractTarg;
        RenderTarget2D blurTarg;

        /// <summary>
        /// ReverseSubtract with both colour factors One gives destination minus source, so drawing
        /// the tinted white pixel lowers each channel by THRESHOLD while alpha keeps the
        /// destination: a channel of 0.75 ends at 0.5, and one of 0.2 clamps to 0.
        /// </summary>
        static BlendState subtract = new BlendState
        {
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One
        };

        public BloomComponent(GraphicsDevice device, ContentManager content)
        {
            this.device = device;
            spriteBatch = new SpriteBatch(device);
            white = new Texture2D(device, 1, 1);
            white.SetData(new Color[] { Color.White });
        }

        /// <summary>
        /// Draws sourceTarg with its bloom into goalTarg, which is left as the render target.
        /// </summary>
        public void Draw(RenderTarget2D goalTarg, RenderTarget2D sourceTarg)
        {
            // Both sizes come from the first sourceTarg passed, by integer division: a 1280x720
            // source gives 320x180 and 160x90.
            if (extractTarg == null)
            {
                extractTarg = new RenderTarget2D(device, sourceTarg.Width / 4, sourceTarg.Height / 4);
                blurTarg = new RenderTarget2D(device, sourceTarg.Width / 8, sourceTarg.Height / 8);
            }
            Rectangle small = new Rectangle(0, 0, extractTarg.Width, extractTarg.Height);

            device.SetRenderTarget(extractTarg);
            // Opaque overwrites whatever the target still held from the last frame before the
            // threshold is taken away.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, null, null);
            spriteBatch.Draw(sourceTarg, small, Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, subtract);
            spriteBatch.Draw(white, small, new Color(THRESHOLD, THRESHOLD, THRESHOLD, 1f));
            spriteBatch.End();

            device.SetRenderTarget(blurTarg);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, null, null);
            spriteBatch.Draw(extractTarg, new Rectangle(0, 0, blurTarg.Width, blurTarg.Height), Color.White);
            spriteBatch.End();

            device.SetRenderTarget(goalTarg);
            Rectangle full = new Rectangle(0, 0, goalTarg.Width, goalTarg.Height);
            // The sharp source goes down first with Opaque, then the glow is added over it; in the
            // other order the opaque pass would cover the glow.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            spriteBatch.Draw(sourceTarg, full, Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, null, null);
            spriteBatch.Draw(blurTarg, full, Color.White);
            spriteBatch.End();
        }

        public void Dispose()
        {
            // Both targets are made together in Draw, so one check covers them; before any Draw
            // there is nothing of theirs to free.
            if (extractTarg != null)
            {
                extractTarg.Dispose();
                blurTarg.Dispose();
            }
            white.Dispose();
            spriteBatch.Dispose();
        }
    }
}
