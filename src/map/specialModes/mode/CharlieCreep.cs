/*
 * Plays a scripted scene through a state machine in the inherited mode field, moving from 0 to 2
 * to 1 and then killing itself. In mode 0 a chant gets stronger as the camera scrolls right, which
 * darkens the map and adds sweeping light beams; once it is full, a beat of the chant loop starts
 * mode 2. There the character in slot ONE_IDX appears far right and drifts left with a flash,
 * thunder and a camera zoom onto it. After it vanishes, mode 1 fades the gamma back over two units
 * of frame time, then restores music and allows leaving to the left. HUD, health bars, markers,
 * inventory, joining, sprinting and jumping stay off throughout.
 */
using System;
using Microsoft.Xna.Framework;
using MapEdit;
using MapEdit.map;
using CharlieWin.draw;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.sfx;

namespace CharlieWin.map.specialModes.mode
{
    public class CharlieCreep : SpecialMode
    {
        const int ONE_IDX = 4;

        /// <summary>
        /// Phase of the chant sound loop, 0–1; crossing 1 restarts it and plays the chant sound.
        /// </summary>
        float chantFrame;
        /// <summary>
        /// Chant strength, 0–1, driven by camera position; it only goes up in Update.
        /// </summary>
        float chantProg;

        /// <summary>
        /// Kept between 0 and 2π in Update; used as a cosine phase to sway the beams.
        /// </summary>
        float lightFrame;

        public override void Init()
        {
            chantFrame = 0;
            chantProg = 0;

            lightFrame = 0;

            mode = 0;

            CharlieWin.sfx.Music.SetMusic(-1);

            // Blocks leaving to the left until mode 1 ends and turns it back on.
            Game1.map.transMgr.canTransLeft = false;

            base.Init();
        }

        internal override float GetLayerBrite(int l)
        {
            if (mode == 1)
            {
                return 1;
            }
            else
            {
                float res = 1;

                if (chantProg > 0)
                {
                    // Layers fade out as the chant grows: at chantProg .5 brightness is 1 − .6 =
                    // .4, and it reaches 0 at about .83.
                    res = 1 - chantProg * 1.2f;

                    if (res < 0)
                    {
                        res = 0;
                    }
                }

                return res;
            }
        }



        internal override void SetGradients(MapFX mapFx)
        {
            float prog = 0;
            if (chantProg > 0)
            {
                // Reaches its floor of −1 at chantProg .5, giving burn channels −2 and saturation
                // −.65. Because chantProg is not reset, mode 2 keeps this full darkening.
                prog = -chantProg * 2;

                if (prog < -1)
                {
                    prog = -1;
                }
            }

            if (mode == 1)
            {
                prog = 0;
            }

            mapFx.burnR += prog * 2;
            mapFx.burnG += prog * 2;
            mapFx.burnB += prog * 2;

            mapFx.sat += prog * .65f;

            //turn on your light!
            if (mode == 2)
            {
                // The flash rises from 0 to 1 between frame .4 and .5, then falls as (1 − frame) ×
                // 2 back to 0 at frame 1.
                if (frame > .4f && frame < 1)
                {
                    float addProg = 0;

                    if (frame < .5f)
                    {
                        addProg = (frame - .4f) * 10;
                    }
                    else
                    {
                        addProg = (1 - frame) * 2;
                    }

                    mapFx.brite += addProg;
                }

                // The gamma dip peaks at 1.25 at frame .125 and returns to 0 at .25.
                if (frame < .25f)
                {
                    float gammaProg = 0;

                    if (frame < .125f)
                    {
                        gammaProg = frame * 10;
                    }
                    else
                    {
                        gammaProg = (.25f - frame) * 10;
                    }

                    mapFx.gamma -= gammaProg;
                }

                if (frame > 1)
                {
                    float gProg = 0;

                    gProg = frame * 4;

                    mapFx.gamma -= gProg;
                }

                // The red boost rises to 1 by frame .1, is zero from .1 to .5, then falls from 1
                // to 0 between .5 and 1.
                float rProg = 0;

                if (frame < .1f)
                {
                    rProg = frame * 10;
                }

                if (frame > .5f)
                {
                    rProg = (1 - frame) * 2;
                }

                mapFx.bR += rProg * 2;
            }
            
            if (mode == 1)
            {
                // Mode 1 starts with gamma lowered by 1 and eases back to normal as frame reaches
                // 2.
                mapFx.gamma -= (2 - frame) * .5f;
            }

            base.SetGradients(mapFx);
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool CanJoin()
        {
            return false;
        }

        public override bool GetNoSprintOrJump()
        {
            return true;
        }

        internal override void UpdateScroll()
        {
            // Tracks the live camera every update in mode 0, so mode 2 eases from wherever the
            // camera was last.
            if (mode == 0)
            {
                origVec = ScrollManager.scroll;
                origZoom = ScrollManager.zoom;
            }

            if (mode == 2)
            {
                // The target is recomputed each update from the drifting character, so after the
                // quarter-unit ease the camera follows it left.
                destVec = new Vector2(Game1.character[ONE_IDX].loc.X - 300,
                    Game1.character[ONE_IDX].loc.Y - 250);
                destZoom = -7;

                if (frame < .25f)
                {
                    // frame × 4 maps the first .25 of mode 2 onto the ease's 0–1 range.
                    ScrollManager.scroll = (origVec + (destVec - origVec) * Trig.GetCosProg(frame * 4));
                    ScrollManager.zoom = (origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame * 4));
                }
                else
                {
                    ScrollManager.scroll = destVec;
                    ScrollManager.zoom = destZoom;
                }
            }

            base.UpdateScroll();
        }

