/*
 * Drives a feedback effect that alternates between two render targets. Each DrawTrip call flips
 * tripMode and redraws one target into the other, slightly enlarged and rotated. It then overlays
 * additive weather, lens flare, boss characters and a coloured sprite pattern. UpdateTrip advances
 * the phase angles and eases the spin toward a random goal speed. About once a second it picks a
 * new blend mode, pattern and offset. DrawTripBg then shows the target that was the source on the
 * last DrawTrip, either as a tinted, flipped foreground or as a dimmed, stretched background.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CharlieWin.draw
{
    public class TripDraw
    {

        /// <summary>
        /// Toggles between 0 and 1 on every DrawTrip and picks which target is the source.
        /// </summary>
        public int tripMode;
        /// <summary>
        /// Phase angles kept within 0..2π; tripBeta advances at 0.6 times tripAlpha's rate and
        /// drives the colour cycle.
        /// </summary>
        float tripAlpha, tripBeta;

        bool tripVisAdditive;
        int tripVisDraw;
        /// <summary>
        /// Seconds left until the next random reshuffle; it is reset to 1 and also fades the
        /// pattern in alpha mode.
        /// </summary>
        float tripVisModeFrame;

        float tripSpin;
        float tripSpinSpeed, tripSpinGoalSpeed;

        /// <summary>
        /// Pattern offset, re-randomised within ±100 on each reshuffle and drifted every draw by
        /// bgDirection.
        /// </summary>
        Vector2 tripVec;

        public void DrawTrip(GraphicsDevice gd, RenderTarget2D targ1, RenderTarget2D targ2)
        {
            tripMode = 1 - tripMode;
            if (tripMode == 0)
                DrawTripTargs(gd, targ1, targ2);
            else
                DrawTripTargs(gd, targ2, targ1);
        }

        public void UpdateTrip()
        {

            tripAlpha += Game1.frameTime;
            tripBeta += Game1.frameTime * 0.6f;
            // A single subtraction keeps the angle in range only while frameTime stays below 2π.
            if (tripAlpha > Trig.twoPI)
                tripAlpha -= Trig.twoPI;
            if (tripBeta > Trig.twoPI)
                tripBeta -= Trig.twoPI;

            tripVisModeFrame -= Game1.frameTime;

            tripSpin += tripSpinSpeed * Game1.frameTime;

            if (tripSpin > Trig.twoPI)
                tripSpin -= Trig.twoPI;
            if (tripSpin < 0)
                tripSpin += Trig.twoPI;

            // Speed moves toward the goal by frameTime per update, so it changes by at most one
            // radian per second each second.
            if (tripSpinSpeed < tripSpinGoalSpeed)
                tripSpinSpeed += Game1.frameTime;
            if (tripSpinSpeed > tripSpinGoalSpeed)
                tripSpinSpeed -= Game1.frameTime;


            // New blend mode, pattern, spin goal in -1..1 and offset.
            if (tripVisModeFrame < 0)
            {
                tripVisAdditive = !tripVisAdditive;
                tripVisDraw = Rand.GetRandomInt(0, 3);
                tripVisModeFrame = 1f;
                tripSpinGoalSpeed = Rand.GetRandomFloat(-1f, 1f);
                tripVec = Rand.GetRandomVec2(-100f, 100f, -100f, 100f);
            }
        }

        public void DrawTripTargs(GraphicsDevice gd, RenderTarget2D src, RenderTarget2D dest)
        {
            gd.SetRenderTarget(dest);
            gd.Clear(Color.Black);

            if (!tripVisAdditive)
            {
                SpriteTools.BeginAlpha();
            }
            else
            {
                SpriteTools.BeginAdditive();
            }
            // Small wobble of at most ±0.01 radians that follows the cosine of the spin angle.
            float rot = (float)Math.Cos(tripSpin) * 0.01f;
            // Offset moves opposite the background direction at ten times its value per draw.
            tripVec += MotionBlur.bgDirection * -10f;
            // Drawing the previous frame around the screen centre at 1.02 scale grows the image by
            // 2% on each pass, which produces the zooming feedback trail.
            SpriteTools.sprite.Draw(src, MapEdit.ScrollManager.screenSize / 2f - (MotionBlur.bgDirection), new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), Color.White, rot, MapEdit.ScrollManager.screenSize / 2f, 1.02f, SpriteEffects.None, 1f);

            // Three cosines a third of a turn apart, each mapped to 0..1, give red, green and blue
            // values that cycle in hue as tripBeta advances.
            float alpha = ((float)Math.Cos(tripBeta)) * 0.5f + 0.5f;
            float beta = ((float)Math.Cos(tripBeta + Trig.twoPI / 3)) * 0.5f + 0.5f;
            float delta = ((float)Math.Cos(tripBeta + Trig.twoPI / 3 * 2)) * 0.5f + 0.5f;
            float forgetAlpha = 1f;

            float mul;
            if (!tripVisAdditive)
            {
                mul = 1f;
                // Alpha mode boosts each channel by half, e.g. 0.8 becomes 1.2, and fades the
                // pattern with the time left in the current mode.
                alpha = alpha * 0.5f + alpha;
                beta = beta * 0.5f + beta;
                delta = delta * 0.5f + delta;
                forgetAlpha = tripVisModeFrame;
            }
            else
                mul = 0.005f;

            Game1.Map().weatherMgr.DrawAdditive();
            Game1.lensFlareDraw.Draw();

            // Starts at index 4, so the first four characters are never drawn here, and of the
            // rest only existing bosses are drawn.
            for (int a = 4; a < Game1.character.Length; a++)
            {
                if (Game1.character[a].exists && Game1.character[a].boss)
                {
                    Game1.character[a].Draw(1f);
                }
            }

            // Sine of π times the time left, so the pattern scale is 0 at a reshuffle, peaks at 1
            // halfway through, and returns toward 0.
            float scale = (float)Math.Sin(tripVisModeFrame * Trig.PI );
            switch (tripVisDraw)
            {
                case 0:
                    // Four sprites across the middle row; on a 1200-wide screen they sit at x =
                    // 200, 400, 600 and 800 before the offset.
                    for (int a = 0; a < 4; a++)
                        Game1.drawMgr.GetSpritesTexture().Draw(new Vector2((a + 1f) / 6f * MapEdit.ScrollManager.screenSize.X, MapEdit.ScrollManager.screenSize.Y / 2f) + tripVec, a + 4, new Vector2(2f, 1f) * scale, 0f, alpha * mul, beta * mul, delta * mul, forgetAlpha);
                    break;
                case 1:
                    // Six stretched sprites fanned evenly around the centre, their sizes pulsing
                    // with tripBeta.
                    for( int a=0; a<6; a++ )
                        Game1.drawMgr.GetSpritesTexture().Draw( MapEdit.ScrollManager.screenSize/2f + tripVec, a + 2, new Vector2(1f+(float)Math.Sin(a+tripBeta*4f), 5f + (float)Math.Cos(a+tripBeta*4f)) * scale, (float)a/6f * Trig.twoPI + tripBeta, alpha*mul, beta*mul, delta*mul, forgetAlpha );
                    break;
                case 2:
                    for( int a=0; a<8; a++ )
                    {
                        // Eight sprites on a ring rotating with tripAlpha, whose radius swings
                        // between 100 and 200 with tripBeta.
                        float randRot = (float)a / 8f * Trig.twoPI + tripAlpha;
                        Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.screenSize / 2f + new Vector2((float)Math.Cos(randRot), (float)Math.Sin(randRot))*((float)Math.Cos(tripBeta)*50f+150f) + tripVec, a + 2, new Vector2(1f, 1f), 0f, alpha*mul, beta*mul, delta*mul, forgetAlpha);
                    }
                    break;
            }

            SpriteTools.End();
            // Restores the back buffer so later drawing does not land in the feedback target.
            gd.SetRenderTarget(null);
        }

        public void DrawTripBg(RenderTarget2D targ1, RenderTarget2D targ2, bool fore)
        {
            if (fore)
            {
                float alpha = ((float)Math.Cos(tripBeta)) * 0.5f + 0.5f;
                float beta = ((float)Math.Cos(tripBeta + Trig.twoPI / 3)) * 0.5f + 0.5f;
                float delta = ((float)Math.Cos(tripBeta + Trig.twoPI / 3 * 2)) * 0.5f + 0.5f;
                // Halves the cycling colour so the foreground copy is dimmer.
                float aa = 0.5f;
                Color color = new Color(alpha * aa, beta * aa, delta * aa, 1f);
                if (tripMode == 0)
                {
                    // Crops 50 pixels off the top-left of the source. A rotation of π combined
                    // with a horizontal flip shows the image upside down, stretched 1.1 by 1.2
                    // about the screen centre.
                    SpriteTools.sprite.Draw(targ1, MapEdit.ScrollManager.screenSize / 2f, new Rectangle(50, 50, (int)MapEdit.ScrollManager.screenSize.X - 50, (int)MapEdit.ScrollManager.screenSize.Y - 50), color, Trig.PI, new Vector2((MapEdit.ScrollManager.screenSize.X - 50f) / 2f, (MapEdit.ScrollManager.screenSize.Y - 50f) / 2f), new Vector2(1.1f, 1.2f), SpriteEffects.FlipHorizontally, 1f);
                }
                else
                {
                    SpriteTools.sprite.Draw(targ2, MapEdit.ScrollManager.screenSize / 2f, new Rectangle(50, 50, (int)MapEdit.ScrollManager.screenSize.X - 50, (int)MapEdit.ScrollManager.screenSize.Y - 50), color, Trig.PI, new Vector2((MapEdit.ScrollManager.screenSize.X - 50f) / 2f, (MapEdit.ScrollManager.screenSize.Y - 50f) / 2f), new Vector2(1.1f, 1.2f), SpriteEffects.FlipHorizontally, 1f);
                }
            }
            else
            {
                Color color = new Color(1f, 1f, 1f, 1f);
                // TintDraw.Begin ends the caller's open batch, so a batch must already be active
                // here.
                TintDraw.Begin(0.2f, 0.2f, 0.2f);
                if (tripMode == 0)
                {
                    // Stretches the source 50 pixels past both the top and bottom edges of the
                    // screen.
                    SpriteTools.sprite.Draw(targ1, new Rectangle(0, -50, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y + 100), color);
                }
                else
                {
                    SpriteTools.sprite.Draw(targ2, new Rectangle(0, -50, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y + 100), color);
                }
                TintDraw.End();
            }

        }

    }
}
