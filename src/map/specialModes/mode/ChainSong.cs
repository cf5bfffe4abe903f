/*
 * Stages a timed song scene around the character in slot CHAR_CHAINSAW, driven by wall-clock
 * seconds since Init rather than by summed frame time. Update keeps that character present,
 * switches its strum and pick animations at fixed song times, and scans the vox table to open and
 * close its mouth, which the lip-sync getters report. A frame counter separately runs a short
 * camera pan at the start, with cinema bars and hidden HUD, which FastForward can cut off. Between
 * seconds 51 and 101 SetGradients dims the map while DrawFore draws rotating rings of additive
 * sprites; at second 105 the mode kills itself and changes music.
 */
using System;
using Microsoft.Xna.Framework;
using MapEdit;
using MapEdit.map;
using CharlieWin.character;

namespace CharlieWin.map.specialModes.mode
{
    public class ChainSong : SpecialMode
    {
        const int CHAR_CHAINSAW = 4;
        /// <summary>
        /// Wall-clock tick count taken in Init; Update subtracts it from the current ticks to get
        /// elapsed time.
        /// </summary>
        long start;
        /// <summary>
        /// Elapsed seconds from the previous Update, so a cue fires once on the update where time
        /// first reaches it.
        /// </summary>
        float pTime;
        float time;

        /// <summary>
        /// Read in pairs as start and end seconds of each mouth-open span.
        /// </summary>
        public float[] vox;

        bool yellMode;

        /// <summary>
        /// True while the current time is inside a vox span; openFrame then holds seconds since
        /// that span began.
        /// </summary>
        bool open = false;
        float openFrame;
        /// <summary>
        /// Set to .15 when a span ends and counted down in Update, so lip sync stays reported for a
        /// short close after the mouth stops.
        /// </summary>
        float closeFrame;

        /// <summary>
        /// Gates the opening pan; cleared only by FastForward, so while it is set only frame
        /// decides when the pan and its bars end.
        /// </summary>
        bool panIntroMode;

