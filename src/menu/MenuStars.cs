/*
 * Draws a sparkle effect around a menu highlight: a pool of 64 short-lived stars spawned at random
 * within ±scale of loc, plus two glow sprites. The glows ease toward points left and right of loc
 * and dim with their distance from those points. Update ages and spawns sparkles and moves the
 * glows, and Draw renders the live sparkles and then the glows.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.menu
{
    public class MenuStars
    {
        public Vector2 loc;
        public Vector2 scale;

        Vector2[] starLoc;
        float[] starAlpha;
        public bool vis;
        /// <summary>
        /// Kept in an array of structs, so stars[i].Create and changes to stars[i].frame act on the
        /// array element itself; a star is alive while its frame is above 0.
        /// </summary>
        struct MenuStar
        {
            Vector2 loc;
            public float frame;
            float size;
            float rotation;

            public void Create(Vector2 center, Vector2 scale)
            {
                frame = 1;
                loc = center + Rand.GetRandomVec2(-scale.X, scale.X, -scale.Y, scale.Y);
                size = Rand.GetRandomFloat(0.1f, 1f);
                rotation = Rand.GetRandomFloat(0, 6f);
            }

            public void Update()
            {
                frame -= Game1.frameTime;
            }

            /// <summary>
            /// Alpha rises as (1 - frame) * 4 while frame is above 0.8, then follows frame, and is
            /// halved either way: both formulas give 0.4 at frame 0.8, and frame 0.9 gives 0.2.
            /// </summary>
            public void Draw()
            {
                Game1.drawMgr.GetSpritesTexture().Draw(loc, 1,
                    new Vector2(1, 1) * (0.1f + (1 - frame) * 0.01f) * size, frame * -2 + rotation,
                    1, 0.1f, 0.1f, (frame > 0.8f ? (1 - frame) * 4 : frame) * 0.5f);
            }
        }
        MenuStar[] stars;
        public MenuStars()
        {
            stars = new MenuStar[64];

            starLoc = new Vector2[]
            {
                MapEdit.ScrollManager.screenSize/2,
                MapEdit.ScrollManager.screenSize/2
            };

            starAlpha = new float[2];
        }

        public void Update(bool create)
        {
            if (create == false) {
                vis = false;
            }

            for (int i = 0; i < 2; i++)
            {
                if (vis == true)
                {
                    starAlpha[i] += (1 - starAlpha[i]) * Game1.frameTime * 10;
                }
                else
                {
                    starAlpha[i] += (0 - starAlpha[i]) * Game1.frameTime * 10;
                }

                // Each glow targets a point scale.X + 25 to the left of loc (i = 0) or to the
                // right, and moves a frameTime * 20 share of the gap each frame. Its alpha is
                // scaled by 1 - distance² / 10000, so a gap of 50 keeps 75% and a gap of 100 or
                // more blanks it.
                Vector2 dist = loc + new Vector2((scale.X + 25) * (i == 0 ? -1 : 1), 0) - starLoc[i];
                float div = 1 - dist.LengthSquared() * 0.0001f;
                if (div < 0)
                {
                    div = 0;
                }

                if (float.IsNaN(starAlpha[i])) {
                    starAlpha[i] = 1;
                }
                starAlpha[i] *= div;
                starLoc[i] += dist * Game1.frameTime * 20;
            }

            for (int i = 0; i < stars.Length; i++) {
                if (stars[i].frame > 0)
                {
                    stars[i].frame -= Game1.frameTime;
                }
            }

            if (create == false) {
                return;
            }

            // At most one sparkle is spawned per call, in the first dead slot; when all 64 are
            // alive, none is.
            for (int i = 0; i < stars.Length; i++) {
                if (stars[i].frame <= 0)
                {
                    stars[i].Create(loc, scale);
                    break;
                }
            }
        }

        public void Draw()
        {
            for (int i = 0; i < stars.Length; i++)
            {
                if (stars[i].frame > 0)
                {
                    stars[i].Draw();
                }
            }

            for (int i = 0; i < starLoc.Length; i++)
            {
                Game1.drawMgr.GetSpritesTexture().Draw(starLoc[i], 157, new Vector2(1, 1) * starAlpha[i] * 0.22f, 0, 1, 0.2f, 0.2f, starAlpha[i]);
            }
        }
    }
}
