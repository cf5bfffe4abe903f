/*
 * Keeps one bloom component and a fade value. Init replaces the component, Draw passes the goal
 * and source targets straight to it, and Update moves the fade each frame.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace CharlieWin.draw
{
    public class BloomDraw
    {
        private static RenderTarget2D bloomTarg;
        private static Effect bloomEffect;
        public static bool canDraw;
        private static float alpha;
        private static BloomComponent bloomComponent;

        public static void Init(GraphicsDevice gd, ContentManager Content)
        {
            // Disposing before replacing means a repeated Init releases the earlier component
            // instead of leaving it behind.
            if (bloomComponent != null)
            {
                bloomComponent.Dispose();
            }

            bloomComponent = new BloomComponent(gd, Content);

        }

        public static void Update()
        {
            // Alpha climbs by frame time to a cap of 1, so it is full after one second of
            // accumulated frame time. Clearing either canDraw or FXDraw.bloomEnable drops it to 0
            // at once.
            if (canDraw)
            {
                if (FXDraw.bloomEnable)
                {
                    alpha += Game1.frameTime;
                    if (alpha > 1f)
                    {
                        alpha = 1f;
                    }
                }
                else
                {
                    alpha = 0f;
                }
            }
            else
            {
                alpha = 0f;
            }
        }

        public static void Draw(RenderTarget2D goalTarg,RenderTarget2D sourceTarg)
        {
            bloomComponent.Draw(goalTarg,sourceTarg);
        }
    }
}
