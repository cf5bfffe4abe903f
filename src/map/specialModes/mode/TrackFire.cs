/*
 * Runs a scripted concert scene as a special mode, moving through a short intro (MODE_PRE), a
 * beat-driven performance (MODE_NORMAL) and a burning finale (MODE_AUX) before handing off to
 * another map. Init loads the stage map, places five band characters and starts in MODE_PRE.
 * Update advances the shared frame timer and switches modes: GoNormal starts the track manager,
 * and SetAux runs when the track's time runs out. UpdateScroll, SetGradients and DrawMarkers read
 * the same mode, frame, beat and time-left values each frame to drive camera, colour grading and
 * overlays. On clients, ClientNetReceive replays the mode changes the host makes locally.
 */
namespace CharlieWin.map.specialModes.mode
{
    using CharlieWin.character;
    using CharlieWin.draw;
    using CharlieWin.map;
    using CharlieWin.map.bucket;
    using CharlieWin.map.specialModes.guitar;
    using CharlieWin.sfx;
    using CharlieWin.text;
    using MapEdit.map;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Net;
    using System;
    using System.Text;

    public class TrackFire : SpecialMode
    {
        /// <summary>
        /// Set by SetAux so that the MODE_AUX branch of Update calls SetAux only once. This also
        /// covers a client that learns of MODE_AUX over the network without having run SetAux
        /// itself.
        /// </summary>
        private bool auxInit = false;
        /// <summary>
        /// Slot indices into Game1.character for the performers and the three imps. Update and
        /// SetAux address those slots directly by these values.
        /// </summary>
        private const int CHAR_CHARLIE = 4;
        private const int CHAR_IMP_1 = 9;
        private const int CHAR_IMP_2 = 10;
        private const int CHAR_IMP_3 = 11;
        private const int CHAR_KELLY = 8;
        private const int CHAR_LESTER = 5;
        private const int CHAR_REX = 7;
        private const int CHAR_TOMMY = 6;
        /// <summary>
        /// Beat number seen on the previous UpdateScroll call, so the beat quake fires only on the
        /// call where curBeat advances and not on every frame of that beat.
        /// </summary>
        private int pBeat;
        /// <summary>
        /// Three lines of scene text: indices 0 and 1 are the intro lines and index 2 is the finale
        /// line. Init fills it, so it is null until Init has run.
        /// </summary>
        private StringBuilder[] text;

        /// <summary>
        /// Compares the mode before and after the base read so that each transition is applied
        /// once, on the frame it arrives. A switch into MODE_NORMAL starts the track locally
        /// through GoNormal. A switch into MODE_AUX stops the track, and the next Update then runs
        /// SetAux because auxInit is still false.
        /// </summary>
        internal override void ClientNetReceive(PacketReader reader)
        {
            int prevMode = this.mode;
            base.ClientNetReceive(reader);
            if ((this.mode == MODE_NORMAL) && (prevMode != MODE_NORMAL))
            {
                this.GoNormal();
            }
            if ((this.mode == MODE_AUX) && (prevMode != MODE_AUX))
            {
                Game1.map.specialModeMgr.trackMgr.End();
            }
        }

