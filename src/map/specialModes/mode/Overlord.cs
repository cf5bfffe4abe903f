/*
 * Runs a scripted camera cut followed by an endless run of spawned background characters. Update
 * drives a frame clock through mode 0: it captures the starting camera and sets a fixed target,
 * plays a sound at 2, triggers a brightness effect at 3.5 and spawns fireballs, then switches to
 * mode 2 at frame 9. SetGradients, UpdateScroll and GetBright all read the same frame value to
 * desaturate, pan, zoom and shake the view in step during mode 0. In mode 2 the four player slots
 * have their HP pinned to the values captured in Init, while trolley characters are spawned off
 * the screen edges in short bursts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.map.bucket;
using CharlieWin.menu;
using CharlieWin.sfx;
using MapEdit;
using MapEdit.map;

namespace CharlieWin.map.specialModes.mode
{
    public class Overlord : SpecialMode
    {

        /// <summary>
        /// HP of character slots 0 to 3 as captured by Init; mode 2 writes these back on every
        /// update.
        /// </summary>
        float[] startHP = new float[4];

        public override void Init()
        {
            // Snapshot HP before the cut starts so that mode 2 can hold each player at this value.
            for (int n = 0; n < 4; n++)
                startHP[n] = Game1.character[n].hp;

            frame = 0;
            mode = 0;

            base.Init();
        }

        public override int GetCharMove(int ID)
        {
            // Movement value 3 applies only during the mode 0 cut; mode 2 returns 0.
            if (mode == 0)
                return 3;

            return 0;

        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        internal override bool GetCinemaBars()
        {
            return mode == 0;
        }

        internal override bool GetNoDamageNumbers()
        {
            return true;
        }

        internal override bool GetNoHealthBars()
        {
            return true;
        }

        internal override void SetGradients(MapFX mapFx)
        {
            // Desaturation follows a 0 to 1 envelope: 0 before frame 2, eased up from 2 to 4, held
            // at 1 from 4 to 7, eased down from 7 to 9. At frame 3 the ease gets (3-2)/2 = 0.5.
            if (mode == 0)
            {
                // satToWhite
                float prg = 0;
                if (frame >= 2)
                {
                    if (frame < 4)
                        prg = Trig.GetCosProg((frame - 2) / (4 - 2));
                    else if (frame < 7)
                        prg = 1;
                    else if (frame < 9)
                        prg = Trig.GetCosProg((9 - frame) / (9 - 7));
                }

                // At the envelope peak, saturation drops by 0.85.
                mapFx.sat -= prg * 0.85f;

            }

            base.SetGradients(mapFx);
        }

        internal override void UpdateScroll()
        {
            // The camera is driven only during the mode 0 cut; in mode 2 it is left alone.
            if (mode != 0)
                return;

            float prg = 0;
            // Same envelope as SetGradients, so the burst, the desaturation and the camera move
            // rise and fall together.
            if (frame >= 2)
            {
                if (frame < 4)
                {
                    prg = Trig.GetCosProg((frame - 2) / (4 - 2));
                    // Burst centred within 0.01 of the screen middle, with strength just under
                    // half the envelope.
                    FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.49f, 0.51f), prg * Rand.GetRandomFloat(0.49f, 0.5f));
                }
                else if (frame < 7)
                {
                    prg = 1;
                    FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.49f, 0.51f), prg * Rand.GetRandomFloat(0.49f, 0.5f));
                }
                else if (frame < 9)
                {
                    prg = Trig.GetCosProg((9 - frame) / (9 - 7));
                    FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.49f, 0.51f), prg * Rand.GetRandomFloat(0.49f, 0.5f));
                }
            }


            // Between frames 1 and 2 prg is still 0, so the camera is held at origVec. Update
            // refreshes origVec while frame is below 2.
            if (frame >= 1)
            {

                // Linear blend from the captured camera to the fixed target (3000, -310) at zoom
                // -15, weighted by the envelope.
                ScrollManager.scroll = (prg * (destVec - origVec)) + origVec;
                ScrollManager.zoom = (prg * (destZoom - origZoom)) + origZoom;

                if (prg > 0)
                {
                    // Shake of up to 15 units per axis plus a zoom jitter of up to 0.05, both
                    // scaled by the envelope so they fade out with the move.
                    ScrollManager.scroll += Rand.GetRandomVec2(-15, 15, -15, 15) * prg;
                    ScrollManager.zoom += Rand.GetRandomFloat(0, 0.05f) * prg;
                }
            }


        }

        public override bool IsAnimatedInvUse()
        {
            return false;
        }

        internal override bool GetBucketBlock()
        {
            return mode == 0;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool CanJoin()
        {
            return false;
        }

        internal override float GetBright()
        {
            if (mode == 0)
            {
                float flash = 0;
                // Darkening runs only for frames strictly between 3 and 8. Inside that range the
                // frame < 4 branch gives frame-3, the plateau gives 1 up to 7, and the tail gives
                // 8-frame.
                if (frame > 3 && frame < 8)
                {
                    if (frame < 4)
                        flash = frame - 3;
                    else if (frame < 7)
                        flash = 1;
                    else
                        flash = 8 - frame;
                }


                // Brightness drops to 0.5 at full flash. For example, frame 7.5 gives flash 0.5
                // and returns 0.75.
                return 1 - flash * 0.5f;
            }


            return base.GetBright();
        }

        public override void Update()
        {

            float oldFrame = frame;


            switch (mode)
            {
                case 0:
                    frame += Game1.frameTime;
                    // Each threshold fires once, on the update whose step crosses it from oldFrame
                    // to frame.
                    if (oldFrame < 2 && frame >= 2)
                        Sound.PlaySnd(Sound.Category.FX, "hellvox");

                    if (oldFrame < 3.5f && frame >= 3.5f)
                        Game1.camMgr.fxBrite[1].Set();

                    // After 3.5, a fireball spawns whenever frame*4 moves to a new integer, so
                    // about four per frame unit and at most one per update. For example, 3.74 to
                    // 3.76 crosses 15.
                    if (frame > 3.5f)
                    {
                        if ((int)(oldFrame * 4) != (int)(frame * 4))
                        {
                            // Fireballs appear within 1000 of the target X, at height 800 to 1200
                            // and depth 2000.
                            Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.FIREBALL, Rand.GetRandomVec3(destVec.X - 1000, destVec.X + 1000, 800, 1200, 2000, 2000),
                                             Rand.GetRandomVec3(-500, 500, 0, 0, 400, -500), 1f, 0f, 0, 0);
                        }
                    }

                    // While frame is below 2, the camera's current position is recorded as the
                    // start of the move that UpdateScroll begins at frame 2.
                    if (frame < 2)
                    {
                        origVec = ScrollManager.scroll;
                        destVec = new Vector2(3000, -310);
                        origZoom = ScrollManager.zoom;
                        destZoom = -15;
                    }

                    // Mode 0 hands over to mode 2 with the clock reset. Mode 1 is never entered
                    // here.
                    if (frame >= 9)
                    {
                        mode = 2;
                        frame = 0;
                    }

                    break;

                case 2:
                    // Player HP is rewritten on every update, so damage taken in mode 2 does not
                    // persist.
                    for (int n = 0; n < 4; n++)
                    {
                        Game1.character[n].hp = startHP[n];
                    }
                    frame += Game1.frameTime;

                    // Spawns happen only while the whole part of frame mod 20 is below 3 and frame
                    // crosses a half-unit boundary. The first window gets 0.5 through 2.5 (five
                    // chances); later windows such as 20.0 to 22.5 get six.
                    if (((int)(frame) % 20)<3 && (int)(oldFrame * 2) != (int)(frame * 2))
                    {
                        if (Rand.CoinToss(0.5f))
                        {
                            // Left-edge spawn: screen X -200, Y 0 to 400, converted with depth -6,
                            // the same value passed to AddChar. The last argument is 900 scaled by
                            // 0.8 to 1.5, giving 720 to 1350.
                            Vector2 loc = ScrollManager.GetRealLoc(new Vector2(-200, Rand.GetRandomFloat(0, 400)), -6);
                            // trolleys
                            Game1.foreCharMgr.AddChar(new Vector3(loc.X, loc.Y, 0), "hover", 2, 1, -6f, "trolly", 900*Rand.GetRandomFloat(0.8f,1.5f));
                        } else {
                            // Right-edge spawn: 200 past the screen width and 100 to 300 below the
                            // screen bottom.
                            Vector2 loc = ScrollManager.GetRealLoc(new Vector2(ScrollManager.screenSize.X+200, Rand.GetRandomFloat(ScrollManager.screenSize.Y+100, ScrollManager.screenSize.Y+300)), -6);
                            Game1.foreCharMgr.AddChar(new Vector3(loc.X, loc.Y, 0), "hover", 1, 0, -6f, "trolly", 900 * Rand.GetRandomFloat(0.8f,1.5f));
                        }
                    }

                    break;
            }

            base.Update();
        }
    }
}
