/*
 * Builds an off-screen colour map from motion directions for a blur pass. Init creates the
 * screen-sized target, loads both effects and allocates a 128-slot blurlet pool, so it must run
 * before anything else. Setup draws into the target each frame. It clears it to a colour whose red
 * and green start at 0.5 and are shifted by bgDirection, queues blurlets from certain live
 * particles, and lets the draw manager render with solidEffect. It then draws every queued blurlet
 * twice, once additive and once subtractive, and empties the pool, so each blurlet lasts a single
 * Setup call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CharlieWin.particles;

namespace CharlieWin.draw
{
    public class MotionBlur
    {
        public static bool active;
        /// <summary>
        /// Sized once in Init from the screen size at that moment.
        /// </summary>
        public static RenderTarget2D blurTarg;
        public static Effect blurEffect;
        public static Effect solidEffect;
        public static BlurLet[] blurLet;
        /// <summary>
        /// Number of pool slots in use; AddBlurlet fills upward from zero and Setup resets it after
        /// drawing.
        /// </summary>
        static int totalBlurlets;

        /// <summary>
        /// X grows on every Setup call by the highway speed; Y is never changed here. TripDraw also
        /// reads this value.
        /// </summary>
        public static Vector2 bgDirection;


        public static void Init(ContentManager Content, GraphicsDevice gd)
        {
            blurTarg = new RenderTarget2D(gd, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y);
            blurEffect = Content.Load<Effect>("fx/motionblur");
            solidEffect = Content.Load<Effect>("fx/solid");
            blurLet = new BlurLet[128];
        }

        /// <summary>
        /// Once all 128 slots are taken, further blurlets for that frame are silently dropped.
        /// </summary>
        public static void AddBlurlet(Vector2 location, Vector2 direction, Vector2 size, float rotation, int shape)
        {
            if (totalBlurlets < blurLet.Length)
            {
                // BlurLet is a struct, but calling Init on the array element changes the stored
                // slot itself rather than a copy.
                blurLet[totalBlurlets].Init(location, direction, size, rotation, shape);
                totalBlurlets++;
            }

        }

        public static void Setup(GraphicsDevice gd)
        {
            gd.SetRenderTarget(blurTarg);
            // With a highway speed of 100, X rises by 0.005 per call, so the clear colour drifts
            // over successive frames.
            bgDirection.X += Game1.map.specialModeMgr.HighwaySpeed() * 0.00005f;
            // XNA clamps float colour components to 0..1, so red stays at full once bgDirection.X
            // reaches 0.5.
            gd.Clear(new Color(0.5f + bgDirection.X, 0.5f + bgDirection.Y, 0f, 1f));
            for (int a = 0; a < Game1.pMan.particle.Length; a++)
            {
                if (!Game1.pMan.particle[a].exists)
                    continue;
                switch (Game1.pMan.particle[a].type)
                {
                    case ParticleCatalog.FIRE_SMASH:
                        // Only while the particle is in the first quarter of its frame range, on
                        // 40% of frames, a 40 by 40 circular blurlet with each direction component
                        // within ±0.05.
                        if (Game1.pMan.particle[a].frame < 0.25f && Rand.CoinToss(0.4f))
                            AddBlurlet(MapEdit.ScrollManager.GetScreenLoc(Game1.pMan.particle[a].loc, 1), Rand.GetRandomVec2(-0.1f, 0.1f, -0.1f, 0.1f) * 0.5f, new Vector2(1f, 1f) * 40f, 0f, 1);
                        break;
                    case ParticleCatalog.FIRE:
                    case ParticleCatalog.GITFLAME:
                        // Same as the smash case but with direction components up to ±0.1.
                        if (Game1.pMan.particle[a].frame < 0.25f && Rand.CoinToss(0.4f))
                            AddBlurlet(MapEdit.ScrollManager.GetScreenLoc(Game1.pMan.particle[a].loc, 1), Rand.GetRandomVec2(-0.1f, 0.1f, -0.1f, 0.1f) * 1f, new Vector2(1f, 1f) * 40f, 0f, 1);
                        break;
                    case ParticleCatalog.VOX:
                    case ParticleCatalog.POISON_VOX:
                        // Any frame qualifies; direction up to ±0.2, and size shrinks as frame
                        // rises, e.g. frame 0.5 gives 50 by 50.
                        if (Rand.CoinToss(0.4f))
                            AddBlurlet(MapEdit.ScrollManager.GetScreenLoc(Game1.pMan.particle[a].loc, 1), Rand.GetRandomVec2(-0.1f, 0.1f, -0.1f, 0.1f) * 2f, new Vector2(1f, 1f) * (1f - Game1.pMan.particle[a].frame) * 100f, 0f, 1);
                        break;
                }
            }
            Game1.drawMgr.DrawMotionBlur(solidEffect);

            // Colours cannot hold negative values, so positive direction components are added in
            // this pass and negative ones are removed in the subtractive pass below.
            SpriteTools.BeginAdditive();
            for (int a = 0; a < totalBlurlets; a++)
            {
                blurLet[a].Draw(true);
            }
            SpriteTools.End();
            SpriteTools.BeginSubtractive();
            for (int a = 0; a < totalBlurlets; a++)
            {
                blurLet[a].Draw(false);
            }
            SpriteTools.End();
            totalBlurlets = 0;
        }

        public struct BlurLet
        {
            public const int SHAPE_FULL = 0;
            public const int SHAPE_CIRCULAR = 1;
            public const int SHAPE_RECTANGULAR = 2;

            public Vector2 location;
            public Vector2 direction;
            public Vector2 size;
            public float rotation;
            public int shape;
            public void Init(Vector2 location, Vector2 direction, Vector2 size, float rotation, int shape)
            {
                this.location = location;
                this.direction = direction;
                this.size = size;
                this.rotation = rotation;
                this.shape = shape;
            }
            /// <summary>
            /// Keeps only the positive components for the additive pass, or the negated-positive
            /// ones for the subtractive pass. For direction (0.05, -0.03), the additive pass adds
            /// red 0.05 and the subtractive pass subtracts green 0.03. A blurlet with both
            /// components at or below zero for the pass draws nothing.
            /// </summary>
            public void Draw(bool additive)
            {

                float xDir = direction.X;
                float yDir = direction.Y;
                if (!additive)
                {
                    xDir = -xDir;
                    yDir = -yDir;
                }
                if (xDir < 0f)
                    xDir = 0f;
                if (yDir < 0f)
                    yDir = 0f;

                if (xDir > 0f || yDir > 0f)
                    switch (shape)
                    {
                        case SHAPE_RECTANGULAR:
                            // A single texel stretched to size, with origin (0.5, 0.5) so it is
                            // centred on location and rotates about its middle.
                            SpriteTools.sprite.Draw(Game1.nullTex, location, new Rectangle(0, 0, 1, 1), new Color(xDir, yDir, 0f, 1f), rotation, new Vector2(0.5f, 0.5f), size, SpriteEffects.None, 1f);
                            break;
                        case SHAPE_CIRCULAR:
                            // Size is scaled by 0.02, so a 40-pixel blurlet passes 0.8.
                            Game1.drawMgr.GetSpritesTexture().Draw(location, 46, size * 0.02f, rotation, xDir, yDir, 0f, 1f);
                            break;
                    }
            }
        }
    }
}
