/*
 * Runs a scripted cutscene mode driven by a float `frame` clock and a `mode` state. Mode 0 runs
 * for 20 frame units: the camera pans and zooms to a fixed point and back, the map is tinted,
 * actors and smashables are cleared, and a smashable with def 70 is placed at the camera target.
 * Mode 2 then waits while spirits spawn around that statue. Once the statue is gone, mode 1 runs
 * briefly, sets the "signatures" script flag and either ends or hands off to special mode 69 for
 * the epic variant. Timed events fire when `frame` crosses a threshold between its previous and
 * current value, so each fires once per pass regardless of step size.
 */
using System;
using CharlieWin.draw;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CharlieWin.netplay;

namespace CharlieWin.map.specialModes.mode {
    public class Signatures : SpecialMode {
        public const int SIGNATURE_MODE_BASE = 0;
        public const int SIGNATURE_MODE_SWAT_POP = 1;
        public const int SIGNATURE_MODE_EPIC = 2;
        /// <summary>
        /// Variant selector, reset to BASE by Init and overwritten on clients by ClientNetReceive.
        /// This class only branches on EPIC versus any other value.
        /// </summary>
        public int signatureMode;

        public override void Init() {
            mode = 0;
            frame = 0;
            signatureMode = SIGNATURE_MODE_BASE;
            // The current camera is captured as the origin, so the mode 0 pan returns to wherever
            // the player was looking.
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;
            destVec = new Vector2(4682, 212);
            destZoom = -10;
            sfx.Music.SetMusic(0);
            base.Init();
        }

        internal override bool HostNetSend(PacketWriter writer) {
            // hostsend must match clientreceive
            netplay.NetPacker.WriteByte(writer, signatureMode);
            netplay.NetPacker.WriteVec2(writer, destVec);
            netplay.NetPacker.WriteVec2(writer, origVec);
            writer.Write(destZoom);
            writer.Write(origZoom);
            return base.HostNetSend(writer);
        }

        internal override void ClientNetReceive(PacketReader reader) {
            // clientreceive must match hostsend
            signatureMode = netplay.NetPacker.ReadByte(reader);
            destVec = netplay.NetPacker.ReadVec2(reader);
            origVec = netplay.NetPacker.ReadVec2(reader);
            destZoom = reader.ReadSingle();
            origZoom = reader.ReadSingle();
            base.ClientNetReceive(reader);
        }

