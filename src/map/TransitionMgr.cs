/*
 * Runs map-to-map transitions as a state machine held in trans (a TRANS_* code) and transFrame (a
 * timer). Update starts a transition when a character walks past an edge trigger, or DoTrans,
 * DoBlackTrans or DoExitTrans starts one on request. It then advances transFrame, and once a
 * fade-out passes 3 it calls OpenMap to load the next map and switch to a fade-in or sliding
 * state. Sideways moves keep two map slots in Game1.map and shift entities, segments, weather and
 * scroll by the map width so both maps sit side by side while the camera pans; FinishTrans or
 * FinishLeftTrans then prunes what stayed behind. In a net session only the host starts
 * transitions: it copies state into send fields that HostSend and HostSendOpenMap write, and
 * clients apply them through ClientReceive and ClientReceiveOpenMap.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using MapEdit.map;
using CharlieWin.character;
using CharlieWin.menu;
using CharlieWin.menu.levels;
using CharlieWin.xdktools;
using CharlieWin.loading;
using CharlieWin.netplay;
using IniParser;
using IniParser.Model;

namespace CharlieWin.map
{
    /// <summary>
    /// Owns the current transition state and the net snapshots of it, and is driven from outside by
    /// Update each frame and by the getters at draw time.
    /// </summary>
    public class TransitionMgr
    {
        /// <summary>
        /// Transition state codes stored in trans. Out states (black, white, left blackout, walk
        /// out) finish once transFrame passes 3. In states finish once it passes 2. The ACTIVE
        /// states are the sliding phase that OpenMap sets for sideways moves, and they finish after
        /// 2.
        /// </summary>
        public const int TRANS_NONE = 0;
        public const int TRANS_WALK_RIGHT_OUT = 1;
        public const int TRANS_ACTIVE_RIGHT = 2;
        public const int TRANS_BLACK_OUT = 3;
        public const int TRANS_BLACK_IN = 4;
        public const int TRANS_BLACK_OUT_NOMOVE = 5;
        public const int TRANS_WALK_LEFT_OUT = 6;
        public const int TRANS_ACTIVE_LEFT = 7;
        public const int TRANS_LEFT_BLACKOUT_TO_MID = 8;
        public const int TRANS_BLACK_MID_IN = 9;
        public const int TRANS_WHITE_OUT = 10;
        public const int TRANS_LEFT_BLACKOUT = 11;
        public const int TRANS_LEFT_BLACKIN = 12;
        public const int TRANS_WHITE_IN = 13;
        public const int TRANS_WHITE_MID_IN = 14;

        /// <summary>
        /// Sentinel map name: in trial mode it leads to the menu path in Update instead of a map
        /// load.
        /// </summary>
        public const string TRIAL_END_MAP = "trialendmap";
        /// <summary>
        /// Sentinel nextMap set by DoExitTrans; Update checks it at the end of the fade-out to go
        /// back to the world map instead of reading a map file.
        /// </summary>
        const string EXIT_TO_WORLD_MAP = "*exittoworldmap*";

        /// <summary>
        /// Copy of the old map's foreground segments built by FinishTrans/FinishLeftTrans; Update
        /// nulls it whenever a transition is running, so it only lives while trans is TRANS_NONE
        /// after a sideways move.
        /// </summary>
        public Map pForeMap = null;
        /// <summary>
        /// One of the TRANS_* codes; TRANS_NONE means idle and lets Update check the edge triggers.
        /// </summary>
        public int trans = 0;
        /// <summary>
        /// Timer for the current state, raised by Game1.frameTime each Update except while
        /// BackgroundTextureLoad.active; thresholds 1, 2 and 3 drive every phase and alpha below.
        /// </summary>
        public float transFrame = 0.0f;
        /// <summary>
        /// Map to load next, or one of the sentinel strings; sideways walks copy leftExitMap or
        /// rightExitMap into it.
        /// </summary>
        public string nextMap = null;
        /// <summary>
        /// Scroll at the start and end of the sliding pan, set by OpenMap and eased between by
        /// UpdateScroll.
        /// </summary>
        Vector2 startScroll;
        Vector2 endScroll;
        /// <summary>
        /// Enable the left walk exit, the left blackout exit and the right walk exit that Update
        /// polls; they are set outside this class and Clear resets the left ones.
        /// </summary>
        public bool canTransLeft = false;
        public bool blackTransLeft = false;
        public bool canTransRight = false;
        public string leftExitMap = null;
        public string rightExitMap = null;
        /// <summary>
        /// Vertical offset applied between the current map and the left or right neighbour; OpenMap
        /// copies the relevant one into yChange.
        /// </summary>
        public float leftYChange = 0.0f;
        public float rightYChange = 0.0f;
        float yChange = 0.0f;
        /// <summary>
        /// When set, the next full map load in OpenMap drops the first four characters in from
        /// above; OpenMap always clears it at the end.
        /// </summary>
        public bool hopIn = false;
        public GrindDraw grindDraw = null;

        /// <summary>
        /// Host snapshot of trans, nextMap and transFrame taken by SetupHostSend; needsSendHostData
        /// tells the outside sender to call HostSend.
        /// </summary>
        public bool needsSendHostData = false;
        int sendTrans = 0;
        float sendTransFrame = 0.0f;
        String sendNextMap = null;
        
        /// <summary>
        /// Host snapshot of an OpenMap call (map names, direction, state), taken by
        /// SetupHostSendOpenMap for HostSendOpenMap.
        /// </summary>
        public bool needsSendHostOpenMap = false;
        String sendOpenNextMapName = null;
        String sendOpenLeftExitMapName = null;
        bool sendOpenMapLeft = false;
        int sendOpenMapTrans = 0;
        public string needsSendClientOpenMap = null;

        /// <summary>
        /// Request to send a world-map transition for the character ID in sendWorldMapTransOwner,
        /// written by SendWorldMapTrans.
        /// </summary>
        public bool needsSendWorldMapTrans = false;
        public int sendWorldMapTransOwner = -1;


        public TransitionMgr()
        {
            grindDraw = new GrindDraw();
        }

        /// <summary>
        /// X at which walking right starts the right exit: the map's right edge (xSize * 1280)
        /// minus 180 divided by ScrollManager.GetSize(0f), so the margin scales with the view size.
        /// </summary>
        public float GetWalkTriggerRightX()
        {
            return Game1.map.Map().xSize * 1280 - 180 / ScrollManager.GetSize(0f);
        }

        /// <summary>
        /// Mirror of the right trigger: 180 divided by ScrollManager.GetSize(0f) in from the left
        /// edge.
        /// </summary>
        public float GetWalkTriggerLeftX()
        {
            return 180 / ScrollManager.GetSize(0f);
        }

        /// <summary>
        /// Starts a rightward exit to nextMap and picks its style: a short trial-end blackout, a
        /// black fade if the special mode asks for one, a black fade started at frame 2 if the load
        /// group changes, or else a walk-out. On a client only rightExitMap is recorded and no
        /// state changes. The host snapshots each new state for sending.
        /// </summary>
        public void DoTrans(string nextMap)
        {
            bool isHost = NetSession.IsHost();
            bool isClient = NetSession.IsClient();
            // Stored before any branch so the walk-out case can later copy it into nextMap when
            // transFrame passes 3.
            this.rightExitMap = nextMap;
            if (isClient)
            {

            }
            else if (GuideStuff.GetTrial() && nextMap == TRIAL_END_MAP)
            {
                DoBlackTrans(nextMap);
                // Starting at 1 makes this fade-out last two units instead of three.
                transFrame = 1;
                if (isHost)
                {
                    SetupHostSend();
                }
            }
            else if (Game1.map.specialModeMgr.GetBlackTrans())
            {
                DoBlackTrans(nextMap);
            }
            else if (Game1.loadGroupCatalog.GetGroupChange(nextMap))
            {
                this.trans = TRANS_BLACK_OUT;
                this.nextMap = nextMap;
                // Starting at 2 leaves one unit of fade before the load that the group change
                // brings.
                this.transFrame = 2;
                if (isHost)
                {
                    SetupHostSend();
                }
            }
            else
            {
                this.trans = TRANS_WALK_RIGHT_OUT;
                this.nextMap = nextMap;
                this.transFrame = 0;
                if (isHost)
                {
                    SetupHostSend();
                }
            }
        }

        public void DoBlackTrans(string nextMap)
        {
            DoBlackTrans(nextMap, false, 0);
        }

        /// <summary>
        /// Starts a black fade-out; noMove selects TRANS_BLACK_OUT_NOMOVE, which OpenMap uses to
        /// place characters next to the segment that links back to the old map. Clients never start
        /// it themselves.
        /// </summary>
        public void DoBlackTrans(string nextMap, bool noMove, float newTransFrame)
        {
            bool isHost = NetSession.IsHost();
            if (!NetSession.IsClient())
            {
                this.trans = noMove ? TRANS_BLACK_OUT_NOMOVE : TRANS_BLACK_OUT;
                this.nextMap = nextMap;
                this.transFrame = newTransFrame;
                if (isHost)
                {
                    SetupHostSend();
                }
            }
        }

        /// <summary>
        /// Starts a black fade back to the world map, but only when idle, so it never interrupts a
        /// running transition. Unlike the other starters it takes no host snapshot.
        /// </summary>
        public void DoExitTrans()
        {
            if (this.trans == TRANS_NONE)
            {
                this.trans = TRANS_BLACK_OUT_NOMOVE;
                this.nextMap = EXIT_TO_WORLD_MAP;
                this.transFrame = 0;
            }
        }

        /// <summary>
        /// Loads a map entered from the world map and goes straight to its fade-in. Any map other
        /// than "street" is entered through the left-to-middle path, where leftExitMap names the
        /// map.
        /// </summary>
        public void WorldTransIn()
        {
            bool left = nextMap != "street";
            Game1.map.ClearClear();
            hopIn = false;
            // trans is set before OpenMapFromWorld because OpenMap picks its branch from trans:
            // BLACK_OUT reads nextMap normally, LEFT_BLACKOUT_TO_MID reads leftExitMap with "mid"
            // placement.
            this.trans = TRANS_BLACK_OUT;
            if (left)
            {
                this.trans = TRANS_LEFT_BLACKOUT_TO_MID;
                this.leftExitMap = nextMap;
            }
            this.transFrame = 0;
            Game1.map.SetWorldTransIn();
            OpenMapFromWorld();
            // After the load the matching fade-in replaces the out state, with transFrame still 0.
            if(left)
            {
                this.trans = TRANS_BLACK_MID_IN;
            }
            else
            {
                this.trans = TRANS_BLACK_IN;
            }
            // OpenMap skips the host open-map snapshot when fromWorld is set; this also drops any
            // flag left pending from before.
            needsSendHostOpenMap = false;
        }

        /// <summary>
        /// Copies the live state into the send fields so later changes don't alter what HostSend
        /// writes.
        /// </summary>
        void SetupHostSend()
        {
            needsSendHostData = true;
            sendTrans = trans;
            sendNextMap = nextMap;
            sendTransFrame = transFrame;
        }

        /// <summary>
        /// Writes the value of TRANS_WHITE_IN as a leading byte, then state, map name and frame.
        /// ClientReceive starts at the state byte, so that leading byte is read before
        /// ClientReceive is called.
        /// </summary>
        public void HostSend(PacketWriter writer)
        {   
            writer.Write((Byte)TRANS_WHITE_IN);
            NetPacker.WriteByte(writer, sendTrans);
            writer.Write(sendNextMap);
            NetPacker.WriteTinyFloat(writer, sendTransFrame);
        }

        /// <summary>
        /// Reads the fields in HostSend's order and overwrites the local state directly, without
        /// calling OpenMap; the map load arrives separately through ClientReceiveOpenMap.
        /// </summary>
        public void ClientReceive(PacketReader reader)
        {
            trans = NetPacker.ReadByte(reader);
            nextMap = reader.ReadString();
            transFrame = NetPacker.ReadTinyFloat(reader);
        }

        /// <summary>
        /// Writes the value of TRANS_WHITE_MID_IN as a leading byte, then the open-map snapshot.
        /// Null names become "" because PacketWriter cannot write a null string. The smashable
        /// setup of the just-loaded map follows.
        /// </summary>
        public void HostSendOpenMap(PacketWriter writer)
        {
            writer.Write((Byte)TRANS_WHITE_MID_IN);
            if (sendOpenNextMapName == null)
            {
                sendOpenNextMapName = "";
            }
            writer.Write(sendOpenNextMapName);
            if (sendOpenLeftExitMapName == null)
            {
                sendOpenLeftExitMapName = "";
            }
            writer.Write(sendOpenLeftExitMapName);
            writer.Write(sendOpenMapLeft);
            NetPacker.WriteByte(writer, sendOpenMapTrans);

            Game1.sMan.WriteSmashableMapInit(writer);
            // A final byte 255 follows the smashable data; ClientReceiveOpenMap stops after
            // ReadSmashableMapInit, so this byte is not read there.
            NetPacker.WriteByte(writer, 255);
        }

        /// <summary>
        /// Applies a host OpenMap on the client. With ignore set it still reads every field in the
        /// same order, smashable data included, so the reader stays aligned for what comes after.
        /// </summary>
        public void ClientReceiveOpenMap(PacketReader reader, bool ignore)
        {
            if (ignore)
            {
                // Ignore backwards trans (only send one)
                reader.ReadString();
                reader.ReadString();
                reader.ReadBoolean();
                NetPacker.ReadByte(reader);    
                Game1.sMan.ReadSmashableMapInit(reader);
            }
            else
            {
                nextMap = reader.ReadString();
                leftExitMap = reader.ReadString();
                // The host's out state is restored before OpenMap so the client takes the same
                // branch; netInduced=true gets past the client guard in OpenMap.
                bool left = reader.ReadBoolean();
                trans = NetPacker.ReadByte(reader);
                OpenMap(left, true, false);
                // Maps the out state to its fade-in, as the host does. Sideways states were
                // already replaced by OpenMap with ACTIVE_LEFT/RIGHT, so no case matches them
                // here.
                switch (trans)
                {
                    case TRANS_BLACK_OUT:
                    case TRANS_BLACK_OUT_NOMOVE:
                        trans = TRANS_BLACK_IN;
                        break;
                    case TRANS_WHITE_OUT:
                        trans = TRANS_WHITE_IN;
                        break;
                    case TRANS_LEFT_BLACKOUT_TO_MID:
                        trans = TRANS_BLACK_MID_IN;
                        break;
                }
                transFrame = 0;
                // Read last to match the write order in HostSendOpenMap.
                Game1.sMan.ReadSmashableMapInit(reader);
            }
        }

        /// <summary>
        /// Per-frame step: on the host or offline it polls the edge triggers while idle, then
        /// advances transFrame and acts on the current state's thresholds.
        /// </summary>
        public void Update()
        {
            grindDraw.Update();
            bool isHost = NetSession.IsHost();
            bool isClient = NetSession.IsClient();

            // Triggers are only checked when idle, with no post screen and with the special mode
            // allowing it; clients never start transitions here.
            if (this.trans == TRANS_NONE && !Game1.map.postScreen.active && Game1.map.specialModeMgr.GetCanTransition() &&
                !isClient)
            {
                if ((canTransLeft || blackTransLeft) && !Game1.map.mapScript.BucketActiveNoTrans())
                {
                    // Checks the first four characters (indices 0–3). Any one pressing left past
                    // the trigger starts the exit, and a later index overwrites the state set by
                    // an earlier one in the same frame.
                    for (int c = 0; c < 4; c++)
                    {
                        if (Game1.character[c].exists)
                        {
                            // cancelExit is cleared for every existing character whether or not it
                            // triggers, so a new walk-out starts uncancelled.
                            Game1.character[c].charUpdate.cancelExit = false;
                            if (Game1.character[c].charKeys.keyLeft && Game1.character[c].loc.X < GetWalkTriggerLeftX())
                            {
                                if (canTransLeft)
                                {
                                    this.trans = TRANS_WALK_LEFT_OUT;
                                }
                                // If both flags are set, the blackout-to-middle state wins because
                                // it is assigned last.
                                if (blackTransLeft)
                                {
                                    this.trans = TRANS_LEFT_BLACKOUT_TO_MID;
                                }
                                nextMap = leftExitMap;

                                // A plain walk starts at 0. A load-group change or special mode 73
                                // instead forces a black fade from frame 2 (LEFT_BLACKOUT unless
                                // already to-middle).
                                if (!Game1.loadGroupCatalog.GetGroupChange(nextMap) && Game1.map.specialModeMgr.mode != 73)
                                    transFrame = 0;
                                else
                                {
                                    if (trans != TRANS_LEFT_BLACKOUT_TO_MID)
                                        this.trans = TRANS_LEFT_BLACKOUT;
                                    transFrame = 2;
                                }

                                // The to-middle fade always starts at 1.5, overriding either
                                // branch above, so it runs 1.5 units before the load at 3.
                                if (trans == TRANS_LEFT_BLACKOUT_TO_MID)
                                {
                                    transFrame = 1.5f;
                                }
                                if (isHost)
                                {
                                    SetupHostSend();
                                }
                            }
                        }
                    }
                }
                // Same scan for the right edge; the map name is not set here but taken from
                // rightExitMap when the walk-out completes.
                if (canTransRight && !Game1.map.mapScript.BucketActiveNoTrans())
                {
                    for (int c = 0; c < 4; c++)
                    {
                        if (Game1.character[c].exists)
                        {
                            Game1.character[c].charUpdate.cancelExit = false;
                            if (Game1.character[c].charKeys.keyRight && Game1.character[c].loc.X > GetWalkTriggerRightX())
                            {
                                this.trans = TRANS_WALK_RIGHT_OUT;
                                if (isHost)
                                {
                                    SetupHostSend();
                                }
                            }
                        }
                    }
                }
            }
            else if (isClient && this.trans == TRANS_NONE && (canTransLeft || blackTransLeft || canTransRight) 
                && !Game1.map.mapScript.BucketActiveNoTrans())
            {
                for (int c = 0; c < 4; c++)
                {
                    if (Game1.character[c].exists)
                    {
                        Game1.character[c].charUpdate.cancelExit = false;
                    }
                }
            }

            if (this.trans == TRANS_NONE)
            {

            }
            else
            {
                // Dropping pForeMap as soon as any state is active stops the old foreground copy
                // from being drawn during a new transition.
                pForeMap = null;
                // Holding the timer during background texture loads keeps fades from finishing
                // while data is still arriving.
                if (!BackgroundTextureLoad.active)
                    transFrame += Game1.frameTime;
                switch (this.trans)
                {
                    case TRANS_BLACK_OUT:
                    case TRANS_BLACK_OUT_NOMOVE:
                    case TRANS_LEFT_BLACKOUT_TO_MID:
                    case TRANS_WHITE_OUT:
                    case TRANS_LEFT_BLACKOUT:
                        // Out states act once transFrame passes 3: sentinel names go to menus, and
                        // others load the next map and switch to the matching in state at frame 0.
                        if (transFrame > 3)
                        {
                            if (nextMap == TRIAL_END_MAP)
                            {
                                // In trial mode trans is not changed, so this branch runs again on
                                // each later frame while the menu takes over.
                                if (GuideStuff.GetTrial())
                                {
                                    Game1.menu.curLev = 9;
                                    Game1.menu.transMode = 1;
                                    Game1.menu.transFrame = 0;
                                    GameStateManager.pause = true;
                                    ((Upsell)Game1.menu.level[9]).transOut = true;
                                }
                                else
                                {
                                    // Outside trial mode the sentinel map only leaves a fade-in
                                    // started at 2, which ends on the next Update.
                                    trans = TRANS_BLACK_IN;
                                    transFrame = 2;
                                    Game1.map.specialModeMgr.mode = -1;
                                }
                            }
                            else if (nextMap == EXIT_TO_WORLD_MAP)
                            {
                                GameStateManager.gameState = 0;
                                Game1.menu.curLev = 6;
                                Game1.menu.transMode = 1;
                                Game1.menu.transFrame = 0;
                                Game1.worldMap.Init();
                                Game1.player.DeathReset();
                                FileIniDataParser parser = new FileIniDataParser();
                                // The config file is read on every exit; bool.Parse throws unless
                                // the value is the text "true" or "false" in any letter case.
                                IniData cData = parser.ReadFile("Revamp_Configuration.ini");
                                if (bool.Parse(cData["Gameplay"]["PaxDemoMode"]))
                                {
                                    Game1.menu.curLev = 4;
                                }
                            }
                            else
                            {
                                // A load already in progress holds the frame at 3, so the load is
                                // retried once it finishes.
                                if (BackgroundTextureLoad.active)
                                {
                                    transFrame = 3;
                                }
                                else
                                {
                                    // Setting the group can itself start a background load
                                    // (checked just after); then the frame is held at 3 and
                                    // OpenMap waits.
                                    Game1.loadGroupCatalog.SetGroupFromMap(nextMap, trans == TRANS_WHITE_OUT);
                                    if (BackgroundTextureLoad.active)
                                    {
                                        transFrame = 3;
                                    }
                                    else if (NetSession.IsClient())
                                    {
                                        transFrame = 3;
                                    }
                                    else
                                    {
                                        // PrevMap and NextMap differ only in the left flag;
                                        // OpenMap chooses its branch from trans, so trans must
                                        // still hold the out state during the call.
                                        if (trans == TRANS_LEFT_BLACKOUT_TO_MID)
                                        {
                                            PrevMap();
                                            trans = TRANS_BLACK_MID_IN;
                                        }
                                        else if (trans == TRANS_LEFT_BLACKOUT)
                                        {
                                            PrevMap();
                                            trans = TRANS_LEFT_BLACKIN;
                                        }
                                        else if (trans == TRANS_WHITE_OUT)
                                        {
                                            NextMap();
                                            trans = TRANS_WHITE_IN;
                                        }
                                        else
                                        {
                                            NextMap();
                                            if (trans == TRANS_BLACK_OUT_NOMOVE)
                                            {
                                                trans = TRANS_BLACK_MID_IN;
                                            }
                                            else
                                            {
                                                trans = TRANS_BLACK_IN;
                                            }
                                        }
                                        transFrame = 0;
                                    }
                                }
                            }
                        }
                        break;
                    case TRANS_BLACK_IN:
                    case TRANS_BLACK_MID_IN:
                    case TRANS_LEFT_BLACKIN:
                    case TRANS_WHITE_IN:
                    case TRANS_WHITE_MID_IN:
                        // In states last two units, then return to idle, where triggers are polled
                        // again.
                        if (transFrame > 2)
                        {
                            this.trans = TRANS_NONE;
                        }
                        break;
                    case TRANS_WALK_RIGHT_OUT:
                        // Walk-right finishes only when every existing character among the first
                        // four is at or past the map's right edge or has hp below 0 (clear).
                        float mapRightWorldX = Game1.Map().xSize * 1280;
                        bool clear = true;
                        bool found = false;
                        bool oneFoundPastRight = false;
                        for (int c = 0; c < 4; c++)
                        {
                            if (Game1.character[c].exists)
                            {
                                found = true;
                                if (Game1.character[c].loc.X < mapRightWorldX && Game1.character[c].hp >= 0)
                                {
                                    clear = false;
                                }
                                if (Game1.character[c].loc.X > GetWalkTriggerRightX())
                                {
                                    oneFoundPastRight = true;
                                }
                            }
                        }
                        // If no character is still past the trigger (all walked back), the
                        // walk-out is dropped and the exit stays enabled.
                        if (!oneFoundPastRight)
                        {
                            this.trans = TRANS_NONE;
                            this.canTransRight = true;
                            Game1.map.waitingForRightX = false;
                            break;
                        }
                        // While someone alive is still inside the map, the frame is held at 2 so
                        // the load waits for them.
                        if (!clear && found)
                        {
                            Game1.map.waitingForRightX = true;
                            if (transFrame > 2)
                                transFrame = 2;
                        }
                        // Once all are out the wait is skipped by jumping to 3, so the load
                        // happens on the next Update.
                        if (clear && found && transFrame < 3)
                            transFrame = 3;
                        if (transFrame > 3)
                        {
                            this.nextMap = rightExitMap;
                            Game1.loadGroupCatalog.SetGroupFromMap(nextMap);
                            // If the group change started a background load, the state becomes a
                            // black fade-out held at 3; the black-out branch then loads nextMap
                            // when loading ends.
                            if(BackgroundTextureLoad.active)
                            {
                                transFrame = 3;
                                this.trans = TRANS_BLACK_OUT;
                            }
                            else
                            {
                                // The map being left is marked clear on the world map before
                                // NextMap slides in the new one.
                                Game1.worldMap.SetClear(Game1.map.GetMapName());
                                NextMap();
                            }
                            
                        }
                        break;
                    // Mirror of the walk-right case: characters count as out once at X ≤ 0 or with
                    // hp below 0.
                    case TRANS_WALK_LEFT_OUT:
                        bool clearL = true;
                        bool foundL = false;
                        bool foundPastLeft = false;
                        for (int c = 0; c < 4; c++)
                        {
                            if (Game1.character[c].exists)
                            {
                                foundL = true;
                                if (Game1.character[c].loc.X > 0 && Game1.character[c].hp >= 0)
                                {
                                    clearL = false;
                                }
                                if (Game1.character[c].loc.X < GetWalkTriggerLeftX())
                                {
                                    foundPastLeft = true;
                                }
                            }
                        }
                        // Everyone walked back past the left trigger, so the exit is dropped;
                        // unlike the right case, canTransLeft is not set here.
                        if (!foundPastLeft)
                        {
                            this.trans = TRANS_NONE;
                            Game1.map.waitingForLeftX = false;
                            break;
                        }
                        if (!clearL && foundL)
                        {
                            Game1.map.waitingForLeftX = true;
                            Game1.map.waitingForRightX = false;
                            if (transFrame > 2)
                                transFrame = 2;
                        }
                        if (clearL && foundL && transFrame < 3)
                            transFrame = 3;
                        if (transFrame > 3)
                            PrevMap();
                        break;
                    // Sliding states last two units; then the prune that matches the direction
                    // runs, and trans goes idle.
                    case TRANS_ACTIVE_RIGHT:
                    case TRANS_ACTIVE_LEFT:
                        if (transFrame > 2)
                        {
                            if (trans == TRANS_ACTIVE_RIGHT)
                            {
                                FinishTrans();
                            }
                            else
                            {
                                FinishLeftTrans();
                            }
                            this.trans = TRANS_NONE;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Ends a rightward slide: the new map spans X from 0 up and the old map was shifted left
        /// of it, so anything left at negative X belongs to the old map and is removed.
        /// </summary>
        void FinishTrans()
        {
            pForeMap = new Map();
            // Foreground segments of the other (old) slot with X above -1000 are copied into
            // pForeMap, keeping the old foreground that still overlaps the left edge drawable.
            for (int s = 0; s < Game1.map.map[1 - Game1.map.curMap].layer[(int)MapEdit.Depth.Name.Foreground].seg.Length; s++)
            {
                Seg seg = Game1.map.map[1 - Game1.map.curMap].layer[(int)MapEdit.Depth.Name.Foreground].seg[s];
                if(seg != null && seg.loc.X > -1000)
                {
                    pForeMap.layer[(int)MapEdit.Depth.Name.Foreground].seg[s] = new Seg();
                    pForeMap.layer[(int)MapEdit.Depth.Name.Foreground].seg[s].CopyFrom(seg);
                }
            } 
            pForeMap.RefreshDepths(Game1.textures);

            for (int a = 0; a < Game1.actorMgr.actor.Length; a++)
            {
                if (Game1.actorMgr.actor[a].exists && Game1.actorMgr.actor[a].loc.X < 0)
                {
                    Game1.actorMgr.actor[a].exists = false;
                }
            }
            for (int sm = 0; sm < Game1.sMan.smashable.Length; sm++)
            {
                // Carried smashables (carried ≥ 0) and carried body parts are kept, as they move
                // with their holder.
                if (Game1.sMan.smashable[sm].exists && Game1.sMan.smashable[sm].carried < 0 &&
                    Game1.sMan.smashable[sm].loc.X < 0)
                {
                    Game1.sMan.smashable[sm].exists = false;
                }
            }
            for (int l = 0; l < Game1.lootMgr.loot.Length; l++)
            {
                if (Game1.lootMgr.loot[l].exists && Game1.lootMgr.loot[l].loc.X < 0)
                {
                    Game1.lootMgr.loot[l].exists = false;
                }
            }
            for (int j = 0; j < Game1.pMan.particle.Length; j++)
            {
                if (Game1.pMan.particle[j].exists && Game1.pMan.particle[j].loc.X < 0)
                {
                    Game1.pMan.particle[j].exists = false;
                }
            }
            // Characters from index 4 on are removed if left behind, and also whenever
            // defeatedEscapingMode is non-zero; indices 0–3 are never removed here.
            for (int c = 4; c < Game1.character.Length; c++)
            {
                if (Game1.character[c].exists)
                {
                    if (Game1.character[c].loc.X < 0)
                    {
                        Game1.character[c].exists = false;
                    }
                    if (Game1.character[c].defeatedEscapingMode != 0)
                    {
                        Game1.character[c].exists = false;
                    }
                }
            }
            for (int b = 0; b < Game1.pMan.bodyPartMgr.bodyPart.Length; b++)
            {
                if (Game1.pMan.bodyPartMgr.bodyPart[b].exists && Game1.pMan.bodyPartMgr.bodyPart[b].loc.X < 0 &&
                    !Game1.pMan.bodyPartMgr.bodyPart[b].carried)
                {
                    Game1.pMan.bodyPartMgr.bodyPart[b].exists = false;
                }
            }
        }

        /// <summary>
        /// Ends a leftward slide: the old map was shifted right of the new one, so anything past
        /// the new map's right edge (xSize * 1280) is removed.
        /// </summary>
        void FinishLeftTrans()
        {
            float mapRightWorldX = Game1.Map().xSize * 1280;
            pForeMap = new Map();
            for (int s = 0; s < Game1.map.map[1 - Game1.map.curMap].layer[(int)MapEdit.Depth.Name.Foreground].seg.Length; s++)
            {
                Seg seg = Game1.map.map[1 - Game1.map.curMap].layer[(int)MapEdit.Depth.Name.Foreground].seg[s];
                // Keeps old-slot foreground segments with X below 1000 minus the new map's width.
                if (seg != null && seg.loc.X < -Game1.Map().xSize * 1280 + 1000)
                {
                    pForeMap.layer[(int)MapEdit.Depth.Name.Foreground].seg[s] = new Seg();
                    pForeMap.layer[(int)MapEdit.Depth.Name.Foreground].seg[s].CopyFrom(seg);
                }
            }
            pForeMap.RefreshDepths(Game1.textures);

            for (int a = 0; a < Game1.actorMgr.actor.Length; a++)
            {
                if (Game1.actorMgr.actor[a].exists && Game1.actorMgr.actor[a].loc.X > mapRightWorldX)
                {
                    Game1.actorMgr.actor[a].exists = false;
                }
            }
            for (int sm = 0; sm < Game1.sMan.smashable.Length; sm++)
            {
                if (Game1.sMan.smashable[sm].exists && Game1.sMan.smashable[sm].carried < 0 &&
                    Game1.sMan.smashable[sm].loc.X > mapRightWorldX)
                {
                    Game1.sMan.smashable[sm].exists = false;
                }
            }
            for (int l = 0; l < Game1.lootMgr.loot.Length; l++)
            {
                if (Game1.lootMgr.loot[l].exists && Game1.lootMgr.loot[l].loc.X > mapRightWorldX)
                {
                    Game1.lootMgr.loot[l].exists = false;
                }
            }
            for (int j = 0; j < Game1.pMan.particle.Length; j++)
            {
                if (Game1.pMan.particle[j].exists && Game1.pMan.particle[j].loc.X > mapRightWorldX)
                {
                    Game1.pMan.particle[j].exists = false;
                }
            }
            for (int c = 4; c < Game1.character.Length; c++)
            {
                if (Game1.character[c].exists)
                {
                    if (Game1.character[c].loc.X > mapRightWorldX)
                    {
                        Game1.character[c].exists = false;
                    }
                    if (Game1.character[c].defeatedEscapingMode != 0)
                    {
                        Game1.character[c].exists = false;
                    }
                }
            }
            for (int b = 0; b < Game1.pMan.bodyPartMgr.bodyPart.Length; b++)
            {
                if (Game1.pMan.bodyPartMgr.bodyPart[b].exists && Game1.pMan.bodyPartMgr.bodyPart[b].loc.X > mapRightWorldX &&
                    !Game1.pMan.bodyPartMgr.bodyPart[b].carried)
                {
                    Game1.pMan.bodyPartMgr.bodyPart[b].exists = false;
                }
            }
        }

        /// <summary>
        /// True only while sliding, when both map slots should be drawn.
        /// </summary>
        public bool GetDrawOther()
        {
            return this.trans == TRANS_ACTIVE_RIGHT || this.trans == TRANS_ACTIVE_LEFT;
        }

        /// <summary>
        /// Alpha for the outgoing map: 1 until frame 1.4, then falls linearly to 0 at frame 2, e.g.
        /// frame 1.7 gives (2 − 1.7)/0.6 = 0.5.
        /// </summary>
        public float GetDrawOtherAlpha()
        {
            if ((this.trans == TRANS_ACTIVE_RIGHT || this.trans == TRANS_ACTIVE_LEFT) && this.transFrame > 1.4f)
            {
                return (2 - this.transFrame) / 0.6f;
            }
            return 1;
        }

        /// <summary>
        /// Alpha for the incoming map: rises from 0 at frame 0 to 1 at frame 0.6, e.g. frame 0.3
        /// gives 0.5.
        /// </summary>
        public float GetDrawAlpha()
        {
            if ((this.trans == TRANS_ACTIVE_RIGHT || this.trans == TRANS_ACTIVE_LEFT) && this.transFrame < 0.6f)
            {
                return (this.transFrame) / 0.6f;
            }
            return 1;
        }
        
        void PrevMap()
        {
            OpenMap(true, false, false);
        }

        void NextMap()
        {
            OpenMap(false, false, false);
        }

        public void OpenMapFromWorld()
        {
            OpenMap(false, false, true);
        }

        /// <summary>
        /// Loads the next map in one of four ways chosen by trans: a full load for black/white
        /// fades, a "mid" load for left-to-middle, or a side-by-side slide in either direction.
        /// netInduced and fromWorld let clients load when told to by the host or the world map.
        /// </summary>
        void OpenMap(bool left, bool netInduced, bool fromWorld)
        {

            bool isHost = NetSession.IsHost();
            bool isClient = NetSession.IsClient();

            // A client only loads when the host or the world map directs it.
            if (isClient && !netInduced && !fromWorld) //Only host can init maps. Except if directed by another open
            {
                return;
            }
            // The host snapshots direction and state before trans is rewritten below, so clients
            // can pick the same branch.
            if(isHost && !fromWorld)
            {
                SetupHostSendOpenMap(left);
            }
            // Weapons of the first four characters (primary at 0–3, second at 4–7) are saved
            // because clearing and map init reset them; ResetWeapons restores them.
            int[] weaps = new int[8] { 
                Game1.character[0].weapon, 
                Game1.character[1].weapon, 
                Game1.character[2].weapon, 
                Game1.character[3].weapon,
                Game1.character[0].weapon2, 
                Game1.character[1].weapon2, 
                Game1.character[2].weapon2, 
                Game1.character[3].weapon2 
            };
            Game1.ClearTeamups();
            if (this.trans == TRANS_BLACK_OUT || this.trans == TRANS_BLACK_OUT_NOMOVE ||
                this.trans == TRANS_WHITE_OUT)
            {
                // These two names start special mode 26 or 30 instead of reading a map file.
                if (this.nextMap == "trackhum")
                {
                    Game1.map.specialModeMgr.Init(26);
                }
                else if (this.nextMap == "trackguest")
                {
                    Game1.map.specialModeMgr.Init(30);
                }
                else
                {
                    string oldMap = null;
                    // The old map's name is needed later to find the segment linking back to it,
                    // and Game1.Clear may reset it.
                    if (trans == TRANS_BLACK_OUT_NOMOVE)
                    {
                        oldMap = Game1.map.GetMapName();
                    }
                    Game1.Clear(true);
                    Game1.map.Read(("map/data/" + this.nextMap + ".zax"));
                    Game1.player.LeftMapInit();
                    ResetWeapons(weaps);
                    if (oldMap != null)
                    {
                        // Averages the indices of alt segments naming the old map and spawns over
                        // that point. Example: matches at 2 and 4 give dspot 6, numFound 2, so X =
                        // 3 × 1280 + 640 = 4480 plus c × 100.
                        int numFound = 0;
                        int dspot = 0;
                        for (int ms = 0; ms < Game1.map.altMapSeg.Length; ms++)
                        {
                            if (Game1.map.altMapSeg[ms] != null && Game1.map.altMapSeg[ms] == oldMap)
                            {
                                numFound++;
                                dspot += ms;
                            }
                        }
                        if (numFound > 0)
                        {
                            for (int c = 0; c < 4; c++)
                            {
                                if (numFound > 0)
                                {
                                    Game1.character[c].loc.X = (float)dspot / (float)numFound * 1280 + 640 + c * 100;
                                    // Scroll follows each placed character, so it ends on
                                    // character 3's X.
                                    ScrollManager.scroll.X = Game1.character[c].loc.X;
                                    if (nextMap == "oceanin")
                                    {
                                        Game1.character[c].loc.X = 3700 + c * 140;
                                        Game1.character[c].loc.Y = 800 + c * 70;
                                    }
                                }
                            }
                        }
                    }
                    if (hopIn)
                    {
                        hopIn = false;
                        for (int c = 0; c < 4; c++)
                        {
                            if (Game1.character[c].exists)
                            {
                                // Hop-in places characters around the map centre (xSize × 640 −
                                // 300, 200 apart) high up at Z 1600 with upward trajectory and the
                                // "fly" animation; "woodruins" uses X 500 instead.
                                Game1.character[c].loc.X = (Game1.Map().xSize * 640 - 300) + c * 200;
                                if (nextMap == "woodruins")
                                {
                                    Game1.character[c].loc.X = 500 + c * 200;
                                }
                                Game1.character[c].loc.Z = 1600;
                                Game1.character[c].traj = new Vector3(0, 0, 1500);
                                Game1.character[c].cAnim.SetAnimation("fly");
                                Game1.character[c].state = 1;
                            }
                        }
                    }
                    ScrollManager.Reset();
                }
            }
            else if (this.trans == TRANS_LEFT_BLACKOUT_TO_MID)
            {
                string oldMap = Game1.map.GetMapName();
                Game1.Clear(true);
                // Left-to-middle reads leftExitMap with "mid" placement; the scroll starts at the
                // map centre only if the map script flags "mid".
                Game1.map.Read(("map/data/" + this.leftExitMap + ".zax"), "mid");
                Game1.player.LeftMapInit();
                ResetWeapons(weaps);
                ScrollManager.Reset();
                if (Game1.map.mapScript.flags.Contains("mid"))
                {
                    ScrollManager.scroll.X = Game1.Map().xSize * 640;
                }
                int numFound = 0;
                int dspot = 0;
                for (int ms = 0; ms < Game1.map.altMapSeg.Length; ms++)
                {
                    if (Game1.map.altMapSeg[ms] != null && Game1.map.altMapSeg[ms] == oldMap)
                    {
                        numFound++;
                        dspot += ms;
                    }
                }
                // Defaults to the map centre (xSize × 640 + c × 100), replaced by the averaged
                // linking-segment spot when one exists, as in the NOMOVE case.
                for (int c = 0; c < 4; c++)
                {
                    Game1.character[c].loc.X = Game1.Map().xSize * 640 + c * 100;
                    if (numFound > 0)
                    {
                        Game1.character[c].loc.X = (float)dspot / (float)numFound * 1280 + 640 + c * 100;
                    }
                    // A character placed inside collision above Y 1100 drops 100, then 200 more if
                    // the spot or 50 either side still collides.
                    if (Game1.Map().TestCol(Game1.character[c].loc) && Game1.character[c].loc.Y < 1100)
                    {
                        Game1.character[c].loc.Y += 100;
                        if (Game1.Map().TestCol(Game1.character[c].loc) || Game1.Map().TestCol(Game1.character[c].loc + new Vector3(-50, 0, 0)) 
                            || Game1.Map().TestCol(Game1.character[c].loc + new Vector3(50, 0, 0)))
                        {
                            Game1.character[c].loc.Y += 200;
                        }
                    }
                }

                // Coming from the world map, characters gather at each actor with anim 23, spread
                // by (c − 1.5) × 80 (−120, −40, 40, 120) and staggered down by 40; with several
                // such actors the last one wins.
                if (oldMap == "*worldmap*")
                {
                    for (int ms = 0; ms < Game1.actorMgr.actor.Length; ms++)
                    {
                        if (!Game1.actorMgr.actor[ms].exists || Game1.actorMgr.actor[ms].anim != 23)
                        {
                            continue;
                        }
                        for (int c = 0; c < 4; c++)
                        {
                            if (Game1.character[c].exists)
                            {
                                Game1.character[c].loc.X = Game1.actorMgr.actor[ms].loc.X;
                                Game1.character[c].loc.Y = Game1.actorMgr.actor[ms].loc.Y + 100;
                                Game1.character[c].loc.X += (c - 1.5f) * 80;
                                Game1.character[c].loc.Y += c * 40;
                            }
                        }
                    }
                }
            }
            else if (this.trans == TRANS_WALK_LEFT_OUT || this.trans == TRANS_LEFT_BLACKOUT)
            {
                // Left blackout clears first; a plain walk keeps entities so they slide along with
                // the maps.
                if (this.trans == TRANS_LEFT_BLACKOUT)
                {
                    Game1.Clear(true);
                }
                yChange = leftYChange;
                // Flips to the other slot and reads only the left map's size, so the width below
                // comes from Game1.Map() after ReadSize and before the full read.
                Game1.map.curMap = 1 - Game1.map.curMap;
                Game1.map.map[Game1.map.curMap].ReadSize(("map/data/" + this.leftExitMap + ".zax"));
                float mapRightWorldX = Game1.Map().xSize * 1280;
                this.trans = TRANS_ACTIVE_LEFT;
                transFrame = 0;

                // The other slot's weather shifts right by the new width to match the shift of the
                // old map.
                Game1.map.map[1 - Game1.map.curMap].weatherMgr.MoveWeather(new Vector2(mapRightWorldX, yChange));

                //I'd like to know how on earth (if possible) this works when the NEW map is a different size from the old map
                MoveEverything(new Vector2(-mapRightWorldX, -yChange));
                // The full read happens after entities have moved (MoveEverything subtracts its
                // vector, so they shift right by the width and down by yChange).
                Game1.map.Read(("map/data/" + this.leftExitMap + ".zax"), "left");
                Map m = Game1.map.map[1 - Game1.map.curMap];
                // Every layer segment of the other (old) slot shifts right by the width and down
                // by yChange, so the old map sits just right of the new one.
                for (int vl = 0; vl < (int)Depth.Name.LayerNum; vl++)
                {
                    Layer l = m.layer[vl];
                    for (int c = 0; c < l.seg.Length; c++)
                    {
                        Seg seg = l.seg[c];
                        if (seg != null)
                        {
                            seg.loc.X += mapRightWorldX;
                            seg.loc.Y += yChange;
                        }
                    }
                }

                // Scroll shifts with the old map so the view does not jump; the pan then eases to
                // 1000 left of the new map's right edge and 420 lower.
                ScrollManager.scroll.X += mapRightWorldX;
                ScrollManager.scroll.Y += yChange;
                this.startScroll = ScrollManager.scroll;
                this.endScroll = new Vector2(mapRightWorldX - 1000, ScrollManager.scroll.Y + 420);
                Game1.player.RightMapInit();
                ResetWeapons(weaps);
                //Move guys too
                
                int x = Game1.Map().xSize * 10 - 1;
                bool onPlat = Game1.Map().col[x, 9] == 2 && Game1.Map().col[x, 8] == 2 && Game1.Map().col[x, 7] == 2 && Game1.Map().col[x, 6] == 2;
                for (int c = 0; c < 4; c++)
                {
                    if (Game1.character[c].exists)
                    {
                        if(onPlat)
                        {
                            Game1.character[c].loc.Y -= 400;
                        }
                        // Characters line up 500 in from the right edge, 200 apart, moving a
                        // further 200 left if that spot collides and dropping 100 if it still
                        // collides above Y 1100.
                        Game1.character[c].loc.X = mapRightWorldX - 500 - c * 200;
                        if (Game1.Map().TestCol(Game1.character[c].loc))
                        {
                            Game1.character[c].loc.X -= 200;
                        }
                        if (Game1.Map().TestCol(Game1.character[c].loc) && Game1.character[c].loc.Y < 1100)
                        {
                            Game1.character[c].loc.Y += 100;
                        }
                    }
                } 
            }
            else
            {
                // Rightward slide: the width comes from the old map because curMap has not flipped
                // yet, and entities shift left by it (down by yChange) before the new map is read.
                yChange = rightYChange;
                float mapRightWorldX = Game1.Map().xSize * 1280;
                this.trans = TRANS_ACTIVE_RIGHT;
                transFrame = 0;
                Game1.Map().weatherMgr.MoveWeather(new Vector2(-mapRightWorldX, yChange));
                //I'd like to know how on earth (if possible) this works when the NEW map is a different size from the old map
                MoveEverything(new Vector2(mapRightWorldX, -yChange));
                Game1.map.curMap = 1 - Game1.map.curMap;
                Game1.map.Read(("map/data/" + this.nextMap + ".zax"));
                
                // After the flip the other slot holds the old map, shifted left by the old width
                // so it sits just left of the new map at X 0.
                Map m = Game1.map.map[1 - Game1.map.curMap];
                for (int vl = 0; vl < (int)Depth.Name.LayerNum; vl++)
                {
                    Layer l = m.layer[vl];
                    for (int c = 0; c < l.seg.Length; c++)
                    {
                        Seg seg = l.seg[c];
                        if (seg != null)
                        {
                            seg.loc.X -= mapRightWorldX;
                            seg.loc.Y += yChange;
                        }
                    }
                }

                ScrollManager.scroll.X -= mapRightWorldX;
                ScrollManager.scroll.Y += yChange;
                this.startScroll = ScrollManager.scroll;
                // The pan ends at X 1000 and 420 below the shifted start.
                this.endScroll = new Vector2(1000, ScrollManager.scroll.Y + 420);
                if (endScroll.Y < 50)
                    endScroll.Y = 50; //some have ceilings haha y wont scroll them past.
                // After init, each existing character among the first four moves a further 200
                // left so they begin behind the new map's start.
                Game1.player.LeftMapInit();
                for (int c = 0; c < 4; c++)
                {
                    if (Game1.character[c].exists)
                    {
                        Game1.character[c].loc.X -= 200;
                    }
                }
                ResetWeapons(weaps);
            }
            hopIn = false;
        }
        
        /// <summary>
        /// Captures the arguments for HostSendOpenMap; nextMap, leftExitMap and trans must still be
        /// unchanged when OpenMap calls it.
        /// </summary>
        void SetupHostSendOpenMap(bool left)
        {
            needsSendHostOpenMap = true;
            sendOpenNextMapName = nextMap;
            sendOpenLeftExitMapName = leftExitMap;
            sendOpenMapLeft = left;
            sendOpenMapTrans = trans;
        }

        /// <summary>
        /// Restores saved weapons to the first four characters; −1 means none saved. The second
        /// weapon is only restored if the character can currently dual-wield.
        /// </summary>
        void ResetWeapons(int[] weaps)
        {
            for (int c = 0; c < 4; c++)
            {
                if (Game1.character[c].exists)
                {
                    if (weaps[c] > -1)
                    {
                        Game1.character[c].SetWeapon(weaps[c], -1, -1, -1);
                    }
                    if (Game1.character[c].GetCanAkimbo() && weaps[4 + c] > -1)
                    {
                        Game1.character[c].SetWeaponTwo(weaps[4 + c], -1, -1, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Moves all live entities by −v2 (Z unchanged) so they keep their place relative to a map
        /// slot that is being re-based; floor blood uses the 2D vector.
        /// </summary>
        void MoveEverything(Vector2 v2)
        {
            Vector3 v3 = new Vector3(v2.X, v2.Y, 0);
            for (int ms = 0; ms < Game1.sMan.smashable.Length; ms++)
            {
                if (Game1.sMan.smashable[ms].exists)
                {
                    Game1.sMan.smashable[ms].loc -= v3;
                }
            }
            for (int ms = 0; ms < Game1.actorMgr.actor.Length; ms++)
            {
                if (Game1.actorMgr.actor[ms].exists)
                {
                    Game1.actorMgr.actor[ms].loc -= v3;
                }
            }
            for (int nm = 0; nm < Game1.pMan.bodyPartMgr.bodyPart.Length; nm++)
            {
                if (Game1.pMan.bodyPartMgr.bodyPart[nm].exists)
                {
                    Game1.pMan.bodyPartMgr.bodyPart[nm].loc -= v3;
                }
            }
            for (int foo = 0; foo < Game1.pMan.floorBlood.Length; foo++)
            {
                if (Game1.pMan.floorBlood[foo].exists)
                {
                    Game1.pMan.floorBlood[foo].loc -= v2;
                }
            }
            for (int c = 0; c < Game1.character.Length; c++)
            {
                if (Game1.character[c].exists)
                {
                    // On a rightward move (v2.X > 0), non-player characters at or past the old
                    // right edge are removed before the shift.
                    if (c >= 4 && v2.X > 0 && Game1.character[c].loc.X >= v2.X)
                    {
                        Game1.character[c].exists = false;
                    }
                    Game1.character[c].loc -= v3;
                    if (Game1.character[c].creature == 6 || Game1.character[c].creature == 7) //just kill off moneypile and punchsack for now
                    {
                        Game1.character[c].exists = false;
                    }
                }
            }
            for (int parts = 0; parts < Game1.pMan.particle.Length; parts++)
            {
                if (Game1.pMan.particle[parts].exists)
                {
                    // Particles outside [0, xSize × 1280] of the map current at call time are
                    // removed instead of moved.
                    if (Game1.pMan.particle[parts].loc.X < 0 || Game1.pMan.particle[parts].loc.X > Game1.Map().xSize * 1280)
                    {
                        Game1.pMan.particle[parts].exists = false;
                    }
                    else
                    {
                        Game1.pMan.particle[parts].loc -= v3;
                    }
                }
            }
            for (int loots = 0; loots < Game1.lootMgr.loot.Length; loots++)
            {
                if (Game1.lootMgr.loot[loots].exists)
                {
                    // Loot is shifted first and then range-checked against the current map's
                    // width, so this runs even for loot slots already marked as not existing.
                    Game1.lootMgr.loot[loots].loc -= v3;
                }
                if (Game1.lootMgr.loot[loots].loc.X < 0 || Game1.lootMgr.loot[loots].loc.X > Game1.Map().xSize * 1280)
                {
                    Game1.lootMgr.loot[loots].exists = false;
                }
            }
        }

        //Drawing stuffs
        internal float GetHUDAlpha()
        {

            // Out states keep the HUD at 1 until frame 2 and then fade it to 0 at 3 (e.g. 2.5
            // gives 0.5); in states bring it from 0 back to 1 over the first unit.
            switch(this.trans)
            {
                case TRANS_BLACK_OUT:
                case TRANS_BLACK_OUT_NOMOVE:
                case TRANS_LEFT_BLACKOUT_TO_MID:
                case TRANS_WHITE_OUT:
                case TRANS_LEFT_BLACKOUT:
                    if (transFrame > 2)
                    {
                        return 3-this.transFrame;
                    }
                    return 1;
                case TRANS_BLACK_IN:
                case TRANS_BLACK_MID_IN:
                case TRANS_LEFT_BLACKIN:
                case TRANS_WHITE_IN:
                case TRANS_WHITE_MID_IN:
                    if (transFrame < 1)
                    {
                        return transFrame;
                    }
                    return 1;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Decides whether a character is forced to move right. The first matching condition wins,
        /// so the order of checks matters; a moat mode or a no-move fade always blocks it.
        /// </summary>
        internal bool GetMoveRight(character.Character me)
        {
            if ((Game1.map.specialModeMgr.IsMoat()))
            {
                return false;
            }
            else if (this.trans == TRANS_BLACK_OUT_NOMOVE)
            {
                return false;
            }
            else if (this.trans == TRANS_WALK_RIGHT_OUT && (me.loc.X < GetWalkTriggerRightX() ||
                me.charUpdate.cancelExit))
            {
                return false;
            }
            else if (this.trans == TRANS_WALK_LEFT_OUT && me.charUpdate.cancelExit &&
                me.loc.X < GetWalkTriggerLeftX())
            {
                return true;
            }
            else if (this.trans == TRANS_ACTIVE_RIGHT || this.trans == TRANS_BLACK_IN ||
                this.trans == TRANS_WHITE_IN)
            {
                return (this.transFrame < 1);
            }
            else if (this.trans == TRANS_BLACK_MID_IN || this.trans == TRANS_WHITE_MID_IN || this.trans == TRANS_LEFT_BLACKOUT_TO_MID ||
                this.trans == TRANS_WALK_LEFT_OUT || this.trans == TRANS_ACTIVE_LEFT || this.trans == TRANS_BLACK_IN || 
                this.trans == TRANS_WHITE_IN ||
                this.trans == TRANS_LEFT_BLACKOUT || this.trans == TRANS_LEFT_BLACKIN)
            {
                return false;
            }
            else if (this.trans != TRANS_NONE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets to idle and disables the left exits; the right exit flag and the timer are left
        /// unchanged.
        /// </summary>
        internal void Clear()
        {
            this.trans = TRANS_NONE;
            this.canTransLeft = false;
            this.blackTransLeft = false;
        }


        /// <summary>
        /// Barriers are off during the first unit of a slide, so characters can cross the join
        /// between the maps, and throughout black and white fade-outs.
        /// </summary>
        internal bool GetNoBarriers()
        {
            if (((this.trans == TRANS_ACTIVE_RIGHT && this.transFrame < 1) || (this.trans == TRANS_ACTIVE_LEFT && this.transFrame < 1) ||
                this.trans == TRANS_BLACK_OUT) || this.trans == TRANS_WHITE_OUT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pans the camera during a slide: holds startScroll until 0.5, eases to endScroll between
        /// 0.5 and 1.5 with Trig.GetCosProg(transFrame − 0.5), then holds endScroll.
        /// </summary>
        internal void UpdateScroll()
        {
            if (this.trans == TRANS_ACTIVE_RIGHT || this.trans == TRANS_ACTIVE_LEFT)
            {
                if (this.transFrame > 0.5f && this.transFrame < 1.5f)
                {
                    float prog = Trig.GetCosProg(transFrame - 0.5f);
                    ScrollManager.scroll = prog * (endScroll - startScroll) + startScroll;
                }
                else if (this.transFrame <= 0.5f)
                {
                    ScrollManager.scroll = startScroll;
                }
                else if (this.transFrame >= 1.5f)
                {
                    ScrollManager.scroll = endScroll;
                }
            }
        }

        /// <summary>
        /// While sliding, brightness moves linearly from otherMap's to map's over frames 0–2, e.g.
        /// 0.4 and 0.8 at frame 1 give 0.6; otherwise, or with no other map, map.brite is used.
        /// </summary>
        internal float GetBrite(Map map, Map otherMap)
        {
            if (otherMap == null)
            {
                return map.brite;
            }
            switch (this.trans)
            {
                case TRANS_ACTIVE_RIGHT:
                case TRANS_ACTIVE_LEFT:
                    return otherMap.brite + (map.brite - otherMap.brite) * (transFrame / 2);
                default:
                    return map.brite;
            }
        }

        /// <summary>
        /// Same linear blend as GetBrite, applied to glowBrite.
        /// </summary>
        internal float GetGlowBrite(Map map, Map otherMap)
        {
            if (otherMap == null)
            {
                return map.glowBrite;
            }
            switch (this.trans)
            {
                case TRANS_ACTIVE_RIGHT:
                case TRANS_ACTIVE_LEFT:
                    return otherMap.glowBrite + (map.glowBrite - otherMap.glowBrite) * (transFrame / 2);
                default:
                    return map.glowBrite;
            }
        }

        /// <summary>
        /// Forced left movement: an uncancelled walk-left past its trigger, a cancelled walk-right
        /// walking back from past its trigger, any left blackout fade, and the first unit of the
        /// left fade-in.
        /// </summary>
        internal bool GetMoveLeft(character.Character me)
        {
            if (this.trans == TRANS_WALK_LEFT_OUT && me.loc.X < GetWalkTriggerLeftX() &&
                !me.charUpdate.cancelExit)
            {
                return true;
            }
            else if (this.trans == TRANS_WALK_RIGHT_OUT && me.charUpdate.cancelExit && 
                me.loc.X > GetWalkTriggerRightX())
            {
                return true;
            }
            else if (this.trans == TRANS_LEFT_BLACKOUT_TO_MID || this.trans == TRANS_LEFT_BLACKOUT ||
                (this.trans == TRANS_LEFT_BLACKIN && this.transFrame < 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the pan target halfway toward gScroll each call during a slide, then tests the map
        /// bounds at that target and pulls it back so no area past the map edges or ceiling shows.
        /// </summary>
        internal void UpdateGoalEndScroll(Vector2 gScroll)
        {
            if (this.trans == TRANS_ACTIVE_RIGHT || this.trans == TRANS_ACTIVE_LEFT)
            {
                this.endScroll = (endScroll + gScroll) / 2;
                Vector2 oldScroll = ScrollManager.scroll;
                // The live scroll is swapped out to measure the screen positions of the map
                // corners at endScroll and restored right after.
                ScrollManager.scroll = endScroll;
                float right = Game1.Map().xSize * 1280;
                float left = 0;
                Vector2 topleft = ScrollManager.GetScreenLoc(new Vector2(left, 
                    -Game1.map.specialModeMgr.GetCeilingHeight()), 0);
                Vector2 bottomright = ScrollManager.GetScreenLoc(new Vector2(right,
                    Game1.Map().ySize * 1280), 0);
                ScrollManager.scroll = oldScroll;
                // Screen gaps in pixels are divided by the depth factor in cannedDepth[0] to get
                // scroll units, e.g. a 100-pixel gap at left with factor 2 moves the target 50
                // right.
                if (topleft.X > 0)
                {
                    endScroll.X += topleft.X / ScrollManager.cannedDepth[0];
                }
                if (bottomright.X < ScrollManager.screenSize.X)
                {
                    endScroll.X -= (ScrollManager.screenSize.X - bottomright.X) / ScrollManager.cannedDepth[0];
                }
                if (bottomright.Y < ScrollManager.screenSize.Y)
                {
                    endScroll.Y -= (ScrollManager.screenSize.Y - bottomright.Y) / ScrollManager.cannedDepth[0];
                }
                if (topleft.Y > 0)
                {
                    endScroll.Y += topleft.Y / ScrollManager.cannedDepth[0];
                }
            }
        }

        /// <summary>
        /// Sets a white fade-out already past 3, so the next Update loads p at once; no host
        /// snapshot is taken.
        /// </summary>
        internal void InstantWhiteTrans(string p)
        {
            this.trans = TRANS_WHITE_OUT;
            this.transFrame = 3.1f;
            this.nextMap = p;
        }
        /// <summary>
        /// Same instant load with a black fade, which leads to TRANS_BLACK_IN.
        /// </summary>
        internal void InstantBlackTrans(string p)
        {
            this.trans = TRANS_BLACK_OUT;
            this.transFrame = 3.1f;
            this.nextMap = p;
        }

        

        /// <summary>
        /// The larger of the special mode's grindFrame and the transition's own value.
        /// </summary>
        internal float GetGrindhouseAlpha()
        {
            return Math.Max(Game1.map.specialModeMgr.grindFrame, GetTransGrindhouseAlpha());
        }

        /// <summary>
        /// Per-state ramp: a slide rises to 1 at frame 1 and falls back by 2; in states fall from 1
        /// to 0 over two units; black out rises 0–1 between frames 2 and 3; white out rises over
        /// all three units; to-middle rises from its start at 1.5.
        /// </summary>
        internal float GetTransGrindhouseAlpha()
        {
            switch (this.trans)
            {
                case TRANS_ACTIVE_RIGHT:
                case TRANS_ACTIVE_LEFT:
                    if (transFrame < 1)
                    {
                        return transFrame;
                    }
                    return 2 - transFrame;
                case TRANS_BLACK_IN:
                case TRANS_BLACK_MID_IN:
                case TRANS_LEFT_BLACKIN:
                case TRANS_WHITE_IN:
                case TRANS_WHITE_MID_IN:
                    return (2 - transFrame) / 2;
                case TRANS_BLACK_OUT:
                case TRANS_LEFT_BLACKOUT:
                    return transFrame - 2;
                case TRANS_WHITE_OUT:
                    return transFrame / 3;
                case TRANS_BLACK_OUT_NOMOVE:
                    return transFrame - 2;
                case TRANS_LEFT_BLACKOUT_TO_MID:
                    return (transFrame - 1.5f) / 1.5f;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Queues a world-map transition for the given character; the outside sender checks
        /// needsSendWorldMapTrans and calls SendWorldMapTrans.
        /// </summary>
        internal void SetNeedsSendWorldMapTrans(int charID)
        {
            needsSendWorldMapTrans = true;
            sendWorldMapTransOwner = charID;
        }

        /// <summary>
        /// Writes a leading byte 20 and then the owner ID; neither the flag nor the owner is reset
        /// here.
        /// </summary>
        internal void SendWorldMapTrans(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, 20);
            NetPacker.WriteByte(writer, sendWorldMapTransOwner);
        }
    }
}
