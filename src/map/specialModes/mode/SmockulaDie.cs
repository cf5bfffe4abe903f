/*
 * Plays a scripted scene around character slot 10. MODE_IN runs an 18-second timeline: the camera
 * eases to the character, a trail of cursed particles and floor glows grows toward the point
 * (4400, 800), a ring of particles forms there, and the camera returns to its saved position. At
 * 18 seconds the mode switches to MODE_NORMAL, resets frame and sets the "hellgate" flag. After
 * that the trail and ring stay complete, and the tint stays at full strength unless the scene was
 * skipped. Init must run first to save the scroll and zoom that UpdateScroll returns to.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.map.sequence;
using CharlieWin.character;
using CharlieWin.sfx;
using MapEdit;
using MapEdit.map.sequence;
using MapEdit.map;

namespace CharlieWin.map.specialModes.mode {
    public class SmockulaDie : SpecialMode {
        /// <summary>
        /// Character array slots; only MORTIMER is used in this class.
        /// </summary>
        const int MORTIMER = 10;
        const int TEPES = 11;
        const int CIRCE = 12;
        const int BAAL = 13;
        const int SMOCKULA = 14;

        /// <summary>
        /// Set only by FastForward and cleared in Init. It changes how SetGradients ramps the tint
        /// and suppresses both the fire sounds and the frame-10 flash.
        /// </summary>
        bool fastForwarded;

        public override void Init() {
            // Saved so UpdateScroll can bring the camera back here at the end of MODE_IN.
            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;

            // Reinitialises slot 10 in place as a BadGuys "aptpaul" character and snaps it to
            // ground height.
            Game1.character[MORTIMER].Init(Game1.character[MORTIMER].loc, -1, "aptpaul", Character.Team.BadGuys);
            Game1.character[MORTIMER].cAnim.SetAnimation("gurg");
            Game1.character[MORTIMER].state = 0;
            Game1.character[MORTIMER].loc.Z = Game1.Map().GetGround(Game1.character[MORTIMER].loc);

            mode = MODE_IN;
            frame = 0;
            fastForwarded = false;
            Game1.map.transMgr.canTransLeft = true;

            base.Init();
        }
        /// <summary>
        /// The HUD is hidden for the whole scene; cinema bars appear only during MODE_IN.
        /// </summary>
        internal override bool GetHideHUD() { return true; }
        /// <summary>
        /// Skipping jumps straight to MODE_NORMAL with frame 0; fastForwarded then ramps the gradient
        /// in over one second and mutes the frame-10 fire sound.
        /// </summary>
        public override void FastForward() {
            fastForwarded = true;
            this.mode = MODE_NORMAL;
            Game1.character[MORTIMER].loc = new Vector3(2035, 780, 0);
            Game1.character[MORTIMER].face = 0;

            frame = 0;
            base.FastForward();
        }
        public override void Update() {
            Game1.map.xLim = -1;

            float lastFrame = frame;
            frame += Game1.frameTime;
            // src is the character position with Y reduced by 180. The trail and the camera's
            // first target both use it.
            Vector2 src = new Vector2(Game1.character[MORTIMER].loc.X, Game1.character[MORTIMER].loc.Y - 180);
            // Sound.PlaySpre(4) and the choir track are requested every frame, starting at frame 6
            // in MODE_IN and throughout MODE_NORMAL.
            if ((mode == MODE_IN && frame > 6) || mode == MODE_NORMAL) Sound.PlaySpre(4);
            // The character is pinned every frame: ethereal, in the gurg animation, in state 0 and
            // on the ground.
            Game1.character[MORTIMER].ethereal = true;
            Game1.character[MORTIMER].cAnim.SetAnimation("gurg");
            Game1.character[MORTIMER].loc.Z = Game1.Map().GetGround(Game1.character[MORTIMER].loc);
            Game1.character[MORTIMER].state = 0;

            destVec.X = 4400;
            destVec.Y = 800 ;

            if ((mode == MODE_IN && frame > 6) || mode == MODE_NORMAL) Music.SetMusic(Music.TRACK_CHOIR);
            // The trail has 25 points from src to destVec. fac grows from 0 at frame 6 to 1 at
            // frame 10, and point i shows while i/25 < fac. At frame 8, fac is 0.5 and points 0-12
            // appear. Each point is offset by cos(i) * 100 on both axes, and the last point is
            // pulled 90 further left.
            for (int i = 0; i < 25; i++) {
                float fac = (frame - 6) / 4;
                if (mode == MODE_NORMAL) fac = 1;
                float prog = (float)i / 25f;
                if (prog < fac) {
                    Vector2 lineVec = src + (destVec - src) * prog;
                    lineVec.X += (float)Math.Cos(i) * 100;
                    lineVec.Y += (float)Math.Cos(i) * 100;
                    if (i == 24) lineVec.X -= 90;
                    // Particles spawn only on frames that cross a 1/60-second boundary of frame,
                    // which limits spawns at high frame rates. Glows are added on every frame.
                    if ((int)(lastFrame * 60) != (int)(frame * 60))
                        Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.CURSED, new Vector3(lineVec.X, lineVec.Y, Game1.Map().GetGround(new Vector3(lineVec.X, lineVec.Y, 0))), Rand.GetRandomVec3(-10, 10, -10, 10, 10, 800), 1, 0, 0, -1);
                    Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_FLOOR, ScrollManager.GetScreenLoc(new Vector3(lineVec.X, lineVec.Y, Game1.Map().GetGround(new Vector3(lineVec.X, lineVec.Y, 0))), 0), .5f, .25f, .2f, .5f, -1);
                }
            }
            float thisFac = (frame - 6) / 4;
            if (mode == MODE_NORMAL) thisFac = 1;
            if (thisFac >= 1) {
                for (int i = 0; i < 25; i++) {
                    float prog = (float)i / 25f;
                    prog *= (float)Math.PI * 2;
                    Vector2 parVec = new Vector2((float)Math.Cos(prog), (float)Math.Sin(prog));
                    // Once the trail is complete, a ring of 25 angles around destVec emits
                    // particles, skipping angles whose sine is -0.5 or below. Both offsets use the
                    // cosine, and height is (sin + 0.5) * 300. Angle 0 gives an X offset of -100,
                    // a Y offset of -80 and a height of 150.
                    if (parVec.Y > -.5f)
                        Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.CURSED, new Vector3(destVec.X + parVec.X * -100, destVec.Y + parVec.X * -80, (parVec.Y + 0.5f) * 300), Rand.GetRandomVec3(-10, 10, -10, 10, 10, 1800), 1, 0, 0, -1);
                }
            }

            // The fire sounds play once, on the frame that crosses 10 seconds in MODE_IN, and
            // never after a skip.
            if (!fastForwarded && mode == MODE_IN && lastFrame < 10 && frame >= 10) {
                Sound.PlaySnd(Sound.Category.FX, "fire");
                Sound.PlaySnd(Sound.Category.FX, "flame");
            }
            switch (mode) {
                case MODE_IN:
                    // frame is reset on entering MODE_NORMAL, so later frame-based effects restart
                    // from 0.
                    if (frame >= 18) {
                        mode = MODE_NORMAL;
                        frame = 0;
                        Game1.map.mapScript.SetFlag("hellgate");
                    }
                    break;
            }

            base.Update();
        }

        /// <summary>
        /// fac scales the tint. In MODE_IN it rises from 0 at frame 5 to 1 at frame 7. In
        /// MODE_NORMAL it is 1, or, after a skip, follows frame up to 1.
        /// </summary>
        internal override void SetGradients(MapFX mapFx) {
            float fac = 0;
            if (mode == MODE_IN) {
                // The first 0.15 seconds add a brightness flash that starts at 4.5 at frame 0 and
                // fades linearly to 0.
                if (frame < .15f)
                    mapFx.brite += (.15f - frame) * 30;
                if (frame > 5) fac = (frame - 5) * .5f;
            }
            if (mode == MODE_NORMAL) {
                fac = 1;
                if (fastForwarded)
                    fac = frame;
            }
            if (fac > 1) fac = 1;

            // Between frames 10 and 11, red and green get an extra flash that fades from 2 and 1
            // to 0. The test does not check mode, so it also applies when frame passes 10 again in
            // MODE_NORMAL.
            if (!fastForwarded && frame >= 10 && frame < 11) {
                float locFac = 11 - frame;
                mapFx.bR += locFac * 2;
                mapFx.bG += locFac;
            }

            mapFx.bR += fac;
            mapFx.bG += fac * .5f;
            // Adds a pulse. The fractional part of frame * 1.1 is folded into a 0-0.5 triangle:
            // frame 2 gives 2.2, so 0.2. At full fac this adds up to 0.125 green.
            float addFac = frame * 1.1f;
            addFac -= (int)addFac;
            if (addFac > .5f) addFac = 1 - addFac;
            mapFx.bG += fac * addFac * .25f;

            mapFx.burnR -= fac;
            mapFx.burnG -= fac;
            mapFx.burnB -= fac;
            mapFx.gamma -= fac * .25f;

            base.SetGradients(mapFx);
        }
        public override int GetCharMove(int ID) {
            if (mode == MODE_NORMAL) return CHAR_MOVE_NONE;
            return CHAR_MOVE_LOCK;
        }
        internal override void UpdateScroll() {
            if (mode == MODE_IN) {
                Vector2 src = new Vector2(Game1.character[MORTIMER].loc.X, Game1.character[MORTIMER].loc.Y - 180);
                float srcZoom = -6;
                float destZoom = -9;
                // The camera's gate target sits 100 Y units above destVec, and zoom moves from -6
                // at the character to -9 at the gate. Each leg uses Trig.GetCosProg easing.
                Vector2 dest = destVec;
                dest.Y -= 100;

                // Camera timeline: ease to the character by 1 s, hold until 6, pan to the gate by
                // 10, hold until 15, ease back by 18, matching the switch to MODE_NORMAL.
                if (frame < 1) {
                    float prog = frame;
                    ScrollManager.scroll = origVec + (src - origVec) * Trig.GetCosProg(prog);
                    ScrollManager.zoom = origZoom + (srcZoom - origZoom) * Trig.GetCosProg(prog);
                } else if (frame < 6) {
                    ScrollManager.scroll = src;
                    ScrollManager.zoom = srcZoom;
                } else if (frame < 10) {
                    float prog = (frame - 6) / 4;
                    ScrollManager.scroll = src + (dest - src) * Trig.GetCosProg(prog);
                    ScrollManager.zoom = srcZoom + (destZoom - srcZoom) * Trig.GetCosProg(prog);
                } else if (frame < 15) {
                    ScrollManager.scroll = dest;
                    ScrollManager.zoom = destZoom;
                } else  if (frame < 18) {
                    float prog = (frame - 15) / 3;
                    ScrollManager.scroll = dest + (origVec - dest) * Trig.GetCosProg(prog);
                    ScrollManager.zoom = destZoom + (origZoom - destZoom) * Trig.GetCosProg(prog);
                } else {
                    ScrollManager.scroll = origVec;
                    ScrollManager.zoom = origZoom;
                }
            }
            base.UpdateScroll();
        }
        internal override bool GetCinemaBars() {
            if (mode == MODE_IN) return true;
            return false;
        }
    }
}