        /// <summary>
        /// Draws full-screen fades and text overlays keyed to mode and frame, then the track
        /// manager's display. For example, at frame 1.05 in MODE_PRE the first line's alpha is 10 *
        /// 0.05 = 0.5, so it fades in over a tenth of a second.
        /// </summary>
        public override void DrawMarkers()
        {
            if (this.mode == MODE_PRE)
            {
                // White flash left over from the scene cut; its alpha falls from 1 at frame 0 to 0
                // at frame 1.
                if (frame < 1f)
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int) MapEdit.ScrollManager.screenSize.X, (int) MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, 1f - frame));
                }
                if ((frame > 1f) && (frame < 8f))
                {
                    Color white = Color.White;
                    if (frame < 1.1f)
                    {
                        white = new Color(1f, 1f, 1f, 10f * (frame - 1f));
                    }
                    if (frame > 7.9f)
                    {
                        white = new Color(1f, 1f, 1f, 10f * (8f - frame));
                    }
                    CharlieWin.text.Text.DrawText(this.text[0], (MapEdit.ScrollManager.screenSize / 2f) + new Vector2(0f, 200f), white, 1f, 1);
                }
                // The second line appears one second after the first, with the same 0.1-second
                // fade.
                if ((frame > 2f) && (frame < 8f))
                {
                    Color line2Color = Color.White;
                    if (frame < 2.1f)
                    {
                        line2Color = new Color(1f, 1f, 1f, 10f * (frame - 2f));
                    }
                    if (frame > 7.9f)
                    {
                        line2Color = new Color(1f, 1f, 1f, 10f * (8f - frame));
                    }
                    CharlieWin.text.Text.DrawText(this.text[1], (MapEdit.ScrollManager.screenSize / 2f) + new Vector2(0f, 240f), line2Color, 1f, 1);
                }
            }
            else if (this.mode == MODE_NORMAL)
            {
                // GoNormal resets frame to 0, so the two intro lines stay up for the first eight
                // seconds of the performance and fade out over its last tenth of a second.
                if (frame < 8f)
                {
                    Color linesColor = Color.White;
                    if (frame > 7.9f)
                    {
                        linesColor = new Color(1f, 1f, 1f, 10f * (8f - frame));
                    }
                    CharlieWin.text.Text.DrawText(this.text[0], (MapEdit.ScrollManager.screenSize / 2f) + new Vector2(0f, 200f), linesColor, 1f, 1);
                    CharlieWin.text.Text.DrawText(this.text[1], (MapEdit.ScrollManager.screenSize / 2f) + new Vector2(0f, 240f), linesColor, 1f, 1);
                }
            }
            else if (this.mode == MODE_IN)
            {
                // Alpha is frame * 4, so the screen reaches full white at frame 0.25.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int) MapEdit.ScrollManager.screenSize.X, (int) MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, frame * 4f));
            }
            else if (this.mode == MODE_OUT)
            {
                // The reverse of MODE_IN: alpha is 1 at frame 0.25 and 0 at frame 0.5.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int) MapEdit.ScrollManager.screenSize.X, (int) MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, (0.5f - frame) * 4f));
            }
            else if (this.mode == MODE_AUX)
            {
                if (frame < 1f)
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int) MapEdit.ScrollManager.screenSize.X, (int) MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, 1f - frame));
                }
                if (frame > 20f)
                {
                    // Black overlay that deepens from frame 20 to full opacity at frame 30, when
                    // Update ends the mode.
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int) MapEdit.ScrollManager.screenSize.X, (int) MapEdit.ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, (frame - 20f) / 10f));
                }
            }
            TrackMgr trackMgr = Game1.map.specialModeMgr.trackMgr;
            if (this.mode == MODE_NORMAL)
            {
                float timeLeft = trackMgr.GetTimeLeft();
                // White fade-up over the track's last second; alpha is 1 minus the seconds left.
                if (timeLeft < 1f)
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int) MapEdit.ScrollManager.screenSize.X, (int) MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, 1f - timeLeft));
                }
                // From pose 14 on, brightness is forced to 0.7 on odd beats, which gives a strobe
                // that alternates with even beats.
                if ((trackMgr.curPose >= 14) && ((trackMgr.curBeat % 2) != 0))
                {
                    Game1.Map().brite = 0.7f;
                }
            }
            if (this.mode == MODE_AUX)
            {
                Game1.Map().brite = 0.55f;
                // After frame 15 the effects ramp in over five seconds: flicker goes from 0 to 1
                // at 0.2 per second. The burn values keep falling without a clamp, for example to
                // 10 * -0.525 = -5.25 at frame 25.
                if (frame > 15f)
                {
                    float flicker = (frame - 15f) * 0.2f;
                    if (flicker > 1f)
                    {
                        flicker = 1f;
                    }
                    Game1.Map().brite = 0.55f;
                    MapEdit.map.Map mapFX = Game1.Map();
                    mapFX.brite = 0.55f - ((Rand.GetRandomFloat(0.9f, 1f) * flicker) * 0.025f);
                    mapFX.sat = 0.34f - (Rand.GetRandomFloat(0.9f, 1f) * flicker);
                    mapFX.gamma = 0.32f + ((Rand.GetRandomFloat(0.9f, 1f) * (frame - 15f)) * 0.001f);
                    mapFX.burnR = (frame - 15f) * -0.525f;
                    mapFX.burnG = (frame - 15f) * -0.525f;
                    mapFX.burnB = (frame - 15f) * -0.525f;
                }
                if (frame > 20f)
                {
                    // Finale text fades in over frame 20–21, holds, and fades out over frame
                    // 29–30.
                    float alpha = 1f;
                    if (frame < 21f)
                    {
                        alpha = frame - 20f;
                    }
                    if (frame > 29f)
                    {
                        alpha = 30f - frame;
                    }
                    CharlieWin.text.Text.DrawText(this.text[2], MapEdit.ScrollManager.screenSize / 2f, new Color(1f, 1f, 1f, alpha), 1f, 1);
                }
            }
            else if ((this.mode != MODE_PRE) && (frame > 8f))
            {
                trackMgr.Draw();
            }
            base.DrawMarkers();
        }

        internal override void DrawFore()
        {
            // Resets the glow alpha on every foreground draw, so any other value set elsewhere
            // lasts for at most one frame.
            Game1.Map().weatherMgr.glowsMgr.alpha = 0.1f;
        }

        /// <summary>
        /// The scene hides the HUD, damage numbers and health bars, and CanShowInv blocks the
        /// inventory, so nothing overlays the staged performance.
        /// </summary>
        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool GetNoDamageNumbers()
        {
            return true;
        }

        internal override bool GetNoHealthBars()
        {
            return true;
        }

        /// <summary>
        /// Fades the music out over the last five seconds of the finale. At frame 27.5 the volume
        /// is 2.5 / 5 = 0.5, and it reaches 0 at frame 30, when Update kills the mode.
        /// </summary>
        public override float GetMusicVol()
        {
            if ((this.mode == MODE_AUX) && (frame > 25f))
            {
                return ((30f - frame) / 5f);
            }
            return 1f;
        }

        /// <summary>
        /// No character is moved by player input while this mode runs; Update places the performers
        /// itself.
        /// </summary>
        public override int GetCharMove(int ID)
        {
            return CHAR_MOVE_NONE;
        }

        public override void EarlyEnd()
        {
            if (Game1.map.specialModeMgr.trackMgr.active)
            {
                // Ending early stops the guitar, then the base EarlyEnd runs.
                Game1.map.specialModeMgr.trackMgr.guitarMgr.Stop();
            }
            base.EarlyEnd();
        }

        /// <summary>
        /// Starts the track at its first step and restarts the frame timer, so MODE_NORMAL's timing
        /// begins at 0. It is called from Update on the host and from ClientNetReceive on clients.
        /// </summary>
        private void GoNormal()
        {
            Game1.map.specialModeMgr.trackMgr.Init(1);
            this.mode = MODE_NORMAL;
            frame = 0f;
        }

        /// <summary>
        /// Sets up the scene from scratch: it clears the game, loads the stage map, resets
        /// transitions and music, and places the five performers. Their positions must match those
        /// Update writes back every frame, or the performers would jump on the first update.
        /// </summary>
        public override void Init()
        {
            this.text = new StringBuilder[] { new StringBuilder(CharlieText.fireline1), new StringBuilder(CharlieText.fireline2), new StringBuilder(CharlieText.fireline3) };
            this.mode = MODE_PRE;
            frame = 0f;
            this.pBeat = 0;
            this.auxInit = false;
            // Clearing runs before the map read and character setup, so everything placed below
            // survives.
            Game1.Clear();
            Game1.map.Read("map/data/fireclub.zax");
            Game1.player.LeftMapInit();
            Game1.map.transMgr.Clear();
            Music.SetMusic(-1);
            Game1.character[CHAR_CHARLIE].Init(new Vector3(872f, 635f, 0f), -1, "rockcharlie", CharlieWin.character.Character.Team.GoodGuys);
            Game1.character[CHAR_CHARLIE].face = 1;
            Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("estart", true);
            Game1.character[CHAR_LESTER].Init(new Vector3(850f, 473f, 0f), -1, "rocklester", CharlieWin.character.Character.Team.GoodGuys);
            Game1.character[CHAR_LESTER].face = 1;
            Game1.character[CHAR_LESTER].cAnim.SetAnimation("eidle", true);
            Game1.character[CHAR_TOMMY].Init(new Vector3(662f, 711f, 0f), -1, "rocktommy", CharlieWin.character.Character.Team.GoodGuys);
            Game1.character[CHAR_TOMMY].face = 1;
            Game1.character[CHAR_TOMMY].cAnim.SetAnimation("eidle", true);
            Game1.character[CHAR_REX].Init(new Vector3(687f, 544f, 0f), -1, "rockrex", CharlieWin.character.Character.Team.GoodGuys);
            Game1.character[CHAR_REX].face = 1;
            Game1.character[CHAR_REX].cAnim.SetAnimation("eidle", true);
            Game1.character[CHAR_KELLY].Init(new Vector3(998f, 564f, 0f), -1, "rockkelly", CharlieWin.character.Character.Team.GoodGuys);
            Game1.character[CHAR_KELLY].face = 1;
            Game1.character[CHAR_KELLY].cAnim.SetAnimation("eidle", true);
            // Base Init runs last, after mode and frame have been set to their starting values.
            base.Init();
        }

        /// <summary>
        /// Sends only the base state; the mode itself is assumed to be part of it, as
        /// ClientNetReceive reacts to mode changes after the base read.
        /// </summary>
        internal override bool HostNetSend(PacketWriter writer)
        {
            return base.HostNetSend(writer);
        }

        /// <summary>
        /// The track is paused only while it is active, so pausing during the intro or finale does
        /// not touch the track manager.
        /// </summary>
        public override void Pause()
        {
            if (Game1.map.specialModeMgr.trackMgr.active)
            {
                Game1.map.specialModeMgr.trackMgr.Pause();
            }
            base.Pause();
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        /// <summary>
        /// Mirrors Pause: the track is resumed only if it is active, then base state resumes.
        /// </summary>
        public override void Unpause()
        {
            if (Game1.map.specialModeMgr.trackMgr.active)
            {
                Game1.map.specialModeMgr.trackMgr.Resume();
            }
            base.Unpause();
        }

        /// <summary>
        /// Adds mode- and time-based offsets to the colour grading before the base applies its own.
        /// The intro and performance join without a jump: MODE_PRE adds (2.0 - 1.75) * 10 = 2.5
        /// brightness just before GoNormal, and MODE_NORMAL starts with (1 - 0) * 2.5 = 2.5,
        /// falling to 0 after one second.
        /// </summary>
        internal override void SetGradients(MapFX mapFx)
        {
            switch (this.mode)
            {
                case MODE_PRE:
                    if (frame > 1.75f)
                    {
                        mapFx.brite += (frame - 1.75f) * 10f;
                    }
                    break;

                case MODE_NORMAL:
                    if (frame < 1f)
                    {
                        mapFx.brite += (1f - frame) * 2.5f;
                    }
                    // From beat 128, the beat number cycles small boosts. Beat % 4 picks
                    // brightness, red, green or blue, and multiples of 5 and 7 add extra
                    // brightness. For example, beat 140 is divisible by 4, 5 and 7, so it adds
                    // 0.03 brightness.
                    if (Game1.map.specialModeMgr.trackMgr.curBeat >= 128)
                    {
                        if ((Game1.map.specialModeMgr.trackMgr.curBeat % 4) == 0)
                        {
                            mapFx.brite += 0.01f;
                        }
                        if ((Game1.map.specialModeMgr.trackMgr.curBeat % 4) == 1)
                        {
                            mapFx.tR += 0.01f;
                        }
                        if ((Game1.map.specialModeMgr.trackMgr.curBeat % 4) == 2)
                        {
                            mapFx.tG += 0.01f;
                        }
                        if ((Game1.map.specialModeMgr.trackMgr.curBeat % 4) == 3)
                        {
                            mapFx.tB += 0.01f;
                        }
                        if ((Game1.map.specialModeMgr.trackMgr.curBeat % 5) == 0)
                        {
                            mapFx.brite += 0.01f;
                        }
                        if ((Game1.map.specialModeMgr.trackMgr.curBeat % 7) == 0)
                        {
                            mapFx.brite += 0.01f;
                        }
                    }
                    // Darkening ramps in over the first ten seconds of the performance (0.1 per
                    // second, clamped to 1) and then holds.
                    float darken = frame * 0.1f;
                    if (darken > 1f)
                    {
                        darken = 1f;
                    }
                    mapFx.bR -= darken * 0.6f;
                    mapFx.bG -= darken * 0.6f;
                    mapFx.bB -= darken * 0.6f;
                    mapFx.burnR -= darken * 2f;
                    mapFx.burnG -= darken * 2f;
                    mapFx.burnB -= darken * 2f;
                    QuakeManager.SetQuake(0.1f);
                    FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.1f);
                    // Brightness pulse at each whole second of frame: it rises to 0.1 at 0.1 s
                    // past the second and falls back to 0 by 0.2 s.
                    float secondFrac = frame - ((int) frame);
                    if (secondFrac < 0.1f)
                    {
                        mapFx.brite += secondFrac;
                    }
                    else if (secondFrac < 0.2f)
                    {
                        mapFx.brite += 0.2f - secondFrac;
                    }
                    float timeLeft = Game1.map.specialModeMgr.trackMgr.GetTimeLeft();
                    // Flash around 20 seconds left. It builds from 21 to 20 seconds at 2.5 per
                    // second, then from 20 to 19.75 seconds falls from 2.5 to 0 at 10 per second.
                    if ((timeLeft > 19.75f) && (timeLeft <= 20f))
                    {
                        mapFx.brite += (timeLeft - 19.75f) * 10f;
                    }
                    if ((timeLeft < 21f) && (timeLeft > 20f))
                    {
                        mapFx.brite += (21f - timeLeft) * 2.5f;
                    }
                    // Below 20 seconds, a red-orange base shift ramps in over one second. Below 10
                    // seconds, an oscillating red and green tint and a stronger green and blue
                    // burn also ramp in over one second.
                    if (timeLeft < 20f)
                    {
                        float baseShift = 20f - timeLeft;
                        if (baseShift > 1f)
                        {
                            baseShift = 1f;
                        }
                        mapFx.bR += baseShift;
                        mapFx.bG += baseShift * 0.5f;
                        if (timeLeft < 10f)
                        {
                            float tint = 10f - timeLeft;
                            if (tint > 1f)
                            {
                                tint = 1f;
                            }
                            mapFx.tR += ((((float) Math.Cos((double) (frame * 3f))) * 0.3f) + 1f) * tint;
                            mapFx.tG += ((((float) Math.Sin((double) (frame * 5f))) * 0.3f) + 0.3f) * tint;
                            mapFx.burnG -= tint;
                            mapFx.burnB -= tint * 2f;
                        }
                    }
                    break;

                case MODE_AUX:
                    // Same oscillating tint as the end of the performance, applied at full
                    // strength for the whole finale.
                    mapFx.tR += (((float) Math.Cos((double) (frame * 3f))) * 0.3f) + 1f;
                    mapFx.tG += (((float) Math.Sin((double) (frame * 5f))) * 0.3f) + 0.3f;
                    break;
            }
            base.SetGradients(mapFx);
        }

        /// <summary>
        /// Sets the camera each frame. The orig and dest values assigned here are defaults that the
        /// MODE_AUX branch replaces.
        /// </summary>
        internal override void UpdateScroll()
        {
            base.origVec = new Vector2(574f, 441f);
            base.origZoom = -7f;
            base.destVec = new Vector2(566f, 228f);
            base.destZoom = -1.5f;
            // Quakes on every even beat after beat 112, once per beat, because pBeat holds the
            // previous call's beat.
            if (((Game1.map.specialModeMgr.trackMgr.curBeat > this.pBeat) && (Game1.map.specialModeMgr.trackMgr.curBeat > 112)) && ((Game1.map.specialModeMgr.trackMgr.curBeat % 2) == 0))
            {
                QuakeManager.SetQuake(Rand.GetRandomFloat(0.1f, 0.3f));
            }
            this.pBeat = Game1.map.specialModeMgr.trackMgr.curBeat;
            switch (this.mode)
            {
                case MODE_PRE:
                    // Camera starts 600 units right of its orbit point, from (2 - frame) * 300 at
                    // frame 0, and slides in as frame nears 2. Zoom -6 matches MODE_NORMAL's first
                    // zoom, -8 + cos(0) * 2 = -6.
                    base.destVec = new Vector2(1080f + (((float) Math.Cos((double) ((2f - frame) * 0.5f))) * 100f) + 100f, 519f + (((float) Math.Sin((double) ((2f - frame) * 0.35f))) * 100f) + 100f);
                    base.destZoom = -6f;
                    MapEdit.ScrollManager.scroll = base.destVec;
                    MapEdit.ScrollManager.zoom = base.destZoom;
                    MapEdit.ScrollManager.scroll.X += (2f - frame) * 300f;
                    break;

                case MODE_NORMAL:
                    // Wide orbit over the stage: a slow elliptical drift plus a zoom that swings
                    // between -10 and -6.
                    base.destVec = new Vector2(980f + (((float) Math.Cos((double) (frame * 0.5f))) * 100f) + 100f, 519f + (((float) Math.Sin((double) (frame * 0.35f))) * 100f) + 100f);
                    base.destZoom = -8f + (((float) Math.Cos((double) (frame * 0.4f))) * 2f);
                    if (Game1.map.specialModeMgr.trackMgr.curBeat >= 128)
                    {
                        // The track past beat 128 is split into 16-beat sections, and section % 10
                        // picks a close-up. For example, beat 192 gives (192 - 128) / 16 = 4,
                        // which is the CHAR_TOMMY shot; beat 176 gives 3, which matches no case
                        // and keeps the wide orbit. Sections 0, 2, 4 and 6 frame one performer
                        // each.
                        int section = Game1.map.specialModeMgr.trackMgr.curBeat - 0x80;
                        section /= 0x10;
                        switch ((section % 10))
                        {
                            case 0:
                                base.destVec = new Vector2(Game1.character[CHAR_CHARLIE].loc.X + 20f, Game1.character[CHAR_CHARLIE].loc.Y - 80f);
                                base.destZoom = -5f;
                                base.destZoom -= (1f + ((float) Math.Cos((double) frame))) * 0.5f;
                                base.destVec += new Vector2(((float) Math.Cos((double) (frame * 0.55f))), ((float) Math.Sin((double) (frame * 0.55f)))) * new Vector2(40f, 20f);
                                break;

                            case 2:
                                base.destVec = new Vector2(Game1.character[CHAR_LESTER].loc.X, Game1.character[CHAR_LESTER].loc.Y - 80f);
                                base.destZoom = -5f;
                                base.destZoom -= (1f + ((float) Math.Cos((double) frame))) * 0.5f;
                                base.destVec += new Vector2(((float) Math.Cos((double) (frame * 0.55f))), ((float) Math.Sin((double) (frame * 0.55f)))) * new Vector2(40f, 20f);
                                break;

                            case 4:
                                base.destVec = new Vector2(Game1.character[CHAR_TOMMY].loc.X, Game1.character[CHAR_TOMMY].loc.Y - 80f);
                                base.destZoom = -5f;
                                base.destZoom -= (1f + ((float) Math.Cos((double) frame))) * 0.5f;
                                base.destVec += new Vector2(((float) Math.Cos((double) (frame * 0.55f))), ((float) Math.Sin((double) (frame * 0.55f)))) * new Vector2(40f, 20f);
                                break;

                            case 6:
                                base.destVec = new Vector2(Game1.character[CHAR_REX].loc.X, Game1.character[CHAR_REX].loc.Y - 80f);
                                base.destZoom = -4f;
                                base.destZoom -= (1f + ((float) Math.Cos((double) frame))) * 0.5f;
                                base.destVec += new Vector2(((float) Math.Cos((double) (frame * 0.55f))), ((float) Math.Sin((double) (frame * 0.55f)))) * new Vector2(40f, 20f);
                                break;
                        }
                    }
                    // In the last 25 seconds this overrides any section shot. The camera frames
                    // CHAR_CHARLIE and zooms out 0.1 per second, while blending toward (2300, 100)
                    // at zoom -6. The blend input p runs from 0 at 25 seconds left to 1 at 5
                    // seconds left; at 15 seconds left p is 0.5. It then holds at 1.
                    if (Game1.map.specialModeMgr.trackMgr.GetTimeLeft() < 25f)
                    {
                        base.destVec = new Vector2(Game1.character[CHAR_CHARLIE].loc.X + 120f, Game1.character[CHAR_CHARLIE].loc.Y - 80f);
                        base.destZoom = -5f;
                        base.destZoom -= (1f + ((float) Math.Cos((double) frame))) * 0.5f;
                        base.destVec += new Vector2(((float) Math.Cos((double) (frame * 0.55f))), ((float) Math.Sin((double) (frame * 0.55f)))) * new Vector2(40f, 20f);
                        float timeLeft = Game1.map.specialModeMgr.trackMgr.GetTimeLeft();
                        base.destZoom -= (25f - timeLeft) * 0.1f;
                        Vector2 endVec = new Vector2(2300f, 100f);
                        float endZoom = -6f;
                        float p = 1f;
                        if (timeLeft > 5f)
                        {
                            p = (25f - timeLeft) / 20f;
                        }
                        base.destVec = (Trig.GetCosProg(p) * (endVec - base.destVec)) + base.destVec;
                        base.destZoom = (Trig.GetCosProg(p) * (endZoom - base.destZoom)) + base.destZoom;
                    }
                    // The camera is set directly rather than eased, and quake adds a random jitter
                    // scaled by the current quake strength.
                    MapEdit.ScrollManager.scroll = base.destVec;
                    MapEdit.ScrollManager.zoom = base.destZoom;
                    MapEdit.ScrollManager.scroll += QuakeManager.quake * Rand.GetRandomVec2(-5f, 5f, -5f, 5f);
                    break;

                case MODE_AUX:
                    base.origVec = new Vector2(5309f, 20f);
                    base.origZoom = -12f;
                    base.destVec = new Vector2(7609f, 530f);
                    base.destZoom = -14f;
                    // Over the first 15 seconds the camera travels from origVec to destVec, with a
                    // vertical arc of 200 * (1 - cos(2π t)) added to Y. At frame 7.5 (t = 0.5) the
                    // arc peaks at 400, and it is 0 at both ends.
                    if (frame < 15f)
                    {
                        MapEdit.ScrollManager.scroll = base.origVec + ((base.destVec - base.origVec) * Trig.GetCosProg(frame / 15f));
                        MapEdit.ScrollManager.zoom = base.origZoom + ((base.destZoom - base.origZoom) * Trig.GetCosProg(frame / 15f));
                        MapEdit.ScrollManager.scroll.Y += (200f * (((float) Math.Cos((double) ((frame / 15f) * MathHelper.TwoPi))) - 1f)) * -1f;
                    }
                    else
                    {
                        MapEdit.ScrollManager.scroll = base.destVec;
                        MapEdit.ScrollManager.zoom = base.destZoom;
                        // Weak residual quake is cut to zero so the held shot settles, while
                        // stronger quakes still shake it.
                        if (QuakeManager.quake < 0.05f)
                        {
                            QuakeManager.quake = 0f;
                        }
                        MapEdit.ScrollManager.scroll += QuakeManager.GetQuakeVec();
                        if (frame > 15f)
                        {
                            // Random zoom jitter and the screen burst ramp in over the first
                            // second after frame 15, matching the flicker in DrawMarkers.
                            float alpha = frame - 15f;
                            if (alpha > 1f)
                            {
                                alpha = 1f;
                            }
                            MapEdit.ScrollManager.zoom += (Rand.GetRandomFloat(-1f, 1f) * alpha) * 0.1f;
                            FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.1f * alpha);
                        }
                    }
                    break;

                default:
                    // Modes other than PRE, NORMAL and AUX hold a fixed shot at origVec and
                    // origZoom.
                    MapEdit.ScrollManager.scroll = base.origVec;
                    MapEdit.ScrollManager.zoom = base.origZoom;
                    break;
            }
        }

        /// <summary>
        /// Runs the per-frame script for the current mode, then the base update. Player characters
        /// and performers are pinned every frame so that nothing else moves them during the scene.
        /// </summary>
        public override void Update()
        {
            // Slots 0–3 that exist are parked at Y 2000 in the "jmid" animation, which keeps them
            // out of the staged shots.
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists)
                {
                    Game1.character[i].loc.Y = 2000f;
                    Game1.character[i].cAnim.SetAnimation("jmid");
                }
            }
            Game1.character[CHAR_CHARLIE].loc = new Vector3(872f, 635f, 0f);
            Game1.character[CHAR_LESTER].loc = new Vector3(850f, 473f, 0f);
            Game1.character[CHAR_TOMMY].loc = new Vector3(662f, 711f, 0f);
            Game1.character[CHAR_REX].loc = new Vector3(687f, 544f, 0f);
            Game1.character[CHAR_KELLY].loc = new Vector3(998f, 564f, 0f);
            float prevFrame = base.frame;
            switch (this.mode)
            {
                case MODE_PRE:
                    base.frame += Game1.frameTime;
                    // The sound plays once, on the frame where frame crosses 1, not on every frame
                    // after.
                    if ((prevFrame < 1f) && (base.frame >= 1f))
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    if (base.frame > 2f)
                    {
                        this.GoNormal();
                    }
                    break;

                case MODE_AUX:
                    if (!this.auxInit)
                    {
                        this.SetAux();
                    }
                    float lastFrame = base.frame;
                    base.frame += Game1.frameTime;
                    // Spawns a runner each time frame * 2 crosses an integer, once per half second
                    // after frame 3. For example, lastFrame 3.49 gives 6 and frame 3.51 gives 7,
                    // so a runner spawns.
                    if ((base.frame > 3f) && (((int) (base.frame * 2f)) != ((int) (lastFrame * 2f))))
                    {
                        int index = -1;
                        if (Rand.CoinToss(0.5f))
                        {
                            index = CharlieWin.map.bucket.Bucket.MakeMonster("runningman", true, false);
                        }
                        else
                        {
                            index = CharlieWin.map.bucket.Bucket.MakeMonster("runningbro", true, false);
                        }
                        // MakeMonster can return -1; only a valid slot is configured. The new
                        // character is set to the burning-club AI with a random health, and its X
                        // is placed just left of the screen's left edge, up to 100 units further
                        // left.
                        if (index > -1)
                        {
                            Game1.character[index].hp = Rand.GetRandomFloat(0f, 100f);
                            Game1.character[index].charAI.aiDef = CharlieWin.ai.AICatalog.AIDEF_BURNING_CLUB_MAN;
                            Game1.character[index].charAI.jobFrame = -1f;
                            Game1.character[index].loc.X = MapEdit.ScrollManager.GetRealLoc(new Vector2(-50f, 0f), 1f).X;
                            Game1.character[index].loc.X += Rand.GetRandomFloat(-100f, 0f);
                        }
                    }
                    // One bass hit per whole second from frame 15 up to frame 25, at most ten
                    // hits.
                    if (((base.frame >= 15f) && (base.frame < 25f)) && (((int) lastFrame) != ((int) base.frame)))
                    {
                        Sound.PlaySnd(Sound.Category.FX, "bass");
                    }
                    // The mode ends here. Music is stopped before Kill, and the transition goes to
                    // the next map.
                    if (base.frame > 30f)
                    {
                        Music.SetMusic(-1);
                        base.Kill();
                        Game1.map.transMgr.InstantBlackTrans("mallout");
                    }
                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE_SMASH, new Vector3(Rand.GetRandomFloat(5140f, 5240f), 800f, 300f), Rand.GetRandomVec3(-20f, 100f, -20f, 20f, 10f, 1000f), Rand.GetRandomFloat(0f, 2f), 0f, 0, -1);
                    break;

                default:
                    // The default branch runs the intro fades and the performance. It advances the
                    // track each frame and reads its beat and remaining time.
                    base.frame += Game1.frameTime;
                    Game1.map.specialModeMgr.trackMgr.Update();
                    TrackMgr trackMgr = Game1.map.specialModeMgr.trackMgr;
                    float timeLeft = trackMgr.GetTimeLeft();
                    // From beat 0x27e on, two fixed fire sources emit particles every frame.
                    if (trackMgr.curBeat >= 0x27e)
                    {
                        Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE_SMASH, new Vector3(0x44c, 400f, 0f), Rand.GetRandomVec3(-20f, 20f, -20f, 20f, 500f, 1600f), Rand.GetRandomFloat(1f, 2f), 0f, 0, -1);
                        Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE_SMASH, new Vector3(1000f, 900f, 0f), Rand.GetRandomVec3(-20f, 20f, -20f, 20f, 900f, 1500f), Rand.GetRandomFloat(1f, 2f), 0f, 0, -1);
                    }
                    if (timeLeft < 20f)
                    {
                        // Creates the three imps only once, in empty slots 9–11, and keeps them
                        // until SetAux clears them.
                        for (int i = 0; i < 3; i++)
                        {
                            if (!Game1.character[CHAR_IMP_1 + i].exists)
                            {
                                Game1.character[CHAR_IMP_1 + i].Init(new Vector3(2300f, 500f, 500f), -1, "imp", CharlieWin.character.Character.Team.BadGuys);
                            }
                        }
                        for (int j = 0; j < 3; j++)
                        {
                            // Each imp circles (2300, 900, 900), with a phase offset per index and
                            // a radius scaled by 0.8, 0.9 and 1.0. Above 13 seconds left their
                            // target is raised in Z, for example by 2100 at 20 seconds left, so
                            // they descend over seven seconds. Each frame they move half the
                            // remaining distance.
                            Vector3 impTarget = new Vector3(2300f, 900f, 900f) + ((new Vector3(((float) Math.Cos((double) (base.frame + (j * 1.3f)))), ((float) Math.Sin((double) (base.frame + (j * 1.3f)))), ((float) Math.Cos((double) ((base.frame * 10f) + (j * 3.7f))))) * new Vector3(400f, 300f, 40f)) * ((j * 0.1f) + 0.8f));
                            if (timeLeft > 13f)
                            {
                                impTarget.Z += (timeLeft - 13f) * 300f;
                            }
                            if (impTarget.X > Game1.character[CHAR_IMP_1 + j].loc.X)
                            {
                                Game1.character[CHAR_IMP_1 + j].face = 1;
                            }
                            else
                            {
                                Game1.character[CHAR_IMP_1 + j].face = 0;
                            }
                            Game1.character[CHAR_IMP_1 + j].loc += (impTarget - Game1.character[CHAR_IMP_1 + j].loc) * 0.5f;
                            Game1.character[CHAR_IMP_1 + j].traj = new Vector3();
                            Game1.character[CHAR_IMP_1 + j].state = 1;
                            Game1.character[CHAR_IMP_1 + j].cAnim.SetAnimation("gas");
                        }
                    }
                    // In the last ten seconds, fire rises across the visible view. The ramp
                    // reaches 1 after about 3.3 seconds; as it grows, particle size grows and the
                    // spawn offset drops from 700 to 300.
                    if (timeLeft < 10f)
                    {
                        Vector2 realLoc = MapEdit.ScrollManager.GetRealLoc(new Vector2(), -1f);
                        Vector2 viewEnd = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize, -1f);
                        float endElapsed = 10f - timeLeft;
                        float ramp = endElapsed * 0.3f;
                        if (ramp > 1f)
                        {
                            ramp = 1f;
                        }
                        Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIRE_SMASH, Rand.GetRandomVec3(realLoc.X, viewEnd.X, viewEnd.Y, viewEnd.Y, -1f, -1f) + new Vector3(0f, 300f + (400f - (ramp * 400f)), 0f), Rand.GetRandomVec3(-20f, 20f, -20f, 20f, 500f, 1600f), Rand.GetRandomFloat(1f, 4f) * ramp, 0f, 0, -1);
                        // Runners spawn once per whole second here, not per half second. Unlike in
                        // the finale, the new runner's health is scaled down from its default
                        // rather than replaced.
                        if ((base.frame > 3f) && (((int) base.frame) != ((int) prevFrame)))
                        {
                            int index = -1;
                            if (Rand.CoinToss(0.5f))
                            {
                                index = CharlieWin.map.bucket.Bucket.MakeMonster("runningman", true, false);
                            }
                            else
                            {
                                index = CharlieWin.map.bucket.Bucket.MakeMonster("runningbro", true, false);
                            }
                            if (index > -1)
                            {
                                Game1.character[index].loc.X += Rand.GetRandomFloat(-100f, 0f);
                                Game1.character[index].hp *= Rand.GetRandomFloat(0f, 1f);
                                Game1.character[index].charAI.aiDef = CharlieWin.ai.AICatalog.AIDEF_BURNING_CLUB_MAN;
                                Game1.character[index].charAI.jobFrame = -1f;
                                Game1.character[index].loc.X = MapEdit.ScrollManager.GetRealLoc(new Vector2(-50f, 0f), 1f).X;
                            }
                        }
                    }
                    // charBeatSignal entries above -1 mark a hit for a performer on this frame and
                    // trigger that performer's animation. For CHAR_CHARLIE, the two coin tosses
                    // give evox1 a 0.33 chance and evox2 and evox3 about 0.335 each.
                    if (trackMgr.charBeatSignal[2] > -1)
                    {
                        if (Rand.CoinToss(0.33f))
                        {
                            Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("evox1", true);
                        }
                        else if (Rand.CoinToss(0.5f))
                        {
                            Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("evox2", true);
                        }
                        else
                        {
                            Game1.character[CHAR_CHARLIE].cAnim.SetAnimation("evox3", true);
                        }
                    }
                    if (trackMgr.charBeatSignal[3] > -1)
                    {
                        Game1.character[CHAR_LESTER].cAnim.SetAnimation("estrum", true);
                    }
                    if (trackMgr.charBeatSignal[4] > -1)
                    {
                        Game1.character[CHAR_TOMMY].cAnim.SetAnimation("estrum", true);
                    }
                    if (trackMgr.charBeatSignal[5] > -1)
                    {
                        Game1.character[CHAR_KELLY].cAnim.SetAnimation("etrump", true);
                    }
                    // The drum value picks the hit: 0 plays crash, 2 plays snare, and any other
                    // value plays tom.
                    if (trackMgr.charBeatSignal[1] > -1)
                    {
                        switch (trackMgr.charBeatSignal[1])
                        {
                            case 0:
                                Game1.character[CHAR_REX].cAnim.SetAnimation("crash", true);
                                break;

                            case 2:
                                Game1.character[CHAR_REX].cAnim.SetAnimation("snare", true);
                                break;

                            default:
                                Game1.character[CHAR_REX].cAnim.SetAnimation("tom", true);
                                break;
                        }
                    }
                    // When the track runs out, it is ended before SetAux switches to MODE_AUX.
                    // That way clients see MODE_AUX next and end their own track in
                    // ClientNetReceive.
                    if (trackMgr.GetTimeLeft() <= 0f)
                    {
                        trackMgr.End();
                        this.SetAux();
                    }
                    break;
            }
            base.Update();
        }

        /// <summary>
        /// Switches to the finale. It sets the "trackfire" player flag, restarts frame, adds four
        /// foreground figures, removes the three imps from slots 9–11, and starts the drone music.
        /// The current camera is saved as origVec and origZoom.
        /// </summary>
        private void SetAux()
        {
            Game1.player.SetFlags("trackfire");
            this.mode = MODE_AUX;
            frame = 0f;
            Game1.foreCharMgr.AddChar(new Vector3(8039f, 806f, 0f), "idle", 0, 0, -2f, "mortimer", 0f);
            Game1.foreCharMgr.AddChar(new Vector3(8339f, 806f, 0f), "idle", 0, 0, -2f, "circe", 0f);
            Game1.foreCharMgr.AddChar(new Vector3(7739f, 836f, 0f), "idle", 0, 0, -2f, "imp", 0f);
            Game1.foreCharMgr.AddChar(new Vector3(7539f, 836f, 0f), "idle", 0, 0, -2f, "imp", 0f);
            Game1.character[CHAR_IMP_1].exists = false;
            Game1.character[CHAR_IMP_3].exists = false;
            Game1.character[CHAR_IMP_2].exists = false;
            // Set here so that Update's MODE_AUX branch does not call SetAux again on later
            // frames.
            this.auxInit = true;
            Music.SetMusic(Music.TRACK_DRONE);
            base.origVec = MapEdit.ScrollManager.scroll;
            base.origZoom = MapEdit.ScrollManager.zoom;
        }
    }
}