        internal override void DrawFore()
        {
            SpriteTools.BeginAdditive();
            if (mode == 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    // Beam i appears once chantProg passes i × .1 and reaches full alpha .2 later:
                    // at chantProg .35, beam 0 is clamped to 1 and beam 3 is at .25.
                    float prog = chantProg - i * .1f;

                    if (prog > 0)
                    {
                        prog *= 5;

                        if (prog > 1)
                            prog = 1;

                        // Beams sit at world x = i × 500, projected to screen x and anchored at
                        // the top of the screen.
                        Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(ScrollManager.GetScreenLoc(new Vector2(i * 500, 800), 0).X,
                            0),
                            14,
                            new Vector2(2, 16),
                            (float)Math.Cos(i + lightFrame) * .25f, 1, 1, 1, prog);
                    }
                }
            }

            if (mode == 2)
            {
                // Single beam over the drifting character, using the same alpha curve as the
                // brightness flash in SetGradients.
                if (frame > .4f && frame < 1)
                {
                    float prog = 0;

                    if (frame < .5f)
                    {
                        prog = (frame - .4f) * 10;
                    }
                    else
                    {
                        prog = (1 - frame) * 2;
                    }

                    Game1.drawMgr.GetSpritesTexture().Draw(new Vector2(ScrollManager.GetScreenLoc(Game1.character[ONE_IDX].loc, 0).X,
                            0),
                            14,
                            new Vector2(2, 8),
                            0, 1, 1, 1, prog);
                }
            }
            SpriteTools.End();

            base.DrawFore();
        }

        internal override bool GetNoHealthBars()
        {
            return true;
        }

        internal override bool GetHideCharMarkers()
        {
            return true;
        }

        public override void Update()
        {
            lightFrame += Game1.frameTime;

            // Wrapping keeps the sway's cosine argument small across a long scene.
            if (lightFrame > 2 * (float)Math.PI)
            {
                lightFrame -= 2 * (float)Math.PI;
            }

            switch (mode)
            {
                case 0:
                    float preProg = chantFrame;

                    chantFrame += Game1.frameTime;

                    if (chantFrame > 1)
                    {
                        chantFrame = 0;

                        CharlieWin.sfx.Sound.PlaySnd(Sound.Category.FX, "charliechant");
                    }

                    // Mode 2 starts only once the chant is full and the loop phase crosses .4, so
                    // the scene change falls on a fixed point of the chant.
                    if (chantProg >= 1 && preProg < .4f && chantFrame >= .4f)
                    {
                        mode = 2;
                        frame = 0;
                    }

                    CharlieWin.sfx.Sound.SetChant(chantProg);

                    // Maps camera x 1000–4000 onto 0–1: at x 2500, dProg = .5. Values below 1000
                    // give negative dProg, which never passes chantProg.
                    float dProg = (ScrollManager.scroll.X - 1000) / (4000 - 1000);

                    if (dProg > 1)
                    {
                        dProg = 1;
                    }

                    // chantProg climbs toward dProg at one unit per unit of frame time and never
                    // falls when the camera moves back.
                    if (dProg > chantProg)
                    {
                        chantProg += Game1.frameTime;

                        if (chantProg > dProg)
                        {
                            chantProg = dProg;
                        }
                    }

                    break;
                case 2:
                    float lPreProg = frame;
                    frame += Game1.frameTime;

                    // Slow time starts once, when frame first passes .5.
                    if (lPreProg < .5f && frame >= .5f)
                    {
                        Game1.slowTime = 2;
                    }

                    // frame is reset to 0 when entering mode 2, so this runs only on the first
                    // update of the mode.
                    if (lPreProg == 0 && frame > 0)
                    {
                        sfx.Sound.PlaySnd(Sound.Category.FX, "thunder");
                        sfx.Sound.PlaySnd(Sound.Category.FX, "charliecreep");

                        Game1.character[ONE_IDX].Init(new Vector3(6000, 800, 0), -1, "one", Character.Team.BadGuys);
                        Game1.character[ONE_IDX].cAnim.SetAnimation("drift");
                        Game1.character[ONE_IDX].face = 0;
                    }

                    // Moves left 500 units per unit of frame time: at frame 1 it is at x 5500.
                    Game1.character[ONE_IDX].loc.X = 6000 - frame * 500;

                    // Fades the chant from .4 at mode start to silence at frame .5.
                    float chantDif = (.5f - frame) * .8f;

                    if (chantDif < 0)
                        chantDif = 0;

                    CharlieWin.sfx.Sound.SetChant(chantDif);

                    CharlieWin.draw.FXDraw.SetBurst(new Vector2(.5f, .5f), frame * .25f);

                    if (frame > 1.125f && lPreProg <= 1.125f)
                    {
                        Game1.character[ONE_IDX].exists = false;
                    }

                    // Leaving mode 2 resets frame so mode 1 times its gamma fade from zero.
                    if (frame > 1.25f)
                    {
                        Game1.character[ONE_IDX].exists = false;

                        mode = 1;
                        frame = 0;
                    }
                    break;
                case 1:
                    frame += Game1.frameTime;

                    // After two units of frame time in mode 1 the scene ends, restoring music and
                    // the left transition.
                    if (frame > 2)
                    {
                        CharlieWin.sfx.Music.SetMusic(Music.TRACK_BEATS);

                        Game1.map.transMgr.canTransLeft = true;
                        Kill();
                    }
                    break;
            }

            base.Update();
        }
    }
}
