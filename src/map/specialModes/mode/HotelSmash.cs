/*
 * Runs a scripted hotel scene as a special mode, with the stage held in the inherited mode and
 * frame fields: mode 3 shows two intro lines, mode 2 waits for a TV to be thrown through a window,
 * mode 1 whites the screen out, and mode 4 plays a closing scene before a map transition. Init
 * spawns a rock character in slot i+4 for each player slot i, and AI extras in slots 8 to 11 for
 * unused columns. Update then parks each player at Y 3000, Z 1000 and feeds that player's keys to
 * its rock character. Update also advances the stages and watches the TV weapon particle, while
 * DrawMarkers draws the fades, text and TV markers and respawns the TV when none exists. Over
 * netplay, clients latch attack presses into keyX/keyY, ClientNetSend writes them, and
 * HostNetReceive reads them back in the same order.
 */
using CharlieWin;
using IniParser;
using IniParser.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using System;
using System.Text;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class HotelSmash : SpecialMode
    {
        /// <summary>
        /// Two ids for the same TV: TV_WEAP is matched against a character's weapon and a WEAPON
        /// particle's flags, and TV_SMASH against a smashable's def.
        /// </summary>
        const int TV_WEAP = 77;
        const int TV_SMASH = 68;
        /// <summary>
        /// Init fills this with five lines in demo mode and three otherwise; DrawMarkers only ever
        /// indexes 0 to 2.
        /// </summary>
        StringBuilder[] text;
        /// <summary>
        /// Latched attack (X) and strong (Y) presses per player slot 0 to 3; a client sets them
        /// until they are sent, and a host applies received ones for a single update.
        /// </summary>
        bool[] keyX = new bool[4];
        bool[] keyY = new bool[4];
        /// <summary>
        /// Camera sway: camOffVec eases toward camOffGoal, and camOffFrame counts down to the next
        /// random goal.
        /// </summary>
        Vector2 camOffVec;
        float camOffFrame;
        Vector2 camOffGoal;
        /// <summary>
        /// Countdown that SetGradients reads to flash the gamma while it sits below 0.2.
        /// </summary>
        float briteFrame;
        /// <summary>
        /// Set after each client send so the next Update drops presses that were already sent.
        /// </summary>
        bool clearKeys;
        /// <summary>
        /// Guards the one-time 3000-unit world shift so mode 1 and mode 4 can't both apply it.
        /// </summary>
        bool moved;

        public override void Init()
        {
            // The config is read on every call; bool.Parse throws unless the value reads true or
            // false.
            var iniFileParser = new FileIniDataParser();
            IniData data = iniFileParser.ReadFile("Revamp_Configuration.ini");
            if (bool.Parse(data["Gameplay"]["PaxDemoMode"]))
            {
                // The demo set adds two extra lines at indices 3 and 4, which no draw call uses.
                text = new StringBuilder[] { new StringBuilder(CharlieText.hotelline1), new StringBuilder(CharlieText.hotelline2), new StringBuilder("Thanks for playing!"), new StringBuilder("Punk rock apocalypse"), new StringBuilder("comes soon to XBLA.") };
            } else
            {
                text = new StringBuilder[] { new StringBuilder(CharlieText.hotelline1), new StringBuilder(CharlieText.hotelline2), new StringBuilder(CharlieText.hotelline3) };
            }
            // Starts at the intro stage; Update moves on from 3 to 2, from 2 to 1 via the TV
            // check, and from 1 to 4.
            mode = 3;
            frame = 0;
            // Reset so the world shift in Update runs again each time the mode is entered.
            moved = false;

            Game1.map.specialModeMgr.mode = 63;
            Game1.player.LeftMapInit();
            Game1.map.transMgr.Clear();
            
            Music.SetMusic(30);
            MapEdit.ScrollManager.zoom = -1;

            // These flags record which of the five characters a player already controls, so the
            // extras below fill only the missing ones.
            bool charlieInGame = false;
            bool lesterInGame = false;
            bool tommyInGame = false;
            bool rexInGame = false;
            bool kellyInGame = false;

            // spawn rock people
            for (int i = 0; i < 4; ++i)
            {
                // Column i sits at X = 1800 + 300i, and columns 1 and 2 are raised by 200, so i =
                // 2 gives (2400, 800). A defIdx outside 0 to 4 keeps the rockcharlie skin and sets
                // no flag.
                if (Game1.character[i].exists)
                {
                    string skin = "rockcharlie";
                    switch(Game1.character[i].defIdx)
                    {
                        case 0: skin = "rockcharlie"; charlieInGame = true; break;
                        case 1: skin = "rocklester"; lesterInGame = true; break;
                        case 2: skin = "rocktommy"; tommyInGame = true; break;
                        case 3: skin = "rockrex"; rexInGame = true; break;
                        case 4: skin = "rockkelly"; kellyInGame = true; break;
                    }
                    Game1.character[i + 4].Init(new Vector3(1800 + i * 300, 1000 - (i > 0 && i < 3 ? 200 : 0), 0), -1, skin, CharlieWin.character.Character.Team.GoodGuys);
                    // Player-backed rock characters get aiDef 0 and the extras get 18; Update
                    // copies keys only into slots 4 to 7.
                    Game1.character[i + 4].charAI.aiDef = 0;
                }
            }

            // Each missing character takes the first column whose player slot (4 to 7) and extra
            // slot (8 to 11) are both empty, at the same coordinates. The order is charlie,
            // lester, tommy, kelly, rex. With one player as Charlie in slot 0 and slots 5 to 11
            // empty, lester, tommy and kelly fill columns 1 to 3, and rex finds no column.
            if(!charlieInGame)
            {
                for(int i = 4; i < 8; ++i)
                {
                    if(!Game1.character[i].exists && !Game1.character[i + 4].exists)
                    {
                        Game1.character[i + 4].Init(new Vector3(1800 + (i - 4) * 300, 1000 - ((i - 4) > 0 && (i - 4) < 3 ? 200 : 0), 0), -1, "rockcharlie", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[i + 4].charAI.aiDef = 18;
                        break;
                    }
                }
            }
            if(!lesterInGame)
            {
                for(int i = 4; i < 8; ++i)
                {
                    if(!Game1.character[i].exists && !Game1.character[i + 4].exists)
                    {
                        Game1.character[i + 4].Init(new Vector3(1800 + (i - 4) * 300, 1000 - ((i - 4) > 0 && (i - 4) < 3 ? 200 : 0), 0), -1, "rocklester", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[i + 4].charAI.aiDef = 18;
                        break;
                    }
                }
            }
            if (!tommyInGame)
            {
                for (int i = 4; i < 8; ++i)
                {
                    if (!Game1.character[i].exists && !Game1.character[i + 4].exists)
                    {
                        Game1.character[i + 4].Init(new Vector3(1800 + (i - 4) * 300, 1000 - ((i - 4) > 0 && (i - 4) < 3 ? 200 : 0), 0), -1, "rocktommy", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[i + 4].charAI.aiDef = 18;
                        break;
                    }
                }
            }
            if (!kellyInGame)
            {
                for (int i = 4; i < 8; ++i)
                {
                    if (!Game1.character[i].exists && !Game1.character[i + 4].exists)
                    {
                        Game1.character[i + 4].Init(new Vector3(1800 + (i - 4) * 300, 1000 - ((i - 4) > 0 && (i - 4) < 3 ? 200 : 0), 0), -1, "rockkelly", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[i + 4].charAI.aiDef = 18;
                        break;
                    }
                }
            }
            if (!rexInGame)
            {
                for (int i = 4; i < 8; ++i)
                {
                    if (!Game1.character[i].exists && !Game1.character[i + 4].exists)
                    {
                        Game1.character[i + 4].Init(new Vector3(1800 + (i - 4) * 300, 1000 - ((i - 4) > 0 && (i - 4) < 3 ? 200 : 0), 0), -1, "rockrex", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[i + 4].charAI.aiDef = 18;
                        break;
                    }
                }
            }

            // The base call comes after all spawning.
            base.Init();
        }

        internal override bool NoSmashAdd()
        {
 	        return true;
        }

        public override float GetMusicFilter()
        {
            // While the screen whites out, the filter falls with frame down to a floor of 0.05:
            // frame 0.3 gives 0.7, and frame 0.95 or more gives 0.05.
            if (mode == 1)
            {
                float ret = 1 - frame;
                if (ret < 0.05f)
                    ret = 0.05f;
                return ret;
            }
            return base.GetMusicFilter();
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        internal override void ClientNetSend(PacketWriter writer)
        {
            // Writes one flag per slot 0 to 3, followed by two bools only for local characters;
            // HostNetReceive must read exactly this layout.
            for (int i = 0; i < 4; ++i)
            {
                if (!Game1.character[i].charUpdate.IsRemoteCharacter())
                {
                    NetPacker.WriteBoolean(writer, true);
                    writer.Write(keyX[i]);
                    writer.Write(keyY[i]);
                }
                else
                    NetPacker.WriteBoolean(writer, false);
            }
            // Latched presses now count as sent, so Update clears them next.
            clearKeys = true;

            base.ClientNetSend(writer);
        }

        internal override void HostNetReceive(PacketReader reader)
        {
            for (int i = 0; i < 4; ++i)
            {
                // Slots whose flag is false keep the host's current keyX/keyY values.
                if (NetPacker.ReadBoolean(reader))
                {
                    keyX[i] = reader.ReadBoolean();
                    keyY[i] = reader.ReadBoolean();
                }
            }

            base.HostNetReceive(reader);
        }

        internal override bool GetGrindDraw()
        {
            return (mode == 0 || mode == 1);
        }
       
        internal override void UpdateScroll()
        {
            // The mode 4 camera is fixed at (3055, 246) and zoom -8, with a start shake on Y of
            // -250 at frame 0 easing to 0 at frame 5.
            if (mode == 4)
            {
                float quakeMod = 0;
                if (frame < 5)
                    quakeMod = (5 - frame) * -50;
                MapEdit.ScrollManager.scroll = new Vector2(3055, 246 + quakeMod);
                MapEdit.ScrollManager.zoom = -8;

                // After frame 10 the camera zooms out and drifts down; at frame 15 zoom is -7 and
                // Y is 35 higher.
                if (frame > 10)
                {
                    MapEdit.ScrollManager.zoom += (frame - 10) * 0.2f;
                    MapEdit.ScrollManager.scroll.Y += (frame - 10) * 7;
                }
            }
        }

        public override void DrawMarkers()
        {
            // The white overlay alpha equals frame, so the screen is fully white from frame 1
            // until Update switches to mode 4 at frame 3.
            if (mode == 1)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1, 1, 1, frame));
            }
            if (mode == 4)
            {
                // The first unit of mode 4 fades the mode 1 white back out.
                if(frame < 1)
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1, 1, 1, (1 - frame)));
                // The config file is parsed again on every draw call in mode 4.
                var iniFileParser = new FileIniDataParser();
                IniData data = iniFileParser.ReadFile("Revamp_Configuration.ini");
                // In demo mode, after frame 15 a white overlay fades in over 10 units and the
                // method returns. The grading and text[2] below therefore run only up to frame 15
                // in demo mode. Without demo mode the overlay fades to black instead.
                if (bool.Parse(data["Gameplay"]["PaxDemoMode"]) && frame > 15)
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, (frame - 15)/10));
                    return;
                } else
                {
                    if (frame > 15)
                    {
                        SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, (frame - 15) / 10));
                    }
                }


                // quakeMod ramps from 0 to 1 over frames 10 to 15 and scales a random jitter on
                // brightness and saturation. The burn channels fall by 0.525 per unit (frame 20
                // gives -5.25). The gamma term uses frame - 15, so it is negative until frame 15.
                if (frame > 10)
                {
                    float quakeMod = frame - 10;
                    quakeMod *= 0.2f;
                    if (quakeMod > 1)
                        quakeMod = 1;
                    MapEdit.map.Map map = Game1.Map();
                    map.brite = 0.55f - Rand.GetRandomFloat(0.9f, 1f) * quakeMod * 0.025f;
                    map.sat = 0.34f - Rand.GetRandomFloat(0.9f, 1f) * quakeMod * 1f;
                    map.gamma = 0.32f + Rand.GetRandomFloat(0.9f, 1f) * (frame - 15) * 0.001f;
                    map.burnR = (frame - 10) * -0.525f;
                    map.burnG = (frame - 10) * -0.525f;
                    map.burnB = (frame - 10) * -0.525f;
                }
                if (frame > 15)
                {
                    // text[2] fades in over frames 15 to 16 and out over frames 24 to 25, where
                    // Update transitions away.
                    float fade = 1;
                    if(frame < 16)
                        fade = frame - 15;
                    if (frame > 24)
                        fade = 25 - frame;

                    CharlieWin.text.Text.DrawText(text[2], (MapEdit.ScrollManager.screenSize / 2), new Color(1, 1, 1, fade), 1, 1);
                }
                
            }
            if(mode == 3)
            {
                // The intro opens by fading out of white over its first unit.
                if (frame < 1)
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1, 1, 1, 1 - frame));

                // text[0] shows from frame 1 to 8 and text[1] from frame 2 to 8, timed with the
                // two "oldjail" sounds in Update. Each fades in over 0.1 units: alpha (frame - 1)
                // * 10, so frame 1.05 gives 0.5. Each fades out over 7.9 to 8.
                if (frame > 1 && frame < 8)
                {
                    Color col = new Color(1f, 1f, 1f, 1f);
                    if (frame < 1.1f)
                    {
                        col = new Color(1, 1, 1, (frame - 1) * 10);
                    }
                    if (frame > 7.9f)
                    {
                        col = new Color(1, 1, 1, (8 - frame) * 10);
                    }
                    CharlieWin.text.Text.DrawText(text[0], (MapEdit.ScrollManager.screenSize / 2) + new Vector2(0, 200), col, 1, 1);
                }

                if (frame > 2 && frame < 8)
                {
                    Color col = new Color(1f, 1f, 1f, 1f);
                    if (frame < 2.1f)
                    {
                        col = new Color(1, 1, 1, (frame - 2) * 10);
                    }
                    if (frame > 7.9f)
                    {
                        col = new Color(1, 1, 1, (8 - frame) * 10);
                    }
                    CharlieWin.text.Text.DrawText(text[1], (MapEdit.ScrollManager.screenSize / 2) + new Vector2(0, 240), col, 1, 1);
                }
            }

            // Records whether any TV exists in any form; if none does, one is spawned at the end.
            bool tvFlung = false;
            // From frame 10 of the waiting stage, a bobbing marker is drawn over every TV.
            if (mode == 2 && frame > 10)
            {
                for (int i = 0; i < Game1.sMan.smashable.Length; ++i)
                {
                    if (Game1.sMan.smashable[i].exists)
                    {
                        int type = Game1.sMan.smashable[i].def;
                        if (type == TV_SMASH)
                        {
                            float vol = 0;
                            // f is the fractional part of delta / 2π * 5, and vol = 2 * min(f, 1 -
                            // f) pulses 0 to 1 to 0. The height is 220 - 20f, so f = 0.25 gives
                            // vol 0.5 at height 215.
                            float mod = Game1.map.Map().delta / ((float)Math.PI * 2);
                            mod *= 5;
                            mod = mod - (int)mod;
                            vol = mod < 0.5f ? mod : 1 - mod;
                            vol *= 2;

                            mod *= -20;
                            mod += 220;

                            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(Game1.sMan.smashable[i].loc + new Vector3(0, 0, mod));
                            SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc, new Rectangle(128 * 6, 128 * 1, 128, 128), new Color(1, 1, 1, vol), 0, new Vector2(64, 96), 0.5f, SpriteEffects.None, 1);
                            tvFlung = true;
                        }
                    }
                }

                // Covers a TV flying or lying as a weapon particle, with the marker about 120
                // units above it.
                for (int i = 0; i < Game1.pMan.particle.Length; ++i)
                {
                    if (Game1.pMan.particle[i].exists && Game1.pMan.particle[i].type == ParticleCatalog.WEAPON)
                    {
                        int type = Game1.pMan.particle[i].flags;
                        if (type == TV_WEAP)
                        {
                            float vol = 0;
                            float mod = Game1.map.Map().delta / ((float)Math.PI * 2);
                            mod *= 5;
                            mod = mod - (int)mod;
                            vol = mod < 0.5f ? mod : 1 - mod;
                            vol *= 2;

                            mod *= -20;
                            mod += 120;

                            Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(Game1.pMan.particle[i].loc + new Vector3(0, 0, mod));
                            SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc, new Rectangle(128 * 6, 128 * 1, 128, 128), new Color(1, 1, 1, vol), 0, new Vector2(64, 96), 0.5f, SpriteEffects.None, 1);
                            tvFlung = true;
                        }
                    }
                }

                // When a rock character in slots 4 to 7 holds the TV, the marker goes over the
                // fixed point (600, 640), where Update's window band and glass burst sit. The
                // marker is kept at least 100 px from the screen's left edge.
                for (int i = 4; i < 8; ++i)
                {
                    if (Game1.character[i].exists && Game1.character[i].weapon == TV_WEAP)
                    {
                        float vol = 0;
                        float mod = Game1.map.Map().delta / ((float)Math.PI * 2);
                        mod *= 5;
                        mod = mod - (int)mod;
                        vol = mod < 0.5f ? mod : 1 - mod;
                        vol *= 2;

                        mod *= -20;
                        mod += 120;

                        Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(new Vector3(600, 640, 0) + new Vector3(0, 0, mod));
                        if (screenLoc.X < 100)
                            screenLoc.X = 100;
                        SpriteTools.sprite.Draw(Game1.attribsTex, screenLoc, new Rectangle(128 * 6, 128 * 1, 128, 128), new Color(1, 1, 1, vol), 0, new Vector2(64, 96), 0.5f, SpriteEffects.None, 1);
                        tvFlung = true;
                    }
                }

                // With no TV anywhere, a host or offline game drops a new one from (3000, 1000,
                // 1000); clients wait for the host's weapon send.
                if (!tvFlung && !CharlieWin.netplay.NetSession.IsClient())
                {
                    Game1.pMan.AddParticle(ParticleCatalog.WEAPON, new Vector3(3000, 1000, 1000), Vector3.Zero, 0, 0, TV_WEAP);
                    if (CharlieWin.netplay.NetSession.IsHost())
                        Game1.pMan.needsNetSendWeapons = true;
                }
            }
        }

        internal override bool CanJoin()
        {
            return false;
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool IsPlusFourCharFocus()
        {
            return true;
        }

        /// <summary>
        /// Adds 0.1 gamma for the moment Update's countdown spends below 0.2, giving a brief flash
        /// every 1 to 10 time units.
        /// </summary>
        internal override void SetGradients(MapEdit.map.MapFX mapFx)
        {
            if (briteFrame < 0.2f)
                mapFx.gamma += 0.1f;
            base.SetGradients(mapFx);
        }

        internal override Vector2 GetUpdatedGScroll(Vector2 gScroll)
        {
            // Applies the sway offset from Update to the camera.
            return gScroll + camOffVec;
        }

        void MoveEverythingLeft(float factor)
        {
            // Shifts the segments of layers 0 to 2, every smashable and every particle left by
            // factor. Characters are not shifted; the mode 1 branch of Update removes them and
            // respawns new ones.
            for (int i = 0; i < 3; ++i)
            {
                MapEdit.map.Layer layer = Game1.Map().layer[i];
                for (int j = 0; j < layer.seg.Length; ++j)
                {
                    var seg = layer.seg[j];
                    if (seg != null)
                        seg.loc.X -= factor;
                }
            }
            for (int i = 0; i < Game1.sMan.smashable.Length; ++i)
            {
                if (Game1.sMan.smashable[i].exists)
                    Game1.sMan.smashable[i].loc.X -= factor;
            }
            for (int i = 0; i < Game1.pMan.particle.Length; ++i)
            {
                if (Game1.pMan.particle[i].exists)
                    Game1.pMan.particle[i].loc.X -= factor;
            }
            // Zeroes the whole collision grid of xSize * 10 by 10 cells.
            for (int i = 0; i < Game1.Map().xSize * 10; i++)
                for (int j = 0; j < 10; j++)
                    Game1.Map().col[i, j] = 0;
        }

        internal override bool GetCinemaBars()
        {
            return mode == 4;
        }

        public override void Update()
        {
            // Outside the closing scene, camOffVec closes a frameTime fraction of its gap to the
            // goal each update. The goal is re-rolled every 0.5 to 1 units within ±200 per axis.
            // The burst centre shifts 0.001 per unit, so an offset of 200 moves it 0.2 from
            // centre.
            if(mode != 4)
            {
                camOffVec += (camOffGoal - camOffVec) * Game1.frameTime;
                camOffFrame -= Game1.frameTime;
                briteFrame -= Game1.frameTime;
                if(briteFrame < 0)
                    briteFrame += Rand.GetRandomFloat(1, 10);
                if(camOffFrame < 0)
                {
                    camOffFrame = Rand.GetRandomFloat(0.5f, 1);
                    camOffGoal = Rand.GetRandomVec2(-1, 1, -1, 1) * 200;
                }
                CharlieWin.draw.FXDraw.SetBurst(new Vector2(0.5f, 0.5f) + camOffVec * 0.001f, 0.1f);
            }
            // After a client send, clears the latched presses and the attack/strong keys of slots
            // 4 to 7 so a sent press is not counted twice.
            if (clearKeys)
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (keyX[i])
                        keyX[i] = false;
                    if (keyY[i])
                        keyY[i] = false;
                    Game1.character[i + 4].charKeys.keyAttack = false;
                    Game1.character[i + 4].charKeys.keyStrong = false;
                }
                clearKeys = false;
            }
            // Each existing player is held at its rock character's X with Y 3000, Z 1000, no
            // vertical motion and the jmid animation. All eight of its keys are copied to slot i+4
            // on every update.
            for (int i = 0; i < 4; ++i)
            {
                if (Game1.character[i].exists)
                {
                    Game1.character[i].loc = Game1.character[i + 4].loc;
                    Game1.character[i].loc.Y = 3000f;
                    Game1.character[i].loc.Z = 1000f;
                    Game1.character[i].traj.Z = 0;
                    Game1.character[i].cAnim.SetAnimation("jmid");
                    Game1.character[i + 4].charKeys.keyRight = Game1.character[i].charKeys.keyRight;
                    Game1.character[i + 4].charKeys.keyLeft = Game1.character[i].charKeys.keyLeft;
                    Game1.character[i + 4].charKeys.keyUp = Game1.character[i].charKeys.keyUp;
                    Game1.character[i + 4].charKeys.keyDown = Game1.character[i].charKeys.keyDown;
                    Game1.character[i + 4].charKeys.keyAttack = Game1.character[i].charKeys.keyAttack;
                    Game1.character[i + 4].charKeys.keyGrab = Game1.character[i].charKeys.keyGrab;
                    Game1.character[i + 4].charKeys.keyStrong = Game1.character[i].charKeys.keyStrong;
                    Game1.character[i + 4].charKeys.keyJump = Game1.character[i].charKeys.keyJump;

                    if (CharlieWin.netplay.NetSession.IsHost())
                    {
                        // A host ORs in remote presses received this update.
                        Game1.character[i + 4].charKeys.keyAttack = Game1.character[i + 4].charKeys.keyAttack || keyX[i];
                        Game1.character[i + 4].charKeys.keyStrong = Game1.character[i + 4].charKeys.keyStrong || keyY[i];
                    }
                    else if (CharlieWin.netplay.NetSession.IsClient())
                    {
                        // A client latches presses so one that comes and goes between network
                        // sends still reaches the host.
                        keyX[i] = keyX[i] || Game1.character[i].charKeys.keyAttack;
                        keyY[i] = keyY[i] || Game1.character[i].charKeys.keyStrong;
                    }
                }
            }
            // A host clears received presses right after use, so each one acts for a single
            // update.
            if (CharlieWin.netplay.NetSession.IsHost())
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (keyX[i])
                        keyX[i] = false;
                    if (keyY[i])
                        keyY[i] = false;
                }
            }
            switch (mode)
            {
                case 3:
                    // Edge checks fire each "oldjail" sound once, as frame crosses 1 and then 2.
                    // Past frame 8 the mode moves to waiting with frame reset.
                    float prevFrame = frame;
                    frame += Game1.frameTime;
                    if (prevFrame < 1 && frame >= 1)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");
                    }
                    if (prevFrame < 2 && frame >= 2)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "oldjail");                        
                    }
                    if (frame > 8)
                    {
                        mode = 2;
                        frame = 0;
                    }
                    break;
                case 2:
                    // The waiting stage only counts frames; it leaves through the TV check after
                    // the switch.
                    frame += Game1.frameTime;                    
                    break;
                case 1:
                    // The white-out lasts 3 units. Then the mode becomes 4, the world shifts 3000
                    // left, and all characters in slots 4 to 11 are removed. Music changes, and
                    // two "aptpaul" characters spawn at X 3184 and 3041 with face values 0 and 1.
                    frame += Game1.frameTime;
                    if (frame > 3)
                    {
                        float factor = 3000;
                        mode = 4;
                        frame = 0;
                        if (!moved)
                        {
                            MoveEverythingLeft(factor);
                            moved = true;
                        }

                        for (int i = 4; i < 12; ++i)
                        {
                            Game1.character[i].exists = false;
                        }
                        Music.SetMusic(16);

                        Game1.character[4].Init(new Vector3(6184-factor, 386, 0), -1, "aptpaul", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[5].Init(new Vector3(6041-factor, 390, 0), -1, "aptpaul", CharlieWin.character.Character.Team.GoodGuys);
                        Game1.character[4].charAI.aiDef = 0;
                        Game1.character[5].charAI.aiDef = 0;
                        Game1.character[4].face = 0;
                        Game1.character[5].face = 1;
                        Game1.character[4].cAnim.SetAnimation("sadsit");
                        Game1.character[5].cAnim.SetAnimation("gitonly");
                    }
                    break;
                case 4:
                    // Applies the shift if mode 4 is reached without the mode 1 branch; the moved
                    // flag stops a second shift.
                    if (!moved)
                    {
                        MoveEverythingLeft(3000);
                        moved = true;
                    }
                    float oldFrame3 = frame;
                    frame += Game1.frameTime;
                    // Each event fires once on its crossing: at 2, slot 5 plays gitdie; at 3, 100
                    // glass particles spread within ±500 X of (3000, 300, 1000) and glassfall
                    // plays; at 3.75, slot 4 plays sadhit.
                    if (frame > 3 && oldFrame3 <= 3)
                    {
                        for (int i = 0; i < 100; ++i)
                            Game1.pMan.AddParticle(ParticleCatalog.WINDOW_GLASS, new Vector3(3000, 300, 1000) + Rand.GetRandomVec3(-500, 500, 0, 500, 100, 800), Rand.GetRandomVec3(-100, 100, 0, 100, -100, 0), 0, 0);
                        Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "glassfall");
                    }
                    if (frame > 2 && oldFrame3 <= 2)
                    {
                        Game1.character[5].cAnim.SetAnimation("gitdie");
                    }

                    if (frame > 3.75f && oldFrame3 <= 3.75f)
                    {
                        Game1.character[4].cAnim.SetAnimation("sadhit");
                    }

                    // After frame 10, slot 4 runs right at 180 units per time unit on every
                    // update.
                    if (frame > 10)
                    {
                        Game1.character[4].cAnim.SetAnimation("ragerun");
                        Game1.character[4].face = 1;
                        Game1.character[4].loc.X += Game1.frameTime * 180;
                    }

                    var iniFileParser = new FileIniDataParser();
                    IniData data = iniFileParser.ReadFile("Revamp_Configuration.ini");
                    if (bool.Parse(data["Gameplay"]["PaxDemoMode"]) && frame > 15) //change 15 to a higher number to delay screen fade after characters fall
                    {
                        // Adding twice frameTime makes frame run at triple speed, so in demo mode
                        // frames 15 to 25 take about 3.3 time units.
                        frame += Game1.frameTime * 2f;
                    }
                    // At 25, demo mode jumps to "pdemochurch" without calling Kill; otherwise the
                    // mode is killed and the game goes to "beach".
                    if (oldFrame3 < 25 && frame >= 25)
                    {
                        if(bool.Parse(data["Gameplay"]["PaxDemoMode"]))
                        {
                            Game1.map.transMgr.InstantBlackTrans("pdemochurch");
                        } else
                        {
                            Kill();
                            Game1.map.transMgr.InstantBlackTrans("beach");
                        }
                    }
                    break;
            }

            if (mode != 4)
            {
                // Outside the closing scene, each TV weapon particle is tested against a slanted
                // band: 384 < Y < 768 and X < 1024 - (Y - 384). Inside the band the particle is
                // ungrounded and pushed left, with traj.X capped at -100 and gaining -1000 per
                // unit until it reaches -1000.
                for (int i = 0; i < Game1.pMan.particle.Length; ++i)
                {
                    if (Game1.pMan.particle[i].exists && Game1.pMan.particle[i].type == ParticleCatalog.WEAPON)
                    {
                        int type = Game1.pMan.particle[i].flags;
                        if (type == TV_WEAP)
                        {
                            Vector3 loc = Game1.pMan.particle[i].loc;
                            if (loc.Y > 384 && loc.Y < 384 * 2 && loc.X < 1024 - (loc.Y - 384))
                            {
                                if (Game1.pMan.particle[i].grounded)
                                    Game1.pMan.particle[i].grounded = false;
                                // The smash line sits 300 units past the band edge: at Y = 500 the
                                // band starts below X 908 and the smash happens below X 608. The
                                // mode 1 check makes it fire once, setting off the glass sound,
                                // 200 shards along a diagonal from (600, 640, 100), slow time and
                                // a quake.
                                if (loc.X < 724 - (loc.Y - 384))
                                {
                                    if (mode != 1)
                                    {
                                        mode = 1;
                                        frame = 0;
                                        Sound.PlaySnd(Sound.Category.FX, "glass");
                                        for (int j = 0; j < 200; ++j)
                                        {
                                            Vector2 rand = Rand.GetRandomVec2(-0.6f, 0.95f, 0, 1.1f);
                                            Game1.pMan.AddParticle(ParticleCatalog.WINDOW_GLASS, new Vector3(600, 640, 100) + new Vector3(rand.X, -rand.X, rand.Y) * 300, Rand.GetRandomVec3(0, 300, 100, -100, -100, 200), 1, 0);
                                        }
                                        Game1.slowTime = 2;
                                        QuakeManager.SetQuake(0.2f);
                                    }
                                }
                                else
                                {
                                    if (loc.Z < 70)
                                        loc.Z = 70;
                                    // Short of the smash line, an upward speed of at least 100
                                    // keeps the TV airborne.
                                    if (Game1.pMan.particle[i].traj.Z < 100)
                                        Game1.pMan.particle[i].traj.Z = 100;
                                }
                                if (Game1.pMan.particle[i].traj.X > -100)
                                    Game1.pMan.particle[i].traj.X = -100;
                                if (Game1.pMan.particle[i].traj.X > -1000)
                                    Game1.pMan.particle[i].traj.X -= Game1.frameTime * 1000;
                            }
                        }
                    }
                }
            }
            // The base update runs last, after the mode and keys are settled.
            base.Update();
        }
    }
}