        /// <summary>
        /// Only mode 0 moves the camera. From frame 0 to 7 the weight argument runs frame/7 from 0
        /// to 1, toward the destination. From 7 to 15 the camera holds at the destination. From 15
        /// to 20 the argument (20-frame)/5 runs back from 1 to 0, so at frame 17.5 it is 0.5. Mode
        /// 2 leaves scrolling to the base class.
        /// </summary>
        internal override void UpdateScroll() {
            if (mode == 0) {
                if (frame < 7) {
                    MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 7);
                    MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 7);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 7);
                } else if (frame < 15) {
                    MapEdit.ScrollManager.scroll = destVec;
                    MapEdit.ScrollManager.zoom = destZoom;
                } else {
                    MapEdit.ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((20 - frame) / 5);
                    MapEdit.ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg((20 - frame) / 5);
                    MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((20 - frame) / 5);

                }
            }
            base.UpdateScroll();
        }

        public override int GetCharMove(int ID) {
            if (mode == 0) {
                return 3;
            } else
                return 0;
        }

        internal override void SetGradients(MapEdit.map.MapFX mapFx) {
            float a;

            // For the first 10 units, every grading channel is blended toward a fixed target with
            // weight a. The weight ramps from 0 to 1 over frames 0–5 and then stays at 1. At frame
            // 2.5, a is 0.5, so each channel moves halfway to its target.
            if (mode == 0) {
                if (frame < 10) {
                    a = frame < 5 ? frame / 5 : 1;
                    mapFx.tR += (1.4f - mapFx.tR) * a;
                    mapFx.tG += (1.46f - mapFx.tG) * a;
                    mapFx.tB += (1.0f - mapFx.tB) * a;
                    mapFx.bR += (1.57f - mapFx.bR) * a;
                    mapFx.bG += (1.33f - mapFx.bG) * a;
                    mapFx.bB += (1.0f - mapFx.bB) * a;
                    mapFx.burnR += (0 - mapFx.burnR) * a;
                    mapFx.burnG += (0 - mapFx.burnG) * a;
                    mapFx.burnB += (0 - mapFx.burnB) * a;
                    mapFx.sat += (0.55f - mapFx.sat) * a;
                    mapFx.brite += (0.34f - mapFx.brite) * a;
                    mapFx.gamma += (0.32f - mapFx.gamma) * a;
                    // Six flash times add brightness spikes of (0.25 - |b - frame|) * 5, clamped
                    // at zero. This gives a peak of +1.25 exactly at b, fading to nothing 0.25
                    // units away. At frame 3.6, the 3.7 entry gives 0.15 * 5 = +0.75.
                    for (int i = 0; i < 6; i++) {
                        float b = 0;
                        switch (i) {
                            case 0:
                                b = 1.2f;
                                break;
                            case 1:
                                b = 3.7f;
                                break;
                            case 2:
                                b = 4.5f;
                                break;
                            case 3:
                                b = 0.5f;
                                break;
                            case 4:
                                b = 1.4f;
                                break;
                            case 5:
                                b = 4.7f;
                                break;
                        }
                        float c = b - frame;
                        if (c < 0) {
                            c = -c;
                        }
                        c = 0.25f - c;
                        if (c < 0) {
                            c = 0;
                        }
                        mapFx.brite += c * 5;
                    }
                }
                // warp vfx
                if (frame > 5 && frame < 10) {
                    // Burst centred on the middle of the screen with ±0.02 jitter. Its strength
                    // grows as (frame-5)*0.03, from 0 to 0.15 over frames 5–10.
                    FXDraw.SetBurst(Rand.GetRandomVec2(-1, 1, -1, 1) * 0.02f + new Vector2(0.5f, 0.5f), (frame - 5) * 0.03f);
                }
                // Gamma pulse around the statue drop. h rises from 0 at frame 9 to 1 at frame 10,
                // then falls as (10.1-frame)*10, so frame 10.05 gives 0.5 and frame 10.1 gives 0.
                if (frame > 9 && frame < 10.1f) {
                    float h = frame - 9;
                    if (frame > 10) {
                        h = (10.1f - frame) * 10;
                    }
                    mapFx.gamma += h;
                }
            }
            // Late in mode 0 and throughout mode 2, saturation is scaled by
            // cos(frame*10)*0.35+0.5, which swings between 0.15 and 0.85.
            if ((mode == 0 && frame > 15) || mode == 2) {
                mapFx.sat *= (float)Math.Cos(frame * 10) * 0.35f + 0.5f;
            }
            if (mode == 1) {
                // Mode 1 lasts only until frame 1. The epic variant ramps brightness and gamma up
                // with frame. The others fade a +1 brightness boost down to 0, with a gamma spike
                // of up to +1 in the first 0.2 units.
                if (signatureMode == SIGNATURE_MODE_EPIC) {
                    mapFx.brite += frame * 10;
                    mapFx.gamma += frame;
                } else {
                    mapFx.brite += (1.0f - frame);
                    if (frame < 0.2f) {
                        mapFx.gamma += (0.2f - frame) * 5;
                    }
                }
            }
            base.SetGradients(mapFx);
        }

        /// <summary>
        /// HUD, character markers, cinema bars and grind drawing all follow the same rule: active
        /// only during the mode 0 sequence.
        /// </summary>
        internal override bool GetHideHUD() {
            return mode == 0;
        }

        internal override bool GetHideCharMarkers() {
            return mode == 0;
        }

        internal override bool GetCinemaBars() {
            return mode == 0;
        }

        internal override bool GetGrindDraw() {
            return mode == 0;
        }

        public override bool GetCanTransition() {
            return false;
        }

        /// <summary>
        /// Skipping clears the field and ends the mode directly, without placing the statue or
        /// setting the "signatures" flag.
        /// </summary>
        public override void FastForward() {
            DestroyActorsAndSmashables();
            sfx.Music.SetMusic(28);
            Kill();
        }

        /// <summary>
        /// Marks every actor and smashable slot as non-existent. Each array element is
        /// dereferenced, so every slot must be non-null.
        /// </summary>
        private void DestroyActorsAndSmashables() {
            for (int i = 0; i < Game1.actorMgr.actor.Length; i++) {
                if (Game1.actorMgr.actor[i].exists) {
                    Game1.actorMgr.actor[i].exists = false;
                }
            }
            for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                if (Game1.sMan.smashable[i].exists) {
                    Game1.sMan.smashable[i].exists = false;
                }
            }
        }

        public override void Update() {
            // The previous frame value is kept so each threshold below is detected as a crossing
            // and fires on exactly one update.
            float prevFrame = frame;
            frame += Game1.frameTime;
            if (mode == 0) {
                if (prevFrame <= 8 && frame > 8) {
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "spiritbuild");
                    if (signatureMode == SIGNATURE_MODE_EPIC) {
                        Game1.Map().weatherMgr.thunderMgr.active = true;
                    }
                }
                if (prevFrame <= 10 && frame > 10) {
                    // Clearing must happen before AddSmashable, or the new statue would be wiped
                    // in the same step. The statue sits 180 below the camera's scroll point with
                    // def 70, the value every later search looks for.
                    DestroyActorsAndSmashables();
                    // place statue where camera went
                    Game1.sMan.AddSmashable(new Vector3(MapEdit.ScrollManager.scroll.X, MapEdit.ScrollManager.scroll.Y + 180, 0), 70, -1);
                    if (signatureMode != SIGNATURE_MODE_EPIC) {
                        sfx.Music.SetMusic(18);
                    } else {
                        sfx.Music.SetMusic(16);
                    }
                }
                if (prevFrame < 15 && frame >= 15) {
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "spirit5");
                }
                // Mode 0 ends at frame 20. Resetting frame to 0 for mode 2 restarts the two-unit
                // spawn cadence below.
                if (frame >= 20) {
                    mode = 2;
                    frame = 0;
                }
            }
            if ((mode == 0 && frame > 10) || mode == 2) {
                FXDraw.SetBurst(Rand.GetRandomVec2(-1, 1, -1, 1) * 0.02f + new Vector2(0.5f, 0.5f), 0.1f);
                // Between frames 10 and 12, (int)(frame*3) changes every third of a unit, so each
                // non-epic statue spawns a spirit roughly six times. The spawns land 100–400 above
                // in Y and ±600 in X. MakeMonster returning -1 means no spirit was created, and
                // that spawn is skipped.
                if (mode == 0 && frame < 12 && (int)(prevFrame * 3) != (int)(frame * 3)) {
                    for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                        if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].def == 70 && signatureMode != SIGNATURE_MODE_EPIC) {
                            int spirit = map.bucket.Bucket.MakeMonster("spirit");
                            if (spirit > -1) {
                                Game1.character[spirit].loc = Game1.sMan.smashable[i].loc + Rand.GetRandomVec3(-600, 600, 100, 400, 0, 0);
                                sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, Game1.monsterMgr.GetMonsterDef(Game1.character[spirit].monsterDef).sndLaugh);
                            }

                        }
                    }
                }
                // (int)(frame*0.5) changes at every even frame value, so this check runs every two
                // units. Each existing statue gets another spirit unless the variant is epic.
                // Finding no statue means it was smashed, which ends the sequence, even during
                // mode 0.
                if ((int)(prevFrame * 0.5f) != (int)(frame * 0.5f)) {
                    bool found = false;
                    for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                        if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].def == 70) {
                            found = true;
                            if (signatureMode != SIGNATURE_MODE_EPIC) {
                                int spirit = map.bucket.Bucket.MakeMonster("spirit");
                                if (spirit > -1) {
                                    Game1.character[spirit].loc = Game1.sMan.smashable[i].loc + Rand.GetRandomVec3(-600, 600, -300, 300, 0, 0);
                                    sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, Game1.monsterMgr.GetMonsterDef(Game1.character[spirit].monsterDef).sndLaugh);
                                }
                            }
                        }
                    }
                    if (!found) {
                        sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "glass");
                        if (signatureMode == SIGNATURE_MODE_EPIC) {
                            for (int i = 0; i < 10; i++) {
                                sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "spiritdie");
                            }
                        } else {
                            // Characters from index 4 upward are voiced dying and removed; indexes
                            // 0–3 are left alone.
                            for (int i = 4; i < Game1.character.Length; i++) {
                                if (Game1.character[i].exists) {
                                    Game1.character[i].charVox.Die();
                                    Game1.character[i].exists = false;
                                }
                            }
                        }
                        mode = 1;
                        frame = 0;
                        sfx.Music.SetMusic(-1); // stop music
                    }
                }
            }
            // After one unit of mode 1, the flag is set. The epic variant starts special mode 69
            // through the manager instead of killing this one.
            if (mode == 1 && frame > 1) {
                Game1.map.mapScript.SetFlag("signatures");
                if (signatureMode == SIGNATURE_MODE_EPIC) {
                    Game1.map.specialModeMgr.Init(69);
                } else {
                    sfx.Music.SetMusic(28);
                    Kill();
                }
            }
            base.Update();
        }
    }
}