        public override void Init()
        {
            sfx.Music.SetMusic(36);

            start = DateTime.UtcNow.Ticks;

            closeFrame = 0;

            panIntroMode = true;
            frame = 0;

            vox = new float[] { 13.64878f, 13.87079f, 14.03280f, 14.23581f, 14.44983f, 14.64484f, 14.81585f, 15.33688f, 15.72690f, 15.83291f, 15.94891f, 16.06592f, 16.11492f, 16.24793f, 16.33593f, 16.44194f, 16.48394f, 16.57095f, 16.69896f, 16.78296f, 16.86797f, 16.97597f, 17.08198f, 17.49200f, 17.65201f, 17.78502f, 17.91302f, 18.00003f, 18.04403f, 18.10804f, 18.29805f, 18.38305f, 18.46806f, 18.53106f, 18.72607f, 18.88408f, 19.23110f, 19.31911f, 19.45411f, 19.55912f, 19.64512f, 19.73113f, 19.96914f, 20.07615f, 20.22616f, 20.33416f, 20.41817f, 20.60318f, 20.72019f, 20.88219f, 20.96920f, 21.09821f, 21.22621f, 21.78225f, 21.90925f, 22.07226f, 23.24533f, 23.33733f, 23.43234f, 23.55035f, 23.83336f, 23.90037f, 24.01937f, 24.11038f, 24.20538f, 24.29639f, 24.41440f, 24.55441f, 24.71541f, 24.91843f, 25.09944f, 25.45346f, 26.32751f, 26.47551f, 26.73153f, 26.90054f, 27.13655f, 27.33256f, 27.56658f, 28.43463f, 28.66264f, 28.83565f, 28.98366f, 29.06866f, 29.15367f, 29.25967f, 29.42868f, 29.53369f, 29.59769f, 29.68370f, 29.84571f, 30.48574f, 30.63475f, 30.71876f, 30.84876f, 30.97677f, 31.08278f, 31.16778f, 31.28279f, 31.35179f, 31.51080f, 31.91582f, 32.00083f, 32.13184f, 32.28285f, 32.32685f, 32.41185f, 32.50386f, 32.67087f, 32.76487f, 32.84988f, 32.93488f, 33.08589f, 33.52592f, 33.63292f, 33.71893f, 33.91794f, 33.98794f, 34.10195f, 34.26696f, 34.42797f, 35.34202f, 36.02406f, 36.11807f, 36.26907f, 36.48509f, 36.73710f, 36.83111f, 36.91711f, 37.00211f, 37.15012f, 37.15012f, 37.21613f, 37.30013f, 37.30013f, 37.92717f, 38.85022f, 39.04424f, 39.15024f, 39.39825f, 39.54826f, 39.76228f, 39.95329f, 40.28330f, 40.70933f, 41.00934f, 41.11635f, 41.50037f, 41.56738f, 41.80139f, 41.93140f, 41.99540f, 42.05941f, 42.14741f, 42.31942f, 42.38443f, 42.46843f, 42.55244f, 42.66444f, 43.13447f, 43.23847f, 43.41848f, 43.53349f, 43.57949f, 43.67150f, 43.76650f, 43.94852f, 43.97151f, 44.06452f, 44.21253f, 44.32853f, 44.94057f, 45.10358f, 45.21458f, 45.30059f, 45.42760f, 45.53360f, 45.68161f, 45.82062f, 45.93563f, 46.06364f, 46.50266f, 46.83568f, 46.96669f, 47.11670f, 47.41871f, 47.63472f, 47.71873f, 47.83073f, 47.91574f, 48.03575f, 48.25076f, 48.39877f, 48.48377f, 48.56778f, 48.65278f, 48.78179f, 48.90880f, 49.06681f, 49.13481f, 49.20382f, 49.31282f, 49.39782f, 49.54583f, 49.65284f, 49.80085f, 49.92886f, 50.01686f, 50.10186f, 50.77890f, 51.16593f, 51.44494f, 51.59395f, 52.45900f, 52.56501f, 53.44905f, 53.71407f, 54.39411f, 54.48111f, 54.71413f, 54.79914f, 55.45017f, 55.58518f, 56.28122f, 57.70930f, 57.96932f, 58.07532f, 58.76136f, 58.87136f, 59.61341f, 60.35845f, 60.61747f, 60.85148f, 61.08350f, 61.27551f, 61.91655f, 62.00354f, 63.21062f, 63.99566f, 64.30368f, 64.43369f, 65.15273f, 65.32474f, 66.36880f, 66.81682f, 67.05083f, 67.23685f, 67.46686f, 67.68087f, 68.38191f, 68.46892f, 69.37797f, 70.41103f, 70.66704f, 70.87805f, 71.63609f, 71.74110f, 72.55715f, 73.14919f, 73.38520f, 73.61721f, 73.96723f, 74.08524f, 74.75027f, 74.86629f, 75.71532f, 77.22742f, 77.71745f, 77.85045f, 77.99947f, 78.16547f, 78.41949f, 78.52649f, 78.82751f, 78.86951f, 78.97652f, 79.01852f, 80.48360f };


            // The camera's position and zoom at this moment are both the pan's start point and
            // where it returns.
            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;
            destVec = new Vector2(3100, 544);
            destZoom = -7;


            pTime = 0;
            time = 0;

            base.Init();
        }

        public override void FastForward()
        {
            panIntroMode = false;
        }

        internal override bool GetCinemaBars()
        {
            // The same frame < 12 window as UpdateScroll, so bars and hidden HUD last exactly as
            // long as the pan.
            return panIntroMode ? frame < 12 : false;
        }

        internal override bool GetHideHUD()
        {
            return panIntroMode ? frame < 12 : false;
        }

