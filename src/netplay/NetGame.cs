/*
 * Keeps a networked session in step by reading and writing tagged byte sections over XNA network
 * packets on each call to Update. Update first drains all incoming packets for every local gamer:
 * each packet opens with a pair of state flags (pause, friendly fire), then a run of sections,
 * each a DATA_ header byte followed by its fields, until DATA_END. The switch hands each section
 * to the game subsystem that owns it. When the write timer has run out, each local gamer that has
 * a character builds one packet per remote machine from queued trigs and particles, its character
 * and player, host-only world state and client requests, then sends it. Afterwards the one-shot
 * send flags are cleared. The wait before the next write grows with the bytes sent divided by a
 * rate tier that BandwidthTracker sets per character slot from ping round trips.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using CharlieWin.character;

using CharlieWin.map;
using CharlieWin.map.specialModes;
using CharlieWin.loot;
using CharlieWin.loading;
using CharlieWin.menu;

namespace CharlieWin.netplay
{
    /// <summary>
    /// Owns the four remote Player slots, the per-slot bandwidth trackers, and the queues of trigs,
    /// particles, XP and loot confirmations that Update writes out. It also shares one PacketReader
    /// and one PacketWriter across all packets.
    /// </summary>
    public class NetGame
    {
        /// <summary>
        /// Header < d_pl, d_end, d_cl, d_ch, d_ma, d_st, d_plr, d_cr, d_in. d_sp_i, d_sp_h, d_sp_c, d_mon, d_trans,
        /// d_trans_om, d_loot
        /// </summary>
        public const byte DATA_PLAYER_UPDATE = 0x0;
        /// <summary>
        /// Ends the section loop in Update. Every packet built in Update is closed with it, and the
        /// reader stops at it, because sections carry no length prefix.
        /// </summary>
        public const byte DATA_END = 0x1;
        public const byte DATA_CLOTHES_UPDATE = 0x2;
        public const byte DATA_CHARACTER_UPDATE = 0x3;
        public const byte DATA_MAP_CHANGE = 0x4;
        public const byte DATA_STATS_UPDATE = 0x5;
        public const byte DATA_PLAYER_STATUS = 0x6;
        public const byte DATA_CHAR_RELICS = 0x7;
        public const byte DATA_ENTIRE_INVENTORY = 0x8;
        public const byte DATA_SPECIAL_MODE_INIT = 0x9;
        public const byte DATA_SPECIAL_MODE_HOST_DATA = 0xa;
        public const byte DATA_SPECIAL_MODE_CLIENT_DATA = 0xb;
        public const byte DATA_MONSTERS = 0xc;
        public const byte DATA_TRANSITION = 0xd;
        public const byte DATA_TRANSITION_OPEN_MAP = 0xe;
        public const byte DATA_LOOT_UPDATE = 0xf;
        public const byte DATA_PICKUP_REQUEST = 0x10;
        public const byte DATA_PICKUP_CONFIRMATION = 0x11;
        public const byte DATA_CLIENT_CREATE_LOOT = 0x12;
        public const byte DATA_CLIENT_ALT_MAP = 0x13;
        public const byte DATA_TRANS_WORLD_MAP = 0x14;
        public const byte DATA_WORLD_MAP_SELECT_MAP = 0x15;
        public const byte DATA_GAME_WORLD_CHAR = 0x16;
        public const byte DATA_DEFIB = 0x17;
        public const byte DATA_CLIENT_TEAMUP = 0x18;
        public const byte DATA_SERVER_TEAMUP = 0x19;
        public const byte DATA_MAP_SCRIPT = 0x1a;
        public const byte DATA_SMASHABLE = 0x1b;
        public const byte DATA_TRIG = 0x1c;
        public const byte DATA_WEAPONS = 0x1d;
        public const byte DATA_BODY_PARTS = 0x1e;
        public const byte DATA_PLATFORMS = 0x1f;
        public const byte DATA_CLIENT_SMASHABLE = 0x20;
        public const byte DATA_SMASH_UPDATE = 0x21;
        public const byte DATA_NEW_GAME = 0x22;
        public const byte DATA_PLAYTHROUGH = 0x23;
        public const byte DATA_PARTICLE = 0x24;
        public const byte DATA_MONEY = 0x25;
        public const byte DATA_WORLD_MAP_OWNER = 0x26;
        public const byte DATA_WORLD_MAP_INIT = 0x27;
        public const byte DATA_GLOBAL_FLAGS = 0x28;
        public const byte DATA_ACTOR_LINK = 0x29;
        public const byte DATA_PING_BACK = 0x2a;
        public const byte DATA_PING = 0x2b;
        public const byte DATA_OBLITERATED = 0x2c;
        public const byte DATA_XP = 0x2d;
        public const byte DATA_GARBAGE = 0x2e;
        public const byte DATA_GAMER_PLAYER_MAP = 0x2f;
        public const byte DATA_ACHIEVEMENT = 0x30;
        public const byte DATA_DONE_LOADING = 0x31;
        public const byte DATA_SPECIAL_MODE_KILL = 0x32;

        /// <summary>
        /// UpdateSendtotal adds this to each packet's payload length, so throttling counts a fixed
        /// 50 extra bytes per packet sent.
        /// </summary>
        public const byte HEADER_BYTES = 50;

        /// <summary>
        /// One reader is reused for every incoming packet. Each switch case must consume exactly
        /// the bytes its writer produced, or the next header byte is read from the wrong place.
        /// </summary>
        PacketReader reader;
        PacketWriter writer;

        float panic;
        /// <summary>
        /// Counts down by real time in Update while it is positive.
        /// </summary>
        float remotePanic;
        /// <summary>
        /// Seconds spent paused in play; reset to zero whenever play is not paused. Crossing 30
        /// seconds re-initialises every bandwidth tracker once.
        /// </summary>
        public float pauseThrottleResetFrame;

        /// <summary>
        /// Seconds until the next write pass. Writing happens on the Update where it is zero or
        /// below. After each packet it grows by bytes sent over the rate for that remote. It is
        /// clamped to at least 0.05, and to at least 1 while any remote is in panic.
        /// </summary>
        float writeFrame;

        /// <summary>
        /// Decreases by frame time on every Update.
        /// </summary>
        float statsUpdate;

        public NetBool charBool;
        /// <summary>
        /// Twenty scratch NetBool objects. Entry 0 carries the two state flags that WriteState puts
        /// at the start of every packet and ReadState takes off it.
        /// </summary>
        public NetBool[] boolPool;


        /// <summary>
        /// Slots for remote players, indexed by the ID passed to GetRemotePlayer. A slot whose
        /// state is PLAYERSTATE_NONE is free for GetFreeNetPlayer.
        /// </summary>
        Player[] netPlayer = new Player[4];

        /// <summary>
        /// Machine hash codes already sent to in the current local gamer's write pass. The first
        /// playerPackIDX entries are valid; gamers sharing a machine get one packet between them.
        /// </summary>
        int[] machineList;

        public NetMonsters netMonsters;
        /// <summary>
        /// Up to 32 queued XP levels from AddXPToAward. The host writes each one as its own DATA_XP
        /// section, then resets xpToAwardTotal to zero after the pass.
        /// </summary>
        int[] xpToAward;
        int xpToAwardTotal;
        /// <summary>
        /// Set from the pause flag at the head of received packets. remotePauseOwner is the sender
        /// that last set it, and only that sender's unpaused packet, or ProcessGamerLeft for that
        /// sender, clears it.
        /// </summary>
        bool remotePause;
        byte remotePauseOwner;

        /// <summary>
        /// One-shot host flags set by SetSendNewGame and SetSendPlaythrough. They go to every
        /// remote machine in the host's next write pass and are cleared when that pass ends.
        /// </summary>
        bool needsSendNewGame;
        bool needsSendNewGameInternet;
        bool needsSendPlaythrough;
        int needsSendPlaythroughIdx;

        /// <summary>
        /// When set on the host, the gamer/player map goes out only in the first local gamer's
        /// pass. The flag is cleared after that pass.
        /// </summary>
        public bool needsSendGamerPlayerMap;

        /// <summary>
        /// Unlike the host-only flags, this one is written by any local gamer to every remote
        /// machine, then put back to -1 after the pass.
        /// </summary>
        public int sendMapChange = -1; //-1 = no map change, >-1 sets map to map.

        /// <summary>
        /// The host writes this string as a DATA_ACHIEVEMENT section to each remote and then sets
        /// it back to null.
        /// </summary>
        public string needsSendKillAchievement = null;

        /// <summary>
        /// Keyed by the character ID that asked for the pickup; each list holds copies of the loot
        /// granted to that character. Created lazily on the first granted request.
        /// </summary>
        Dictionary<int, List<Loot>> lootConfirmToSend; //has to be sent ASAP.

        /// <summary>
        /// Records up to the first 200 header bytes read for one local gamer in an Update. The
        /// index restarts per local gamer, not per packet.
        /// </summary>
        byte[] debugDataReceived;

        /// <summary>
        /// Update calls NotifyNewGamerJoined when the timer crosses 1 and again when it crosses 0.
        /// For example, a value of 3 fires about two seconds later and again about one second after
        /// that.
        /// </summary>
        public float blastRosterDataTimer; //send all ghostplayer data (for reconnects on server migrate) after first sending roster/key data (so we have a place to write the dude...)

        /// <summary>
        /// Held at 5 while a background texture load runs and counted down afterwards. While it is
        /// above zero, a slow ping reply does not demote the rate tier.
        /// </summary>
        public static float throttleGrace;

        /// <summary>
        /// Every access to this object inside Update takes a lock on it first.
        /// </summary>
        public NetLoadMgr netLoadMgr;


        /// <summary>
        /// Builds the four remote slots as remote players with remote achievements, then sizes the
        /// send queues. The trig and particle queues hold 128 entries each and the XP queue holds
        /// 32.
        /// </summary>
        public NetGame()
        {
            for (int i = 0; i < netPlayer.Length; i++)
            {
                netPlayer[i] = new Player(i);
                netPlayer[i].remote = true;
                netPlayer[i].achievements.SetAsRemote();
            }
            xpToAward = new int[32];
            xpToAwardTotal = 0;

            // This already creates the tracker array, and the loop below replaces it with a second
            // fresh array.
            ResetNetGamePlayers();

            debugDataReceived = new byte[200];

            bandwidthTracker = new BandwidthTracker[4];
            for(int i = 0; i < bandwidthTracker.Length; i++)
            {
                // BandwidthTracker is a struct. Calling Init through the array element changes the
                // stored element itself; a copy held in a local would not carry the change back.
                bandwidthTracker[i].Init(i);
            }

            writer = new PacketWriter();
            reader = new PacketReader();         
            netMonsters = new NetMonsters();
            netLoadMgr = new NetLoadMgr();

            charBool = new NetBool();
            boolPool = new NetBool[20];
            for (int i = 0; i < boolPool.Length; i++)
            {
                boolPool[i] = new NetBool();
            }

            trigToSend = new TrigToSend[128];
            trigReceived = new TrigToSend();

            particleToSend = new ParticleToSend[128];
            particleReceived = new ParticleToSend();

            machineList = new int[4];

        }

        /// <summary>
        /// Marks every remote slot free and replaces the trackers with a new array. This drops all
        /// ping history, fail counts and rate tiers.
        /// </summary>
        internal void ResetNetGamePlayers()
        {
            for (int i = 0; i < netPlayer.Length; i++)
            {
                netPlayer[i].state = Player.PLAYERSTATE_NONE;
            }
            bandwidthTracker = new BandwidthTracker[4];
            for (int i = 0; i < bandwidthTracker.Length; i++)
            {
                bandwidthTracker[i].Init(i);
            }
        }

        /// <summary>
        /// Returns the lowest free slot index, or -1 when all four slots are in use.
        /// </summary>
        internal int GetFreeNetPlayer()
        {
            for(int i = 0; i < netPlayer.Length; i++)
            {
                if (netPlayer[i].state == Player.PLAYERSTATE_NONE)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Negative IDs give null; any other ID indexes the slot array directly.
        /// </summary>
        public Player GetRemotePlayer(int ID)
        {
            if (ID < 0)
            {
                return null;
            }

            return netPlayer[ID];
        }

        /// <summary>
        /// Drops the remote pause only if the leaving gamer is the one who set it. The pause screen
        /// follows on the next Update that calls UpdateStateChange.
        /// </summary>
        internal void ProcessGamerLeft(int pID)
        {
            if (remotePause && remotePauseOwner == pID)
            {
                remotePause = false;
            }
        }

        /// <summary>
        /// Returns true only while the tracker's panic is positive and panic times four, truncated,
        /// is not a multiple of four. Panic 9.3 gives 37, so true; 9.0 gives 36, so false; 0.2
        /// gives 0, so false. While panic counts down, a caller sees true for three of every four
        /// quarter-second spans. Indexes past the tracker array give false.
        /// </summary>
        public bool GetBandwidthPanic(int cIDx)
        {
            if (cIDx < bandwidthTracker.Length)
            {
                if (bandwidthTracker[cIDx].panic > 0)
                {
                    if ((int) (bandwidthTracker[cIDx].panic * 4) % 4 != 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public int GetLatestByteCount(int charID)
        {
            return bandwidthTracker[charID].latestByteCount;
        }

        public int GetRoundTrip(int charID)
        {
            // The round trip is stored in milliseconds as a float and truncated here.
            return (int) bandwidthTracker[charID].latestRoundTrip;
        }

        public int GetDataSpeed(int charID)
        {
            // One of the BandwidthTracker SPEED_ constants, 0 to 4.
            return bandwidthTracker[charID].currentSpeed;
        }

        /// <summary>
        /// One trig frame of a character, optionally carrying weapon fields. Write and Read must
        /// list the fields in the same order. Read also applies the frame to the named character as
        /// soon as it arrives.
        /// </summary>
        public struct TrigToSend
        {
            public const byte FLAGS_NONE = 0;
            public const byte FLAGS_WEAPON = 1;


            public Vector3 loc;
            public float scale;
            public int face;
            public int frameIdx;
            public int ID;

            public int wIdx;
            public bool thrown;
            public int blood;
            public int ammo;
              
            public byte flags;

            /// <summary>
            /// The flags byte decides whether four weapon fields follow. FLAGS_WEAPON reads them
            /// and any other value reads nothing more, so the flags must match what Write emitted.
            /// </summary>
            internal void Read(PacketReader reader)
            {
                loc = NetPacker.ReadVec3(reader);
                scale = NetPacker.ReadSmallFloat(reader);
                face = NetPacker.ReadByte(reader);
                frameIdx = NetPacker.ReadSmallInt(reader);
                ID = NetPacker.ReadByte(reader);
                flags = reader.ReadByte();

                switch (flags)
                {
                    case FLAGS_WEAPON:
                        wIdx = NetPacker.ReadSmallInt(reader);
                        thrown = reader.ReadBoolean();
                        blood = NetPacker.ReadSByte(reader);
                        ammo = NetPacker.ReadSByte(reader);
                        break;
                    default: break;
                }
                // Records with an ID outside the character array are still read in full, which
                // keeps the stream aligned, but are not applied.
                if (IsCharIdx(ID))
                {
                    Game1.character[ID].charTrigs.UpdateTrigs(loc, scale, face, frameIdx, Game1.character[ID], ID, false, true);
                }
            }

            /// <summary>
            /// Writes the same layout Read expects: the base fields, then the flags byte, then the
            /// weapon fields only when flags is FLAGS_WEAPON.
            /// </summary>
            internal void Write(PacketWriter writer)
            {
                NetPacker.WriteVec3(writer, loc);
                NetPacker.WriteSmallFloat(writer, scale);
                NetPacker.WriteByte(writer, face);
                NetPacker.WriteSmallInt(writer, frameIdx);
                NetPacker.WriteByte(writer, ID);
                writer.Write(flags);

                switch (flags)
                {
                    case FLAGS_WEAPON:
                        NetPacker.WriteSmallInt(writer, wIdx);
                        writer.Write(thrown);
                        NetPacker.WriteSByte(writer, blood);
                        NetPacker.WriteSByte(writer, ammo);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// One particle spawn sent over the wire. Read spawns it locally through AddNetParticle
        /// right after decoding, and the field order there mirrors Write.
        /// </summary>
        public struct ParticleToSend
        {
            public int type;
            public Vector3 loc;
            public Vector3 traj;
            public float size;
            public float rotation;
            public int flags;
            public int owner;

            internal void Write(PacketWriter writer)
            {
                NetPacker.WriteByte(writer, type);
                NetPacker.WriteVec3(writer, loc);
                NetPacker.WriteVec3(writer, traj);
                NetPacker.WriteSmallFloat(writer, size);
                NetPacker.WriteSmallFloat(writer, rotation);
                NetPacker.WriteSByte(writer, flags);
                NetPacker.WriteSByte(writer, owner);
            }

            internal void Read(PacketReader reader)
            {
                type = NetPacker.ReadByte(reader);
                loc = NetPacker.ReadVec3(reader);
                traj = NetPacker.ReadVec3(reader);
                size = NetPacker.ReadSmallFloat(reader);
                rotation = NetPacker.ReadSmallFloat(reader);
                flags = NetPacker.ReadSByte(reader);
                owner = NetPacker.ReadSByte(reader);
                Game1.pMan.AddNetParticle(type, loc, traj, size, rotation, flags, owner);
            }
        }

        /// <summary>
        /// Queue of up to 128 trigs; trigsToSend counts the used entries. Update writes the whole
        /// queue to each remote machine in the pass and empties it afterwards.
        /// </summary>
        TrigToSend[] trigToSend;
        public TrigToSend trigReceived;

        /// <summary>
        /// Same scheme for particles, filled by AddParticleToSend and counted by particlesToSend.
        /// </summary>
        ParticleToSend[] particleToSend;
        public ParticleToSend particleReceived;

        public int particlesToSend;
        public int trigsToSend;

        /// <summary>
        /// One tracker per character ID; Update indexes it with the ID of the remote character.
        /// </summary>
        BandwidthTracker[] bandwidthTracker;

        /// <summary>
        /// If a queued entry already has this frameIdx, its index is returned unchanged, whatever
        /// its ID or location. Otherwise the next entry is filled, with flags none and wIdx -1.
        /// Returns -1 once all 128 entries are used. blood and ammo keep whatever the slot held
        /// before until FlagTrigAsWeapon sets them.
        /// </summary>
        public int AddTrigToSend(Vector3 loc, float scale, int face, int frameIdx, int ID)
        {
            for (int i = 0; i < trigsToSend; i++)
            {
                if (trigToSend[i].frameIdx == frameIdx)
                {
                    return i;
                }
            }
            if (trigsToSend < trigToSend.Length)
            {
                trigToSend[trigsToSend].loc = loc;
                trigToSend[trigsToSend].scale = scale;
                trigToSend[trigsToSend].face = face;
                trigToSend[trigsToSend].frameIdx = frameIdx;
                trigToSend[trigsToSend].ID = ID;

                trigToSend[trigsToSend].flags = TrigToSend.FLAGS_NONE;
                trigToSend[trigsToSend].wIdx = -1;
                trigToSend[trigsToSend].thrown = false;
                trigsToSend++;

                return trigsToSend - 1;
            }
            return -1;
        }


        /// <summary>
        /// Takes an index from AddTrigToSend and switches that entry to FLAGS_WEAPON, so its Write
        /// adds the four weapon fields. A -1 index from a full queue cannot be passed here.
        /// </summary>
        public void FlagTrigAsWeapon(int trig, int wIdx, bool thrown, int blood, int ammo)
        {
            trigToSend[trig].flags = TrigToSend.FLAGS_WEAPON;
            trigToSend[trig].wIdx = wIdx;
            trigToSend[trig].thrown = thrown;

            trigToSend[trig].blood = blood;
            trigToSend[trig].ammo = ammo;
        }

        private static bool IsCharIdx(int idx)
        {
            return idx >= 0 && idx < Game1.character.Length;
        }

        /// <summary>
        /// Platform data goes through the shared writer and reader, so it lands inside whatever
        /// packet is being built or read.
        /// </summary>
        internal void NetWritePlats()
        {
            Game1.map.platformMgr.NetWrite(writer);
        }

        internal void NetReadPlats()
        {
            Game1.map.platformMgr.NetRead(reader);
        }

        /// <summary>
        /// Read first, then write. Incoming packets for all local gamers are fully consumed before
        /// any writing, so state changed by received sections is what gets sent back on the same
        /// Update.
        /// </summary>
        internal void Update()
        {

            if (remotePanic > 0)
            {
                remotePanic -= Game1.realTime;
            }

            statsUpdate -= Game1.frameTime;


            // Bytes per second used to turn a packet's size into delay. It starts at the lowest
            // tier's 7000 and is replaced from the tracker table per remote. For example, 350
            // counted bytes at 7000 adds 0.05 seconds.
            float netInterval = 7000f;
            byte lastByte = 255;

            // Becomes true after a non-host local gamer's write pass, so further local gamers in
            // the same Update skip sending special-mode client data to the host.
            bool clientDataSent = false;

            bool statusChange = false;
            // Set when a DONE_LOADING section was written. The loaded flag on netLoadMgr is
            // cleared only after it has actually gone out at least once.
            bool sentLoadedData = false;
            // Passed to ClientReceiveOpenMap so a second open-map section in the same Update knows
            // a transition was already made.
            bool madeMapTransitionAlreadyThisTick = false;

            // Decided once per Update. When it is not yet time, the timer counts down here. When
            // it is, the timer is instead raised by each packet sent.
            bool timeToWrite = writeFrame <= 0;
            if (!timeToWrite)
            {
                writeFrame -= Game1.realTime;
            }


            NetLoadMgr nlm = null;
            // While a background load runs, the throttle grace is pinned at 5 seconds and the load
            // manager's timeout grows by real time.
            if (BackgroundTextureLoad.active)
            {
                throttleGrace = 5f;
                lock (nlm = netLoadMgr)
                {
                    netLoadMgr.timeout += Game1.realTime;
                }
            }


            if (throttleGrace > 0)
            {
                throttleGrace -= Game1.realTime;
            }


            if (GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
            {
                // The tracker reset below fires only on the frame that crosses 30 seconds. For
                // example, steps from 29.99 to 30.006 reset once, and later paused frames do not.
                if (GameStateManager.pause || NetSession.remotePause)
                {
                    float last = pauseThrottleResetFrame;
                    pauseThrottleResetFrame += Game1.realTime;
                    if (pauseThrottleResetFrame > 30 && last <= 30)
                    {
                        //reset pick-a-speed schedule so that everyone doesn't kick down immediately...
                        for (int i = 0; i < bandwidthTracker.Length; i++)
                        {
                            bandwidthTracker[i].Init(i);
                        }
                    }
                }
                else
                {
                    pauseThrottleResetFrame = 0;
                }
            }

            // Tracker timing (ping schedule, tier climbing, panic decay) runs only while the
            // session reports the Lobby state.
            if (NetSession.session.SessionState == NetworkSessionState.Lobby)
            {

                for (int i = 0; i < bandwidthTracker.Length; i++)
                {
                    bandwidthTracker[i].Update();
                }
            }

            if (blastRosterDataTimer > 0)
            {
                float prev = blastRosterDataTimer;
                blastRosterDataTimer -= Game1.realTime;
                if (blastRosterDataTimer <= 1f && prev > 1f || blastRosterDataTimer <= 0 && prev > 0)
                {
                    //resend ghost data.
                    Game1.player.NotifyNewGamerJoined();
                }
            }

            // True only for the first local gamer in the loop, which is the only one that may send
            // the gamer/player map.
            bool first = true;

            foreach (LocalNetworkGamer lng in NetSession.session.LocalGamers)
            {
                int bytesReceived = 0;
                int idx = 0;
                // Drains every queued packet for this local gamer before moving on to writing.
                while (lng.IsDataAvailable)
                {
                    NetworkGamer sender;
                    lng.ReceiveData(reader, out sender);
                    bytesReceived += reader.Length;


                    bool end = false;
                    // Player slot and character are looked up from the sender's ID before reading,
                    // because sections below write into them.
                    Player netp = Game1.gamerPlayerMap.GetNetPlayer(sender.Id);
                    CharlieWin.character.Character charIn = Game1.gamerPlayerMap.GetRemotePlayerGamer(sender.Id);

                    // Must come first: every packet begins with the two state flags from
                    // WriteState, ahead of the first header byte.
                    ReadState(reader, sender.Id);
                    // Any packet received makes UpdateStateChange run at the end of Update, so a
                    // pause flag change takes effect.
                    statusChange = true;

                    // A sender not yet mapped to a character falls back to the map's hazard
                    // character, so character sections in its packet still have an object to read
                    // into.
                    if (charIn == null)
                    {
                        charIn = Game1.map.gameCharHazard;
                    }


                    charIn.neverEverCopyToRosterChar = true;

                    // Sections have no length, so each case must read exactly what its writer
                    // wrote. A header byte with no case reads nothing further, and the next byte
                    // is then taken as a header.
                    while (!end)
                    {
                        byte headerByte = reader.ReadByte();
                        if (idx < debugDataReceived.Length)
                        {
                            debugDataReceived[idx] = headerByte;
                            idx++;
                        }
                        switch (headerByte)
                        {
                            // Compares state, character index and band index before and after the
                            // read. A change between states 2 and 5 calls CharacterAtk (2 to 5) or
                            // CharacterUnatk (5 to 2) without reinitialising. A change between 5
                            // and 3 keeps the slot, and in the menu a move to 3 is forced back to
                            // 5. Any other change to a state other than none, or a new character
                            // or band index, resets the slot and rebuilds the remote character.
                            case DATA_PLAYER_UPDATE:
                                int prevState = netp.state;
                                int prevCharIdx = netp.charIdx;
                                int prevBandIdx = netp.bandIdx;
                                netp.NetRead(reader);
                                bool needsReinit = false;
                                if (netp.state != prevState && netp.state != Player.PLAYERSTATE_NONE)
                                {
                                    if ((netp.state == 2 || netp.state == 5) && (prevState == 2 || prevState == 5))
                                    {
                                        if (prevState == 2 && netp.state == 5)
                                        {
                                            Game1.player.CharacterAtk(charIn);
                                        }
                                        if (prevState == 5 && netp.state == 2)
                                        {
                                            Game1.player.CharacterUnatk(charIn);
                                        }
                                    }
                                    else if ((prevState == 5 && netp.state == 3) || (netp.state == 5 && prevState == 3))
                                    {
                                        if (netp.state == 3 && GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
                                        {
                                            netp.state = 5;
                                        }
                                    }
                                    else
                                    {
                                        needsReinit = true;
                                    }
                                }
                                if (prevCharIdx != netp.charIdx || prevBandIdx != netp.bandIdx)
                                {
                                    needsReinit = true;
                                }
                                if (needsReinit)
                                {
                                    netp.Reset();
                                    Game1.player.InitRemotePlayerCharacter(sender.Id);
                                }
                                break;
                            case DATA_OBLITERATED:
                                Game1.map.postScreen.Init(PostScreen.MODE_OBLITERATED);
                                break;
                            case DATA_WEAPONS:
                                Game1.pMan.ReadWeaponData(reader);
                                break;
                            case DATA_BODY_PARTS:
                                Game1.pMan.ReadBodyPartData(reader);
                                break;
                            // A count byte, then that many trig records. The single trigReceived
                            // struct is reused, and each record is applied inside its Read.
                            case DATA_TRIG:
                                int trigsReceived = NetPacker.ReadByte(reader);
                                for (int i = 0; i < trigsReceived; i++)
                                {
                                    trigReceived.Read(reader);
                                }
                                break;
                            // Same layout as trigs: a count byte, then records that spawn
                            // particles while being read.
                            case DATA_PARTICLE:
                                int partsReceived = NetPacker.ReadByte(reader);
                                for (int i = 0; i < partsReceived; i++)
                                {
                                    particleReceived.Read(reader);
                                }
                                break;
                            // A ping only marks the sender's tracker; the reply goes out in this
                            // machine's next packet to that remote.
                            case DATA_PING:
                                bandwidthTracker[charIn.ID].ReceivePing();
                                break;
                            case DATA_PING_BACK:
                                bandwidthTracker[charIn.ID].ReceivePingBack(reader);
                                break;
                            case DATA_PLATFORMS:
                                Game1.map.platformMgr.NetRead(reader);
                                break;
                            // An int count followed by that many longs, all discarded. This
                            // matches the layout SendGarbage writes.
                            case DATA_GARBAGE:
                                int howMuch = reader.ReadInt32();
                                for (int i = 0; i < howMuch; i++)
                                {
                                    reader.ReadInt64();
                                }
                                break;
                            case DATA_ACTOR_LINK:
                                Game1.map.actorLinkMgr.NetRead(reader);
                                break;
                            case DATA_ACHIEVEMENT:
                                CharUpdate.TryKillAchievement(reader.ReadString(), true);
                                break;
                            // The byte is the index of the last existing smashable, so entries 0
                            // through that index are read and all later entries are marked gone.
                            // For example, 2 reads entries 0, 1 and 2 and clears entry 3 onward.
                            // This matches the host's DATA_SMASH_UPDATE writer.
                            case DATA_SMASH_UPDATE:
                                int totalSmash = NetPacker.ReadByte(reader);
                                for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                                {
                                    if (i < totalSmash + 1)
                                    {
                                        Game1.sMan.smashable[i].NetRead(reader);
                                    }
                                    else
                                    {
                                        Game1.sMan.smashable[i].exists = false;
                                    }
                                }
                                break;
                            case DATA_SPECIAL_MODE_KILL:
                                Game1.map.specialModeMgr.ClientReceiveKill(reader);
                                break;
                            case DATA_DONE_LOADING:
                                lock (nlm = netLoadMgr)
                                {
                                    netLoadMgr.SetRemoteLoaded(sender);
                                }
                                break;
                            // A new gamer/player map can give the sender a character, so charIn is
                            // resolved again for the rest of this packet, with the same hazard
                            // fallback.
                            case DATA_GAMER_PLAYER_MAP:
                                Game1.gamerPlayerMap.NetRead(reader);
                                charIn = Game1.gamerPlayerMap.GetRemotePlayerGamer(sender.Id);
                                if (charIn == null)
                                {
                                    charIn = Game1.map.gameCharHazard;
                                }
                                break;
                            // The boolean is the internet flag the host wrote from SetSendNewGame.
                            case DATA_NEW_GAME:
                                Game1.levelMgr.NewGame(true, NetPacker.ReadBoolean(reader));
                                break;
                            case DATA_MONEY:
                                netp.cash = reader.ReadSingle();
                                break;
                            // The shop inventory is reset along with the playthrough index.
                            case DATA_PLAYTHROUGH:
                                GameStateManager.playthrough = NetPacker.ReadByte(reader);
                                Game1.map.ResetShopInventory();
                                break;
                            case DATA_ENTIRE_INVENTORY:
                                netp.inv.NetReadEntireInventory(reader);
                                break;
                            case DATA_CHARACTER_UPDATE:
                                charIn.NetRead(reader);
                                break;
                            case DATA_CLOTHES_UPDATE:
                                charIn.stats.NetReadClothes(reader);
                                break;
                            // The received owner is ignored while the menu is on level 22, or in a
                            // mode-3 transition whose goal is level 22.
                            case DATA_WORLD_MAP_OWNER:
                                int nowOwner = NetPacker.ReadSByte(reader);
                                if ((Game1.menu.curLev != 22 && (Game1.menu.transMode != 3 || Game1.menu.transGoalLevel != 22)))
                                {
                                    Game1.menu.owner = nowOwner;
                                }
                                break;
                            // Stats are followed by a small int level, matching the writer, which
                            // puts the level straight after NetWriteStats. A rise during play
                            // spawns a deferred particle for that character; in the menu the
                            // character select is refreshed.
                            case DATA_STATS_UPDATE:
                                charIn.stats.NetReadStats(reader);

                                int oldSquiddle = netp.squiddlus.level;
                                netp.squiddlus.level = NetPacker.ReadSmallInt(reader);
                                if (netp.squiddlus.level > oldSquiddle && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING)
                                {
                                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.DEFERRED, new Vector3(), new Vector3(), oldSquiddle - 1, 0f, 3, charIn.ID);
                                }
                                if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
                                {
                                    Game1.player.SetCharSelectChar(charIn.ID);
                                }
                                break;
                            // One byte per award; the host writes a separate DATA_XP section for
                            // each queued level.
                            case DATA_XP:
                                CharUpdate charUpdate = new CharUpdate(charIn);
                                charUpdate.AwardXP(NetPacker.ReadByte(reader), true);
                                break;
                            case DATA_PLAYER_STATUS:
                                netp.net.NetReadStatus(reader, charIn);
                                break;
                            case DATA_CHAR_RELICS:
                                charIn.stats.NetReadRelics(reader);
                                break;
                            // The target index is checked before use. A valid target plays the
                            // paddled animation, turns ethereal, has its dying frame cleared, and
                            // gets 35 percent of max HP, for example 70 of 200.
                            case DATA_DEFIB:
                                int targetChar = NetPacker.ReadByte(reader);
                                if (!IsCharIdx(targetChar))
                                {
                                    break;
                                }
                                Game1.character[targetChar].cAnim.SetAnimation("paddled", true);
                                Game1.character[targetChar].ethereal = true;
                                Game1.character[targetChar].dyingFrame = 0;
                                Game1.character[targetChar].hp = Game1.character[targetChar].GetMaxHP() * .35f;
                                Game1.pMan.MakeHeartGlows(Game1.character[targetChar]);
                                break;
                            // An index outside the smashable array stops reading this packet,
                            // because the entry's remaining bytes cannot be consumed without an
                            // entry to read into.
                            case DATA_SMASHABLE:
                                int idxTo = NetPacker.ReadByte(reader);
                                if (idxTo < 0 || idxTo >= Game1.sMan.smashable.Length)
                                {
                                    end = true;
                                    break;
                                }
                                Game1.sMan.smashable[idxTo].NetRead(reader);
                                //smash something
                                if (Game1.map.specialModeMgr.GetHome() > -1)
                                {
                                    ((CharlieWin.map.specialModes.mode.Home)Game1.map.specialModeMgr.catalog.mode[84]).SaveScene();
                                }
                                break;
                            case DATA_MAP_CHANGE:
                                // A signed byte map index, handed to the debug map jump.
                                int newMap = NetPacker.ReadSByte(reader);
                                Game1.debug.DebugMapJump(newMap, true);
                                break;
                            case DATA_END:
                                end = true;
                                break;
                            case DATA_SPECIAL_MODE_INIT:
                                Game1.map.specialModeMgr.ReceiveHostInit(reader);
                                break;
                            case DATA_SPECIAL_MODE_HOST_DATA:
                                Game1.map.specialModeMgr.ClientNetReceive(reader);
                                break;
                            case DATA_SPECIAL_MODE_CLIENT_DATA:
                                Game1.map.specialModeMgr.HostNetReceive(reader);
                                break;
                            case DATA_MONSTERS:
                                netMonsters.ClientNetReceive(reader);
                                break;
                            case DATA_TRANSITION:
                                Game1.map.transMgr.ClientReceive(reader);
                                break;
                            // The flag is set after the first open-map section, so later ones in
                            // this Update are told a transition already happened.
                            case DATA_TRANSITION_OPEN_MAP:
                                Game1.map.transMgr.ClientReceiveOpenMap(reader, madeMapTransitionAlreadyThisTick);
                                madeMapTransitionAlreadyThisTick = true;
                                break;
                            case DATA_LOOT_UPDATE:
                                Game1.lootMgr.ReceiveLootStatus(reader);
                                break;
                            case DATA_CLIENT_SMASHABLE:
                                Vector3 locVec = NetPacker.ReadVec3(reader);
                                int def = NetPacker.ReadByte(reader);
                                Game1.sMan.AddSmashable(locVec, def, -1);
                                break;
                            // Host side. The first request for loot that still exists wins: the
                            // loot is marked gone, a copy is queued for the requesting character,
                            // and a loot status broadcast is flagged. A later request for the same
                            // loot finds it gone and is dropped.
                            case DATA_PICKUP_REQUEST:
                                int pickupReq = NetPacker.ReadByte(reader);
                                if (pickupReq >= 0 && pickupReq < Game1.lootMgr.loot.Length && Game1.lootMgr.loot[pickupReq].exists)
                                {
                                    //loot was still available.
                                    Game1.lootMgr.loot[pickupReq].exists = false;
                                    if (lootConfirmToSend == null)
                                    {
                                        lootConfirmToSend = new Dictionary<int, List<Loot>>();
                                    }
                                    if (!lootConfirmToSend.ContainsKey(charIn.ID))
                                    {
                                        lootConfirmToSend.Add(charIn.ID, new List<Loot>());
                                    }
                                    lootConfirmToSend[charIn.ID].Add(new Loot(Game1.lootMgr.loot[pickupReq]));
                                    Game1.lootMgr.hostSendLootStatus = true;
                                }
                                break;
                            // The loot record is read before the character index is checked, so an
                            // invalid index still leaves the stream aligned. The local player who
                            // gets the item is found from the character's player ID.
                            case DATA_PICKUP_CONFIRMATION:
                                int pickupConf = NetPacker.ReadByte(reader);
                                Loot confirmedLoot = new Loot();
                                confirmedLoot.NetRead(reader);
                                if (!IsCharIdx(pickupConf))
                                {
                                    break;
                                }
                                Player winnar = Game1.player.GetLocalPlayer(Game1.gamerPlayerMap.GetCharPlayerID(pickupConf));
                                Character winnarChar = Game1.character[pickupConf];
                                winnar.pickup.TryNetPickup(winnarChar, confirmedLoot);
                                break;
                            // Host side. Loot created by a client is added locally and a status
                            // broadcast is flagged, so other machines see it.
                            case DATA_CLIENT_CREATE_LOOT:
                                Loot createdLoot = new Loot();
                                createdLoot.NetRead(reader);
                                Game1.lootMgr.AddLoot(createdLoot.loc, createdLoot.traj, createdLoot.clothes, createdLoot.food, createdLoot.miscItem, createdLoot.relic);
                                Game1.lootMgr.hostSendLootStatus = true;
                                break;
                            case DATA_CLIENT_ALT_MAP:
                                string mapNameToLoad = reader.ReadString();
                                Game1.map.transMgr.DoBlackTrans(mapNameToLoad, true, 2f);
                                break;
                            // Switches this machine to the world map menu with a full transition
                            // in, takes the owner from the host, and resets deaths.
                            case DATA_WORLD_MAP_INIT:
                                int owner = NetPacker.ReadSByte(reader);
                                Game1.menu.owner = owner;
                                GameStateManager.gameState = GameStateManager.GAMESTATE_MENU;
                                Game1.menu.curLev = Menu.LEVEL_WORLD_MAP;
                                Game1.menu.transMode = Menu.TRANS_ALL_IN;
                                Game1.menu.transFrame = 0;
                                Game1.worldMap.Init();
                                Game1.player.DeathReset();
                                break;
                            // The completed map is recorded first. The host passes the transition
                            // on to everyone else through SetNeedsSendWorldMapTrans; a client runs
                            // the world-map goal transition instead.
                            case DATA_TRANS_WORLD_MAP:
                                Game1.player.SetCompletedMap(Game1.worldMap.latestMap);
                                int trIdx = NetPacker.ReadByte(reader);
                                if (NetSession.IsHost())
                                {
                                    Game1.map.transMgr.SetNeedsSendWorldMapTrans(trIdx);
                                }
                                if (GameStateManager.pause)
                                {
                                    GameStateManager.Unpause();
                                }
                                if (NetSession.IsClient())
                                {
                                    Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_WORLD_MAP);
                                    Game1.menu.owner = trIdx;
                                }
                                else
                                {
                                    Game1.menu.owner = trIdx;
                                    Game1.map.transMgr.transFrame = 2;
                                    Game1.map.transMgr.DoExitTrans();
                                    Game1.map.transMgr.transFrame = 2;
                                }
                                break;
                            // The host marks world map data to be resent, so the chosen map
                            // reaches every other machine; all machines then clear transitions and
                            // jump to it.
                            case DATA_WORLD_MAP_SELECT_MAP:
                                string alternateMapName = reader.ReadString();
                                Game1.worldMap.latestMap = alternateMapName;
                                if (NetSession.IsHost())
                                {
                                    Game1.worldMap.SetNeedsSend();
                                }

                                Game1.map.transMgr.Clear();
                                Game1.map.transMgr.nextMap = alternateMapName;
                                Game1.menu.DoGoalTrans(Menu.TRANS_GOAL_WORLD_MAP_JUMP);
                                break;
                            case DATA_GAME_WORLD_CHAR:
                                Game1.worldMap.NetReadChar(reader);
                                break;
                            // Host side. The pairing is made only when both characters are idle.
                            // The requested character becomes the host side and the sender the
                            // other side, and a DATA_SERVER_TEAMUP broadcast is queued with those
                            // roles.
                            case DATA_CLIENT_TEAMUP:
                                int client = NetPacker.ReadByte(reader);
                                if (IsCharIdx(client) &&
                                    charIn.charTeamup.state == CharTeamup.STATE_OFF &&
                                    Game1.character[client].charTeamup.state == CharTeamup.STATE_OFF)
                                {
                                    CharTeamup.needsSendHostInit = true;
                                    CharTeamup.needsSendHostOther = charIn.ID;
                                    CharTeamup.needsSendHostHost = client;
                                    charIn.charTeamup.Init(false, client);
                                    Game1.character[client].charTeamup.Init(true, charIn.ID);
                                    Game1.character[client].charTeamup.canTeam = false;
                                }
                                break;
                            // Both indexes are read before either is checked, so a bad pair is
                            // skipped without misaligning the stream.
                            case DATA_SERVER_TEAMUP:
                                int host = NetPacker.ReadByte(reader);
                                int other = NetPacker.ReadByte(reader);
                                if (!IsCharIdx(host) || !IsCharIdx(other))
                                {
                                    break;
                                }
                                Game1.character[host].charTeamup.Init(true, other);
                                Game1.character[other].charTeamup.Init(false, host);
                                Game1.character[host].charTeamup.canTeam = false;
                                break;
                            // Setting reading makes the host's write pass call NetSendUpdate even
                            // when its own script queues are empty.
                            case DATA_MAP_SCRIPT:
                                Game1.map.mapScript.reading = true;
                                Game1.map.mapScript.NetReadUpdate(reader);
                                break;
                            // Strings are read until an empty one, which ends the list; the writer
                            // always appends that empty string.
                            case DATA_GLOBAL_FLAGS:
                                while (true)
                                {
                                    string flag = reader.ReadString();
                                    if (flag == "")
                                    {
                                        break;
                                    }
                                    Game1.player.SetFlags(flag);
                                }
                                break;
                        }
                        lastByte = headerByte;
                    }


                }


                // Accumulates over every remote machine in this local gamer's pass. For example,
                // packets of 300 and 200 bytes give 350 after the first and 600 after the second,
                // and each total is added to the timer.
                int sendTotal = 0;


                if (timeToWrite)
                {
                    // Nothing is written for a local gamer without a character.
                    Player pMe = Game1.gamerPlayerMap.GetLocalNetPlayer(lng.Id);
                    Character charMe = Game1.gamerPlayerMap.GetPlayerGamer(pMe);
                    bool amHost = lng.IsHost;

                    if (charMe != null)
                    {
                        int playerPackIDX = 0;
                        foreach (NetworkGamer remote in NetSession.session.RemoteGamers)
                        {
                            CharlieWin.character.Character remoteChar = Game1.gamerPlayerMap.GetRemotePlayerGamer(remote.Id);
                            bool doIt = false;

                            // Gamers are grouped by the hash code of their machine, so several
                            // gamers on one remote machine receive a single packet.
                            int remoteMachineID = remote.Machine.GetHashCode();
                            bool remoteIsHost = remote.IsHost;


                            // On a client, a remote sharing a machine with the host gamer is
                            // treated as the host. Client-to-host requests then go to that
                            // machine's packet. The search stops at the first other gamer found on
                            // the same machine.
                            if (NetSession.IsClient() && !remoteIsHost)
                            {
                                foreach (NetworkGamer otherPlayer in NetSession.session.RemoteGamers)
                                {
                                    if (otherPlayer.Gamertag != remote.Gamertag)
                                    {
                                        if (otherPlayer.Machine.GetHashCode() == remote.Machine.GetHashCode())
                                        {
                                            if (otherPlayer.IsHost)
                                            {
                                                remoteIsHost = true;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }


                            // doIt true means this machine already got a packet in this pass, so
                            // the remote is skipped.
                            if (playerPackIDX > 0)
                            {
                                for (int x = 0; x < playerPackIDX; x++)
                                {
                                    if (machineList[x] == remoteMachineID)
                                    {
                                        doIt = true;
                                        break;
                                    }
                                }
                            }
                            if (!doIt)
                            {
                                machineList[playerPackIDX] = remoteMachineID;
                                playerPackIDX++;

                                // Decides the send mode: any section that must not be lost sets
                                // it, and the packet then goes reliable.
                                bool willSend = false;
                                // The state flags lead every packet, ahead of any section, as
                                // ReadState expects.
                                WriteState(writer);


                                // The host sends the map and starts sending this player's data at
                                // once, before the newcomer has finished loading.
                                if (NetSession.session.IsHost && needsSendGamerPlayerMap && (first))
                                {
                                    Game1.gamerPlayerMap.NetWrite(writer);
                                    Game1.player.NotifyNewGamerJoined(); //even if gamer is still loading, we can start to send him data for his player.
                                    willSend = true;
                                }

                                // The same queued trigs and particles go to every remote machine;
                                // the queues are emptied only after the whole pass.
                                if (trigsToSend > 0)
                                {
                                    willSend = true;
                                    NetPacker.WriteByte(writer, DATA_TRIG);
                                    NetPacker.WriteByte(writer, trigsToSend);
                                    for (int i = 0; i < trigsToSend; i++)
                                    {
                                        trigToSend[i].Write(writer);
                                    }

                                }
                                if (particlesToSend > 0)
                                {
                                    willSend = true;
                                    NetPacker.WriteByte(writer, DATA_PARTICLE);
                                    NetPacker.WriteByte(writer, particlesToSend);
                                    for (int i = 0; i < particlesToSend; i++)
                                    {
                                        particleToSend[i].Write(writer);
                                    }

                                }

                                // The local character and player data go in every packet, even
                                // when nothing else is queued.
                                charMe.NetWrite(writer, false);


                                if (remoteChar != null)
                                {
                                    // Pings are exchanged only with remote characters whose ID
                                    // indexes the four trackers. A ping does not force a reliable
                                    // send, but a ping reply does.
                                    if (remoteChar.ID < 4)
                                    {
                                        if (bandwidthTracker[remoteChar.ID].needsPing)
                                        {
                                            bandwidthTracker[remoteChar.ID].Ping(writer);
                                        }
                                        if (bandwidthTracker[remoteChar.ID].needsSendPingback)
                                        {
                                            bandwidthTracker[remoteChar.ID].Pingback(writer);
                                            willSend = true;
                                        }
                                    }
                                }


                                // In the menu, world map position goes out while on the world map,
                                // and the host adds the current owner.
                                if (GameStateManager.gameState == GameStateManager.GAMESTATE_MENU)
                                {

                                    if (Game1.menu.curLev == Menu.LEVEL_WORLD_MAP)
                                    {
                                        Game1.worldMap.NetWriteChar(charMe.ID, writer);
                                    }

                                    if (amHost)
                                    {
                                        NetPacker.WriteByte(writer, DATA_WORLD_MAP_OWNER);
                                        NetPacker.WriteSByte(writer, Game1.menu.owner);
                                    }

                                }

                                pMe.NetWrite(writer);


                                // Host-only world state follows. Its flags are cleared only after
                                // all remote machines have been written.
                                if (amHost)
                                {
                                    if (needsSendKillAchievement != null)
                                    {
                                        NetPacker.WriteByte(writer, DATA_ACHIEVEMENT);
                                        writer.Write(needsSendKillAchievement);
                                    }
                                    if (needsSendNewGame)
                                    {
                                        NetPacker.WriteByte(writer, DATA_NEW_GAME);
                                        NetPacker.WriteBoolean(writer, needsSendNewGameInternet);
                                        willSend = true;
                                    }
                                    if (needsSendPlaythrough)
                                    {
                                        NetPacker.WriteByte(writer, DATA_PLAYTHROUGH);
                                        NetPacker.WriteByte(writer, needsSendPlaythroughIdx);
                                        willSend = true;
                                    }
                                    if (Game1.map.transMgr.needsSendHostOpenMap)
                                    {
                                        Game1.map.transMgr.HostSendOpenMap(writer);
                                        willSend = true;
                                    }
                                    if (Game1.map.postScreen.needsNetSend)
                                    {
                                        NetPacker.WriteByte(writer, DATA_OBLITERATED);
                                        willSend = true;
                                    }

                                    if (Game1.map.specialModeMgr.needsSendNetInit)
                                    {
                                        Game1.map.specialModeMgr.SendHostInit(writer);
                                    }
                                    if (Game1.map.specialModeMgr.HostNetSend(writer))
                                    {
                                        willSend = true;
                                    }
                                    // Monster data is written on every host packet, and its return
                                    // value does not affect the send mode.
                                    netMonsters.HostNetSend(writer);

                                    if (Game1.map.specialModeMgr.needsSendNetKill > -1)
                                    {
                                        NetPacker.WriteByte(writer, DATA_SPECIAL_MODE_KILL);
                                        NetPacker.WriteByte(writer, Game1.map.specialModeMgr.needsSendNetKill);
                                    }

                                    if (Game1.map.transMgr.needsSendHostData)
                                    {
                                        Game1.map.transMgr.HostSend(writer);
                                        willSend = true;
                                    }
                                    if (xpToAwardTotal > 0)
                                    {
                                        for (int i = 0; i < xpToAwardTotal; i++)
                                        {
                                            NetPacker.WriteByte(writer, DATA_XP);
                                            NetPacker.WriteByte(writer, xpToAward[i]);
                                        }
                                    }
                                    if (Game1.lootMgr.hostSendLootStatus)
                                    {
                                        Game1.lootMgr.SendLootStatus(writer);
                                        willSend = true;
                                    }
                                    // Smashables flagged individually are written one by one;
                                    // their flags are cleared after the pass.
                                    for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                                    {
                                        if (Game1.sMan.smashable[i].needsNetSend)
                                        {
                                            Game1.sMan.smashable[i].NetWrite(writer, false);
                                        }
                                    }
                                    // A full update sends the index of the last existing
                                    // smashable, then every entry up to it. If none exist, nothing
                                    // is written.
                                    if (Game1.sMan.needsNetUpdate)
                                    {
                                        int lastExistSmash = -1;
                                        for (int i = Game1.sMan.smashable.Length - 1; i >= 0; i--)
                                        {
                                            if (Game1.sMan.smashable[i].exists)
                                            {
                                                lastExistSmash = i;
                                                break;
                                            }
                                        }
                                        if (lastExistSmash > -1)
                                        {
                                            NetPacker.WriteByte(writer, DATA_SMASH_UPDATE);
                                            NetPacker.WriteByte(writer, lastExistSmash);
                                            for (int i = 0; i < lastExistSmash + 1; i++)
                                            {
                                                Game1.sMan.smashable[i].NetWrite(writer, true);

                                            }
                                            willSend = true;
                                        }
                                    }
                                    if (CharTeamup.needsSendHostInit)
                                    {
                                        NetPacker.WriteByte(writer, DATA_SERVER_TEAMUP);
                                        NetPacker.WriteByte(writer, CharTeamup.needsSendHostHost);
                                        NetPacker.WriteByte(writer, CharTeamup.needsSendHostOther);
                                        willSend = true;
                                    }
                                    // NetSendUpdate is called only when there is script data to
                                    // send or a received update to answer, and the packet goes
                                    // reliable only if it reports writing.
                                    if (
                                        (Game1.map.mapScript.reading
                                        || Game1.map.mapScript.flagsToSend.Count > 0
                                        || Game1.map.mapScript.cmdsToSend.Count > 0)
                                        && Game1.map.mapScript.NetSendUpdate(writer))
                                    {
                                        willSend = true;
                                    }
                                    if (Game1.map.mapScript.globalFlagsToSend.Count > 0)
                                    {
                                        NetPacker.WriteByte(writer, DATA_GLOBAL_FLAGS);
                                        for (int i = 0; i < Game1.map.mapScript.globalFlagsToSend.Count; i++)
                                        {
                                            writer.Write(Game1.map.mapScript.globalFlagsToSend[i]);
                                        }
                                        // The empty string ends the list for the reader.
                                        writer.Write("");
                                        willSend = true;
                                    }
                                    // Platform and actor link state is written on every host
                                    // packet.
                                    Game1.map.platformMgr.NetWrite(writer);

                                    Game1.map.actorLinkMgr.NetWrite(writer);

                                    // Finds gamers on the remote machine being written. The first
                                    // queued character ID that matches one of them has all its
                                    // confirmations written, and its key is removed. The break
                                    // right after Remove keeps the foreach from going on over the
                                    // changed dictionary, so at most one character's confirmations
                                    // go per packet.
                                    if (lootConfirmToSend != null && lootConfirmToSend.Count > 0)
                                    {
                                        foreach (KeyValuePair<int, List<Loot>> item in lootConfirmToSend)
                                        {
                                            bool found = false;
                                            foreach (NetworkGamer otherBuddy in NetSession.session.RemoteGamers)
                                            {
                                                if (otherBuddy.Machine.GetHashCode() != remoteMachineID)
                                                {
                                                    continue;
                                                }
                                                Character otherChar = Game1.gamerPlayerMap.GetRemotePlayerGamer(otherBuddy.Id);

                                                if (otherChar != null && item.Key == otherChar.ID)
                                                {
                                                    foreach (Loot loot in item.Value)
                                                    {
                                                        NetPacker.WriteByte(writer, DATA_PICKUP_CONFIRMATION);
                                                        NetPacker.WriteByte(writer, item.Key);
                                                        loot.NetWrite(writer);
                                                        found = true;
                                                    }
                                                }
                                            }
                                            if (found)
                                            {
                                                lootConfirmToSend.Remove(item.Key);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (!clientDataSent && Game1.map.specialModeMgr.mode != -1 && remoteIsHost)
                                {
                                    Game1.map.specialModeMgr.ClientNetSend(writer);
                                }

                                if (Game1.map.transMgr.needsSendWorldMapTrans)
                                {
                                    Game1.map.transMgr.SendWorldMapTrans(writer);
                                    willSend = true;
                                }

                                if (Game1.worldMap.needsSendInit)
                                {
                                    NetPacker.WriteByte(writer, DATA_WORLD_MAP_INIT);
                                    NetPacker.WriteSByte(writer, Game1.menu.owner);
                                    willSend = true;
                                }
                                if (Game1.worldMap.needsSendData)
                                {
                                    Game1.worldMap.SendData(writer);
                                    willSend = true;
                                }
                                // The defib target goes to every remote and is cleared after the
                                // pass, without forcing a reliable send.
                                if (charMe.charDefib.needsSendDefib)
                                {
                                    NetPacker.WriteByte(writer, DATA_DEFIB);
                                    NetPacker.WriteByte(writer, charMe.charDefib.needsSendDefibTarg);
                                }
                                // Cleared right after writing, so only the first host-machine
                                // packet carries the teamup request.
                                if (charMe.charTeamup.needsNetSendInit && remoteIsHost)
                                {
                                    willSend = true;
                                    NetPacker.WriteByte(writer, DATA_CLIENT_TEAMUP);
                                    NetPacker.WriteByte(writer, charMe.charTeamup.needsNetSendOther);
                                    charMe.charTeamup.needsNetSendInit = false;
                                }
                                if (Game1.pMan.needsNetSendBodyparts)
                                {
                                    Game1.pMan.WriteBodyPartData(writer);
                                    willSend = true;
                                }
                                if (Game1.pMan.needsNetSendWeapons)
                                {
                                    Game1.pMan.WriteWeaponData(writer);
                                    willSend = true;
                                }

                                if (netLoadMgr.needsNetSendLoaded)
                                {
                                    NetPacker.WriteByte(writer, DATA_DONE_LOADING);
                                    willSend = true;
                                    sentLoadedData = true;
                                }


                                // The player's own flagged data follows, each part in the layout
                                // its reader expects; all these flags are cleared after the pass.
                                if (pMe.net.needsNetWriteStats)
                                {
                                    charMe.stats.NetWriteStats(writer);
                                    NetPacker.WriteSmallInt(writer, pMe.squiddlus.level);
                                }
                                if (pMe.net.needsWriteEntireInventory)
                                {
                                    pMe.inv.NetWriteEntireInventory(writer);
                                }
                                if (pMe.net.needsNetWriteClothes)
                                {
                                    charMe.stats.NetWriteClothes(writer);
                                }
                                if (pMe.net.needsNetWriteStatus)
                                {
                                    pMe.net.NetWriteStatus(writer);
                                }
                                if (pMe.net.needsNetWriteCash)
                                {
                                    NetPacker.WriteByte(writer, DATA_MONEY);
                                    writer.Write(pMe.cash);
                                }
                                if (pMe.net.needsNetWriteRelics)
                                {
                                    charMe.stats.NetWriteRelics(writer);
                                }
                                // Sent only toward the host and cleared at once, so the request
                                // goes out a single time.
                                if (pMe.pickup.needsPickupLoot > -1 && remoteIsHost)
                                {
                                    willSend = true;
                                    NetPacker.WriteByte(writer, DATA_PICKUP_REQUEST);
                                    NetPacker.WriteByte(writer, pMe.pickup.needsPickupLoot);
                                    pMe.pickup.needsPickupLoot = -1;
                                }
                                // One client-created loot per packet, oldest first; the rest wait
                                // for later passes.
                                if (Game1.lootMgr.clientNetSendLoot != null && Game1.lootMgr.clientNetSendLoot.Count > 0 && remoteIsHost)
                                {
                                    willSend = true;
                                    NetPacker.WriteByte(writer, DATA_CLIENT_CREATE_LOOT);
                                    Game1.lootMgr.clientNetSendLoot[0].NetWrite(writer);
                                    Game1.lootMgr.clientNetSendLoot.Remove(Game1.lootMgr.clientNetSendLoot[0]);
                                }
                                // All queued smash requests go in this packet and the queue is
                                // then cleared.
                                if (Game1.sMan.netSendSmash.Count > 0 && remoteIsHost)
                                {
                                    willSend = true;

                                    for (int i = 0; i < Game1.sMan.netSendSmash.Count; i++)
                                    {
                                        NetPacker.WriteByte(writer, DATA_CLIENT_SMASHABLE);
                                        NetPacker.WriteVec3(writer, Game1.sMan.netSendSmash[i].loc);
                                        NetPacker.WriteByte(writer, Game1.sMan.netSendSmash[i].def);
                                    }
                                    Game1.sMan.netSendSmash.Clear();
                                }
                                if (Game1.map.transMgr.needsSendClientOpenMap != null && remoteIsHost)
                                {
                                    willSend = true;
                                    NetPacker.WriteByte(writer, DATA_CLIENT_ALT_MAP);
                                    writer.Write(Game1.map.transMgr.needsSendClientOpenMap);
                                    Game1.map.transMgr.needsSendClientOpenMap = null;
                                }
                                if (sendMapChange != -1)
                                {
                                    NetPacker.WriteByte(writer, DATA_MAP_CHANGE);
                                    NetPacker.WriteSByte(writer, sendMapChange);
                                    willSend = true;
                                }
                                // Closes the packet; sendTotal then grows by this packet's length
                                // plus HEADER_BYTES.
                                NetPacker.WriteByte(writer, DATA_END);
                                sendTotal = UpdateSendtotal(sendTotal);


                                if (remoteChar != null)
                                    bandwidthTracker[remoteChar.ID].latestByteCount = writer.Length;
                                // Packets with nothing marked must-arrive go InOrder, which XNA
                                // may drop but never delivers out of order.
                                lng.SendData(writer, willSend ? SendDataOptions.Reliable : SendDataOptions.InOrder, remote);


                                // Bytes per second for the remote's tier. A remote without a
                                // character keeps the rate of the last remote that had one, or
                                // 7000.
                                if (remoteChar != null)
                                    switch (bandwidthTracker[remoteChar.ID].currentSpeed)
                                    {
                                        case BandwidthTracker.SPEED_60:
                                            netInterval = 7000;
                                            break;
                                        case BandwidthTracker.SPEED_90:
                                            netInterval = 9600;
                                            break;
                                        case BandwidthTracker.SPEED_120:
                                            netInterval = 12800;
                                            break;
                                        case BandwidthTracker.SPEED_180:
                                            netInterval = 19200;
                                            break;
                                        case BandwidthTracker.SPEED_250:
                                            netInterval = 256000;
                                            break;
                                    }

                                // Adds the pass's running byte total over that rate. For example,
                                // a total of 600 at 12800 adds about 0.047 seconds.
                                writeFrame += (float)sendTotal / netInterval;


                                if (writeFrame < .05f) //minimum lag of 20 fps
                                {
                                    writeFrame = .05f;
                                }

                                // While any remote tracker is in panic, writes are spaced at least
                                // one second apart.
                                if (GetBandwidthPanic() && writeFrame < 1f)
                                {
                                    writeFrame = 1f;
                                }
                            }
                        }
                        // Host one-shot flags are cleared once, after this local gamer's full pass
                        // to all remote machines.
                        if (NetSession.session.IsHost)
                        {
                            needsSendGamerPlayerMap = false;
                        }
                        if (amHost)
                        {
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (Game1.sMan.smashable[i].needsNetSend)
                                {
                                    Game1.sMan.smashable[i].needsNetSend = false;
                                }
                            }

                            Game1.sMan.needsNetUpdate = false;

                            Game1.map.specialModeMgr.needsSendNetInit = false;
                            Game1.pMan.needsNetSendBodyparts = false;
                            Game1.pMan.needsNetSendWeapons = false;
                            Game1.map.mapScript.NetClearUpdate();
                            Game1.worldMap.needsSendInit = false;
                            needsSendNewGame = false;
                            needsSendPlaythrough = false;
                            xpToAwardTotal = 0;
                            Game1.map.transMgr.needsSendHostData = false;
                            Game1.map.transMgr.needsSendHostOpenMap = false;
                            Game1.map.transMgr.needsSendWorldMapTrans = false;
                            Game1.map.postScreen.needsNetSend = false;
                            Game1.lootMgr.hostSendLootStatus = false;
                            Game1.worldMap.needsSendData = false;
                            CharTeamup.needsSendHostInit = false;
                            Game1.map.specialModeMgr.needsSendNetKill = -1;
                            needsSendKillAchievement = null;
                        }
                        else
                        {
                            clientDataSent = true;
                        }




                        // These per-player and queue flags are cleared after the first local gamer
                        // with a character finishes its pass, so later local gamers in the same
                        // Update do not resend them.
                        trigsToSend = 0;
                        particlesToSend = 0;
                        pMe.net.needsNetWriteClothes = false;
                        pMe.net.needsNetWriteStats = false;
                        pMe.net.needsWriteEntireInventory = false;
                        pMe.net.needsNetWriteStatus = false;
                        pMe.net.needsNetWriteRelics = false;
                        pMe.net.needsNetWriteCash = false;
                        charMe.charDefib.needsSendDefib = false;
                        if (sendMapChange != -1)
                        {
                            sendMapChange = -1;
                        }
                    }
                }
                first = false;
            }

            // The loaded flag is dropped only once DONE_LOADING was actually written this Update.
            if (sentLoadedData && netLoadMgr.needsNetSendLoaded)
            {
                lock (nlm = netLoadMgr)
                {
                    netLoadMgr.needsNetSendLoaded = false;
                }
            }
            // A remote pause with no remote gamers left is ended, and the state change is forced
            // so the pause screen closes.
            if (NetSession.remotePause && NetSession.session.RemoteGamers.Count == 0)
            {
                statusChange = true;
                remotePause = false;
            }
            if (statusChange)
            {
                UpdateStateChange();
            }

        }

        /// <summary>
        /// True when any remote gamer with a mapped character has a tracker whose panic is above
        /// zero.
        /// </summary>
        private bool GetBandwidthPanic()
        {
            if (NetSession.session != null)
            {
                foreach (NetworkGamer remote in NetSession.session.RemoteGamers)
                {
                    Player p = Game1.gamerPlayerMap.GetNetPlayer(remote.Id);
                    if (p != null)
                    {
                        CharlieWin.character.Character c = Game1.gamerPlayerMap.GetPlayerGamer(p);
                        if (c != null && bandwidthTracker[c.ID].panic > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the DATA_GARBAGE layout: an int count, then that many zero longs. For example, a
        /// count of 10 adds ten 8-byte zeros after the count.
        /// </summary>
        private void SendGarbage(PacketWriter writer, int count)
        {
            NetPacker.WriteByte(writer, DATA_GARBAGE);
            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                writer.Write((long)0);
            }
        }

        /// <summary>
        /// Appends a particle to the outgoing queue and returns its index, or -1 once 128 are
        /// queued; no duplicate check is made.
        /// </summary>
        public int AddParticleToSend(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            if (particlesToSend < particleToSend.Length)
            {
                particleToSend[particlesToSend].type     = type;
                particleToSend[particlesToSend].loc      = loc;
                particleToSend[particlesToSend].traj     = traj;
                particleToSend[particlesToSend].size     = size;
                particleToSend[particlesToSend].rotation = rotation;
                particleToSend[particlesToSend].flags    = flags;
                particleToSend[particlesToSend].owner    = owner;


                particlesToSend++;
                return particlesToSend - 1;
            }
            return -1;
        }



        /// <summary>
        /// Turns the received pause flag (remotePause) into the applied one
        /// (NetSession.remotePause). On entering, the remote pause level opens only when not
        /// locally paused, not in the menu state, and not in a full transition on the world map.
        /// The special mode is paused and control is open to all. On leaving, the special mode
        /// resumes and a remote pause screen shown over a local pause turns into the normal pause
        /// level.
        /// </summary>
        private void UpdateStateChange()
        {
            if (remotePause)
            {
                if (!GameStateManager.pause && (Game1.menu.transMode != Menu.TRANS_ALL_IN || Game1.menu.curLev != Menu.LEVEL_WORLD_MAP) && GameStateManager.gameState != GameStateManager.GAMESTATE_MENU)
                {
                    if (!NetSession.remotePause)
                    {
                        Game1.menu.transMode = Menu.TRANS_ALL_IN;
                        Game1.menu.curLev = Menu.LEVEL_REMOTE_PAUSE;
                        Game1.map.specialModeMgr.Pause();
                        Game1.menu.owner = -1; //everyone has control
                    }
                    int level = Game1.menu.curLev;
                    if (level != Menu.LEVEL_REMOTE_PAUSE && level != Menu.LEVEL_ONLINE_QUIT)
                    {
                        Game1.menu.DoLevelTrans(Menu.LEVEL_REMOTE_PAUSE);
                    }
                }
            }
            else if (NetSession.remotePause)
            {
                NetSession.remotePause = false;
                Game1.map.specialModeMgr.Unpause();
                if (GameStateManager.pause && Game1.menu.curLev == Menu.LEVEL_REMOTE_PAUSE)
                {
                    Game1.menu.DoLevelTrans(Menu.LEVEL_PAUSE);
                }

            }
            // The applied flag is copied even when the conditions above kept the remote pause
            // screen from opening.
            NetSession.remotePause = remotePause;

        }

        /// <summary>
        /// Queues a level for DATA_XP; entries beyond 32 are dropped.
        /// </summary>
        public void AddXPToAward(int level)
        {
            if (xpToAwardTotal < xpToAward.Length)
            {
                xpToAward[xpToAwardTotal] = level;
                xpToAwardTotal++;
            }
        }

        public void SetSendPlaythrough(int playthrough)
        {
            needsSendPlaythrough = true;
            needsSendPlaythroughIdx = playthrough;
        }

        public void SetSendNewGame(bool internet)
        {
            needsSendNewGame = true;
            needsSendNewGameInternet = internet;
        }

        /// <summary>
        /// Non-host machines take the friendly-fire setting from every packet they read. A pausing
        /// sender becomes the owner, replacing any earlier owner, and only that owner's unpaused
        /// packet ends the pause.
        /// </summary>
        private void ReadState(PacketReader reader, byte sender)
        {
            NetBool stateBools = boolPool[0];
            stateBools.Read(reader);
            bool pause = stateBools.val[0];
            bool fFire = stateBools.val[1];

            if (!NetSession.IsHost())
            {
                Game1.settings.friendlyFire = fFire;
            }

            if (pause)
            {
                if (!remotePause)
                {
                    remotePause = true;
                }
                remotePauseOwner = sender;
            }
            else if (remotePause && remotePauseOwner == sender)
            {
                remotePause = false;
            }
        }

        private void WriteState(PacketWriter writer)
        {
            NetBool stateBools = boolPool[0];
            // The pause bit is set only on the host while it is paused during play, so only the
            // host can remote-pause other machines.
            stateBools.val[0] = NetSession.IsHost() && GameStateManager.pause && GameStateManager.gameState == GameStateManager.GAMESTATE_PLAYING;
            stateBools.val[1] = Game1.settings.friendlyFire;
            stateBools.Write(writer);
        }

        /// <summary>
        /// For example, a 120-byte packet adds 170 to the running total.
        /// </summary>
        private int UpdateSendtotal(int sendTotal)
        {

            sendTotal += writer.Length;
            sendTotal += HEADER_BYTES;
            return sendTotal;
        }

        /// <summary>
        /// Always returns -1 whatever it is given.
        /// </summary>
        private int UpdateDataJam(PacketWriter writer, int sendTotal)
        {
            return -1;
        }

        /// <summary>
        /// Per-character-slot record of ping timing and the current send-rate tier. It is a mutable
        /// struct, so changes must go through the array element, bandwidthTracker[i], to be kept.
        /// </summary>
        public struct BandwidthTracker
        {
            /// <summary>
            /// Tiers in rising order; each is an index into failTotals and picks a bytes-per-second
            /// rate in Update.
            /// </summary>
            public const int SPEED_60 = 0;
            public const int SPEED_90 = 1;
            public const int SPEED_120 = 2;
            public const int SPEED_180 = 3;
            public const int SPEED_250 = 4;

            /// <summary>
            /// Slow-ping count per tier. The tier is never climbed into again once its count
            /// reaches 3, until Init or Clear resets the counts.
            /// </summary>
            public int[] failTotals;

            public int currentSpeed;

            /// <summary>
            /// Seconds until the next ping may be requested; it keeps falling while a reply is
            /// outstanding.
            /// </summary>
            public float timeTilPing;
            public bool needsPing;
            /// <summary>
            /// UTC ticks, each 100 nanoseconds, taken when the ping section was written.
            /// </summary>
            public long pingSentAt;
            public bool awaitingPingBack;
            /// <summary>
            /// Milliseconds from ping to reply, less the time the remote held the ping before
            /// answering.
            /// </summary>
            public float latestRoundTrip;
            public int latestByteCount;

            public bool needsSendPingback;
            public int ID;
            long pingReceivedAt;

            /// <summary>
            /// Seconds of panic. A slow reply sets it to 10, and Update keeps it looping from just
            /// under 2 back to 10 until a normal reply lowers it to 1. From 1 it runs down to zero.
            /// </summary>
            public float panic;

            /// <summary>
            /// Seconds since the last slow reply or tier climb; 30 of them allow the next climb.
            /// </summary>
            public float timeSinceAccident;

            /// <summary>
            /// Starts the slot over at the lowest tier with a new fail-count array, no ping pending
            /// and no panic.
            /// </summary>
            public void Init(int ID)
            {
                this.ID = ID;
                int[] failTotals = new int[5];
                this.failTotals = failTotals;
                currentSpeed = SPEED_60;
                timeTilPing = 0;
                needsPing = false;
                pingSentAt = 0;
                awaitingPingBack = false;
                latestRoundTrip = 00;
                needsSendPingback = false;
                pingReceivedAt = 0;
                panic = 0;
                timeSinceAccident = 0;
            }

            /// <summary>
            /// For example, panic at 10 falls by real time, and on reaching 1.99 jumps back to 10,
            /// so it stays above 1 until ReceivePingBack lowers it.
            /// </summary>
            public void Update()
            {
                if (panic > 0 && panic <= 1f)
                {
                    panic -= Game1.realTime; //don't let the panic go into the cue dots..
                }
                else if (panic > 1f)
                {
                    panic -= Game1.realTime;
                    if (panic < 2)
                    {
                        panic = 10;
                    }
                }



                timeSinceAccident += Game1.realTime;
                // Climbs one tier after 30 quiet seconds if the next tier has fewer than three
                // recorded failures. For example, at SPEED_60 with two failures recorded at
                // SPEED_90, it moves to SPEED_90 and the timer restarts; with three failures it
                // stays.
                if (timeSinceAccident > 30 && currentSpeed < failTotals.Length - 1 && failTotals[currentSpeed + 1] < 3)
                {
                    currentSpeed++;
                    timeSinceAccident = 0;
                }


                // When the countdown reaches zero with no reply outstanding, a ping is requested
                // and the countdown restarts at one second. An outstanding ping lets the countdown
                // keep falling.
                timeTilPing -= Game1.realTime;
                if (timeTilPing <= 0)
                {
                    if (!awaitingPingBack)
                    {
                        needsPing = true;
                        timeTilPing = 1;
                    }
                    // More than ten seconds overdue: the outstanding flag is dropped, so the next
                    // Update can ask for a new ping.
                    if (timeTilPing < -10)//usually u should clear anyway but whatever.
                    {
                        awaitingPingBack = false;
                    }
                }
            }

            /// <summary>
            /// Zeroes the fail counts and holds the next ping off for ten seconds; the tier and
            /// panic are left as they are.
            /// </summary>
            public void Clear()
            {
                for (int i = 0; i < failTotals.Length; i++)
                {
                    failTotals[i] = 0;
                }
                awaitingPingBack = false;
                needsPing = false;
                timeTilPing = 10;
                needsSendPingback = false;

            }

            /// <summary>
            /// Only the header byte is written. The send time is stamped when the section is
            /// written into the packet, not when the packet is sent.
            /// </summary>
            internal void Ping(PacketWriter writer)
            {
                NetPacker.WriteByte(writer, DATA_PING);
                pingSentAt = DateTime.UtcNow.Ticks;
                needsPing = false;
                awaitingPingBack = true;
            }

            /// <summary>
            /// Ticks divided by 10000 give milliseconds, and the remote's reported hold time is
            /// subtracted. For example, 80 ms elapsed with 30 ms held gives 50. Above 2000, unless
            /// the debug switch or throttle grace is active, the failure is counted at the current
            /// tier, panic goes to 10, and the tier drops to SPEED_60. Otherwise any panic above 1
            /// is lowered to 1.
            /// </summary>
            internal void ReceivePingBack(PacketReader reader)
            {
                long pingsADingaling = DateTime.UtcNow.Ticks;
                long ticks = pingsADingaling - pingSentAt;

                latestRoundTrip = (float)ticks / 10000;
                float minusJudy = NetPacker.ReadSmallInt(reader);
                latestRoundTrip -= minusJudy;

                if (latestRoundTrip > 2000 && !CharlieWin.debug.DebugMgr.noThrottleFix && NetGame.throttleGrace <= 0)
                {
                    failTotals[currentSpeed]++;
                    panic = 10f;
                    timeSinceAccident = 0;
                    currentSpeed = SPEED_60; //panic.
                }
                else if (panic > 1f)
                {
                    panic = 1f; //yikes, you have the lag, you can stay here for a while.
                }

                awaitingPingBack = false;
            }

            /// <summary>
            /// Reports how long the ping waited here, in milliseconds truncated to an int, so the
            /// pinger can remove it from its round trip.
            /// </summary>
            internal void Pingback(PacketWriter writer)
            {
                NetPacker.WriteByte(writer, DATA_PING_BACK);
                long ticks = DateTime.UtcNow.Ticks - pingReceivedAt;
                float ms = (float)ticks / 10000;
                NetPacker.WriteSmallInt(writer, (int)ms);
                needsSendPingback = false;
            }

            /// <summary>
            /// Marks a reply as due and stamps the arrival time that Pingback measures from.
            /// </summary>
            internal void ReceivePing()
            {
                needsSendPingback = true;
                pingReceivedAt = DateTime.UtcNow.Ticks;
            }

            /// <summary>
            /// Same as Init, keeping the slot's current ID.
            /// </summary>
            internal void Reset()
            {
                Init(ID);
            }
        }

    }

}
