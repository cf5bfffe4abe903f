/*
 * Runs a burger-building puzzle and its payoff cutscene as a small state machine on mode. It
 * starts idle in mode 3, where the host passes each weapon particle that lands in the grinder to
 * GrinderDrop. GrinderDrop advances progress through a fixed six-ingredient order, or resets it to
 * zero on a wrong item. Finishing the order sets a map script flag and switches to mode 0, where
 * Update and UpdateScroll pan and zoom the camera to the maker, spawn the burger character and
 * move on to mode 2. Mode 2 slides the camera left for three seconds, copying its target into
 * catalog mode 10, then ends with Kill. progress goes from host to client as one byte and sets how
 * many of the six indicator lights DrawFore lights.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using MapEdit.map;
using CharlieWin;
using CharlieWin.netplay;
using CharlieWin.draw;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class BurgerMake : SpecialMode
    {
        private const int PROG_BUN = 1;
        private const int PROG_TOMATOES = 2;
        private const int PROG_ONIONS = 3;
        private const int PROG_LETTUCE = 4;
        private const int PROG_MEAT = 5;
        private const int PROG_BUN_2 = 6;

        private const int WEAP_LETTUCE = 63;
        private const int WEAP_TOMATOES = 64;
        private const int WEAP_ONIONS = 65;
        private const int WEAP_MEAT = 66;
        private const int WEAP_BUN = 67;

        /// <summary>
        /// Count of ingredients accepted in the current run, 0 to 6. GrinderDrop sets it on the
        /// host and ClientNetReceive sets it on clients; DrawFore reads it as the number of lit
        /// slots.
        /// </summary>
        private int progress;

        public override void Init()
        {
            progress = 0;
            frame = 0f;
            this.mode = 3; // don't make it happen yet
        }

        internal override void SetGradients(MapFX mapFx)
        {
            base.SetGradients(mapFx);
        }

        /// <summary>
        /// Only the cutscene modes 0 and 2 hide the HUD; the waiting mode 3 keeps it.
        /// </summary>
        internal override bool GetHideHUD()
        {
            return mode == 0 || mode == 2;
        }

        internal override bool GetCinemaBars()
        {
            return mode == 0 || mode == 2;
        }

        internal override void UpdateScroll()
        {
            // The pan only starts after frame 1, so (frame - 1) / 2 rises from 0 at frame 1 to 1
            // at frame 3, when Update spawns the burger and leaves this mode. Before frame 1 the
            // camera stays put while Update records it as origVec.
            if (mode == 0) // intro
            {
                if (frame > 1f)
                {
                    MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((frame - 1f) / 2f);
                    MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg((frame - 1f) / 2f);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((frame - 1f) / 2f);
                }
            }
            else if (mode == 2)
            {
                // These are copied before this frame's pan step, so catalog mode 10 holds the
                // camera position that was applied on the previous frame.
                Game1.map.specialModeMgr.catalog.mode[10].destVec = destVec;
                Game1.map.specialModeMgr.catalog.mode[10].destZoom = destZoom;

                // Pans left at 120 world units per second. destVec itself is moved, so the drift
                // builds up across frames, while Y and zoom stay at the intro's target.
                destVec.X -= Game1.frameTime * 120f;
                MapEdit.ScrollManager.scroll.X = destVec.X;
                MapEdit.ScrollManager.scroll.Y = destVec.Y;
                MapEdit.ScrollManager.zoom = destZoom;
            }
        }

        public override void Update()
        {
            if (mode == 0) // intro
            {
                // frame times the intro: the first second holds the camera, frames 1 to 3 are the
                // pan in UpdateScroll, and past 3 the burger appears.
                frame += Game1.frameTime;
                QuakeManager.SetQuake(0.2f);

                if (frame < 1f)
                {
                    // These are captured again on every frame of the first second, so the pan
                    // starts from wherever the camera is when frame passes 1.
                    origVec = MapEdit.ScrollManager.scroll;
                    origZoom = MapEdit.ScrollManager.zoom;

                    destVec = new Vector2(7415f - 4192f, 700f);
                    destZoom = -9f;
                }
                if (frame > 3f)
                {
                    Vector3 makerLoc = new Vector3(7415f - 4192f, 913f, 469f);
                    for (int i = 0; i < 4; i++)
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, makerLoc, Rand.GetRandomVec3(-1600f, 0f, -400f, 400f, -100f, 100f), Rand.GetRandomFloat(0.125f, 0.25f), 0, 0, 0);
                    }
                    for (int i = 0; i < 16; i++)
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.BLOODBIT, makerLoc, Rand.GetRandomVec3(-1600f, 0f, -400f, 400f, -100f, 100f), Rand.GetRandomFloat(0.25f, 0.5f), 0, 0, 0);
                    }
                    // The burger is placed 16 units lower in Z than the burst centre. Only a
                    // non-negative ID gets the pop animation, ethereal flag and launch trajectory.
                    int charID = map.bucket.Bucket.MakeMonster("burger", makerLoc + new Vector3(0f, 0f, -16f), "burger", false);
                    Sound.PlaySnd(Sound.Category.FX, "poweron");
                    Sound.PlaySnd(Sound.Category.FX, "guts");
                    if (charID > -1)
                    {
                        Game1.character[charID].cAnim.SetAnimation("pop");
                        Game1.character[charID].ethereal = true;
                        Game1.character[charID].state = 1;
                        Game1.character[charID].face = 0;
                        Game1.character[charID].traj = new Vector3(-500f, 0f, 400f);
                    }
                    // Switching to mode 2 and resetting frame makes this block run once.
                    mode = 2;
                    frame = 0;
                }
            }
            else if (mode == 2) // loop
            {
                float old_frame = frame;
                frame += Game1.frameTime;
                // Comparing the old and new frame picks out the one frame on which frame crosses
                // 0.05, so slowTime is set once rather than every frame.
                if (old_frame < 0.05f && frame >= 0.05f)
                {
                    Game1.slowTime = 0.5f;
                }

                if (frame > 3f)
                {
                    Kill();
                }
            }

            base.Update();
        }

        internal override bool HostNetSend(PacketWriter writer) // hostB
        {
            // Only progress is sent, cast to a byte; its range of 0 to 6 fits.
            NetPacker.WriteByte(writer, (byte)progress);

            return false;
        }

        internal override void ClientNetReceive(PacketReader reader)
        {
            progress = NetPacker.ReadByte(reader);
        }

        internal override void DrawFore()
        {
            // Six slot markers are stamped subtractively in a column at world x 3700, starting at
            // y 560 in 38-unit steps, so slot 5 sits at y 750.
            SpriteTools.BeginSubtractive();

            float yy = 560f;
            float yStep = 38f;
            
            // subtractive
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + 0f * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 1f, 1f, 1f, 1f);
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + 1f * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 1f, 1f, 1f, 1f);
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + 2f * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 1f, 1f, 1f, 1f);
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + 3f * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 1f, 1f, 1f, 1f);
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + 4f * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 1f, 1f, 1f, 1f);
            Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + 5f * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 1f, 1f, 1f, 1f);

            SpriteTools.End();
            SpriteTools.BeginAdditive();

            // Each accepted ingredient lights one slot with two additive draws, one at the base
            // scale and one at double scale. With progress 3, the slots at y 560, 598 and 636 are
            // lit.
            for (int i = 0; i < progress; i++)
            {
                Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + i * yStep), 0), 14, new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 0.1f, 1f, 0.1f, 1f);
                Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(new Vector2(3700f, yy + i * yStep), 0), 14, new Vector2(2, 2) * MapEdit.ScrollManager.cannedDepth[0] * 0.2f, 0f, 0.1f, 1f, 0.1f, 0.1f);
            }

            SpriteTools.End();
            base.DrawFore();
        }

        //-hostB
        internal override void GrinderDrop(Particle p)
        {
            // Drops are ignored outside the waiting mode, so once the burger is finished further
            // drops cannot change progress. Non-weapon particles never count, and p.flags is
            // compared with the WEAP constants as the weapon ID.
            if (this.mode != 3) return;

            if (p.type != ParticleCatalog.WEAPON) return;

            // The required order is bun, tomatoes, onions, lettuce, meat, bun. Each case accepts
            // only the next item, and anything else goes through KillProgress back to 0.
            switch (progress)
            {
                case 0:
                    Progress(p.flags == WEAP_BUN);
                    break;
                
                case 1:
                    // A bun arriving after the first bun counts as a fresh start, not a mistake.
                    // progress drops to 0 and AddProgress brings it back to 1, playing the
                    // first-step sound again.
                    if (p.flags == WEAP_BUN)
                    {
                        progress = 0;
                        Progress(true);
                    }
                    else
                    {
                        Progress(p.flags == WEAP_TOMATOES);
                    }
                    break;
                
                case 2:
                    Progress(p.flags == WEAP_ONIONS);
                    break;
                
                case 3:
                    Progress(p.flags == WEAP_LETTUCE);
                    break;
                
                case 4:
                    Progress(p.flags == WEAP_MEAT);
                    break;
                
                case 5:
                    Progress(p.flags == WEAP_BUN); // 1 2 3 4 5 B -- done!
         
                    // Only a correct closing bun reaches 6 here, because a wrong item has already
                    // reset progress to 0.
                    if (progress == 6)
                    {
                        // The flag is set for the map script, then mode 0 with frame 0 starts the
                        // intro in the next Update.
                        Game1.map.mapScript.SetFlag("makeburger");
                        this.mode = 0;
                        frame = 0;
                        Sound.PlaySnd(Sound.Category.FX, "poweron");
                        Sound.PlaySnd(Sound.Category.FX, "dozercrank");
                    }
                    break;
            }
        }

        private void Progress(bool t)
        {
            if (t)
            {
                AddProgress();
            }
            else
            {
                KillProgress();
            }
        }

        private void AddProgress()
        {
            // Sounds are named by the step just reached: going from 2 to 3 plays "gitprog3", and
            // reaching 6 also plays "gitsqueal".
            if (progress < 6)
            {
                Sound.PlaySnd(Sound.Category.FX, "gitprog" + (progress + 1));
            }

            progress++;

            if (progress == 6)
            {
                Sound.PlaySnd(Sound.Category.FX, "gitsqueal");
            }
        }

        private void KillProgress()
        {
            Sound.PlaySnd(Sound.Category.FX, "gitthump");
            // A wrong item clears the whole run, not just the last step.
            progress = 0;
        }
    }
}