        public override int GetCharMove(int ID)
        {
            return panIntroMode && frame < 12 ? 3 : 0;
        }

        internal override bool GetLipSync()
        {
            if (open) return true;
            // After the mouth closes, lip sync stays on until closeFrame has counted down to zero.
            return closeFrame > 0;
        }

        /// <summary>
        /// Chosen at random each time a new vox span opens and kept until the next one, so a whole
        /// span uses one mouth shape.
        /// </summary>
        int openIdx = -1;

        internal override int GetLipSyncIdx()
        {
            return openIdx;
        }

        internal override float GetLipSyncFrame()
        {
            // While open this is seconds into the span; while closing it is the remaining close
            // time, running down from .15.
            return open ? openFrame : closeFrame;
        }

        internal override void UpdateScroll()
        {
            // Frames 0–2 ease toward destVec, 2–10 hold there, and 10–12 ease back; at frame 11
            // the argument is (12 − 11) / 2 = .5, the same as at frame 1, so the return mirrors
            // the approach.
            if (panIntroMode&& frame<12)
            {
                if (frame < 2)
                {
                    ScrollManager.scroll.X = (origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 2f));
                    ScrollManager.scroll.Y = (origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 2f));
                    ScrollManager.zoom = (origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2f));
                }
                else if (frame < 10)
                {
                    ScrollManager.scroll.X = destVec.X;
                    ScrollManager.scroll.Y = destVec.Y;
                    ScrollManager.zoom = destZoom;
                }
                else if (frame < 12)
                {
                    ScrollManager.scroll.X = (origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((12f - frame) / 2f));
                    ScrollManager.scroll.Y = (origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg((12f - frame) / 2f));
                    ScrollManager.zoom = (origZoom + (destZoom - origZoom) * Trig.GetCosProg((12f - frame) / 2f));
                }
                else
                {
                    ScrollManager.scroll.X = origVec.X;
                    ScrollManager.scroll.Y = origVec.Y;
                    ScrollManager.zoom = origZoom;
                }
            }
            base.UpdateScroll();
        }

        internal override void SetGradients(MapFX mapFx)
        {
            // Dimming ramps in over the first second: at time 51.5, prog = .5. From 100 it ramps
            // out as 101 − time, so at 100.25 prog = .75; the clamp holds it at 1 between.
            if (time >= 51 && time < 101)
            {
                float prog = (time - 51);

                if (time > 100)
                {
                    prog = (101 - time);
                }

                if (prog > 1)
                    prog = 1;

                mapFx.brite -= prog * .25f;
                mapFx.gamma += prog * .005f;

                mapFx.burnR -= prog;
                mapFx.burnG -= prog;
                mapFx.burnB -= prog;
            }


            base.SetGradients(mapFx);
        }

        /// <summary>
        /// Uses the same 51–101 fade as SetGradients for the sprites' alpha, capped at .25.
        /// </summary>
        internal override void DrawFore()
        {
            SpriteTools.BeginAdditive();
            if (time >= 51 && time < 101)
            {
                float prog = (time - 51);

                if (time > 100)
                {
                    prog = (101 - time);
                }

                if (prog > 1)
                    prog = 1;


                // Nine concentric rings with radius (i + 3) × 100. rad holds the circumference, so
                // count = circumference / 100 spaces sprites about 100 units apart: ring 0 has
                // radius 300, circumference ≈ 1885, count 18.
                for (int i = 0; i < 9; i++)
                {
                    float rad = (i + 3) * 100 * 2 * (float)Math.PI;

                    int count = (int)(rad / 100);
                    for (int c = 0; c < count; c++)
                    {
                        // The fraction c / count spreads sprites evenly; time × .01 turns each
                        // ring by a hundredth of a turn per second, in opposite directions for
                        // even and odd rings.
                        float ang = (float)c / count + time * (i % 2 == 0 ? -1 : 1) * .01f;
                        ang *= (float)Math.PI * 2;

                        Vector3 loc = new Vector3((float)Math.Cos(ang), (float)Math.Sin(ang), 0) * (i + 3) * 100;

                        float scale = .5f;

                        float limY = -100;
                        // The first four rings use a cutoff of −100 and the rest +100.
                        if (i > 3)
                        {
                            limY = 100;
                        }

                        // Sprites below the cutoff are pushed further by their distance past it,
                        // and stretched by .01 per unit of that distance, up to 1.5.
                        if (loc.Y < limY)
                        {
                            loc.Y -= (limY - loc.Y);

                            scale += (limY - loc.Y) * .01f;

                            if (scale > 1.5f)
                            {
                                scale = 1.5f;
                            }
                        }

                        // Ring positions are offsets from a fixed world centre near where the
                        // chainsaw character is placed in Update.
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(new Vector3(3137, 544, 0) + loc, 0), 14, new Vector2(1, scale) * ScrollManager.cannedDepth[0] * .7f, 0, 1, 1, 1, prog * .25f);
                    }
                }
            }
            SpriteTools.End();

            base.DrawFore();
        }

        public override void Update()
        {
            long cur = DateTime.UtcNow.Ticks;

            long dif = cur - start;

            Character cC = Game1.character[CHAR_CHAINSAW];

            frame += Game1.frameTime;

            // Re-creates the character whenever its slot is empty or holds another definition, so
            // the song always has a performer.
            if (!cC.exists|| cC.defIdx!=92)
            {
                cC.Init(new Vector3(3137.8650f, 544.8220f, 0), -1, "chainsaw", Character.Team.GoodGuys);
            }

            pTime = time;
            // Ticks divided by ten million gives seconds.
            time = dif / 10000000f;

            if (closeFrame > 0)
            {
                closeFrame -= Game1.frameTime * .85f;

                if (closeFrame < 0)
                    closeFrame = 0;
            }

            if (time < 105)
            {
                // Any time the animation has fallen back to idle it is put back to strum.
                if (cC.cAnim.animName == "idle")
                {
                    cC.cAnim.SetAnimation("strum");
                }

                // Each check is true only on the update where time first reaches that second, so
                // each pick starts once.
                if ((pTime < .4f && time >= .4f) ||
                    (pTime < 6.83f && time >= 6.83f) ||
                    (pTime < 13.26f && time >= 13.26f) ||
                    (pTime < 25.92f && time >= 25.92f) ||
                    (pTime < 38.31f && time >= 38.31f) ||
                    (pTime < 80.35f && time >= 80.35f) ||
                    (pTime < 86.84f && time >= 86.84f) ||
                    (pTime < 93.21f && time >= 93.21f) ||
                    (pTime < 99.54f && time >= 99.54f)
                    )
                {
                    cC.cAnim.SetAnimation("pick");
                }

                bool isIn = false;

                // Steps by two over start/end pairs; with an odd length the last value is ignored.
                // Bounds are exclusive, so a pair with equal start and end never opens.
                for (int i = 0; i < vox.Length - 1; i += 2)
                {
                    if (time > vox[i] && time < vox[i + 1])
                    {
                        isIn = true;

                        // A random shape is picked only when the mouth goes from closed to open,
                        // not on every update inside a span.
                        if (!open)
                        {
                            openIdx = Rand.GetRandomInt(0, 4);
                        }

                        openFrame = time - vox[i];
                        open = true;
                    }
                }

                if (!isIn)
                {
                    // The close countdown starts only when the mouth was open on the previous
                    // update.
                    if (open)
                    {
                        closeFrame = .15f;
                    }

                    open = false;
                }
            }
            else
            {
                // After second 105 this branch runs on every later Update.
                cC.cAnim.SetAnimation("idle");

                Kill();

                sfx.Music.SetMusic(8);


            }

            base.Update();

        }

       
    }
}
