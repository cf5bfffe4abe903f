/*
 * Runs the XNA network session as a static state machine. Host, QuickFind, Join and JoinInvite
 * start an asynchronous create, find or join, store its handle in result, and set state. Update
 * must be called every frame. Its NetUpdate step polls that handle, finishes the operation, hooks
 * the session events and then pumps session.Update. The event handlers keep Game1.gamerPlayerMap
 * and netGame in step with who is in the session. A small queue of HUD messages shows one message
 * at a time, fading it in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

using CharlieWin.character;
using CharlieWin.menu;
using CharlieWin.player;
using CharlieWin.xdktools;

using CharlieXBLA.xdktools;
using Microsoft.Xna.Framework;
using MapEdit;

namespace CharlieWin.netplay
{
    public class NetSession
    {
        /// <summary>
        /// Keys into NetworkSessionProperties. Finds match only sessions whose property values
        /// equal the ones supplied.
        /// </summary>
        const Int32 PROP_VERSION = 0;
        const Int32 PROP_PRIVATE = 1;
        /// <summary>
        /// Written into the version property when hosting and required when searching, so builds
        /// with different values never find each other.
        /// </summary>
        const Int32 NET_VERSION = 17;

        const Int32 PRIVATE_PRIVATE = 0;
        const Int32 PRIVATE_PUBLIC = 1;

        /// <summary>
        /// Only STATE_HOST and STATE_CLIENT count as being in a session. The others are transient
        /// steps that NetUpdate advances.
        /// </summary>
        public const Int32 STATE_NONE = 0;
        public const Int32 STATE_HOST = 1;
        public const Int32 STATE_CLIENT = 2;
        public const Int32 STATE_CREATING = 3;
        public const Int32 STATE_JOINING = 4;
        public const Int32 STATE_FINDING = 5;
        public const Int32 STATE_QUICK_FINDING = 6;
        public const Int32 STATE_JOINING_INVITE = 7;
        public const Int32 STATE_PROBING_SESSIONS = 8;
        
        public const bool BEACH_TEST_MODE = false;
        public const bool SYSTEM_LINK_MODE = false;

        public static NetworkSession session;
        public static Int32 state;
        /// <summary>
        /// Handle for the one asynchronous create, find or join in flight. Each Begin call
        /// overwrites it, and NetUpdate picks the End call from state.
        /// </summary>
        static IAsyncResult result;
        static float createTimeOut;
        /// <summary>
        /// Seconds accumulated while probing sessions, so that quality-of-service figures have time
        /// to arrive.
        /// </summary>
        static float timeOut;

        public static NetGame netGame;
        public static AvailableNetworkSessionCollection availableSessions;

        static int cQuickFind;

        public static float sessionCountinFrame;
        public static long sessionStartTime;
        public static bool remotePause;
        public static bool partyMode;
        /// <summary>
        /// Player index saved by QuickFind so that NetUpdate can fall back to hosting for the same
        /// player when no session is found.
        /// </summary>
        static int joinOwner;

        static List<NetHUDMessage> netHUDMessages;

        public static bool IsActive()
        {
            return ((state == STATE_HOST) || (state == STATE_CLIENT));
        }
                
        public static void Pause(int pauser)
        {
        }

        public static bool IsHost()
        {
            return (state == STATE_HOST);
        }

        public static bool IsClient()
        {
            return (state == STATE_CLIENT);
        }

        /// <summary>
        /// Adds the signed-in gamer with the given PlayerIndex to the current session as an extra
        /// local player. Returns true if that gamer is already present or was added. If no matching
        /// gamer is signed in, it opens the sign-in guide for one online-only pane and returns
        /// false.
        /// </summary>
        public static bool LocalJoin(int joiner)
        {
            if (session == null)
            {
                return false;
            }

            List<SignedInGamer> List = new List<SignedInGamer>();
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                if ((int)sg.PlayerIndex == joiner)
                {
                    List.Add(sg);
                }
            }

            if (List.Count == 1)
            {
                if (session != null)
                {
                    if (session.AllGamers.Contains<Gamer>(List[0]))
                    {
                        return true;
                    }

                    if (session.AllGamers.Count < session.MaxGamers)
                    {
                        int origPrivSlots = session.PrivateGamerSlots;

                        // The host gives up one private slot for the new local player. The
                        // original count is restored below if AddLocalGamer throws.
                        if (session.IsHost && (session.PrivateGamerSlots > 0))
                        {
                            session.PrivateGamerSlots--;                            
                        }

                        try
                        {
                            foreach (LocalNetworkGamer ng in session.LocalGamers)
                            {
                                if (ng.SignedInGamer.Equals(List[0]))
                                {
                                    return true;
                                }
                            }
                            session.AddLocalGamer(List[0]);
                            return true;
                        }
                        catch (Exception)
                        {
                        }
                        session.PrivateGamerSlots = origPrivSlots;
                    }
                }
            }
            else if (!Guide.IsVisible)
            {
                try
                {
                    Guide.ShowSignIn(1, true);
                }
                catch
                {
                }                
            }

            return false;
        }

        /// <summary>
        /// Searches for public player-match sessions with the same version for the owner's gamer.
        /// NetUpdate then probes the results, or hosts a new session if there are none.
        /// </summary>
        public static void QuickFind(int owner)
        {
            joinOwner = owner;
            List<SignedInGamer> List = new List<SignedInGamer>();
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                if ((int)sg.PlayerIndex == owner)
                {
                    List.Add(sg);
                }
            }
            if (List.Count == 1)
            {
                timeOut = 0;
                // Ends any previous session first so the find starts from a clean state.
                Dispose();
                NetworkSessionProperties properties = new NetworkSessionProperties();

                properties[PROP_VERSION] = NET_VERSION;
                properties[PROP_PRIVATE] = PRIVATE_PUBLIC;

                result = NetworkSession.BeginFind(
                    NetworkSessionType.PlayerMatch,
                    List,
                    properties,
                    null,
                    null);

                state = STATE_QUICK_FINDING;
            }
            else
            {
                Game1.menu.messageMgr.AddMsg(CharlieText.cant_quick_match,
                                        new string[] { CharlieText.checkxboxlive1, CharlieText.checkxboxlive2 });
                Game1.menu.DoLevelTrans(12);
            }
        }

        public static void Host(int owner)
        {
            Host(true, owner);            
        }

        /// <summary>
        /// A public game reserves no private slots, and a private one reserves 3 of the 4. The
        /// owner must be the only signed-in gamer with that PlayerIndex, or the host-failure
        /// message is shown instead.
        /// </summary>
        public static void Host(bool publicGame, int owner)
        {
            // Cleared here, so the party-invite branch in NetUpdate only runs if partyMode is set
            // true after this call and before creation completes.
            partyMode = false;
            List<SignedInGamer> List = new List<SignedInGamer>();
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                if ( (int)sg.PlayerIndex == owner )
                {
                    List.Add(sg);
                }
            }
            if(List.Count == 1)
            {
                Dispose();
                NetworkSessionProperties properties = new NetworkSessionProperties();

                properties[PROP_VERSION] = NET_VERSION;
                properties[PROP_PRIVATE] = publicGame ? PRIVATE_PUBLIC : PRIVATE_PRIVATE;

                result = NetworkSession.BeginCreate(
                    NetworkSessionType.PlayerMatch,
                    List,
                    4,
                    publicGame ? 0 : 3,
                    properties,
                    null,
                    null);

                state = STATE_CREATING;
                createTimeOut = 0;
            }
            else
            {
                Game1.menu.messageMgr.AddMsg(CharlieText.cant_host,
                        new string[] { CharlieText.checkxboxlive1, CharlieText.checkxboxlive2 });
                Game1.menu.DoLevelTrans(12);
            }
        }

        /// <summary>
        /// Sets STATE_NONE before anything else so NetUpdate stops polling. Disposal happens under
        /// the session lock, which NetUpdate also takes, so it cannot overlap session.Update. The
        /// field is not nulled, and later updates skip it because IsDisposed is true.
        /// </summary>
        public static void Dispose()
        {
            state = STATE_NONE;
            if (session == null)
            {
                return;
            }

            lock (session)
            {
                if (session.IsDisposed)
                {
                    return;
                }

                try
                {
                    session.Dispose();

                    // Busy-waits until the session reports itself disposed.
                    while (!session.IsDisposed)
                    { }

                    state = STATE_NONE;
                }
                catch (Exception)
                {
                }
            }
        }

        public static void Update()
        {
            // Runs first so that state changes from completed async operations and session events
            // are already applied this frame.
            NetUpdate();

            if (netHUDMessages != null && netHUDMessages.Count > 0)
            {
                // Only the front message ages. Queued messages therefore play one after another
                // for their full three-unit life.
                netHUDMessages[0].frame -= Game1.frameTime;
                if (netHUDMessages[0].frame <= 0)
                {
                    netHUDMessages.RemoveAt(0);
                }
            }

            if (NetSession.IsHost() || NetSession.IsClient())
            {
                // Created lazily once a session exists, and reused afterwards.
                if (netGame == null)
                {
                    netGame = new NetGame();
                }

                netGame.Update();
            }
            else if (remotePause)
            {
                remotePause = false;
            }
        }

        public static bool IsNetMode()
        {
            return (state != STATE_NONE);
        }

        /// <summary>
        /// Advances whichever async operation the current state is waiting on, then pumps the
        /// session. Any exception escaping the per-state handlers is swallowed, so a failure only
        /// shows up through the messages and transitions set inside the cases.
        /// </summary>
        private static void NetUpdate()
        {
            try
            {
                switch (state)
                {
                    case STATE_CREATING:
                        {
                            if (result.IsCompleted)
                            {
                                try
                                {                                
                                    session = NetworkSession.EndCreate(result);

                                    // Handlers are attached right after EndCreate, before the next
                                    // session.Update, which is where the session raises its
                                    // events.
                                    session.GamerLeft += new EventHandler<GamerLeftEventArgs>(session_GamerLeft);
                                    session.GameStarted += new EventHandler<GameStartedEventArgs>(session_GameStarted);
                                    session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(session_GamerJoined);
                                    session.GamerLeft += new EventHandler<GamerLeftEventArgs>(session_GamerLeft);

                                    session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(session_SessionEnded);

                                    // Once the game starts, no one else can join the session.
                                    session.AllowJoinInProgress = false;

                                    state = STATE_HOST;

                                    PresenceMgr.SetMode(PresenceMgr.LOBBY_LIVE);

                                    if (partyMode)
                                    {
                                        partyMode = false;
                                        foreach (LocalNetworkGamer lg in session.LocalGamers)
                                        {
                                            lg.SendPartyInvites();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    Game1.menu.messageMgr.AddMsg(CharlieText.cant_host, new string[]{CharlieText.checkxboxlive1, CharlieText.checkxboxlive2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, false, false, 2);
                                    state = STATE_NONE;
                                    Game1.menu.ForceLevelTrans(4);

                                }                              
                            }
                            break;
                        }
                    case STATE_FINDING:
                        {
                            if (result.IsCompleted)
                            {
                                availableSessions = NetworkSession.EndFind(result);
                                state = STATE_NONE;
                            }
                            break;
                        }
                    case STATE_QUICK_FINDING:
                        {
                            if (result.IsCompleted)
                            {
                                try
                                {
                                    availableSessions = NetworkSession.EndFind(result);
                                    // With results, the next frames probe them for the best
                                    // connection. With none, the player hosts a session instead.
                                    if(availableSessions.Count > 0)
                                    {
                                        state = STATE_PROBING_SESSIONS;
                                        timeOut = 0;
                                    }
                                    else
                                    {
                                        Host(joinOwner);
                                    }
                                }
                                catch (Exception)
                                {
                                    Game1.menu.messageMgr.AddMsg(CharlieText.quick_match_failed, new string[] { CharlieText.checkxboxlive1, CharlieText.checkxboxlive2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, false, false, 1);
                                    Dispose();
                                    Game1.menu.ForceLevelTrans(4);
                                    return;
                                }
                                if (state == STATE_NONE)
                                {
                                    Host(joinOwner);
                                }
                            }
                            break;
                        }
                    // Waits until timeOut exceeds 1, then picks the available session with the
                    // lowest average round trip in milliseconds. Example: sessions at 80 ms,
                    // unavailable and 40 ms give bestIndex 2. If none reports available, the state
                    // stays and the scan repeats on the next frame.
                    case STATE_PROBING_SESSIONS:
                        {
                            int bestIndex = -1;
                            int bestScore = 0;

                            timeOut += Game1.realTime;
                            if (timeOut > 1)
                            {
                                for (int i = 0; i < availableSessions.Count; i++)
                                {
                                    if (availableSessions[i].QualityOfService.IsAvailable)
                                    {
                                        if (bestIndex == -1)
                                        {
                                            bestIndex = i;
                                            bestScore = availableSessions[i].QualityOfService.AverageRoundtripTime.Milliseconds;
                                        }
                                        else if (availableSessions[i].QualityOfService.AverageRoundtripTime.Milliseconds < bestScore)
                                        {
                                            bestIndex = i;
                                            bestScore = availableSessions[i].QualityOfService.AverageRoundtripTime.Milliseconds;
                                        }
                                    }
                                }
                            }

                            if (bestIndex > -1)
                            {
                                // Join switches the state to STATE_JOINING, so probing stops after
                                // this frame.
                                Join(availableSessions[bestIndex]);                                
                            }

                            break;
                        }
                    case STATE_JOINING:
                        {
                            if (result.IsCompleted)
                            {
                                try
                                {
                                    session = NetworkSession.EndJoin(result);
                                    session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(session_SessionEnded);
                                    session.GameStarted += new EventHandler<GameStartedEventArgs>(session_GameStarted);
                                    session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(session_GamerJoined);
                                    session.GamerLeft += new EventHandler<GamerLeftEventArgs>(session_GamerLeft);

                                    state = STATE_CLIENT;
                                    PresenceMgr.SetMode(PresenceMgr.LOBBY_LIVE);
                                }
                                catch (Exception)
                                {
                                    // The found sessions are released on a failed join because
                                    // they are not retried.
                                    if (availableSessions != null)
                                    {
                                        availableSessions.Dispose();
                                    }

                                    // For trial users, a failed join leads to a different menu
                                    // transition and no error message. The break leaves only the
                                    // switch, so the session pump below still runs.
                                    if (GuideStuff.GetTrial())
                                    {
                                        Dispose();
                                        Game1.menu.DoLevelTrans(9);
                                        break;
                                    }

                                    Game1.menu.messageMgr.AddMsg(CharlieText.join_failed, new string[] { CharlieText.session_unavailable_1, CharlieText.session_unavailable_2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, false, false, 1);
                                    Dispose();
                                    Game1.menu.ForceLevelTrans(4);
                                }
                            }
                            break;
                        }
                    case STATE_JOINING_INVITE:
                        {
                            if (result.IsCompleted)
                            {
                                try
                                {
                                    session = NetworkSession.EndJoinInvited(result);
                                    session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(session_SessionEnded);
                                    session.GameStarted += new EventHandler<GameStartedEventArgs>(session_GameStarted);
                                    session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(session_GamerJoined);
                                    session.GamerLeft += new EventHandler<GamerLeftEventArgs>(session_GamerLeft);

                                    state = STATE_CLIENT;
                                    PresenceMgr.SetMode(PresenceMgr.LOBBY_LIVE);
                                    // An invite joins every signed-in gamer, so each one's online
                                    // privilege is checked and a message is added per gamer who
                                    // lacks it.
                                    CheckAllIn();

                                }
                                catch (Exception)
                                {
                                    Game1.menu.messageMgr.AddMsg(CharlieText.join_failed, new string[] { CharlieText.session_unavailable_1, CharlieText.session_unavailable_2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, false, false, 1);
                                    Dispose();
                                    Game1.menu.ForceLevelTrans(4);
                                }
                            }
                            break;
                        }
                    case STATE_HOST:
                        {
                            // A host left with no local gamers cannot keep the session, so it is
                            // torn down and the menu returns with a game-ended message.
                            if (session.LocalGamers.Count == 0)
                            {
                                state = STATE_NONE;
                                Dispose();
                                Game1.menu.messageMgr.AddMsg(CharlieText.game_ended, new string[] { CharlieText.session_not_available_1, CharlieText.session_not_available_2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, true, true, 1);
                                Game1.menu.ForceLevelTrans(4);
                            }
                            break;
                        }
                }

                if (session == null)
                {
                    return;
                }

                // Same lock as Dispose, so the session is never updated during or after its
                // disposal.
                lock (session)
                {
                    if (!session.IsDisposed)
                    {
                        session.Update();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        static void CheckAllIn()
        {
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                if (!sg.Privileges.AllowOnlineSessions)
                {
                    Game1.menu.messageMgr.AddMsg(CharlieText.sorry, new string[] { CharlieText.one_or_more_1, CharlieText.one_or_more_2, CharlieText.one_or_more_3 },
                                                                    true, true, 0);
                }
            }
        }

        /// <summary>
        /// Takes the next free slot in gamerPlayerMap. A local gamer is bound by controller
        /// PlayerIndex, and a remote gamer by network Id. For remote joins, a roster broadcast is
        /// scheduled through netGame. The host also flags the whole map for resending so every peer
        /// sees the new assignment.
        /// </summary>
        static void session_GamerJoined(object sender, GamerJoinedEventArgs e)
        {            
            //player has joined
            int avail = Game1.gamerPlayerMap.GetAvailable();
            if (e.Gamer.IsLocal)
            {
                LocalNetworkGamer lg = (LocalNetworkGamer)e.Gamer;
                Game1.gamerPlayerMap.charID[avail].Set((int)lg.SignedInGamer.PlayerIndex, true);
                Game1.gamerPlayerMap.charID[avail].gamerTag = new StringBuilder(lg.Gamertag);
                Game1.gamerPlayerMap.charID[avail].netID = lg.Id;                
            }
            else
            {
                NetworkGamer ng = e.Gamer;
                Game1.gamerPlayerMap.charID[avail].Set(ng.Id, avail);
                Game1.gamerPlayerMap.charID[avail].gamerTag = new StringBuilder(ng.Gamertag);

                Game1.player.NotifyNewGamerJoined();

                netGame.blastRosterDataTimer = 2;
            }

            if (NetSession.IsHost())
            {
                netGame.needsSendGamerPlayerMap = true;
            }
        }

        static void Join(AvailableNetworkSession session)
        {
            result = NetworkSession.BeginJoin(session, null, null);
            state = STATE_JOINING;
        }

        static void session_GameStarted(object sender, GameStartedEventArgs e)
        {
            // Records the start time in UTC ticks, which are 100-nanosecond units.
            sessionStartTime = DateTime.UtcNow.Ticks;
        }
        
        /// <summary>
        /// Frees the leaver's slot and lets netGame clean up before any message is shown. If
        /// reading the gamertag throws, the HUD text uses a generic name instead.
        /// </summary>
        static void session_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            int GamerID = e.Gamer.Id;
            Game1.gamerPlayerMap.RemoveNetPlayer(GamerID);
            NetSession.netGame.ProcessGamerLeft(GamerID);

            bool wasHost = session.IsHost;

            if (session.SessionState == NetworkSessionState.Playing)
            {
                if (LocalSwitchCheck() && wasHost)
                {
                    GameStateManager.checkDisconnectFrame = 5;
                }
            }

            String s = CharlieText.gamer_left;
            try
            {
                s = s.Replace("[gamer]", e.Gamer.Gamertag);
            }
            catch
            {
                s = s.Replace("[gamer]", "Gamer");
            }

            
            AddMessage(s);
        }

        static void session_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            DoMenuEndGameStuff();
        }

        /// <summary>
        /// Leaves the menu in a form that depends on the current game state, then shows the
        /// game-ended message and disposes the session. States other than the two listed get only
        /// the message and the disposal.
        /// </summary>
        static void DoMenuEndGameStuff()
        {
            switch (GameStateManager.gameState)
            {
                case 0:
                    {
                        Game1.menu.DoGoalTrans(5);
                        break;
                    }
                case 2:
                    {
                        GameStateManager.Pause(-1, false);
                        remotePause = false;
                        Game1.menu.ForceGoalTrans(2);
                        break;
                    }
            }

            Game1.menu.messageMgr.AddMsg(CharlieText.game_ended, new string[] {CharlieText.session_not_available_1, CharlieText.session_not_available_2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, true, true, 1);
            Dispose();
        }

        private static void SetSimulatedLoss()
        {
        }

        /// <summary>
        /// Starts joining the invited session for the given gamers after dropping any current
        /// session. The result is finished in NetUpdate.
        /// </summary>
        internal static void JoinInvite(List<SignedInGamer> sg)
        {
            Game1.handlingInvite = 0;
            
            Dispose();
            result = NetworkSession.BeginJoinInvited(sg, null, null);

            state = STATE_JOINING_INVITE;
            timeOut = 0;
        }

        /// <summary>
        /// Finds the signed-in gamer who accepted the invite, first by object equality and then by
        /// gamertag as a fallback. If neither matches, it shows the join-failed message and starts
        /// no join. By then the previous session has already been disposed.
        /// </summary>
        internal static void JoinInvite(InviteAcceptedEventArgs ie)
        {
            Game1.handlingInvite = 0;

            if (Gamer.SignedInGamers.Count <= 0)
            {
                return;
            }

            Dispose();
            List<SignedInGamer> List = new List<SignedInGamer>();
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                if (sg.Equals(ie.Gamer))
                {
                    List.Add(sg);
                }
            }

            if (List.Count == 0)
            {
                foreach (SignedInGamer sg in Gamer.SignedInGamers)
                {
                    if (sg.Gamertag == ie.Gamer.Gamertag)
                    {
                        List.Add(sg);
                        break;
                    }
                }
            }

            if (List.Count == 0)
            {
                Game1.menu.messageMgr.AddMsg(CharlieText.join_failed, new string[] { CharlieText.session_unavailable_1, CharlieText.session_unavailable_2, "",
                                                CharlieText.returning_to_main_1, CharlieText.returning_to_main_2}, false, false, 1);
                return;
            }
            result = NetworkSession.BeginJoinInvited(List, null, null);

            state = STATE_JOINING_INVITE;
            timeOut = 0;
        }

        internal static void ResetNetGamePlayer()
        {
            if (NetSession.netGame == null)
            {
                NetSession.netGame = new NetGame();
            }
            else
            {
                NetSession.netGame.ResetNetGamePlayers();
            }
        }

        /// <summary>
        /// StartGame is only called when the session is not already playing, so repeated calls for
        /// a new round are harmless.
        /// </summary>
        internal static void NewGame()
        {
            if (session.SessionState != NetworkSessionState.Playing)
            {
                session.StartGame();
            }
        }

        /// <summary>
        /// Walks the four characters. Those whose mapped player is remote and in state 3 lose their
        /// controller index (set to -1). Characters without a mapped player are left as they are.
        /// </summary>
        internal static void NewGamePlayersInit()
        {
            for (int i = 0; i < 4; i++)
            {
                Character c = Game1.character[i];
                Player p = Game1.gamerPlayerMap.GetPlayer(c);
                if (p != null)
                {
                    if (p.state == 3 && p.remote)
                    {
                        c.controlIdx = -1;
                    }
                }
            }
        }
    
        internal static bool LocalSwitchCheck()
        {
            return false;
        }

        internal static void DrawMessages()
        {
            if (netHUDMessages != null && netHUDMessages.Count > 0)
            {
                netHUDMessages[0].Draw();
            }
        }

        /// <summary>
        /// Drops a message only if it equals the last one queued, which stops repeated events from
        /// stacking the same text. Earlier duplicates further up the queue are not checked.
        /// </summary>
        internal static void AddMessage(string s)
        {
            if (netHUDMessages == null)
            {
                netHUDMessages = new List<NetHUDMessage>();
            }
            else
            {
                if (netHUDMessages.Count > 0)
                {
                    if (s == netHUDMessages[netHUDMessages.Count - 1].msg.ToString())
                    {
                        return;
                    }
                }
            }

            NetHUDMessage m = new NetHUDMessage(s);
            netHUDMessages.Add(m);
        }

        /// <summary>
        /// Compares each local network gamer's controller PlayerIndex with the player's ID. This is
        /// always false when no host or client session is active.
        /// </summary>
        internal static bool IsPlayerActive(Player p)
        {                
            if (IsActive())
            {
                foreach (LocalNetworkGamer lg in session.LocalGamers)
                {
                    SignedInGamer sg = lg.SignedInGamer;
                    if(sg != null)
                    {
                        int playerIdx = (int)sg.PlayerIndex;
                        if(playerIdx == p.ID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A single HUD line with a remaining lifetime that starts at 3 and is counted down by
        /// NetSession.Update.
        /// </summary>
        class NetHUDMessage
        {
            public StringBuilder msg;
            public float frame;

            public NetHUDMessage(string s)
            {
                msg = new StringBuilder(s);
                frame = 3;
            }

            /// <summary>
            /// Alpha ramps over the first and last quarter unit of the lifetime. At frame 2.9,
            /// alpha is (3 - 2.9) * 4 = 0.4 while fading in. At frame 0.1, alpha is 0.1 * 4 = 0.4
            /// while fading out. In between it stays at 1. The backing box uses 80% of that alpha.
            /// </summary>
            public void Draw()
            {
                float alpha = 1;
                if (frame < 0.25f)
                {
                    alpha = frame * 4;
                }
                else
                {
                    if (frame < 2.75f)
                    {
                        alpha = 1;
                    }
                    else
                    {
                        alpha = (3-frame) * 4;
                    }
                }

                // Centered horizontally, 100 pixels above the bottom of the screen. The box width
                // is the measured text width scaled by the same 0.6 used to draw the text.
                Vector2 p = new Vector2(ScrollManager.screenSize.X / 2, ScrollManager.screenSize.Y - 100);
                Vector2 s = new Vector2(CharlieWin.text.Text.GetStringSpace(msg, 1) * 0.6f, 64);

                InvFunc.DrawRect(p, s, 1, new Color(0, 0, 0, alpha * 0.8f), true);
                CharlieWin.text.Text.DrawText(msg, p, new Color(1, 1, 1, alpha), 0.6f, 1);
            }

            internal void Update()
            {
                frame -= Game1.frameTime;
            }
        }
    }
}
