/*
 * Plays a twelve-second storm cutscene, timed by frame in Update, with UpdateScroll moving the
 * camera on the same timeline. Init records the camera, spawns the tepes character in slot 8, and
 * hides every smashable of def 28 or 29 by raising its Y by 5000. Update spawns running men,
 * throws slot 8 left, fires CAR_CHUCKED particles, and drops the hidden smashables back in random
 * order between 8 and 10 seconds. At 10 it forces the rest back, and at 12 it removes slot 8 and
 * ends the mode. AI is blocked and the HUD hidden throughout.
 */
using Microsoft.Xna.Framework;
using CharlieWin.draw;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class Carnado : SpecialMode
    {
        /// <summary>
        /// Seconds left before the crash and bass sounds may play again. It is set to 0.35 after
        /// each play, so many smashables landing together give one sound.
        /// </summary>
        private float playCrash;

        public override void Init()
        {
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;
            
            Game1.character[8].Init(new Vector3(4500, 850, 0f), -1, "tepes", CharlieWin.character.Character.Team.BadGuys);
            
            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
            {
                if (Game1.sMan.smashable[i].exists)
                {
                    int def = Game1.sMan.smashable[i].def;

                    switch (def)
                    {
                        case 28:
                        case 29:
                            // The 5000 shift is the marker: Update finds these again with the Y >=
                            // 5000 test and subtracts the same amount.
                            Game1.sMan.smashable[i].loc.Y += 5000;
                            break;

                        default:
                            break;
                    }
                }
            }

            frame = 0f;

            base.Init();
        }

        internal override bool GetBlockAI()
        {
            return true;
        }

        internal override bool GetHideHUD()
        {
            return true; // normally false
        }

        public override int GetCharMove(int ID)
        {
            return 3;
        }

        public override void Update()
        {
            float old_frame = frame;
            frame += Game1.frameTime;

            // Each spawn fires once, on the frame where frame crosses 1, 1.5 and 3 seconds.
            if (old_frame <= 1f && frame > 1f)
            {
                map.bucket.Bucket.MakeRunningMan();
            }
            if (old_frame <= 1.5f && frame > 1.5f)
            {
                map.bucket.Bucket.MakeRunningMan();
            }
            if (old_frame <= 3f && frame > 3f)
            {
                map.bucket.Bucket.MakeRunningMan();
            }

            if (playCrash > 0)
            {
                playCrash -= Game1.frameTime;
            }
            // Slots from 4 up, except the scripted slot 8, have their AI run here. A runner
            // touching a smashable during the 8 to 10 second drop window switches to the "sploded"
            // animation.
            for (int i = 4; i < Game1.character.Length; i++)
            {
                if (i != 8 && Game1.character[i].exists)
                {
                    if (Game1.character[i].charAI != null)
                    {
                        Game1.character[i].charAI.Update();

                        if (Game1.character[i].cAnim.animName == "run")
                        {
                            if (frame > 8f && frame < 10f)
                            {
                                if (Game1.character[i].touchingSmashable > 0)
                                {
                                    Game1.character[i].cAnim.SetAnimation("sploded", true);
                                }
                            }
                        }
                    }
                }
            }

            // For the first two seconds x is set straight from frame, going from 4500 down to 3900
            // at frame 2, with the left key held.
            if (frame < 2f)
            {
                Game1.character[8].charKeys.keyLeft = true; // tepes almost dies getting throwed out of the boat
                Game1.character[8].loc.X = 4500 - (frame * 300); // tepes almost dies getting throwed out of the boat
            }

            if (old_frame < 2f && frame >= 2f) // tepes gets thrown against glass and crashes out the window
            {
                Music.SetMusic(21); // hitting the wall sound is the start of the music sometimes.
                Game1.character[8].cAnim.SetAnimation("spaz", true);
            }

            // The (int)(t * 30) test fires at most once per frame, up to 30 times a second.
            // Between 5.25 and 7 s each tick throws one particle near slot 8. The same random
            // kewlOff moves its start left and cuts its leftward speed, so a particle that starts
            // further left moves left more slowly.
            if (frame > 5.25f && frame < 7f && (int)(old_frame * 30f) != (int)(frame * 30f)) // lightning strikes car
            {
                float kewlOff = Rand.GetRandomFloat(0f, 2000f);
                Game1.pMan.AddParticle(ParticleCatalog.CAR_CHUCKED, Game1.character[8].loc + new Vector3(500f - kewlOff, 500f, 0), new Vector3(-2000f + kewlOff, 0, 3000f) + Rand.GetRandomVec3(-1000, 600, 0, 0, 0, 600), 0, 0, 0, 0);
            }

            if (frame > 7f && frame < 9f && (int)(old_frame * 30f) != (int)(frame * 30f)) // lightning strikes around the streetss
            {
                Game1.pMan.AddParticle(ParticleCatalog.CAR_CHUCKED, Rand.GetRandomVec3(2200, 3300, 2500, 2500, 3500, 3500), Rand.GetRandomVec3(-2000, 0, 0, 0, -3000, -2000), 0, 0, 0, 0);
            }

            // kablammo--
            if (frame > 8f && frame < 10f && (int)(old_frame * 30f) != (int)(frame * 30f))
            {
                // Each tick gives every still-hidden smashable a 10% chance to drop back with a
                // hit flash, quake, smoke and screen burst. Over 60 ticks one stays hidden with
                // chance 0.9^60, about 0.2%, and the pass at 10 seconds catches those.
                for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                {
                    if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].loc.Y >= 5000)
                    {
                        if (Rand.CoinToss(0.1f))
                        {
                            // playCrash limits the crash and bass pair to one play per 0.35 s,
                            // however many smashables land.
                            if (playCrash <= 0)
                            {
                                Sound.PlaySnd(Sound.Category.FX, "carcrash");
                                Sound.PlaySnd(Sound.Category.FX, "bass");

                                playCrash = 0.35f;
                            }
                            Game1.sMan.smashable[i].loc.Y -= 5000;
                            Game1.sMan.smashable[i].hitFrame = 0.25f;
                            QuakeManager.SetQuake(0.5f);
                            Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, Game1.sMan.smashable[i].loc + new Vector3(0, 50, 100f), new Vector3(0, 0, 50), 10f, 0, 0, 0);

                            FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.59f, 0.61f), Rand.GetRandomFloat(0.4f, 0.5f));
                        }
                    }
                }
            }

            // make sure all done and ready to goooo
            if (old_frame < 10f && frame > 10f)
            {
                // Forces any smashable still hidden back into place once, on the frame frame
                // crosses 10, so all are down before the camera returns.
                for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                {
                    if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].loc.Y >= 5000)
                    {
                        Game1.sMan.smashable[i].loc.Y -= 5000;
                        Game1.sMan.smashable[i].hitFrame = 0.25f;
                        QuakeManager.SetQuake(0.5f);
                    }
                }
            }

            if (frame >= 12f)
            {
                // Slot 8 was filled by Init, and it is cleared here before Kill.
                Game1.character[8].exists = false;
                Kill();
            }

            base.Update();
        }

        internal override bool GetCinemaBars()
        {
            return true;
        }

        internal override void DrawBack()
        {
            Game1.map.mapBack.Draw(0, 1f); // no lines/textures
        }

        internal override void UpdateScroll()
        {
            // The target follows slot 8 each frame, 300 to its left and 200 above it. The phases
            // below are picked by frame and line up with Update's timeline.
            destVec = new Vector2(Game1.character[8].loc.X - 300, Game1.character[8].loc.Y - 200);

            Vector2 stallPos = new Vector2(2500, 500);
            float stallDist = -14;

            if (frame < 2f)
            {
                // For the first 2 s the camera eases from the recorded position toward the target
                // and the zoom eases toward -10.
                MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2f);
                MapEdit.ScrollManager.zoom = origZoom + (-10f - origZoom) * Trig.GetCosProg(frame / 2f);
            }
            else if (frame < 5f)
            {
                MapEdit.ScrollManager.scroll = destVec;
                // Zoom goes linearly from -10 at frame 2 to -13 at frame 5. From 3.5 s the view
                // shakes by up to 10 and flashes bursts.
                MapEdit.ScrollManager.zoom = -10 - (frame-2);

                if (frame > 3.5f)
                {
                    MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10;
                    FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.19f, 0.21f), Rand.GetRandomFloat(0.1f, 0.2f));
                }
            }
            else if (frame < 7f)
            {
                // The ease argument counts down from 1 at frame 5 to 0 at frame 7, moving the
                // weight from the target to stallPos. The zoom starts from -13, where the previous
                // phase ends, and goes to stallDist -14. Shake is 5 until the 5.25 s lightning,
                // then 20.
                MapEdit.ScrollManager.scroll = stallPos + (destVec - stallPos) * Trig.GetCosProg((7f - frame) / 2f);
                MapEdit.ScrollManager.zoom = stallDist + (-13f - stallDist) * Trig.GetCosProg((7f - frame) / 2f);

                if (frame > 5.25f)
                {
                    MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 20;
                }
                else
                {
                    MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 5;
                }
            }
            else if (frame < 10f)
            {
                MapEdit.ScrollManager.scroll = stallPos;
                MapEdit.ScrollManager.zoom = stallDist;

                // Shake is 40 from 8 to 8.5 s, as the smashables start dropping, then 10 until 10
                // s.
                if (frame > 8f)
                {
                    if (frame < 8.5f)
                    {
                        MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 40;
                    }
                    else
                    {
                        MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10;
                    }
                }
                else
                {
                    MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 5;
                }
            }
            else if (frame < 12f)
            {
                // For the last 2 s the camera eases back to the position recorded in Init, with
                // the argument again counting from 1 down to 0.
                MapEdit.ScrollManager.scroll = origVec + (stallPos - origVec) * Trig.GetCosProg((12f - frame) / 2f);
                MapEdit.ScrollManager.zoom = origZoom + (stallDist - origZoom) * Trig.GetCosProg((12f - frame) / 2f);
            }
            else
            {
                // From frame 12 on the camera sits exactly on the recorded origin.
                MapEdit.ScrollManager.scroll = origVec;
                MapEdit.ScrollManager.zoom = origZoom;
            }
        }
    }
}
