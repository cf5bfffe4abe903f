/*
 * Runs a map's line-based script and keeps networked clients in step with the host. Parse turns
 * the map's non-empty script strings into ScriptLine entries and resets position, flags and the
 * enemy bucket. Each call to Update advances any bucket, then either counts down a pause or runs
 * commands in order until one of them pauses or holds, or until the lines run out. A holding
 * command steps line back by one, so the loop's trailing increment leaves that command to be
 * tested again on the next call. On a host, flags and the line indexes of selected commands are
 * queued and written by NetSendUpdate. A client reads them in NetReadUpdate, takes the host's
 * line, wait and slow time, and replays the queued commands through ReadNetCommand; NetClearUpdate
 * empties the outgoing queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CharlieWin.character;
using CharlieWin.map.script;
using CharlieWin.map.bucket;
using CharlieWin.netplay;
using CharlieWin.map.specialModes;
using CharlieWin.map.specialModes.mode;
using CharlieWin.player;
using CharlieWin.player.squiddlus;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.map
{
    /// <summary>
    /// Holds the parsed script and its run position for the current map. Parse must run before
    /// Update, because Update reads scriptLine.Length without checking scriptLine for null.
    /// </summary>
    public class MapScript
    {
        /// <summary>
        /// One parsed command per non-empty string of the map's script. Every index held in line,
        /// searched by Gototag or sent in the network command queue points into this array.
        /// </summary>
        ScriptLine[] scriptLine;
        /// <summary>
        /// Index of the command Update runs next. A holding command leaves it on itself; once it
        /// reaches scriptLine.Length, the current pass of Update stops.
        /// </summary>
        int line;
        /// <summary>
        /// True while commands remain. Parse sets it only when at least one line was parsed. It is
        /// cleared when line runs past the end, when a forward search finds no target, or when an
        /// end command runs. NetFighterUpdate advances its bucket only while this is false.
        /// </summary>
        public bool reading;
        /// <summary>
        /// Pause set by the wait command. Update subtracts Game1.realTime from it on each call and
        /// runs no commands while it is above zero. The host's value overwrites the client's in
        /// every update packet.
        /// </summary>
        float wait;

        /// <summary>
        /// Current enemy bucket, or null. The bucket commands create it, and Update advances it
        /// while it is not done. The bucket, flag, tattoo and post-screen waits set it to null when
        /// they pass, and KillBucket clears it.
        /// </summary>
        Bucket bucket = null;

        /// <summary>
        /// Set when the script sets the map flag named "scroll" anywhere but on a client; Parse
        /// resets it.
        /// </summary>
        public bool scrollFlag = false;

        /// <summary>
        /// Map-local flags tested by the flag wait, the mid check and the left check. SetFlag and
        /// ClientSetFlag never add a duplicate, and Parse clears the list.
        /// </summary>
        public List<string> flags = new List<string>();
        /// <summary>
        /// Flags set on the host since the last NetClearUpdate, written into the next NetSendUpdate
        /// packet. SetFlag stops adding once 250 are waiting.
        /// </summary>
        public List<string> flagsToSend = new List<string>();
        /// <summary>
        /// Global flags set by the script on the host, capped at 250 entries and emptied by
        /// NetClearUpdate.
        /// </summary>
        public List<string> globalFlagsToSend = new List<string>();

        /// <summary>
        /// Set by EndLevel, WEndLevel and DebugTryEndLevel once a map transition has been started.
        /// </summary>
        public bool levelEnded = false;
        public string nextLevel = "";

        /// <summary>
        /// Script line indexes of host-side commands that clients replay. Each index is sent as one
        /// byte and looked up again in the client's own scriptLine, so both sides need the same
        /// parsed script for an index to name the same command.
        /// </summary>
        public List<int> cmdsToSend = new List<int>();

        public MapScript()
        {
            flags = new List<string>();
            flagsToSend = new List<string>();
            globalFlagsToSend = new List<string>();
            cmdsToSend = new List<int>();
        }

        /// <summary>
        /// Records a map flag anywhere but on a client; clients get flags through NetReadUpdate
        /// instead. A flag already present is neither added again nor queued again. On a host a new
        /// flag is also queued for sending until 250 flags are waiting; after that it is still set
        /// locally but not queued.
        /// </summary>
        public void SetFlag(string s)
        {
            if (!NetSession.IsClient() && !flags.Contains(s))
            {
                flags.Add(s);
                if (NetSession.IsHost())
                {
                    if (flagsToSend.Count < 250)
                    {
                        flagsToSend.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Client-side counterpart of SetFlag. It adds the flag with no session check and does not
        /// queue it, so a flag received from the host is not put back into flagsToSend.
        /// </summary>
        public void ClientSetFlag(string s)
        {
            if (!flags.Contains(s))
            {
                flags.Add(s);
            }
        }

        /// <summary>
        /// Writes the host's script state: a leading byte 26, the count and text of the pending
        /// flags, the current line, wait and Game1.slowTime, then the count and values of the
        /// pending command indexes. Line, wait and slow time are written on every call. The return
        /// value is true only when at least one flag or command was pending. NetReadUpdate reads
        /// the same fields in the same order, starting after the leading byte.
        /// </summary>
        public bool NetSendUpdate(PacketWriter writer)
        {
            bool hasStuffToSend = false;

            writer.Write((byte)26);

            // The count goes first so the reader knows how many strings follow. A zero count is
            // still written, so the position of every later field stays fixed.
            NetPacker.WriteByte(writer, flagsToSend.Count);
            if (flagsToSend.Count > 0)
            {
                foreach (string s in flagsToSend)
                {
                    writer.Write(s);
                }
                hasStuffToSend = true;
            }

            // Both counts and line go through the byte packer; the 250-entry caps on the queues
            // keep each count at 250 or below.
            NetPacker.WriteByte(writer, line);
            NetPacker.WriteSmallFloat(writer, wait);

            NetPacker.WriteSmallFloat(writer, Game1.slowTime);

            // Each queued value is a script line index, not a command code. ReadNetCommand turns
            // it back into a command through the client's own scriptLine.
            NetPacker.WriteByte(writer, cmdsToSend.Count);

            if (cmdsToSend.Count > 0)
            {
                for (int i = 0; i < cmdsToSend.Count; i++)
                {
                    NetPacker.WriteByte(writer, cmdsToSend[i]);
                }
                hasStuffToSend = true;
            }

            return hasStuffToSend;
        }

        /// <summary>
        /// Empties all three outgoing queues so the next packet carries only what was queued after
        /// this call. NetSendUpdate writes whatever is still queued, so skipping this after a send
        /// makes the next packet carry the same flags and commands again.
        /// </summary>
        public void NetClearUpdate()
        {
            if (globalFlagsToSend.Count > 0)
            {
                globalFlagsToSend.Clear();
            }
            if (flagsToSend.Count > 0)
            {
                flagsToSend.Clear();
            }
            if (cmdsToSend.Count > 0)
            {
                cmdsToSend.Clear();
            }
        }

        /// <summary>
        /// Client side of NetSendUpdate, reading the fields in the order they were written.
        /// Received flags go through ClientSetFlag, so they are added without being queued again.
        /// Line and wait overwrite the client's values, so the client's script position follows the
        /// host's. Each received command index is replayed after the flags and position are in
        /// place.
        /// </summary>
        public void NetReadUpdate(PacketReader reader)
        {
            int numFlags = NetPacker.ReadByte(reader);
            if (numFlags > 0)
            {
                for (int i = 0; i < numFlags; i++)
                {
                    ClientSetFlag(reader.ReadString());
                }
            }

            // This replaces whatever position the client's own Update reached since the last
            // packet.
            line = NetPacker.ReadByte(reader);
            wait = NetPacker.ReadSmallFloat(reader);

            Game1.slowTime = NetPacker.ReadSmallFloat(reader);

            int numCmds = NetPacker.ReadByte(reader);
            if (numCmds > 0)
            {
                for (int i = 0; i < numCmds; i++)
                {
                    ReadNetCommand(reader);
                }
            }
        }

        /// <summary>
        /// Keeps an enemy bucket going between scripted sequences, using the same bucket field as
        /// the script. The first call builds a bucket with the arguments 4, 20 and false and adds
        /// three monster names. When that bucket reports done, the next call drops it and returns,
        /// and the call after that builds a new one. This leaves one idle call between rounds. The
        /// bucket advances only while the script is not reading.
        /// </summary>
        public void NetFighterUpdate()
        {
            if (bucket == null)
            {
                bucket = new Bucket(4, 20, false);
                bucket.Add("zombie");
                bucket.Add("ninja");
                bucket.Add("fatty");
            }
            else
            {
                if (bucket.done)
                {
                    bucket = null;
                    return;
                }
            }

            if (!reading)
            {
                bucket.Update();
            }
        }

        /// <summary>
        /// Rebuilds the command array from Game1.Map().script and resets the run state. The first
        /// pass counts the non-empty strings to size the array exactly, and the second pass fills
        /// it. For three strings whose middle one is empty, the array holds two lines at indexes 0
        /// and 1, and the empty string leaves no gap.
        /// </summary>
        public void Parse()
        {
            // The pending queues are cleared first because they hold line indexes from the old
            // script, which would name the wrong commands in the new one.
            cmdsToSend.Clear();
            flagsToSend.Clear();

            int numLines = 0;
            for (int i = 0; i < Game1.Map().script.Length; i++)
            {
                if (Game1.Map().script[i] != "")
                {
                    numLines++;
                }
            }

            scriptLine = new ScriptLine[numLines];

            int index = 0;
            for (int i = 0; i < Game1.Map().script.Length; i++)
            {
                if (Game1.Map().script[i] != "")
                {
                    scriptLine[index] = new ScriptLine(Game1.Map().script[i]);
                    index++;
                }
            }

            // Progress tied to the old script is reset here, including the bucket and the map
            // flags. Reading starts only when at least one command was parsed, and both the pause
            // and the position start from zero.
            bucket = null;
            scrollFlag = false;
            flags.Clear();
            line = 0;
            if (scriptLine.Length > 0)
            {
                reading = true;
            }
            else
            {
                reading = false;
            }
            wait = 0;
        }

        /// <summary>
        /// Reports a hard bucket still in progress. It returns true only when a bucket exists, was
        /// not created as soft, and is not yet done. A soft bucket or a missing bucket gives false.
        /// </summary>
        public bool BucketActiveNoTrans()
        {
            if (bucket != null)
            {
                if (!bucket.soft)
                {
                    if (!bucket.done)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Advances the script by one call. The bucket is updated first on every call, even during
        /// a pause. While wait is positive the call only counts it down, so commands resume on the
        /// first call after wait reaches zero or below. Otherwise commands run back to back in this
        /// call until one sets breakOut, either to pause or to hold, or until line runs past the
        /// last command.
        /// </summary>
        public void Update()
        {
            bool breakOut = false;

            if (bucket != null)
            {
                if (!bucket.done)
                {
                    bucket.Update();
                }
            }

            if (wait > 0)
            {
                wait -= Game1.realTime;
            }
            else
            {
                // Guard for a finished or empty script. The loop body reads scriptLine[line], so
                // the loop must not start when line is already out of range.
                if (line >= scriptLine.Length)
                {
                    breakOut = true;
                    reading = false;
                }

                // Each case works on scriptLine[line], and the increment after the switch moves on
                // to the next command. A case that has to hold steps line back first, so the
                // increment leaves it on the same command to be tested again on the next call.
                while (!breakOut)
                {
                    switch (scriptLine[line].command)
                    {
                        // Both bucket commands replace any existing bucket without checking its
                        // state. Params 0 and 1 go straight to Bucket, and the last argument marks
                        // the soft variant that BucketActiveNoTrans ignores.
                        case ScriptLine.COMMAND_MAKE_BUCKET: //bucket
                            bucket = new Bucket(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal(), false);
                            break;
                        case ScriptLine.COMMAND_SOFT_BUCKET:
                            bucket = new Bucket(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal(), true);
                            break;
                        // A name is added only when a bucket exists, so an add that comes before
                        // any bucket command does nothing.
                        case ScriptLine.COMMAND_ADD_BUCKET: //add
                            if (bucket != null)
                            {
                                bucket.Add(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        // A global flag is set through Game1.player rather than in the map-local
                        // flags list. On a host it is also queued in globalFlagsToSend, up to 250
                        // entries.
                        case ScriptLine.COMMAND_SET_GLOBAL_FLAG: //flagg
                            Game1.player.SetFlags(scriptLine[line].param[0].GetSVal());
                            if (NetSession.IsHost())
                            {
                                if (globalFlagsToSend.Count < 250)
                                {
                                    globalFlagsToSend.Add(scriptLine[line].param[0].GetSVal());
                                }
                            }
                            break;
                        // The conditional jumps share one shape. When the test holds, Gototag
                        // moves line to the matching tag, and the increment after the switch
                        // resumes at the command after that tag. When the test fails, the next
                        // line runs.
                        case ScriptLine.COMMAND_IF_BAND_UNLOCKED_GOTO: //if any song unlocked - gototag
                            if (Game1.player.CheckAnyBandUnlocked(GameStateManager.playthrough))
                            {
                                Gototag(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        case ScriptLine.COMMAND_IFGLOBALTRUEGOTO:
                            if (Game1.player.CheckFlag(scriptLine[line].param[0].GetSVal()))
                            {
                                Gototag(scriptLine[line].param[1].GetSVal());
                            }
                            break;
                        // Takes the text to test from param 0 and the tag from param 1, like the
                        // single-flag test above.
                        case ScriptLine.COMMAND_IFANYGLOBALTRUEGOTO: //if any flag - gototag
                            if (Game1.player.CheckAnyFlag(scriptLine[line].param[0].GetSVal()))
                            {
                                Gototag(scriptLine[line].param[1].GetSVal());
                            }
                            break;
                        // Spawns a smashable in the first free smashable slot, at the x and y from
                        // params 0 and 1 with Z raised by 1000. It uses definition argument 46,
                        // sets thrown to 100 and zeroes the trajectory. The inner break ends only
                        // the slot search; if every slot is in use, nothing is created.
                        case ScriptLine.COMMAND_CRATE:
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (!Game1.sMan.smashable[i].exists)
                                {
                                    Game1.sMan.smashable[i].Init(new Vector3(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal(), 0) + new Vector3(0f, 0f, 1000f), 46, false, -1, false);
                                    Game1.sMan.smashable[i].thrown = 100;
                                    Game1.sMan.smashable[i].traj = new Vector3();
                                    break;
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_SNAPPABLE:
                            // Places one particle at params 1 and 2 with Z raised by 200. The spot
                            // named by param 0 is looked up in CamSpot.catalog and reduced by 100
                            // before it is passed on, so that name must already be in the catalog.
                            Game1.pMan.AddParticle(ParticleCatalog.SNAPPABLE, new Vector3(scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal(), 0) + new Vector3(0, 0, 200), new Vector3(), 0f, 0, CamSpot.catalog[scriptLine[line].param[0].GetSVal()] - 100, -1);
                            break;
                        // Inverse of the flag test above: it jumps only when the player flag is
                        // not set.
                        case ScriptLine.COMMAND_IFGLOBALFALSEGOTO:
                            if (!Game1.player.CheckFlag(scriptLine[line].param[0].GetSVal()))
                            {
                                Gototag(scriptLine[line].param[1].GetSVal());
                            }
                            break;
                        // While the special mode manager blocks the bucket, this command holds and
                        // is tried again on the next call. Otherwise it makes one monster of the
                        // named kind without giving a position.
                        case ScriptLine.COMMAND_RMONSTER: //emptyslot
                            if (Game1.map.specialModeMgr.GetBucketBlocked())
                            {
                                line--;
                                breakOut = true;
                            }
                            else
                            {
                                Bucket.MakeMonster(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        case ScriptLine.COMMAND_PHANTOM_BOSS: //iceworld
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_OTHELLO);
                            break;
                        case ScriptLine.COMMAND_CHARLIE_CREEP: //nomercy
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CHARLIE_CREEP);
                            break;
                        // Starts no mode. It casts the catalog's club entry to Club and calls
                        // SetGrad on it, so it acts on whatever state that entry already has.
                        case ScriptLine.COMMAND_BLOOD_GRAD: //set grad mode - soundwave battle
                            Club clubMode = (Club)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB];
                            clubMode.SetGrad();
                            break;
                        case ScriptLine.COMMAND_PLANE_CRASH: //animalzoo
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_PLANE_CRASH);
                            break;
                        // Only stores param 0 as the ring mode entry's outMap; it does not start
                        // the ring mode.
                        case ScriptLine.COMMAND_SET_RING_HALL: //ringmode
                            RingMode ringMode = (RingMode)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_RING_MODE];
                            ringMode.outMap = scriptLine[line].param[0].GetSVal();
                            break;
                        // Stores the tag name from param 0 on the current bucket; it does nothing
                        // when there is no bucket.
                        case ScriptLine.COMMAND_SETSOFTBUCKETCLEARGOTO: //softclear
                            if (bucket != null)
                            {
                                bucket.softClearGoto = scriptLine[line].param[0].GetSVal();
                            }
                            break;
                        // Spawns two characters of the kind in param 0 around the point in params
                        // 1 and 2, searching character slots from 10 upward. Each pass takes the
                        // first free slot, so the second pass lands in the next free slot after
                        // the first. For a point at (500, 300), the first stands at (400, 290)
                        // facing 1 and the second at (600, 310) facing 0. Both use the devour
                        // animation and start not activated. A pass that finds no free slot makes
                        // nothing.
                        case ScriptLine.COMMAND_DEVOURERS: //devour
                            for (int i = 0; i < (2); i++)
                            {
                                for (int j = 10; j < Game1.character.Length; j++)
                                {
                                    if (!Game1.character[j].exists)
                                    {
                                        if (i == 0)
                                        {
                                            Game1.character[j].Init(new Vector3(scriptLine[line].param[1].GetiVal() - 100, scriptLine[line].param[2].GetiVal() - 10, 0), -1, scriptLine[line].param[0].GetSVal(), Character.Team.BadGuys);
                                            Game1.character[j].face = 1;
                                            Game1.character[j].cAnim.SetAnimation("devour", true);
                                            Game1.character[j].activated = false;
                                        }
                                        else
                                        {
                                            Game1.character[j].Init(new Vector3(scriptLine[line].param[1].GetiVal() + 100, scriptLine[line].param[2].GetiVal() + 10, 0), -1, scriptLine[line].param[0].GetSVal(), Character.Team.BadGuys);
                                            Game1.character[j].face = 0;
                                            Game1.character[j].cAnim.SetAnimation("devour", true);
                                            Game1.character[j].activated = false;
                                        }

                                        break;
                                    }
                                }
                            }
                            break;
                        // The spawn chance grows with the number of living characters in slots 0
                        // to 3: the first adds 0.25 and each further one adds 0.05. With three
                        // alive, dgcProb goes 0.25, 0.30, 0.35, and the coin toss uses 0.35; with
                        // none alive it stays 0. Like the monster command above, it holds while
                        // the bucket is blocked.
                        case ScriptLine.COMMAND_RANDMONSTER:
                            if (Game1.map.specialModeMgr.GetBucketBlocked())
                            {
                                line--;
                                breakOut = true;
                            }
                            else
                            {
                                float dgcProb = 0f;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i].exists && Game1.character[i].hp > 0f)
                                    {
                                        dgcProb = dgcProb > 0f ? dgcProb + .05f : .25f;
                                    }
                                }

                                if (Rand.CoinToss(dgcProb))
                                {
                                    Bucket.MakeMonster(scriptLine[line].param[0].GetSVal());
                                }
                            }
                            break;
                        // MakeMonster returns the new character's slot, or -1 when none was made.
                        // Only a real slot is moved to params 1 and 2 and put on the GoodGuys
                        // team.
                        case ScriptLine.COMMAND_NPC: //makemonster
                            int addedMonster = Bucket.MakeMonster(scriptLine[line].param[0].GetSVal());
                            if (addedMonster > -1)
                            {
                                Game1.character[addedMonster].loc.X = (float)scriptLine[line].param[1].GetiVal();
                                Game1.character[addedMonster].loc.Y = (float)scriptLine[line].param[2].GetiVal();
                                Game1.character[addedMonster].team = Character.Team.GoodGuys;
                            }
                            break;
                        // Adds the name to the current bucket with a 0.25 chance. When there is no
                        // bucket, nothing is added.
                        case ScriptLine.COMMAND_RANDBUCKET: //makerandmonster
                            if (Rand.CoinToss(.25f) && bucket != null)
                            {
                                bucket.Add(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        // Holds until the bucket is gone or done. Example: line is 7 on entry and
                        // becomes 6, and the trailing increment brings it back to 7, so this wait
                        // runs again on the next call. Once the bucket is done or null, line goes
                        // back to 7, the bucket is dropped and breakOut is cleared. The increment
                        // then moves on to 8 in the same call.
                        case ScriptLine.COMMAND_BUCKET_WAIT: //endbucket
                            line--;
                            breakOut = true;
                            if (bucket != null)
                            {
                                if (bucket.done)
                                {
                                    line++;
                                    bucket = null;
                                    breakOut = false;
                                }
                            }
                            else
                            {
                                line++;
                                bucket = null;
                                breakOut = false;
                            }
                            break;
                        case ScriptLine.COMMAND_SET_BUCKET_DROP: //dropinmode
                            if (bucket != null)
                            {
                                bucket.dropIn = true;
                            }
                            break;
                        // Commands that clients replay share this shape. The host queues the
                        // current line index for NetSendUpdate, and the effect runs here only when
                        // not a client. A client runs the effect when the index arrives through
                        // ReadNetCommand instead.
                        case ScriptLine.COMMAND_END_LEVEL: //end
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                EndLevel(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        case ScriptLine.COMMAND_BAD_CREDITS: //jellypatch
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BAD_CREDITS_START);
                            break;
                        case ScriptLine.COMMAND_GOOD_CREDITS: //acidlake
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GOOD_CREDITS_START);
                            break;
                        // The mode is started first and then configured through its catalog entry,
                        // so SetPlaythrough is applied after the mode's own start-up.
                        case ScriptLine.COMMAND_PLAYTHROUGH: //internet
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_INTERNET);
                            CharlieWin.map.specialModes.mode.Internet internetMode = (CharlieWin.map.specialModes.mode.Internet)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_INTERNET];
                            internetMode.SetPlaythrough(scriptLine[line].param[0].GetiVal());
                            break;
                        case ScriptLine.COMMAND_KILL_BUCKET: //killbucket
                            KillBucket();
                            break;
                        case ScriptLine.COMMAND_SIGNATURES: //bucketplat
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SIGNATURES);
                            break;
                        // Both signature variants start the same mode, then set its destVec and
                        // signatureMode. This one uses (5982, 565) with mode 1; the next uses
                        // (3204, 620) with mode 2.
                        case ScriptLine.COMMAND_SIGNATURES2: //bucketrun1
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SIGNATURES);
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SIGNATURES].destVec = new Vector2(5982f, 565f);
                            CharlieWin.map.specialModes.mode.Signatures signMode = (CharlieWin.map.specialModes.mode.Signatures)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SIGNATURES];
                            signMode.signatureMode = 1;
                            break;
                        case ScriptLine.COMMAND_SIGNATURES3: //bucketrun2
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SIGNATURES);
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SIGNATURES].destVec = new Vector2(3204, 620);
                            signMode = (CharlieWin.map.specialModes.mode.Signatures)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SIGNATURES];
                            signMode.signatureMode = 2;
                            break;
                        case ScriptLine.COMMAND_AGUA: //bucketrun3
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_AGUA);
                            break;
                        // Calls InitAux on the highway catalog entry without starting the highway
                        // mode through the manager.
                        case ScriptLine.COMMAND_GO_HIGHWAY_2: //highway2
                            Highway highwayAuxMode = (Highway)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_HIGHWAY];
                            highwayAuxMode.InitAux();
                            break;
                        // Binds a platform to a map segment. Layer 1 is scanned for the first
                        // non-null segment whose texture cell has the platform flag and which none
                        // of platform slots 0 to 3 already uses. A platform is created only when
                        // such a segment exists and the slot named by param 0 is free. It is built
                        // from param 1, a fixed Vector2(384, 256) and the segment index, and that
                        // segment's cVec.Y is then set to 1.
                        case ScriptLine.COMMAND_INIT_PLATFORM: //platforms
                            MapEdit.map.Layer mLayer = Game1.Map().layer[1];
                            int mSeg = -1;
                            for (int i = 0; i < mLayer.seg.Length; i++)
                            {
                                if (mLayer.seg[i] == null)
                                { continue; }
                                int cellFlags = Game1.textures[mLayer.seg[i].texture].cell[mLayer.seg[i].idx].flags;
                                if (cellFlags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_PLAT)
                                {
                                    bool alreadyUsed = false;
                                    for (int j = 0; j < 4; j++)
                                    {
                                        if (Game1.map.platformMgr.platform[j].exists && Game1.map.platformMgr.platform[j].segIdx == i)
                                        {
                                            alreadyUsed = true;
                                            break;
                                        }
                                    }
                                    if (!alreadyUsed)
                                    {
                                        mSeg = i;
                                    }
                                }

                                // This check sits inside the loop so the scan stops at the first
                                // usable segment; later matches cannot overwrite mSeg.
                                if (mSeg > -1)
                                {
                                    break;
                                }
                            }

                            if (mSeg > -1)
                            {
                                int platformIndex = scriptLine[line].param[0].GetiVal();
                                if (!Game1.map.platformMgr.platform[platformIndex].exists)
                                {
                                    Game1.map.platformMgr.InitPlatform(platformIndex, scriptLine[line].param[1].GetiVal(), new Vector2(384, 256), mSeg);
                                    mLayer.seg[mSeg].cVec.Y = 1f;
                                }
                            }
                            break;
                        // Params 0 and 1 are passed as integers, and params 2 to 4 form the node's
                        // Vector3.
                        case ScriptLine.COMMAND_SET_PLATFORM_NODE: //platform node
                            Game1.map.platformMgr.SetPlatformNode(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal(), new Vector3(scriptLine[line].param[2].GetiVal(), scriptLine[line].param[3].GetiVal(), scriptLine[line].param[4].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_BIRDEMIC_FASTFOWARD: //birdemic fast forward
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                BirdemicFastforward();
                            }
                            break;
                        case ScriptLine.COMMAND_CASTLE_CRASH: //bc slide begin
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CRASH);
                            break;
                        case ScriptLine.COMMAND_PLATFORM_SWITCH_LINK: //platform+switch link
                            // Param 0 indexes the platform array directly, so it must name an
                            // existing slot.
                            Game1.map.platformMgr.platform[scriptLine[line].param[0].GetiVal()].SetSwitchLink(scriptLine[line].param[1].GetiVal());
                            break;
                        case ScriptLine.COMMAND_SHIP: //itchya
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SHIP);
                            break;
                        case ScriptLine.COMMAND_SHIPGO: //fonts
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SHIP_GO);
                            break;
                        case ScriptLine.COMMAND_FASTFORWARD: //ti fast
                            Game1.map.specialModeMgr.FastForward();
                            break;
                        case ScriptLine.COMMAND_GROCERY_FRONT_MODE: //ti jump
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GROCERY_FRONT_MODE);
                            break;
                        case ScriptLine.COMMAND_HOTEL_SMASH: //garage b
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_HOTEL_SMASH);
                            break;
                        case ScriptLine.COMMAND_EVIL_STREET: //garage a
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_EVIL_MODE);
                            break;
                        case ScriptLine.COMMAND_CAR_CRASH_1:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CAR_KILLERS);
                            break;
                        case ScriptLine.COMMAND_RUNNING_MEN:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_RUNNING_MEN);
                            break;
                        case ScriptLine.COMMAND_MORTIMODE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MORTIMODE);
                            break;
                        case ScriptLine.COMMAND_RUNNING_RIOT:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_RUNNING_RIOT);
                            break;
                        case ScriptLine.COMMAND_AQUA_POISON_SPHERES:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_AGUA_POISON_SPORES);
                            break;
                        case ScriptLine.COMMAND_KILL_RIOT:
                            Game1.map.specialModeMgr.Kill();
                            break;
                        case ScriptLine.COMMAND_CARNADO: //funleashed ambient
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CARNADO);
                            break;
                        // Thunder is started through Activate but stopped by clearing active
                        // directly.
                        case ScriptLine.COMMAND_THUNDER: //start thunder
                            Game1.Map().weatherMgr.thunderMgr.Activate();
                            break;
                        case ScriptLine.COMMAND_THUNDER_OFF: //end thunder
                            Game1.Map().weatherMgr.thunderMgr.active = false;
                            break;
                        case ScriptLine.COMMAND_WITCH_CIRCLE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_WITCH_CIRCLE);
                            break;
                        case ScriptLine.COMMAND_BURGER_MAKE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BURGER_MAKE);
                            break;
                        case ScriptLine.COMMAND_ALTAR_CULT:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_ALTAR_CULT);
                            break;
                        case ScriptLine.COMMAND_BATTLE_SHOWDOWN:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BATTLE_SHOWDOWN);
                            break;
                        case ScriptLine.COMMAND_HOME_HALL:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_HOME_HALL);
                            break;
                        case ScriptLine.COMMAND_HOME:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_HOME);
                            CharlieWin.map.specialModes.mode.Home homeMode = (CharlieWin.map.specialModes.mode.Home)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_HOME];
                            homeMode.SetOwner(scriptLine[line].param[0].GetiVal());
                            break;
                        case ScriptLine.COMMAND_KILL_ACTORS: //kill actors
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                KillActors();
                            }
                            break;
                        case ScriptLine.COMMAND_SET_CLEAR: //set clear
                            Game1.map.SetClear();
                            break;
                        case ScriptLine.COMMAND_SWITCH_TIME_OFF: //tsw
                            Game1.map.actorLinkMgr.SetSwitchTimeOff(scriptLine[line].param[0].GetiVal());
                            break;
                        // Always uses character slot 4, replacing whatever is there. It spawns a
                        // truck at (200, 1000) facing 1 and sets the godzilla fields.
                        case ScriptLine.COMMAND_TRUCK_CHASE: //godzilla truck
                            int tommy = 4;
                            Game1.character[tommy].Init(new Vector3(200, 1000, 0), -1, "truck", Character.Team.BadGuys);
                            Game1.character[tommy].cAnim.SetAnimation("cartyell");
                            Game1.character[tommy].face = 1;
                            Game1.character[tommy].godzilla = true;
                            Game1.character[tommy].godzillaInFrame = 1;
                            Game1.character[tommy].godzillaDieFrame = 0;
                            break;
                        // Only when MakeMonster filled a slot is the monster set idle and facing 1
                        // and SetReverseBrooms called, so a failed spawn leaves the brooms
                        // unchanged.
                        case ScriptLine.COMMAND_SASQUATCH: //bc god
                            int sasq = Bucket.MakeMonster("sasquatch", new Vector3(250, 1100, 0), "sasquatch");
                            if (sasq > -1)
                            {
                                Game1.character[sasq].cAnim.SetAnimation("idle");
                                Game1.character[sasq].face = 1;
                                Game1.map.specialModeMgr.SetReverseBrooms();
                            }
                            break;
                        case ScriptLine.COMMAND_CEILING: //ceiling
                            Game1.map.Map().ceiling = scriptLine[line].param[0].GetiVal();
                            break;
                        case ScriptLine.COMMAND_BACKGROUND: //set background
                            Game1.map.background = scriptLine[line].param[0].GetiVal();
                            break;
                        // Rain and drips share the rain manager. Each command turns rain on, and
                        // they differ only in the drips switch.
                        case ScriptLine.COMMAND_RAIN: //raining
                            Game1.Map().weatherMgr.rainMgr.active = true;
                            Game1.Map().weatherMgr.rainMgr.drips = false;
                            break;
                        case ScriptLine.COMMAND_DRIPS: //dripping
                            Game1.Map().weatherMgr.rainMgr.active = true;
                            Game1.Map().weatherMgr.rainMgr.drips = true;
                            break;
                        case ScriptLine.COMMAND_GLOWS: //glows on
                            Game1.Map().weatherMgr.glowsMgr.active = true;
                            break;
                        case ScriptLine.COMMAND_GLOWSOFF: //glows off
                            Game1.Map().weatherMgr.glowsMgr.active = false;
                            break;
                        // The named camera-spot commands write fixed slots 0 to 7 of CamSpot with
                        // the point from params 0 and 1. The generic command further down takes
                        // the spot name from param 0 and the point from params 1 and 2.
                        case ScriptLine.COMMAND_CAM_CLOTHES: //setspot
                            CamSpot.SetSpot(0, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_HAT:
                            CamSpot.SetSpot(1, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_GLOVES:
                            CamSpot.SetSpot(2, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_ECLOTHES:
                            CamSpot.SetSpot(3, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_EHAT:
                            CamSpot.SetSpot(4, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_EGLOVES:
                            CamSpot.SetSpot(5, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_CASH:
                            CamSpot.SetSpot(6, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAM_FOLLOWERS:
                            CamSpot.SetSpot(7, new Vector2(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_CAMSPOT: //setspotdef
                            CamSpot.SetSpot(scriptLine[line].param[0].GetSVal(), new Vector2(scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal()));
                            break;
                        case ScriptLine.COMMAND_SEAMONSTER: //sea god
                            int seaMonster = Bucket.MakeMonster("seamonster", new Vector3(5250, 1100, 0), "seamonster");
                            if (seaMonster > -1)
                            {
                                Game1.character[seaMonster].cAnim.SetAnimation("idle");
                                Game1.character[seaMonster].face = 0;
                            }
                            break;
                        // Pauses instead of holding. Wait takes param 0 and the increment after
                        // the switch still runs, so Update resumes with the following command. For
                        // example, a value of 3 with realTime steps of 1 counts down to 2, 1 and 0
                        // over the next three calls, and the fourth call continues.
                        case ScriptLine.COMMAND_WAIT: //wait
                            wait = scriptLine[line].param[0].GetiVal();
                            breakOut = true;
                            break;
                        // Holds until the map flag in this command's param 0 is set. Line has
                        // already been stepped back, so the flag name is read from line + 1, which
                        // is still this command. When the wait passes it also drops the bucket.
                        case ScriptLine.COMMAND_FLAG_WAIT: //waitforfl
                            line--;
                            breakOut = true;
                            if (flags.Contains(scriptLine[line + 1].param[0].GetSVal()))
                            {
                                line++;
                                bucket = null;
                                breakOut = false;
                            }
                            break;
                        case ScriptLine.COMMAND_END_SKATE_DEF: //fadein
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SKATE);
                            break;
                        case ScriptLine.COMMAND_FUNLEASHED: //fadeout
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_FUNLEASHED);
                            break;
                        // Turns on free tattoos and holds while any existing character in slots 0
                        // to 3 still needs one. Once none does, the bucket is dropped and the
                        // script moves on in the same call.
                        case ScriptLine.COMMAND_TATWAIT: //freetats
                            line--;
                            breakOut = true;
                            Game1.map.freeTats = true;
                            bool allTatted = true;
                            for (int i = 0; i < 4; i++)
                            {
                                if (Game1.character[i].exists)
                                {
                                    if (Game1.character[i].charInk.NeedsFreeTat())
                                    {
                                        allTatted = false;
                                    }
                                }
                            }
                            if (allTatted)
                            {
                                line++;
                                bucket = null;
                                breakOut = false;
                            }
                            break;
                        // The two cue commands exclude each other: setting one clears the other.
                        case ScriptLine.COMMAND_CUE_LEFT: //waitleftx
                            Game1.map.waitingForLeftX = true;
                            Game1.map.waitingForRightX = false;
                            break;
                        case ScriptLine.COMMAND_CUE_RIGHT: //waitrightx
                            Game1.map.waitingForRightX = true;
                            Game1.map.waitingForLeftX = false;
                            break;
                        // Clears canTransLeft; COMMAND_LEFT_EXIT sets it again together with a
                        // target map.
                        case ScriptLine.COMMAND_KILL_LEFT_EXIT: //allowtransleft
                            Game1.map.transMgr.canTransLeft = false;
                            break;
                        case ScriptLine.COMMAND_POST_SCREEN: //postquest
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                Game1.map.postScreen.Init(PostScreen.MODE_POST);
                            }
                            break;
                        // Calls Outit on whichever mode is current. When mode is -1 or lower,
                        // nothing happens.
                        case ScriptLine.COMMAND_OUTIT:
                            if (Game1.map.specialModeMgr.mode > -1)
                            {
                                Game1.map.specialModeMgr.catalog.mode[Game1.map.specialModeMgr.mode].Outit();
                            }
                            break;
                        case ScriptLine.COMMAND_SHAMEREVEAL:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SHAMEREVEAL);
                            break;
                        // Holds while the post screen is active, then drops the bucket and
                        // continues.
                        case ScriptLine.COMMAND_POST_WAIT: //waitpostquest
                            line--;
                            breakOut = true;
                            if (!Game1.map.postScreen.active)
                            {
                                line++;
                                bucket = null;
                                breakOut = false;
                            }
                            break;
                        // Holds while any smashable exists, whatever its kind or position. Unlike
                        // most waits, it does not drop the bucket when it passes.
                        case ScriptLine.COMMAND_SMASH_KILL_WAIT: //waitnodummysmashables
                            bool foundSmash = false;
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (Game1.sMan.smashable[i].exists)
                                {
                                    foundSmash = true;
                                    break;
                                }
                            }
                            if (foundSmash)
                            {
                                line--;
                                breakOut = true;
                            }
                            break;
                        case ScriptLine.COMMAND_RING_MODE: //fader
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_RING_MODE);
                            break;
                        case ScriptLine.COMMAND_CIRCE_MODE: //faderx
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CIRCE);
                            break;
                        // Holds until the x limit in param 0 comes within 200 of the screen's
                        // right edge. The limit is converted to a screen position, and while its X
                        // is above screenSize.X + 200 the command holds with waitingForRightX set.
                        // With a screen width of 1280 the threshold is 1480: a screen X of 1500
                        // holds, and 1400 passes, clearing waitingForRightX and waitForXFrame.
                        case ScriptLine.COMMAND_XHOLD: //waitx
                            Game1.map.xLim = scriptLine[line].param[0].GetiVal();
                            MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xLim, 0f), 1f);
                            Game1.map.waitingForRightX = true;
                            if (MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xLim, 0f), 1f).X <= MapEdit.ScrollManager.screenSize.X + 200)
                            {
                                Game1.map.waitForXFrame = 0f;
                                Game1.map.waitingForRightX = false;
                                breakOut = false;
                            }
                            else
                            {
                                line--;
                                breakOut = true;
                            }
                            break;
                        // Same test as the x hold above, except waitingForRightX is cleared rather
                        // than set while holding.
                        case ScriptLine.COMMAND_QUIETXHOLD: //waitxany
                            Game1.map.xLim = scriptLine[line].param[0].GetiVal();
                            MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xLim, 0f), 1f);
                            Game1.map.waitingForRightX = false;
                            if (MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xLim, 0f), 1f).X <= MapEdit.ScrollManager.screenSize.X + 200)
                            {
                                Game1.map.waitForXFrame = 0f;
                                breakOut = false;
                            }
                            else
                            {
                                line--;
                                breakOut = true;
                            }
                            break;
                        // Both left-exit commands store the target map in leftExitMap. This one
                        // enables the ordinary left transition; the next one sets blackTransLeft
                        // instead.
                        case ScriptLine.COMMAND_LEFT_EXIT: //canleft
                            Game1.map.transMgr.canTransLeft = true;
                            Game1.map.transMgr.leftExitMap = scriptLine[line].param[0].GetSVal();
                            break;
                        case ScriptLine.COMMAND_LEFT_MID_EXIT: //blackleft
                            Game1.map.transMgr.blackTransLeft = true;
                            Game1.map.transMgr.leftExitMap = scriptLine[line].param[0].GetSVal();
                            break;
                        // Holds until a walk-off can start, and lifts the x limit at once. When
                        // the mode manager allows transitions and none is running, it passes as
                        // soon as any existing character in slots 0 to 3 is at or past the right
                        // walk trigger. When transitions are not allowed, those characters are
                        // pushed back to the trigger X and the command keeps holding. If a
                        // transition is already running, it also holds.
                        case ScriptLine.COMMAND_XIT: //walk
                            bool walk = false;
                            Game1.map.waitingForRightX = false;
                            Game1.map.xLim = -1;
                            if (Game1.map.specialModeMgr.GetCanTransition())
                            {
                                if (Game1.map.transMgr.trans == TransitionMgr.TRANS_NONE)
                                {
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (Game1.character[i].exists)
                                        {
                                            if (Game1.character[i].loc.X >= Game1.map.transMgr.GetWalkTriggerRightX())
                                            {
                                                walk = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i].exists)
                                    {
                                        if (Game1.character[i].loc.X >= Game1.map.transMgr.GetWalkTriggerRightX())
                                        {
                                            Game1.character[i].loc.X = Game1.map.transMgr.GetWalkTriggerRightX();
                                        }
                                    }
                                }
                            }
                            if (!walk)
                            {
                                line--;
                                breakOut = true;
                            }
                            break;
                        case ScriptLine.COMMAND_FUNLEASHEDFASTFORWARD: //funleashed fast forward
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                FunleashedFastForward();
                            }
                            break;
                        case ScriptLine.COMMAND_BOAT_START: //funleashedcoin
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BOAT_START);
                            break;
                        case ScriptLine.COMMAND_BOAT_IN: //funleashedriders
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BOAT_IN);
                            break;
                        case ScriptLine.COMMAND_BOAT_RIDE: //funleashedfirealarm
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BOAT_RIDE);
                            break;
                        // Only a non-client sets slow time; clients get the host's value from
                        // every NetReadUpdate.
                        case ScriptLine.COMMAND_SLOW: //slowtime
                            if (!NetSession.IsClient())
                            {
                                Game1.slowTime = scriptLine[line].param[0].GetiVal();
                            }
                            break;
                        // Spawns a ghost at params 0 and 1 and gives it the ghost AI, with its own
                        // spot as vtarg and params 2 and 3 as auxTarg. After setting its job, one
                        // AI update runs at once with these targets in place.
                        case ScriptLine.COMMAND_GHOST: //ghost
                            int ghost = Bucket.MakeMonster("ghost", new Vector3(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal(), 0), "");
                            if (ghost > -1)
                            {
                                Game1.character[ghost].charAI.aiDef = CharlieWin.ai.AICatalog.AIDEF_GHOST;
                                Game1.character[ghost].charAI.vtarg.X = Game1.character[ghost].loc.X;
                                Game1.character[ghost].charAI.vtarg.Y = Game1.character[ghost].loc.Y;
                                Game1.character[ghost].charAI.auxTarg.X = scriptLine[line].param[2].GetiVal();
                                Game1.character[ghost].charAI.auxTarg.Y = scriptLine[line].param[3].GetiVal();
                                Game1.character[ghost].charAI.job = CharlieWin.ai.AI.JOB_GHOST_TO_AND_FRO;
                                Game1.character[ghost].charAI.Update();
                            }
                            break;
                        case ScriptLine.COMMAND_LEAVES: //leaves on
                            Game1.Map().weatherMgr.leavesMgr.active = true;
                            break;
                        case ScriptLine.COMMAND_LEAVESOFF: //leaves off
                            Game1.Map().weatherMgr.leavesMgr.active = false;
                            break;
                        // Spawns the monster in the dropspawn animation and points the activator
                        // camera at it. The activator's destVec is the spawn point with 300
                        // subtracted from Y, and destVec and destZoom are both copied to the
                        // boss-toast entry. A spawn at (800, 900) gives destVec (800, 600) and
                        // zoom -10 on both. The camera part runs even when no monster was made.
                        case ScriptLine.COMMAND_DROPSPAWN: //drop in monster
                            int dropMon = Bucket.MakeMonster(scriptLine[line].param[0].GetSVal(), new Vector3(scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal(), 0), scriptLine[line].param[0].GetSVal());
                            if (dropMon > -1)
                            {
                                Game1.character[dropMon].cAnim.SetAnimation("dropspawn");
                            }
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_ACTIVATOR);
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec.X = scriptLine[line].param[1].GetiVal();
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec.Y = scriptLine[line].param[2].GetiVal() - 300;
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destZoom = -10;

                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destVec = Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec;
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].destZoom = Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destZoom;
                            break;
                        case ScriptLine.COMMAND_HOP_IN: //hopin
                            Game1.map.transMgr.hopIn = true;
                            break;
                        case ScriptLine.COMMAND_BRIDGE_FALL: //hopout
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BRIDGE_FALL);
                            break;
                        // Starts the same mode as the plain bridge fall, then switches it to the
                        // moat variant with SetMoatTrap.
                        case ScriptLine.COMMAND_BRIDGE_FALL_2: //hopout-moat
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BRIDGE_FALL);
                            CharlieWin.map.specialModes.mode.BridgeFall bfMode = (CharlieWin.map.specialModes.mode.BridgeFall)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BRIDGE_FALL];
                            bfMode.SetMoatTrap();
                            break;
                        case ScriptLine.COMMAND_BOSS: //boss
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                DoBoss(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        // These two commands only set a variant on the boss-toast entry; they
                        // start no mode.
                        case ScriptLine.COMMAND_BOSS_CLUB: //toast club
                            CharlieWin.map.specialModes.mode.BossToast bossToastMode = (CharlieWin.map.specialModes.mode.BossToast)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST];
                            bossToastMode.SetClubMode();
                            break;
                        case ScriptLine.COMMAND_BOSS_AGUA: //toast agua
                            bossToastMode = (CharlieWin.map.specialModes.mode.BossToast)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST];
                            bossToastMode.SetAguaMode();
                            break;
                        // Creates an empty skate sequence. Later skate-node commands add to it,
                        // and a node command is skipped whenever the sequence is null.
                        case ScriptLine.COMMAND_START_SKATE_DEF: //skateinit
                            Game1.Map().sequenceMgr.skate = new MapEdit.map.sequence.SkateSequence();
                            break;
                        case ScriptLine.COMMAND_SKATE: //skatenode
                            if (Game1.Map().sequenceMgr.skate != null)
                            {
                                Game1.Map().sequenceMgr.skate.AddNode(scriptLine[line].param[0].GetSVal(), scriptLine[line].param[1].GetSVal(), scriptLine[line].param[2].GetSVal(), scriptLine[line].param[3].GetSVal(), scriptLine[line].param[4].GetSVal());
                            }
                            break;
                        case ScriptLine.COMMAND_MONSTER: //makemonster x y def
                            Bucket.MakeMonster(scriptLine[line].param[0].GetSVal(), new Vector3(scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal(), 0), scriptLine[line].param[3].GetSVal());
                            break;
                        case ScriptLine.COMMAND_POPIN: //popin
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                PopIn(scriptLine[line].param[0].GetSVal(), scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal());
                            }
                            break;
                        // Both highway commands call SetHighway: this one with 1200 and 1600, the
                        // plain highway command with 600 and 800.
                        case ScriptLine.COMMAND_SUPER_HIGHWAY: //highway
                            Game1.map.specialModeMgr.SetHighway(1200, 1600);
                            break;
                        case ScriptLine.COMMAND_ASCEND: //boldsprite
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_ASCEND);
                            break;
                        case ScriptLine.COMMAND_CLUB: //movefader
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CLUB);
                            break;
                        case ScriptLine.COMMAND_WOODSTOCK: //movefader 2
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_WOODSTOCK);
                            break;
                        case ScriptLine.COMMAND_CLUB_OUT: //movefader out
                            Game1.map.specialModeMgr.Outit(SpecialModeCatalog.MODE_CLUB);
                            break;
                        // Removes every actor and nulls each layer 2 segment whose texture cell
                        // has the crowd flag, taking those segments out of the layer.
                        case ScriptLine.COMMAND_DECLUB:
                            for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
                            {
                                Game1.actorMgr.actor[i].exists = false;
                            }
                            for (int i = 0; i < Game1.Map().layer[2].seg.Length; i++)
                            {
                                MapEdit.map.Seg seg = Game1.Map().layer[2].seg[i];
                                if (seg != null && Game1.textures[seg.texture].cell[seg.idx].flags == SheetEdit.TextureSheet.XSpriteFlags.MAP_FLAGS_CROWD)
                                {
                                    Game1.Map().layer[2].seg[i] = null;
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_GET_IN_BROOMS:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BROOMS);
                            break;
                        case ScriptLine.COMMAND_GROCERY_LIGHTS: //fadeup
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GROCERY_LIGHTS);
                            break;
                        case ScriptLine.COMMAND_GROCERY_CART_KILLERS: //fadedown
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CART_KILLERS);
                            break;
                        case ScriptLine.COMMAND_GROCERY_LIGHTS_ON: //fadeoff
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_GROCERY_LIGHTS].Outit();
                            break;
                        case ScriptLine.COMMAND_GET_IN_CARTS: //itudd
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SHOPPINGCART);
                            break;
                        case ScriptLine.COMMAND_SHOPS_OFF: //disableshops
                            Game1.map.shopsEnabled = false;
                            break;
                        case ScriptLine.COMMAND_SHOPS_ON: //enableshops
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                ShopsOn();
                            }
                            break;
                        // Param 0 is checked against the length of altMapSeg before the write, so
                        // an out-of-range index is ignored.
                        case ScriptLine.COMMAND_ALTLEVEL_SEG: //swapspritesheet
                            int layerSeg = scriptLine[line].param[0].GetiVal();
                            if (layerSeg > -1 && layerSeg < Game1.map.altMapSeg.Length)
                            {
                                Game1.map.altMapSeg[layerSeg] = scriptLine[line].param[1].GetSVal();
                            }
                            break;
                        case ScriptLine.COMMAND_ALTLEVEL: //altmap
                            Game1.map.altMap = scriptLine[line].param[0].GetSVal();
                            break;
                        // Music is chosen by name here; both no-music commands stop it by passing
                        // -1.
                        case ScriptLine.COMMAND_MUSIC: case ScriptLine.COMMAND_SETMUSIC: //music
                            Music.SetMusic(scriptLine[line].param[0].GetSVal());
                            break;
                        case ScriptLine.COMMAND_NOMUSIC:
                            Music.SetMusic(-1);
                            break;
                        case ScriptLine.COMMAND_MUSICOFF:
                            Music.SetMusic(-1);
                            break;
                        case ScriptLine.COMMAND_RAINOFF:
                            Game1.map.Map().weatherMgr.rainMgr.active = false;
                            break;
                        case ScriptLine.COMMAND_GET_OUT_CARS:
                            Game1.map.specialModeMgr.Outit(SpecialModeCatalog.MODE_HIGHWAY);
                            break;
                        case ScriptLine.COMMAND_MASHUPMODE: //migrate1
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MASHUPMODE);
                            break;
                        case ScriptLine.COMMAND_TRAPDOOR: //end migrate
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_TRAPDOOR);
                            break;
                        // Moves existing smashables with definition 28 or 29 down by 5000 on Y
                        // instead of removing them.
                        case ScriptLine.COMMAND_HIDECARS:
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (Game1.sMan.smashable[i].exists)
                                {
                                    switch (Game1.sMan.smashable[i].def)
                                    {
                                        case 28: case 29:
                                            Game1.sMan.smashable[i].loc.Y += 5000;
                                            break;
                                    }
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_SHARKSHOOTER:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SHARKSHOOTER);
                            break;
                        case ScriptLine.COMMAND_SINGER_SLAM: //bounceoff
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SINGER_SLAM);
                            break;
                        case ScriptLine.COMMAND_SHOCKER: //nodestack
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SHOCKER);
                            break;
                        case ScriptLine.COMMAND_BIRDEMIC: //swipe initial
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BIRDEMIC);
                            Game1.map.background = 0;
                            break;
                        case ScriptLine.COMMAND_BOAT_BEAT: //subway
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BOAT_BEAT);
                            break;
                        case ScriptLine.COMMAND_GORE_SADS: //badlucksam
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GORE_SADS);
                            break;
                        case ScriptLine.COMMAND_BATTLE_WALK: //icecastle
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BATTLE_WALK);
                            break;
                        // Covers characters from slot 4 up that are bosses or minibosses; the lie
                        // variant below covers bosses only and sets mode 2. Each gets
                        // defeatedEscapingMode set, full HP from GetMaxHP, ethereal set and its HP
                        // display cleared.
                        case ScriptLine.COMMAND_DEFEATED_ESCAPE:
                            for (int i = 4; i < Game1.character.Length; i++)
                            {
                                if (Game1.character[i].exists)
                                {
                                    if (Game1.character[i].boss || Game1.character[i].miniboss)
                                    {
                                        Game1.character[i].defeatedEscapingMode = 1;
                                        Game1.character[i].hp = Game1.character[i].GetMaxHP();
                                        Game1.character[i].ethereal = true;
                                        Game1.character[i].draw.ClearHPDraw();
                                    }
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_DEFEATED_LIE:
                            for (int i = 4; i < Game1.character.Length; i++)
                            {
                                if (Game1.character[i].exists)
                                {
                                    if (Game1.character[i].boss)
                                    {
                                        Game1.character[i].defeatedEscapingMode = 2;
                                        Game1.character[i].hp = Game1.character[i].GetMaxHP();
                                        Game1.character[i].ethereal = true;
                                        Game1.character[i].draw.ClearHPDraw();
                                    }
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_GHOST_KILL:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GHOST_KILL);
                            break;
                        case ScriptLine.COMMAND_W_END_LEVEL: //end level w fade
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                WEndLevel(scriptLine[line].param[0].GetSVal());
                            }
                            break;
                        // Sets the x limit without the hold behaviour of the x-hold commands.
                        case ScriptLine.COMMAND_X_LIM:
                            Game1.map.xLim = scriptLine[line].param[0].GetiVal();
                            break;
                        // Stores the negated parameter, so a value of 40 becomes -40; the
                        // right-side command does the same.
                        case ScriptLine.COMMAND_LEFTYCHANGE:
                            Game1.map.transMgr.leftYChange = -scriptLine[line].param[0].GetiVal();
                            break;
                        case ScriptLine.COMMAND_RIGHTYCHANGE:
                            Game1.map.transMgr.rightYChange = -scriptLine[line].param[0].GetiVal();
                            break;
                        case ScriptLine.COMMAND_HIGHWAY:
                            Game1.map.specialModeMgr.SetHighway(600, 800);
                            break;
                        case ScriptLine.COMMAND_GET_IN_CARS:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_HIGHWAY);
                            break;
                        case ScriptLine.COMMAND_WATERPITS: //waterpits
                            Game1.Map().waterpits = true;
                            break;
                        // Starts the activator with its target at params 0 and 1 and zoom -10. The
                        // tinyzoom variant below takes only X from the script.
                        case ScriptLine.COMMAND_ACTIVATEXY:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_ACTIVATOR);
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec.X = scriptLine[line].param[0].GetiVal();
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec.Y = scriptLine[line].param[1].GetiVal();
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destZoom = -10;
                            break;
                        // Both broom commands cast the brooms catalog entry directly, so they act
                        // on that entry even when another mode is current.
                        case ScriptLine.COMMAND_BROOMDOWN:
                            ((Brooms)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BROOMS]).BroomDown();
                            break;
                        case ScriptLine.COMMAND_BROOMUP: //begin bc roll mode 3
                            ((Brooms)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BROOMS]).BroomUp();
                            break;
                        case ScriptLine.COMMAND_HOCKEYTHUG:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_HOCKEY_THUG);
                            break;
                        case ScriptLine.COMMAND_GROCERY_GHOST: //randomnode
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GROCERY_GHOST);
                            break;
                        case ScriptLine.COMMAND_HELLO_DOLLS: //zoompan reverse
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_HELLO_DOLLS);
                            break;
                        case ScriptLine.COMMAND_MID_DOLLS:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MID_DOLLS);
                            break;
                        case ScriptLine.COMMAND_FLESH_DANGER:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_FLESH_DANGER);
                            break;
                        case ScriptLine.COMMAND_ONE_MODE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_ONE_MODE);
                            break;
                        case ScriptLine.COMMAND_GROCERY_SACRIFICE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_GROCERY_SACRIFICE);
                            break;
                        case ScriptLine.COMMAND_TEPES_CIRCE_HURT_SADS:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_TEPES_CIRCE_HURT_SADS);
                            break;
                        case ScriptLine.COMMAND_WRETCH_MODE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_WRETCH);
                            break;
                        case ScriptLine.COMMAND_MOATCRASH:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MOAT_CRASH);
                            break;
                        case ScriptLine.COMMAND_CHAIN_SONG:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CHAIN_SONG);
                            break;
                        case ScriptLine.COMMAND_ACTIVATOR: //tinyzoom
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_ACTIVATOR);
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec.X = scriptLine[line].param[0].GetiVal();
                            // Y comes from the scroll position at the moment this runs, not from
                            // the script.
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destVec.Y = MapEdit.ScrollManager.scroll.Y;
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_ACTIVATOR].destZoom = -10;
                            break;
                        case ScriptLine.COMMAND_CHURCH_KILLER: //selector create
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CHURCH_KILLER);
                            break;
                        case ScriptLine.COMMAND_EMAIL:
                            PlayerEmail.SendEmail(scriptLine[line].param[0].GetSVal());
                            break;
                        // The named e-mail commands pass a fixed second argument from 0 to 4; the
                        // plain command passes only the message name.
                        case ScriptLine.COMMAND_EMAIL_CHARLIE:
                            PlayerEmail.SendEmail(scriptLine[line].param[0].GetSVal(), 0);
                            break;
                        case ScriptLine.COMMAND_EMAIL_LESTER:
                            PlayerEmail.SendEmail(scriptLine[line].param[0].GetSVal(), 1);
                            break;
                        case ScriptLine.COMMAND_EMAIL_TOMMY:
                            PlayerEmail.SendEmail(scriptLine[line].param[0].GetSVal(), 2);
                            break;
                        case ScriptLine.COMMAND_EMAIL_REX:
                            PlayerEmail.SendEmail(scriptLine[line].param[0].GetSVal(), 3);
                            break;
                        case ScriptLine.COMMAND_EMAIL_KELLY:
                            PlayerEmail.SendEmail(scriptLine[line].param[0].GetSVal(), 4);
                            break;
                        case ScriptLine.COMMAND_BURGER_DIE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BURGER_DIE);
                            break;
                        case ScriptLine.COMMAND_ZAP_LINK: //act link
                            Game1.map.actorLinkMgr.SetLink(scriptLine[line].param[0].GetiVal(), scriptLine[line].param[1].GetiVal());
                            break;
                        // Starts the SWAT drop mode and passes it params 0 to 2. The quiet variant
                        // differs only in its final true argument.
                        case ScriptLine.COMMAND_SWAT_DROP:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SWAT_DROP);
                            SWATDrop swDrop = (SWATDrop)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SWAT_DROP];
                            swDrop.SetStuff(scriptLine[line].param[0].GetSVal(), scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal(), false);
                            break;
                        case ScriptLine.COMMAND_QUIET_SWAT_DROP:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SWAT_DROP);
                            swDrop = (SWATDrop)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SWAT_DROP];
                            swDrop.SetStuff(scriptLine[line].param[0].GetSVal(), scriptLine[line].param[1].GetiVal(), scriptLine[line].param[2].GetiVal(), true);
                            break;
                        // Skips a block when the "mid" flag is set. Line moves forward to the
                        // matching mid-end command, and the increment after the switch continues
                        // after it, so the commands in between run only when the flag is absent.
                        // If no end marker follows, the index runs off the array, the exception
                        // ends the search and reading is cleared; the trailing check then ends the
                        // loop.
                        case ScriptLine.COMMAND_MID_CHECK: //if mid
                            if (flags.Contains("mid"))
                            {
                                line++;
                                while (true)
                                {
                                    try
                                    {
                                        if (scriptLine[line].command == ScriptLine.COMMAND_MID_END)
                                        { break; }
                                        line++;
                                    }
                                    catch (Exception)
                                    {
                                        reading = false;
                                        break;
                                    }
                                }
                            }
                            break;
                        // Same skip as the mid check, keyed on the "left" flag and ending at the
                        // left-end command.
                        case ScriptLine.COMMAND_LEFT_CHECK: //left exists
                            if (flags.Contains("left"))
                            {
                                line++;
                                while (true)
                                {
                                    try
                                    {
                                        if (scriptLine[line].command == ScriptLine.COMMAND_LEFT_END)
                                        { break; }
                                        line++;
                                    }
                                    catch (Exception)
                                    {
                                        reading = false;
                                        break;
                                    }
                                }
                            }
                            break;
                        // Same skip again, taken when the map reports clear and ending at the
                        // clear-end command.
                        case ScriptLine.COMMAND_CLEAR_CHECK: //allclear
                            if (Game1.map.CheckClear())
                            {
                                line++;
                                while (true)
                                {
                                    try
                                    {
                                        if (scriptLine[line].command == ScriptLine.COMMAND_CLEAR_END)
                                        { break; }
                                        line++;
                                    }
                                    catch (Exception)
                                    {
                                        reading = false;
                                        break;
                                    }
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_BARREL_FIX: //barrelfix
                            Game1.map.barrelFix = true;
                            break;
                        case ScriptLine.COMMAND_OPEN_HELL_LINK:
                            if (NetSession.IsHost())
                            {
                                AddCommandToSend(line);
                            }
                            if (!NetSession.IsClient())
                            {
                                OpenHellLink();
                            }
                            break;
                        // Only this check guards the scroll side effect. On a client, SetFlag
                        // ignores the flag and scrollFlag stays false.
                        case ScriptLine.COMMAND_SET_FLAG: //setflag
                            if (!flags.Contains(scriptLine[line].param[0].GetSVal()))
                            {
                                SetFlag(scriptLine[line].param[0].GetSVal());
                                if (!NetSession.IsClient() && scriptLine[line].param[0].GetSVal() == "scroll")
                                {
                                    scrollFlag = true;
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_TRIPSTART: //dcdemo
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_TRIPSTART);
                            break;
                        case ScriptLine.COMMAND_CABINMODE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CABINMODE);
                            break;
                        case ScriptLine.COMMAND_MOAT: //start new water
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MOAT);
                            break;
                        case ScriptLine.COMMAND_SURF: //start lava
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SURF);
                            break;
                        case ScriptLine.COMMAND_MALL_ENTRANCE: //dirt up
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MALLENTRANCE);
                            break;
                        // Holds until no transition is running. Unlike the bucket, flag, tattoo
                        // and post-screen waits, it keeps the bucket.
                        case ScriptLine.COMMAND_TRANS_WAIT:
                            line--;
                            breakOut = true;
                            if (Game1.map.transMgr.trans == TransitionMgr.TRANS_NONE) { line++; breakOut = false; }
                            break;
                        case ScriptLine.COMMAND_LIVEDEVILENTRANCE:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_LIVEDEVILENTRANCE);
                            break;
                        case ScriptLine.COMMAND_EPIC_HELL_IN:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_EPIC_HELL_IN);
                            break;
                        case ScriptLine.COMMAND_MOTHER_CHOMP:
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_MOTHER_CHOMP);
                            break;
                        // Removes every smashable whose X is left of the map's far edge, computed
                        // as xSize times 1280; with xSize 5 that edge is 6400. The next command
                        // also requires hp of at least 100 before removing one.
                        case ScriptLine.COMMAND_KILL_ALL_SMASHABLES:
                            float levelEnd = Game1.Map().xSize * 1280f;
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (Game1.sMan.smashable[i].loc.X < levelEnd)
                                {
                                    Game1.sMan.smashable[i].exists = false;
                                }
                            }
                            break;
                        case ScriptLine.COMMAND_KILL_SMASHABLES: case ScriptLine.COMMAND_KILL_BARRICADES:
                            levelEnd = Game1.Map().xSize * 1280f;
                            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                            {
                                if (Game1.sMan.smashable[i].loc.X < levelEnd)
                                {
                                    if (Game1.sMan.smashable[i].hp >= 100)
                                    {
                                        Game1.sMan.smashable[i].exists = false;
                                    }
                                }
                            }
                            break;
                        // Clears reading and ends this call's loop. The increment after the switch
                        // still moves line past this command.
                        case ScriptLine.COMMAND_END:
                            breakOut = true;
                            reading = false;
                            break;
                        // Starts the club mode, then sets its mode to 2 and its frame to 1. These
                        // writes come after the manager's own start-up, so they are the values
                        // that remain.
                        case ScriptLine.COMMAND_BLOOD_CLUB: //fadeoff + helpmeout
                            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_CLUB);
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].mode = 2;
                            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_CLUB].frame = 1f;
                            break;
                    }

                    // Runs after every case, including cases that stepped line back or jumped with
                    // Gototag. Reaching the end here clears reading and stops the loop.
                    line++;
                    if (line >= scriptLine.Length)
                    {
                        breakOut = true;
                        reading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fast-forwards the MODE_BIRDEMIC catalog entry without starting that mode. The host
        /// reaches it from Update and a client from ReadNetCommand.
        /// </summary>
        void BirdemicFastforward()
        {
            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BIRDEMIC].FastForward();

        }

        /// <summary>
        /// Fast-forwards the MODE_FUNLEASHED entry, reached the same way from host and client as
        /// the one above.
        /// </summary>
        void FunleashedFastForward()
        {
            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_FUNLEASHED].FastForward();
        }

        /// <summary>
        /// Starts MODE_SMOCKULA_DIE and fast-forwards it immediately.
        /// </summary>
        void OpenHellLink()
        {
            Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_SMOCKULA_DIE);
            Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_SMOCKULA_DIE].FastForward();
        }

        /// <summary>
        /// Lifts the x limit, marks the level ended and starts the transition to endMap. WEndLevel
        /// does the same and then sets the transition type itself.
        /// </summary>
        void EndLevel(string endMap)
        {
            Game1.map.xLim = -1;
            levelEnded = true;
            Game1.map.transMgr.DoTrans(endMap);
        }

        void ShopsOn()
        {
            Game1.map.shopsEnabled = true;
        }

        /// <summary>
        /// Adds a popin actor at x and y. The monster definition's charDef name must be in the
        /// character definition list; otherwise no actor is made.
        /// </summary>
        void PopIn(string mDef, float x, float y)
        {
            MonsterEdit.monsters.MonsterDef monDef = Game1.monsterMgr.GetMonsterDef(mDef);
            if (Game1.charDefList.list.ContainsKey(monDef.charDef))
            {
                xCharEdit.Character.CharDef chrDef = Game1.charDef[Game1.charDefList.list[monDef.charDef]];
                Game1.actorMgr.AddActor(new Vector3(x, y, 0), monDef, chrDef, 0, "popin", Game1.clothes);
            }
        }

        /// <summary>
        /// Makes the named boss through the boss-toast mode, starting that mode only when it is not
        /// already current. On a client the entry's own Init is also called directly, every time
        /// this runs.
        /// </summary>
        void DoBoss(string boss)
        {
            if (Game1.map.specialModeMgr.mode != SpecialModeCatalog.MODE_BOSSTOAST)
            {
                Game1.map.specialModeMgr.Init(SpecialModeCatalog.MODE_BOSSTOAST);
            }
            if (NetSession.IsClient())
            {
                Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST].Init();
            }
            CharlieWin.map.specialModes.mode.BossToast toastMode = (CharlieWin.map.specialModes.mode.BossToast)Game1.map.specialModeMgr.catalog.mode[SpecialModeCatalog.MODE_BOSSTOAST];
            toastMode.MakeBoss(boss);
        }

        /// <summary>
        /// After DoTrans, trans is set to TRANS_WHITE_OUT and transFrame to 0, so this ending uses
        /// that transition from its first frame whatever DoTrans chose.
        /// </summary>
        void WEndLevel(string endMap)
        {
            Game1.map.xLim = -1;
            levelEnded = true;
            Game1.map.transMgr.DoTrans(endMap);
            Game1.map.transMgr.trans = TransitionMgr.TRANS_WHITE_OUT;
            Game1.map.transMgr.transFrame = 0;
        }

        //client somewhat predictively does some of what happens in the script, so it knows that some things have occured already
        public void ReadNetCommand(PacketReader reader)
        {
            // The index is checked against this client's own array, and any value at or beyond its
            // length is ignored.
            int cmdIdx = NetPacker.ReadByte(reader);
            if (cmdIdx < scriptLine.Length)
            {
                // Each case calls the same helper the host ran in Update, with the same parameters
                // read from this line. A command with no case here does nothing.
                switch (scriptLine[cmdIdx].command)
                {
                    case ScriptLine.COMMAND_KILL_ACTORS: //kill actors
                        KillActors();
                        break;
                    case ScriptLine.COMMAND_W_END_LEVEL: //end level w fade
                        WEndLevel(scriptLine[cmdIdx].param[0].GetSVal());
                        break;
                    case ScriptLine.COMMAND_POST_SCREEN: //postquest
                        Game1.map.postScreen.Init(PostScreen.MODE_POST);
                        break;
                    case ScriptLine.COMMAND_BOSS: //boss
                        DoBoss(scriptLine[cmdIdx].param[0].GetSVal());
                        break;
                    case ScriptLine.COMMAND_SHOPS_ON:
                        ShopsOn();
                        break;
                    case ScriptLine.COMMAND_POPIN:
                        PopIn(scriptLine[cmdIdx].param[0].GetSVal(), scriptLine[cmdIdx].param[1].GetiVal(), scriptLine[cmdIdx].param[2].GetiVal());
                        break;
                    case ScriptLine.COMMAND_END_LEVEL: //end
                        EndLevel(scriptLine[cmdIdx].param[0].GetSVal());
                        break;
                    case ScriptLine.COMMAND_FUNLEASHEDFASTFORWARD: //funleashed fast forward
                        FunleashedFastForward();
                        break;
                    case ScriptLine.COMMAND_BIRDEMIC_FASTFOWARD: //birdemic fast forward
                        BirdemicFastforward();
                        break;
                    case ScriptLine.COMMAND_OPEN_HELL_LINK:
                        OpenHellLink();
                        break;
                }
            }
        }

        /// <summary>
        /// Queues a script line index for clients. Once 250 entries are pending, further indexes
        /// are dropped until NetClearUpdate empties the queue.
        /// </summary>
        public void AddCommandToSend(int line)
        {
            if (cmdsToSend.Count < 250)
            {
                cmdsToSend.Add(line);
            }
        }

        /// <summary>
        /// Removes existing actors whose monster definition has one of the five listed names; all
        /// other actors stay.
        /// </summary>
        public void KillActors()
        {
            for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
            {
                if (Game1.actorMgr.actor[i].exists)
                {
                    switch (Game1.actorMgr.actor[i].mDef.name)
                    {
                        case "ninja": case "zombie": case "linus": case "babe": case "idol":
                            Game1.actorMgr.actor[i].exists = false; break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the skate sequence from every skate-node command in the script, whatever the
        /// current line, so the result does not depend on how far the script has run.
        /// </summary>
        public void SkateFix()
        {
            Game1.Map().sequenceMgr.skate = new MapEdit.map.sequence.SkateSequence();
            for (int i = 0; i < scriptLine.Length; i++)
            {
                int cmd = scriptLine[i].command;
                if (cmd == ScriptLine.COMMAND_SKATE) //skatenode
                {
                    if (Game1.Map().sequenceMgr.skate != null)
                    {
                        Game1.Map().sequenceMgr.skate.AddNode(scriptLine[i].param[0].GetSVal(), scriptLine[i].param[1].GetSVal(), scriptLine[i].param[2].GetSVal(), scriptLine[i].param[3].GetSVal(), scriptLine[i].param[4].GetSVal());
                    }
                }
            }
        }

        /// <summary>
        /// Drops the bucket and knocks out ordinary enemies. In slots 0 to 3, only a grabbing value
        /// of 4 or more is reset to -1. From slot 4 up, characters that are not boats, bosses,
        /// minibosses, minions or elites lose any grab on them and get hp -1. Giants play die on
        /// the ground at the map's ground height. The rest are thrown with traj.Z 1000 in the jhit
        /// animation and the air state.
        /// </summary>
        public void KillBucket()
        {
            bucket = null;
            for (int i = 0; i < Game1.character.Length; i++)
            {
                if (!Game1.character[i].exists)
                { continue; }
                else if (i < 4)
                {
                    if (Game1.character[i].grabbing >= 4)
                    {
                        Game1.character[i].grabbing = -1;
                    }
                }
                else if (!Game1.character[i].isBoat && !Game1.character[i].boss && !Game1.character[i].miniboss && !Game1.character[i].minion && !Game1.character[i].elite)
                {
                    Game1.character[i].grabbedBy = -1;
                    Game1.character[i].hp = -1;
                    if (Game1.character[i].giant)
                    {
                        Game1.character[i].cAnim.SetAnimation("die");
                        Game1.character[i].state = Character.STATE_GROUND;
                        Game1.character[i].loc.Z = Game1.Map().GetGround(Game1.character[i].loc);
                    }
                    else
                    {
                        Game1.character[i].traj.Z = 1000;
                        Game1.character[i].cAnim.SetAnimation("jhit");
                        Game1.character[i].state = Character.STATE_AIR;
                    }
                }
            }
        }

        /// <summary>
        /// Searches forward only, starting at the line after the current one, for a command 92
        /// whose first parameter equals tag. There is no backward jump. If no tag matches, the index
        /// runs past the array, the exception stops the search, and reading is cleared. The line++
        /// in Update then finds line past the end and stops the loop.
        /// </summary>
        public void Gototag(string tag)
        {
            // The loop has no bound of its own; only a match or the exception at the end of the
            // array stops it. On a match, line is left on the tag line itself.
            while (true)
            {
                line++;
                try
                {
                    if (scriptLine[line].command == ScriptLine.TAG)
                    {
                        if (scriptLine[line].param[0].GetSVal() == tag)
                        { break; }
                    }
                }
                catch (Exception)
                {
                    reading = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Starts the end transition for every end-level command it finds, setting TRANS_BLACK_OUT
        /// after each DoTrans. With several such lines, the last one's call runs last. It ignores
        /// the current line and queues nothing for clients.
        /// </summary>
        internal void DebugTryEndLevel()
        {
            for (int i = 0; i < scriptLine.Length; i++)
            {
                if (scriptLine[i] != null)
                {
                    if (scriptLine[i].command == ScriptLine.COMMAND_END_LEVEL) //end marker
                    {
                        Game1.map.xLim = -1;
                        levelEnded = true;
                        Game1.map.transMgr.DoTrans(scriptLine[i].param[0].GetSVal());
                        Game1.map.transMgr.trans = TransitionMgr.TRANS_BLACK_OUT;
                    }
                }
            }
        }
    }
}
