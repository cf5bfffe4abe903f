/*
 * Runs a scripted scene where the four player slots steer four villains through five allied
 * characters until all the allies are defeated, then fades to black and moves to another scene.
 * Init places villains in slots 4–7 at the right end of the map with players 0–3 on the same
 * spots, and allies in slots 8–12. Each Update parks every present player out of view and copies
 * its input onto slot i + 4. Villains with no player are run by AI that is kept near the players.
 * Over a network, clients latch attack presses in keyX/keyY/keyB and ClientNetSend ships them;
 * HostNetReceive stores them and the host's Update ORs them in. DrawMarkers paints captions and
 * fades timed by frame and mode.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using CharlieWin.character;
using MapEdit;
using CharlieWin;
using CharlieWin.text;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieWin.ai;

namespace CharlieWin.map.specialModes.mode
{
    public class EvilMode : SpecialMode
    {
        /// <summary>
        /// Caption lines drawn by DrawMarkers: indexes 0 and 1 in the opening (mode 0), index 2 in
        /// the ending (mode 1).
        /// </summary>
        StringBuilder[] text;

        /// <summary>
        /// AI difficulty values written to charAI.aiDef; villains with no player use HARD in the
        /// opening and INSANE once all allies are down.
        /// </summary>
        const int INSANE = 0;
        const int HARD   = 1;

        /// <summary>
        /// Set by ClientNetSend so the next Update drops the latched presses that were just sent,
        /// along with the attack, strong and grab keys on slots 4–7.
        /// </summary>
        bool clearKeys;
        /// <summary>
        /// Latched attack, strong and grab presses for player slots 0–3. On a client they gather
        /// presses until the next send; on the host they hold what HostNetReceive read, are ORed
        /// into slots 4–7, and are cleared at the end of Update.
        /// </summary>
        bool[] keyX = new bool[4];
        bool[] keyY = new bool[4];
        bool[] keyB = new bool[4];

        public override void Init()
        {
            text = new StringBuilder[3];

            text[0] = new StringBuilder(CharlieText.evilline1);
            text[1] = new StringBuilder(CharlieText.evilline2);
            text[2] = new StringBuilder(CharlieText.evilline3);

            // Slots 0–3 are players and slots 4–7 their villains; i % 4 picks one of four villain
            // definitions, so slot 4 gets mortimer, 5 tepes, 6 circe and 7 baal.
            for (int i = 0; i < 4; i++)
            {
                String def = "mortimer";

                switch (i % 4)
                {
                    case 0: def = "mortimer"; break;
                    case 1: def = "tepes"; break;
                    case 2: def = "circe"; break;
                    case 3: def = "baal"; break;
                }

                // Players are lined up from the right edge leftward, 100 apart in X and 100 lower
                // per slot in Y. With xSize 3, slot 1 sits at X 3840 - 600 - 100 = 3140, Y 800.
                // Each villain is spawned on its player's spot.
                Game1.character[i].loc.X = Game1.Map().xSize * 1280f - 600 - (i * 100);
                Game1.character[i].loc.Y = 700 + (i * 100);
                
                Game1.character[i + 4].Init(
                    new Vector3(Game1.character[i].loc.X, Game1.character[i].loc.Y, 0),-1, def, Character.Team.BadGuys);
                Game1.character[i + 4].charAI.aiDef = INSANE;
            }
            // The bound 9 + 4 gives slots 8 through 12, the five allies, spaced 800 apart in X
            // from 500 and 100 lower per slot in Y.
            for (int i = 8; i < 9 + 4; i++)
            {
                String def = "rockcharlie";

                switch (i)
                {
                    case 8: def = "rockcharlie"; break;
                    case 9: def = "rocklester";  break;
                    case 10: def = "rocktommy"; break;
                    case 11: def = "rockrex";    break;
                    case 12: def = "rockkelly";  break;
                }

                Game1.character[i].Init(
                    new Vector3(500 + ((i-8) * 800),
                                700 + ((i-8) * 100), 0), -1, def, Character.Team.GoodGuys);

                Game1.character[i].charAI.aiDef = 1;
                Game1.character[i].aggrod = false;
            }


            // mode is the phase (0 the opening with captions, 1 the ending after all allies are
            // defeated) and frame accumulates Game1.frameTime within it.
            frame = 0;
            mode = 0;
            Music.SetMusic(24);
            base.Init();
        }

        internal override void ClientNetSend(PacketWriter writer)
        {
            // For each player slot, writes a flag and then the three latched keys, but only for
            // local characters; a remote slot writes false alone. HostNetReceive must read the
            // same layout in the same order.
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].charUpdate.IsRemoteCharacter())
                    NetPacker.WriteBoolean(writer, false);
                else
                {
                    NetPacker.WriteBoolean(writer, true);
                    writer.Write(keyX[i]);
                    writer.Write(keyY[i]);
                    writer.Write(keyB[i]);
                }
            }
            clearKeys = true;

            base.ClientNetSend(writer);
        }
        internal override void HostNetReceive(PacketReader reader)
        {
                // Mirrors ClientNetSend: a true flag is followed by three key booleans for that
                // slot. When the flag is false, that slot's latched keys keep their values.
                for (int i = 0; i < 4; i++)
                {
                    if (NetPacker.ReadBoolean(reader))
                    {
                        keyX[i] = reader.ReadBoolean();
                        keyY[i] = reader.ReadBoolean();
                        keyB[i] = reader.ReadBoolean();
                    }
                }
            base.HostNetReceive(reader);
        }

        public override void DrawMarkers()
        {
            if (mode == 0)
            {
                // White screen that fades from opaque to clear over the first unit of frame, with
                // alpha 1 - frame.
                if (frame < 1)
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0,0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),
                        new Color(1, 1, 1, 1 - frame));
                }


                // The first caption shows from frame 1 to 8. It fades in over the first 0.1 (alpha
                // (frame - 1) * 10, so 0.5 at frame 1.05) and out over the last 0.1. Update plays
                // the oldjail sound as it appears.
                if (frame > 1 && frame < 8)
                {
                    Color c = new Color(1f, 1f, 1f, 1f);

                    if (frame < 1.1f)
                    {
                        c = new Color(1, 1, 1, (frame - 1) * 10);
                    }
                    if (frame > 7.9f)
                    {
                        c = new Color(1, 1, 1, (8 - frame) * 10);
                    }
                    Text.DrawText(text[0], MapEdit.ScrollManager.screenSize / 2.0f + new Vector2(0, 200),
                        c, 1.0f, 1);
                }
                // The second caption follows the same fade rule from frame 2 to 8 and is drawn 40
                // lower than the first.
                if (frame > 2 && frame < 8)
                {
                    Color c = new Color(1f, 1f, 1f, 1f);

                    if (frame < 2.1f)
                    {
                        c = new Color(1, 1, 1, (frame - 2) * 10);
                    }
                    if (frame > 7.9f)
                    {
                        c = new Color(1, 1, 1, (8 - frame) * 10);
                    }

                    Text.DrawText(text[1], MapEdit.ScrollManager.screenSize / 2.0f + new Vector2(0, 120 + 120),
                       c, 1.0f, 1);
                }
            }
            else if (mode == 1)
            {
                // Mode 1 begins at frame 8, set in Update. From 15 a black overlay darkens,
                // reaching alpha 1 at 25, when Update ends the scene.
                if (frame > 15)
                    SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y),
                        new Color(0, 0, 0, (frame - 15) / 10f));

                // From frame 10 the map's brightness, saturation and gamma are pushed with a small
                // random flicker. ratio grows by 0.2 per unit and caps at 1 from frame 15, while
                // the burn values keep falling by 0.525 per unit with no cap.
                if (frame > 10)
                {
                    float ratio = frame - 10;
                    ratio *= 0.2f;
                    if (ratio > 1.0f) ratio = 1.0f;
                     MapEdit.map.Map map = Game1.Map();
                    map.brite = 0.55f - (Rand.GetRandomFloat(0.9f, 1.0f) * ratio) * 0.025f;
                     map.sat = 0.34f - Rand.GetRandomFloat(0.9f, 1.0f) * ratio;
                     map.gamma = 0.32f + Rand.GetRandomFloat(0.9f, 1.0f) * ((frame - 15) * 0.001f);
                     map.burnR = (frame - 10) * -0.525f;
                     map.burnG = (frame - 10) * -0.525f;
                     map.burnB = (frame - 10) * -0.525f;
                }
                
                // The final caption fades in from 15 to 16 and out from 24 to 25, so it is gone as
                // the overlay turns fully black.
                if (frame > 15)
                {
                    float show = 1.0f;

                    if (frame < 15 + 1)
                    {
                        show = frame - 15;
                    }
                    if (frame > 10 + 14)
                    {
                        show = 25 - frame;
                    }


                    Text.DrawText(text[2], MapEdit.ScrollManager.screenSize / 2.0f ,
                        new Color(1, 1, 1, show), 1.0f, 1);
                }
            }
        }
        /// <summary>
        /// The scene reports true for hiding the HUD, damage numbers and health bars, and CanJoin
        /// refuses joining.
        /// </summary>
        internal override Boolean GetHideHUD() { return true; }
        internal override Boolean GetNoDamageNumbers() { return true; }
        internal override Boolean GetNoHealthBars()    { return true; }

        internal override Boolean NoMonsterFriendlyFire() { return true; }

        internal override bool CanJoin() { return false; }

        internal override Boolean IsPlusFourCharFocus() { return true;  }

        public override void Update()
        {
            // Previous frame value, used to find the update where frame first crosses a mark, so
            // each sound or transition fires once.
            float forwardsFrame = frame;
            frame += Game1.frameTime;
            if (mode == 0)
            {
                // The sounds at 1 and 2 coincide with the two opening captions appearing.
                if (forwardsFrame < 1 && frame >= 1)
                    Sound.PlaySnd(Sound.Category.FX, "oldjail");
                if (forwardsFrame < 2 && frame >= 2)
                    Sound.PlaySnd(Sound.Category.FX, "oldjail");
            }

            int dead = 0;

            // Allies in slots 8–12 never finish dying here. When dyingFrame turns positive, they
            // are switched to defeatedEscapingMode 2 with dying and buffs cleared, and each ally
            // in that state counts as defeated.
            for (int i = 8; i < 8 + 5; i++)
            {
                if (Game1.character[i].dyingFrame > 0)
                {
                    Game1.character[i].defeatedEscapingMode = 2;
                    Game1.character[i].dyingFrame = 0;
                    Game1.character[i].buffs.Clear();
                }

                if (Game1.character[i].defeatedEscapingMode == 2)
                    dead++;
            }

            // Once all five are defeated the ending starts. frame jumps to 8, so the mode 1 marks
            // in DrawMarkers (10, 15, 25) come 2, 7 and 17 units later. The mode check stops frame
            // from being reset on every update.
            if (dead >= 5 && mode != 1)
            {
                mode = 1;
                frame = 8;
            }

            // Runs once after each ClientNetSend so presses already sent are not sent again. The
            // villains' keys cleared here are recopied from their players further down.
            if (clearKeys)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (keyX[i]) keyX[i] = false;
                    if (keyY[i]) keyY[i] = false;
                    if (keyB[i]) keyB[i] = false;
                    Game1.character[i + 4].charKeys.keyAttack = false;
                    Game1.character[i + 4].charKeys.keyStrong = false;
                    Game1.character[i + 4].charKeys.keyGrab = false;
                }
                clearKeys = false;
            }
            
            for (int i = 0; i < 4; i++)
            {
                // Villains are refilled to full HP every update.
                Game1.character[i + 4].hp = Game1.character[i + 4].GetMaxHP();

                if (Game1.character[i].exists)
                {
                    // A present player is moved onto its villain's X but held at Y 3000, Z 1000
                    // with no vertical motion and a fixed jump animation. Its input is then copied
                    // to the villain.
                    Game1.character[i].loc = Game1.character[i + 4].loc;
                    Game1.character[i].loc.Y = 3000;
                    Game1.character[i].loc.Z = 1000;
                    Game1.character[i].traj.Z = 0;
                    Game1.character[i].cAnim.SetAnimation("jmid");

                    Game1.character[i + 4].charKeys.keyRight  = Game1.character[i].charKeys.keyRight;
                    Game1.character[i + 4].charKeys.keyLeft   = Game1.character[i].charKeys.keyLeft;
                    Game1.character[i + 4].charKeys.keyUp     = Game1.character[i].charKeys.keyUp;
                    Game1.character[i + 4].charKeys.keyDown   = Game1.character[i].charKeys.keyDown;
                    Game1.character[i + 4].charKeys.keyAttack = Game1.character[i].charKeys.keyAttack;
                    Game1.character[i + 4].charKeys.keyGrab   = Game1.character[i].charKeys.keyGrab;
                    Game1.character[i + 4].charKeys.keyJump   = Game1.character[i].charKeys.keyJump;
                    // Villain definition index 12 takes the strong press as keySpecialY; every
                    // other villain takes it as keySpecialX.
                    if (Game1.character[i + 4].defIdx == 12)
                        Game1.character[i + 4].charKeys.keySpecialY = Game1.character[i].charKeys.keyStrong;
                    else
                    Game1.character[i + 4].charKeys.keySpecialX   = Game1.character[i].charKeys.keyStrong;

                    // On the host, presses latched from the network are ORed in so a remote press
                    // reaches the villain. On a client, local presses are latched until
                    // ClientNetSend sends them.
                    if (NetSession.IsHost())
                    {
                        Game1.character[i + 4].charKeys.keyAttack = Game1.character[i + 4].charKeys.keyAttack || keyX[i];
                        if (Game1.character[i + 4].defIdx == 12)
                            Game1.character[i + 4].charKeys.keySpecialY = Game1.character[i + 4].charKeys.keySpecialY || keyY[i];
                        else
                        Game1.character[i + 4].charKeys.keySpecialX = Game1.character[i + 4].charKeys.keySpecialX || keyY[i];
                        Game1.character[i + 4].charKeys.keyGrab = Game1.character[i + 4].charKeys.keyGrab || keyB[i];

                    }
                    else if (NetSession.IsClient())
                    {
                        keyX[i] = keyX[i] || Game1.character[i].charKeys.keyAttack;
                        keyY[i] = keyY[i] || Game1.character[i].charKeys.keyStrong;
                        keyB[i] = keyB[i] || Game1.character[i].charKeys.keyGrab;
                    }
                }
                else
                {
                    // A slot with no player leaves its villain to AI, with difficulty raised once
                    // the ending starts.
                    if (mode == 1)
                        Game1.character[i + 4].charAI.aiDef = INSANE;
                    else
                        Game1.character[i + 4].charAI.aiDef = HARD;
                    Game1.character[i + 4].charAI.nuclearOption = 10;
                    int job = Game1.character[i + 4].charAI.job;
                    // The villain is forced into random walking unless it is already idle or
                    // walking randomly.
                    if (job != AI.JOB_IDLE &&
                        job != AI.JOB_RANDOM_WALK)
                    {
                        AICatalog.catalog[1].SetJob(Game1.character[i + 4].charAI, AI.JOB_RANDOM_WALK, 10);
                    }
                    // highestLoc is the largest X among present players, or 0 if none is present.
                    // c runs 4–7 but indexes c - 4, the player slots.
                    float highestLoc = 0;

                    for (int c = 4; c < 8; c++)
                    {
                        if (Game1.character[c - 4].exists &&
                            Game1.character[c - 4].loc.X > highestLoc)
                            highestLoc = Game1.character[c - 4].loc.X;
                    }

                    // A villain less than 400 to the right of that point idles. Its walk target is
                    // clamped to between 100 left and 900 right of it, so highestLoc 2000 keeps
                    // vtarg.X within 1900 to 2900.
                    if (Game1.character[i + 4].loc.X < highestLoc + 400)
                    {
                        AICatalog.catalog[1].SetJob(Game1.character[i + 4].charAI, AI.JOB_IDLE, 1);
                    }
                    if (Game1.character[i + 4].charAI.vtarg.X > highestLoc + 900)
                    {
                        Game1.character[i + 4].charAI.vtarg.X = highestLoc + 900;
                    }
                    if (Game1.character[i + 4].charAI.vtarg.X < highestLoc - 100)
                    {
                        Game1.character[i + 4].charAI.vtarg.X = highestLoc - 100;
                    }

                }

            }
            // The host clears latched network presses after they have been applied once.
            if (NetSession.IsHost())
            {
                for (int i = 0; i < 4; i++)
                {
                    if (keyX[i]) keyX[i] = false;
                    if (keyY[i]) keyY[i] = false;
                    if (keyB[i]) keyB[i] = false;
                }
            }

            // Ends the scene when frame crosses 25 in the ending, the moment the black overlay
            // becomes opaque, and cuts to vamp6.
            if (mode == 1 && forwardsFrame < 25 && frame >= 25)
            {
                Kill();
                Game1.map.transMgr.InstantBlackTrans("vamp6");
            }


            base.Update();
        }
    }
}
