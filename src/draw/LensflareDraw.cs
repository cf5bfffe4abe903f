/*
 * Collects lens flares during a frame and draws them together. AddLensFlare takes screen
 * positions, drops those outside the accepted area or past 32 per frame, and folds edge and center
 * fades into the stored color. Draw renders every queued flare and resets the count, so flares
 * must be re-added each frame.
 */
using Microsoft.Xna.Framework;
using MapEdit;

namespace CharlieWin.draw
{
    public class LensFlareDraw
    {
        int count;
        LensFlare[] flare = new LensFlare[32];
     

        public void Draw()
        {
            for (int i = 0; i < count; i++)
            {
               flare[i].Draw();
            }
            count = 0;
        }
        public void AddLensFlare(Vector2 loc, float r, float g, float b, float a)
        {

            if (count < flare.Length)
            {
                // Accepted area: X strictly between 0 and screen width, Y above -400 and below
                // screen height, so sources above the top edge can still flare.
                if (loc.X > 0 && loc.Y > -400 && loc.X < ScrollManager.screenSize.X && loc.Y < ScrollManager.screenSize.Y)
                {
                    float appear = 1f;
                    // Within 100 units of the left, right or bottom edge, strength scales linearly
                    // to 0 at the edge, e.g. 0.5 at X = 50.
                    if (loc.X < 100)
                    {
                        appear *= loc.X / 100f;
                    }

                    if (loc.Y < -100)
                    {
                        appear *= (-100 - loc.Y) / 100f;
                    }

                    if (loc.X > ScrollManager.screenSize.X - 100)
                    {
                        appear *= (ScrollManager.screenSize.X - loc.X) / 100f;
                    }

                    if (loc.Y > ScrollManager.screenSize.Y - 100)
                    {
                        appear *= (ScrollManager.screenSize.Y - loc.Y) / 100f;
                    }

                    // This is squared distance, so the 50000 threshold is about 224 units. A
                    // squared distance of 25000 scales to 0.5, fading to nothing at the screen
                    // center.
                    float distToCenter = (ScrollManager.screenSize / 2f - loc).LengthSquared();

                    if (distToCenter < 50000)
                    {
                        appear *= distToCenter / 50000f;
                    }

                    // The fade is halved and multiplied into all four channels, so it also dims
                    // the color.
                    appear *= 0.5f;

                    flare[count].Set(loc, r * appear, g * appear, b * appear, a * appear);

                    count++;

                }
            }
        }

        private struct LensFlare
        {
            Microsoft.Xna.Framework.Vector2 loc;
            float r;
            float g;
            float b;
            float a;

            public void Set(Vector2 loc, float r, float g, float b, float a)
            {
                this.loc = loc;
                this.r = r;
                this.g = g;
                this.b = b;
                this.a = a;
            }

            public void Draw()
            {
                //flare bubble
                Vector2 center;
                // Bubbles appear only while Y > -200.
                if (loc.Y>-200)
                {
                    // center is loc mirrored through the screen center. The bubbles sit at
                    // fractions 0, 0.2, 0.7, 1, 1.5, 1.75 and 2.5 of the line from loc to it, so
                    // 0.5 would fall on the screen center and the last three run past the mirrored
                    // point.
                    center = ScrollManager.screenSize-loc;
                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(loc, 16, new Vector2(1, 1), 0, r * 0.1f, g * 0.1f, b * 0.1f, a);
                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(loc+(center-loc)*0.2f, 16, new Vector2(1, 1) * 0.5f, 0, r*0.2f, g*0.2f, b*0.2f, a);
                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(loc + (center - loc) * 0.7f, 16, new Vector2(1, 1) * 0.6f, 0, r * 0.5f, g * 0.5f, b * 0.5f, a);
                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(center, 16, new Vector2(1, 1) * 1, 0, r * 0.4f, g * 0.4f, b * 0.4f, a);

                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(loc + (center - loc) * 1.5f, 16, new Vector2(1, 1) * 0.8f, 0, r * 0.5f, g * 0.5f, b * 0.5f, a);

                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(loc + (center - loc) * 1.75f, 16, new Vector2(1, 1) * 0.7f, 0, r * 0.4f, g * 0.4f, b * 0.4f, a);
                    CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(loc + (center - loc) * 2.5f, 16, new Vector2(1, 1) * 1.2f, 0, r * 0.4f, g * 0.4f, b * 0.4f, a);
                }

                //streaky
                switch (Game1.map.background)
                {
                    // Streak only for background values -1, 0 and 1.
                    case -1:
                    case 0:
                    case 1:
                       
                        if (loc.Y < 0 && loc.Y > -400)
                        {
                            // Streak strength peaks at 1 at Y = -200 and falls linearly to 0 at 0
                            // and -400, so Y = -300 and Y = -100 both give 0.5. It then fades near
                            // the left and right edges.
                            float appear = loc.Y + 400f;
                            if (appear > 200)
                            {
                                appear = (400f - appear) / 200f;
                            }
                            else
                            {
                                appear = appear / 200f;
                            }

                            if (loc.X < 100)
                            {
                                appear *= loc.X / 100f;
                            }

                            if (loc.X > ScrollManager.screenSize.X - 100)
                            {
                                appear *= (ScrollManager.screenSize.X - loc.X) / 100f;
                            }

                            // Drawn white and stretched 15 times vertically, at a quarter of the
                            // streak's own fade rather than the flare's color.
                            CharlieWin.Game1.drawMgr.GetSpritesTexture().Draw(
                                loc,
                                14,new Vector2(1, 15), 0,
                                1, 1, 1, appear*0.25f);

                        }

                        break;
                }

            }
        }
    }
}
