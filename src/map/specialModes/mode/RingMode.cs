/*
 * Runs an arena match on the map's central column. Mode 0 is an intro: it drives post-screen
 * stages and music while holding the four players in fixed corner positions at full HP. Mode 2 is
 * the fight: every 2 frame units it may drop a random weapon pickup, and it ends when exactly one
 * player is left standing. Mode 1 shows the end screen, then restores the HP saved in Init and
 * starts a black transition to outMap. ClientNetReceive starts the end screen on clients when the
 * received mode first becomes 1.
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
    public class RingMode : SpecialMode
    {
        /// <summary>
        /// Map loaded when the match ends; Init sets it to "ringhall".
        /// </summary>
        public string outMap;

        /// <summary>
        /// Player HP captured in Init and restored after the match, so arena damage and the full-HP
        /// reset do not carry over.
        /// </summary>
        float[] startHP = new float[4];

        public override void Init()
        {
            for (int n = 0; n < 4; n++)
                startHP[n] = Game1.character[n].hp;

            frame = 0;
            mode = 0;
            outMap = "ringhall";

            base.Init();
        }


        internal override bool HostNetSend(PacketWriter writer)
        {
            return base.HostNetSend(writer);
        }

        internal override void ClientNetReceive(PacketReader reader)
        {
            // The mode is remembered before the base class reads the packet. The end screen then
            // starts on a client only on the transition into mode 1, not on every packet.
            int tMode = mode;
            base.ClientNetReceive(reader);

            if (mode == 1 && tMode != 1)
                Game1.map.postScreen.Init(0);

        }


        public override int GetCharMove(int ID)
        {
            if (mode == 0)
                return 3;


            return 0;
        }

        public override bool GetRingMode()
        {
            return true;
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        internal override void UpdateScroll()
        {
            if (mode == 0)
            {
                // Only X is pinned, to the same column Update uses as arenaCenter.X.
                ScrollManager.scroll.X = Game1.Map().xSize * 640f;
            }
        }

        internal override bool GetHideHUD()
        {
            if (mode == 0 || mode == 1)
                return true;

            return false;
        }

        public override void Update()
        {
            // Centre of the arena: xSize*640 across, Y 750.
            Vector3 arenaCenter = new Vector3(Game1.Map().xSize * 640f, 750, 0);

            float oldFrame = frame;

            switch (mode)
            {
                case 0:

                    frame += Game1.frameTime;

                    // PUSHUP
                    if (oldFrame < 1 && frame >= 1)
                    {
                        Game1.map.postScreen.Init(1);
                        Music.SetMusic("beats");
                    }

                    // UNVEIL CHARACTERS
                    if (oldFrame < (0.75f + 1 + 1 + 1) && frame >= (0.75f + 1 + 1 + 1))
                        Game1.map.postScreen.Init(2);

                    // Each update pins every player to a corner offset from the centre and refills
                    // HP. Slot 0 gets (-400, -160), 1 gets (400, -160), 2 gets (-600, 160) and 3
                    // gets (600, 160). Even slots face 1 and odd slots face 0.
                    for (int n = 0; n < 4; n++)
                    {
                        if (Game1.character[n].exists)
                        {
                            Game1.character[n].loc = arenaCenter + new Vector3(((n % 2) * 2f - 1f) * (400 + ((n / 2) * 200f)), (((n / 2) * 2f - 1f) * 160), 0);
                            Game1.character[n].face = 1 - n % 2;
                            Game1.character[n].hp = Game1.character[n].GetMaxHP();
                        }
                    }

                    // The intro ends just after frame 4.35, and the fight starts from frame 0.
                    if (frame > 0.75f + 1 + 1 + 1 + 0.6f)
                    {
                        mode = 2;
                        frame = 0;
                    }

                    break;
                case 2:

                    frame += Game1.frameTime;

                    // CANDY BOX
                    if ((int)(frame / 2) != (int)(oldFrame / 2))
                    {
                        if (Rand.CoinToss(0.1f))
                        {
                            int wep = 0;

                            // Chance values 0 to 12 map to weapon catalog IDs. Any other value
                            // leaves wep at 0.
                            int chance = Rand.GetRandomInt(0, 13);

                            bool ammoed = false;
                            switch (chance)
                            {
                                case 0:
                                    wep = 4;
                                    break;
                                case 1:
                                    wep = 5;
                                    break;
                                case 2:
                                    wep = 11;
                                    break;
                                case 3:
                                    wep = 37;
                                    break;
                                case 4:
                                    wep = 38;
                                    break;
                                case 5:
                                    wep = 0;
                                    break;
                                case 6:
                                    wep = 1;
                                    break;
                                case 7:
                                    wep = 6;
                                    break;
                                case 8:
                                    wep = 3;
                                    break;
                                case 9: // grapple
                                    wep = 25;
                                    ammoed = true;
                                    break;
                                case 10: // boomerang
                                    wep = 26;
                                    ammoed = true;
                                    break;
                                case 11: // comet
                                    wep = 27;
                                    ammoed = true;
                                    break;
                                case 12: // chain
                                    wep = 28;
                                    ammoed = true;
                                    break;
                            }

                            // The pickup spawns within 600 across and 250 deep of the centre, at
                            // depth 2000 with no velocity. The weapon ID goes in the particle's
                            // last int argument.
                            int index = Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WEAPON, arenaCenter + Rand.GetRandomVec3(-600, 600, -250, 250, 2000, 2000), new Vector3(), 0f, 0f, wep, -1);
                            // A negative index means no particle was added, so the stats are
                            // skipped.
                            if (index > -1)
                            {
                                // Only the four ammo-using weapons copy catalog ammo; every pickup
                                // copies catalog HP.
                                if (ammoed)
                                    Game1.pMan.particle[index].ammo = Game1.weapons.catalog[wep].ammo;

                                Game1.pMan.particle[index].hp = Game1.weapons.catalog[wep].hp;
                            }
                        }
                    }

                    int winner = -1;
                    // A winner is found only when exactly one player is still standing with HP >
                    // 0. With zero standing, winner stays -1 and the match does not end.
                    for (int n = 0; n < 4; n++)
                    {
                        if (Game1.character[n].exists && Game1.character[n].hp > 0)
                        {
                            if (winner != -1)
                            {
                                winner = -1;
                                break;
                            }
                            else
                                winner = n;
                        }
                    }

                    // With only one player slot existing, that player is the lone survivor and the
                    // fight ends on its first update.
                    if (winner > -1)
                    {
                        mode = 1;
                        Game1.map.postScreen.Init(0);
                        frame = 0;
                    }

                    break;
                case 1: // END

                    frame += Game1.frameTime;
                    // The end sequence waits at least 8 units and for the post-screen to close. HP
                    // is then restored on each update.
                    if (frame > 8 && !Game1.map.postScreen.active)
                    {
                        for (int n = 0; n < 4; n++)
                            Game1.character[n].hp = startHP[n];

                        // The trans check gates the call, so the transition is not restarted while
                        // trans is nonzero.
                        if (Game1.map.transMgr.trans == 0)
                            Game1.map.transMgr.DoBlackTrans(outMap, true, 0);
                    }

                    break;
            }

            base.Update();
        }
    }
}
