// Stands in for XNA's Microsoft.Xna.Framework.Net, which MonoGame lacks: sessions carried over TCP
// between game processes. A host listens on the first free port of CHARLIE_NET_PORT..+7 (default
// 31870) at CHARLIE_NET_HOST (default 127.0.0.1); Find probes those ports; a joined client and the
// host exchange framed messages, the host passing on what clients send each other. Incoming
// messages are acted on, and events raised, in NetworkSession.Update on the game thread.
// Creating the file CHARLIE_NET_INVITE names accepts an invite to the first session found.
// A Local session has only the signed-in gamers of this machine and no sockets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, PlayerMatch }

    public enum NetworkSessionState { Lobby, Playing }

    [Flags]
    public enum SendDataOptions { Reliable = 1, InOrder = 2 }

    /// <summary>
    /// Eight optional ints a host advertises; a search matches sessions whose set slots are equal.
    /// </summary>
    public class NetworkSessionProperties
    {
        internal readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    /// <summary>
    /// A packet being written: a BinaryWriter over a memory buffer, emptied when sent.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public int Length => (int)BaseStream.Length;

        internal byte[] Take()
        {
            MemoryStream buffer = (MemoryStream)BaseStream;
            byte[] data = buffer.ToArray();
            buffer.SetLength(0);
            return data;
        }
    }

    /// <summary>
    /// A packet received: a BinaryReader over a memory buffer, refilled by each ReceiveData.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length => (int)BaseStream.Length;

        internal void Fill(byte[] data)
        {
            MemoryStream buffer = (MemoryStream)BaseStream;
            buffer.SetLength(0);
            buffer.Write(data, 0, data.Length);
            buffer.Position = 0;
        }
    }

    /// <summary>
    /// One game process in a session; all its gamers share it.
    /// </summary>
    public class NetworkMachine
    {
        internal readonly byte id;

        internal NetworkMachine(byte id) { this.id = id; }
    }

    /// <summary>
    /// A player in a session. Id is given by the host and is unique in the session; IsHost is
    /// true only for the host's first gamer.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(byte id, NetworkMachine machine, string gamertag, bool isGuest, bool isHost)
        {
            Id = id;
            Machine = machine;
            Gamertag = gamertag;
            IsGuest = isGuest;
            IsHost = isHost;
        }

        public byte Id { get; }
        public NetworkMachine Machine { get; }
        public bool IsGuest { get; }
        public bool IsHost { get; }
        public bool IsLocal => this is LocalNetworkGamer;
        public bool IsTalking => false;
    }

    /// <summary>
    /// A gamer of this machine: sends packets and receives those sent to it, in order.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();
        LeaderboardWriter leaderboardWriter;

        internal LocalNetworkGamer(NetworkSession session, byte id, NetworkMachine machine, SignedInGamer gamer, bool isHost)
            : base(id, machine, gamer.Gamertag, gamer.IsGuest, isHost)
        {
            this.session = session;
            SignedInGamer = gamer;
        }

        public SignedInGamer SignedInGamer { get; }
        public bool IsDataAvailable => inbox.Count > 0;
        public LeaderboardWriter LeaderboardWriter => leaderboardWriter ?? (leaderboardWriter = new LeaderboardWriter(SignedInGamer));

        // Takes the oldest packet delivered to this gamer; throws if there is none.
        public void ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            data.Fill(packet.Value);
            sender = packet.Key;
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient) => session.Send(this, data.Take(), options, recipient);

        // There are no parties here (PartySize is 1), so there is nobody to invite.
        public void SendPartyInvites() { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; }
    }

    public class GameStartedEventArgs : EventArgs { }

    public class NetworkSessionEndedEventArgs : EventArgs { }

    /// <summary>
    /// An invite accepted by a local gamer (see NetworkSession.CheckInvite).
    /// </summary>
    public class InviteAcceptedEventArgs : EventArgs
    {
        internal InviteAcceptedEventArgs(SignedInGamer gamer, bool isCurrentSession)
        {
            Gamer = gamer;
            IsCurrentSession = isCurrentSession;
        }

        public SignedInGamer Gamer { get; }
        public bool IsCurrentSession { get; }
    }

    public class QualityOfService
    {
        internal QualityOfService(TimeSpan roundtrip) { AverageRoundtripTime = roundtrip; }

        public bool IsAvailable => true;
        public TimeSpan AverageRoundtripTime { get; }
    }

    /// <summary>
    /// A session found by Find, with the round trip measured to it and the gamers who would join.
    /// </summary>
    public class AvailableNetworkSession
    {
        internal readonly IPEndPoint host;
        internal readonly List<SignedInGamer> localGamers;

        internal AvailableNetworkSession(IPEndPoint host, List<SignedInGamer> localGamers, TimeSpan roundtrip)
        {
            this.host = host;
            this.localGamers = localGamers;
            QualityOfService = new QualityOfService(roundtrip);
        }

        public QualityOfService QualityOfService { get; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }

        public void Dispose() { }
    }

    /// <summary>
    /// A game session, hosted here or joined on another process. Begin calls run on a worker
    /// thread and are polled through IsCompleted; everything else, and every event, happens on the
    /// thread that calls Update.
    /// </summary>
    public class NetworkSession : IDisposable
    {
        // Message kinds; each message goes as an int length, then the kind byte and its fields.
        const byte PROBE = 1, INFO = 2, JOIN = 3, ACCEPT = 4, REFUSE = 5, JOINED = 6, LEFT = 7, STATE = 8, DATA = 9, ADD = 10, ENDED = 11;
        const int PORT_COUNT = 8;

        static IPAddress Address => IPAddress.Parse(Environment.GetEnvironmentVariable("CHARLIE_NET_HOST") ?? "127.0.0.1");
        static int FirstPort => int.TryParse(Environment.GetEnvironmentVariable("CHARLIE_NET_PORT"), out int port) ? port : 31870;

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        readonly NetworkSessionType type;
        readonly int?[] properties;
        readonly NetworkMachine machine;
        readonly Dictionary<byte, NetworkMachine> machines = new Dictionary<byte, NetworkMachine>();
        readonly List<NetworkGamer> gamers = new List<NetworkGamer>();
        readonly Queue<Action> events = new Queue<Action>();
        readonly List<KeyValuePair<Link, byte[]>> received = new List<KeyValuePair<Link, byte[]>>();
        readonly Queue<Packet> packets = new Queue<Packet>();
        readonly Random random = new Random();
        // Host only: the listener and one link per joined machine.
        TcpListener listener;
        readonly List<Link> clients = new List<Link>();
        byte nextId = 1;
        byte nextMachine = 1;
        // Client only: the link to the host, and local gamers waiting for the host to give an id.
        Link host;
        readonly Queue<SignedInGamer> adding = new Queue<SignedInGamer>();
        bool ended;

        NetworkSession(NetworkSessionType type, bool isHost, int maxGamers, int privateGamerSlots, byte machineId, NetworkSessionState state, int?[] properties)
        {
            this.type = type;
            this.properties = properties;
            IsHost = isHost;
            MaxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
            SessionState = state;
            machine = Machine(machineId);
            Publish();
        }

        public ReadOnlyCollection<NetworkGamer> AllGamers { get; private set; }
        public ReadOnlyCollection<NetworkGamer> RemoteGamers { get; private set; }
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public bool IsHost { get; }
        public bool IsDisposed { get; private set; }
        public int MaxGamers { get; }
        public int PrivateGamerSlots { get; set; }
        public bool AllowJoinInProgress { get; set; }
        // Share of incoming packets not sent Reliable that are dropped.
        public float SimulatedPacketLoss { get; set; }
        // Delay added to incoming packets.
        public TimeSpan SimulatedLatency { get; set; }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            return Host(sessionType, Gamer.SignedInGamers.Take(maxLocalGamers).ToList(), maxGamers, 0, null);
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> locals = localGamers.ToList();
            return AsyncCall.Run(false, () => Host(sessionType, locals, maxGamers, privateGamerSlots, sessionProperties), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result) => AsyncCall.End<NetworkSession>(result);

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> locals = localGamers.ToList();
            int?[] search = (int?[])(searchProperties ?? new NetworkSessionProperties()).values.Clone();
            return AsyncCall.Run(false, () => new AvailableNetworkSessionCollection(Probe(sessionType, locals, search, false)), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result) => AsyncCall.End<AvailableNetworkSessionCollection>(result);

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return AsyncCall.Run(false, () => Join(availableSession, false), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result) => AsyncCall.End<NetworkSession>(result);

        // There is no Guide to accept an invite in: once the file that CHARLIE_NET_INVITE names
        // appears, it is deleted and the first signed-in gamer accepts an invite to another
        // session. Polled each frame by GamerServicesComponent, once the game listens.
        internal static void CheckInvite()
        {
            string path = Environment.GetEnvironmentVariable("CHARLIE_NET_INVITE");
            if (InviteAccepted == null || path == null || Gamer.SignedInGamers.Count == 0 || !File.Exists(path))
                return;
            File.Delete(path);
            InviteAccepted(null, new InviteAcceptedEventArgs(Gamer.SignedInGamers[0], false));
        }

        // The invited session is the first one reachable at the configured address; it is joined
        // through its private slots as well as its public ones.
        public static NetworkSession JoinInvited(int maxLocalGamers) => JoinFirst(Gamer.SignedInGamers.Take(maxLocalGamers).ToList());

        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> locals = localGamers.ToList();
            return AsyncCall.Run(false, () => JoinFirst(locals), callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result) => AsyncCall.End<NetworkSession>(result);

        static NetworkSession JoinFirst(List<SignedInGamer> locals)
        {
            List<AvailableNetworkSession> found = Probe(null, locals, new int?[8], true);
            if (found.Count == 0)
                throw new InvalidOperationException("No session to join.");
            return Join(found[0], true);
        }

        static NetworkSession Host(NetworkSessionType type, List<SignedInGamer> locals, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            int?[] properties = (int?[])(sessionProperties ?? new NetworkSessionProperties()).values.Clone();
            NetworkSession s = new NetworkSession(type, true, maxGamers, privateGamerSlots, 0, NetworkSessionState.Lobby, properties);
            foreach (SignedInGamer gamer in locals)
                s.Add(s.nextId++, s.machine, gamer.Gamertag, gamer.IsGuest, s.gamers.Count == 0, gamer);
            if (type != NetworkSessionType.Local)
                s.Listen();
            return s;
        }

        // Asks each port of the range what session it hosts, three times to average the round
        // trip, and keeps those of the type (any, if null) with the search's properties and room
        // for the local gamers.
        static List<AvailableNetworkSession> Probe(NetworkSessionType? type, List<SignedInGamer> locals, int?[] search, bool invited)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            for (int port = FirstPort; port < FirstPort + PORT_COUNT; port++)
            {
                IPEndPoint at = new IPEndPoint(Address, port);
                try
                {
                    Link link = Link.Connect(at);
                    Stopwatch clock = Stopwatch.StartNew();
                    byte[] info = null;
                    try
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            link.Send(Message(PROBE, null));
                            info = link.Receive(2000);
                        }
                    }
                    finally { link.Close(); }
                    TimeSpan roundtrip = clock.Elapsed / 3;
                    BinaryReader r = new BinaryReader(new MemoryStream(info));
                    bool match = r.ReadByte() == INFO;
                    match &= type == null || (NetworkSessionType)r.ReadByte() == type;
                    match &= r.ReadBoolean();
                    int open = r.ReadInt32();
                    int privateSlots = r.ReadInt32();
                    for (int i = 0; i < 8; i++)
                    {
                        int? value = r.ReadBoolean() ? r.ReadInt32() : (int?)null;
                        match &= search[i] == null || search[i] == value;
                    }
                    if (match && open - (invited ? 0 : privateSlots) >= locals.Count)
                        found.Add(new AvailableNetworkSession(at, locals, roundtrip));
                }
                catch (Exception) { }
            }
            return found;
        }

        static NetworkSession Join(AvailableNetworkSession available, bool invited)
        {
            Link link = Link.Connect(available.host);
            try
            {
                link.Send(Message(JOIN, w =>
                {
                    w.Write(invited);
                    w.Write((byte)available.localGamers.Count);
                    foreach (SignedInGamer gamer in available.localGamers)
                    {
                        w.Write(gamer.Gamertag);
                        w.Write(gamer.IsGuest);
                    }
                }));
                BinaryReader r = new BinaryReader(new MemoryStream(link.Receive(10000)));
                if (r.ReadByte() != ACCEPT)
                    throw new InvalidOperationException("The session is full or already playing.");
                // Type, max gamers, this machine's id, state, then every gamer in the session.
                NetworkSession s = new NetworkSession((NetworkSessionType)r.ReadByte(), false, r.ReadByte(), 0, r.ReadByte(), (NetworkSessionState)r.ReadByte(), null);
                foreach (SignedInGamer gamer in available.localGamers)
                    s.adding.Enqueue(gamer);
                for (int n = r.ReadByte(); n > 0; n--)
                    s.Joined(r);
                s.host = link;
                s.Read(link);
                return s;
            }
            catch (Exception)
            {
                link.Close();
                throw;
            }
        }

        // Acts on what has arrived since the last call, in order, then raises the events it
        // caused.
        public void Update()
        {
            List<KeyValuePair<Link, byte[]>> arrived;
            lock (received)
            {
                arrived = new List<KeyValuePair<Link, byte[]>>(received);
                received.Clear();
            }
            foreach (KeyValuePair<Link, byte[]> message in arrived)
                Handle(message.Key, message.Value);
            while (packets.Count > 0 && packets.Peek().due <= DateTime.UtcNow)
            {
                Packet packet = packets.Dequeue();
                packet.recipient.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(packet.sender, packet.data));
            }
            while (events.Count > 0 && !IsDisposed)
                events.Dequeue()();
        }

        public void StartGame() => SetState(NetworkSessionState.Playing);
        public void EndGame() => SetState(NetworkSessionState.Lobby);

        public void AddLocalGamer(SignedInGamer gamer)
        {
            if (gamers.Count >= MaxGamers)
                throw new InvalidOperationException("The session is full.");
            if (IsHost)
                Broadcast(Record(Add(nextId++, machine, gamer.Gamertag, gamer.IsGuest, false, gamer)));
            else
            {
                adding.Enqueue(gamer);
                host.Send(Message(ADD, w => { w.Write(gamer.Gamertag); w.Write(gamer.IsGuest); }));
            }
        }

        // Leaves the session. The host ends it for everyone; a client's gamers leave it.
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            if (IsHost)
            {
                Broadcast(Message(ENDED, null));
                clients.ForEach(l => l.Close());
                listener?.Stop();
            }
            else
                host.Close();
        }

        internal void Send(LocalNetworkGamer sender, byte[] data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient is LocalNetworkGamer local)
            {
                Deliver(sender, local, data, options);
                return;
            }
            byte[] message = Message(DATA, w =>
            {
                w.Write(sender.Id);
                w.Write(recipient.Id);
                w.Write((byte)options);
                w.Write(data);
            });
            (IsHost ? LinkTo(recipient) : host)?.Send(message);
        }

        void SetState(NetworkSessionState state)
        {
            if (!IsHost)
                throw new InvalidOperationException("Only the host starts and ends the game.");
            ChangeState(state);
            Broadcast(Message(STATE, w => w.Write((byte)state)));
        }

        void ChangeState(NetworkSessionState state)
        {
            if (state == NetworkSessionState.Playing && SessionState != state)
                events.Enqueue(() => GameStarted?.Invoke(this, new GameStartedEventArgs()));
            SessionState = state;
        }

        void Handle(Link link, byte[] message)
        {
            if (message == null)
            {
                Lost(link);
                return;
            }
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            switch (r.ReadByte())
            {
                case JOIN:
                    Admit(link, r);
                    break;
                case ADD:
                    if (gamers.Count < MaxGamers)
                        Broadcast(Record(Add(nextId++, link.machine, r.ReadString(), r.ReadBoolean(), false, null)));
                    break;
                case JOINED:
                    Joined(r);
                    break;
                case LEFT:
                    NetworkGamer gone = Find(r.ReadByte());
                    if (gone != null)
                        Remove(gone);
                    break;
                case STATE:
                    ChangeState((NetworkSessionState)r.ReadByte());
                    break;
                case DATA:
                    // Sender id, recipient id, options, then the packet from offset 4.
                    NetworkGamer sender = Find(r.ReadByte());
                    NetworkGamer recipient = Find(r.ReadByte());
                    if (recipient is LocalNetworkGamer local && sender != null)
                        Deliver(sender, local, message[4..], (SendDataOptions)r.ReadByte());
                    else if (IsHost && recipient != null)
                        LinkTo(recipient)?.Send(message);
                    break;
                case ENDED:
                    Lost(link);
                    break;
            }
        }

        // Host: takes a joining machine's gamers if there is room for them (private slots only
        // for an invited join) and the game has not started, or join in progress is allowed.
        void Admit(Link link, BinaryReader r)
        {
            bool invited = r.ReadBoolean();
            int count = r.ReadByte();
            int open = MaxGamers - gamers.Count - (invited ? 0 : PrivateGamerSlots);
            if (count > open || (SessionState != NetworkSessionState.Lobby && !AllowJoinInProgress))
            {
                link.Send(Message(REFUSE, null));
                link.Close();
                return;
            }
            link.machine = Machine(nextMachine++);
            for (int i = 0; i < count; i++)
                Broadcast(Record(Add(nextId++, link.machine, r.ReadString(), r.ReadBoolean(), false, null)));
            clients.Add(link);
            link.Send(Message(ACCEPT, w =>
            {
                w.Write((byte)type);
                w.Write((byte)MaxGamers);
                w.Write(link.machine.id);
                w.Write((byte)SessionState);
                w.Write((byte)gamers.Count);
                gamers.ForEach(g => Write(w, g));
            }));
        }

        // A link closed or the host ended the session: a client's session ends; the host drops
        // that machine's gamers and tells the others.
        void Lost(Link link)
        {
            link.Close();
            if (!IsHost && !ended)
            {
                ended = true;
                events.Enqueue(() => SessionEnded?.Invoke(this, new NetworkSessionEndedEventArgs()));
            }
            if (IsHost && clients.Remove(link))
            {
                foreach (NetworkGamer gamer in gamers.Where(g => g.Machine == link.machine).ToList())
                {
                    Remove(gamer);
                    Broadcast(Message(LEFT, w => w.Write(gamer.Id)));
                }
            }
        }

        NetworkGamer Add(byte id, NetworkMachine on, string gamertag, bool isGuest, bool isHost, SignedInGamer local)
        {
            NetworkGamer gamer = local != null
                ? new LocalNetworkGamer(this, id, on, local, isHost)
                : new NetworkGamer(id, on, gamertag, isGuest, isHost);
            gamers.Add(gamer);
            Publish();
            events.Enqueue(() => GamerJoined?.Invoke(this, new GamerJoinedEventArgs(gamer)));
            return gamer;
        }

        void Remove(NetworkGamer gamer)
        {
            gamers.Remove(gamer);
            Publish();
            events.Enqueue(() => GamerLeft?.Invoke(this, new GamerLeftEventArgs(gamer)));
        }

        // Client: a gamer record from the host; one on this machine is the next local gamer
        // waiting for its id.
        void Joined(BinaryReader r)
        {
            byte id = r.ReadByte();
            NetworkMachine on = Machine(r.ReadByte());
            Add(id, on, r.ReadString(), r.ReadBoolean(), r.ReadBoolean(), on == machine ? adding.Dequeue() : null);
        }

        static void Write(BinaryWriter w, NetworkGamer gamer)
        {
            w.Write(gamer.Id);
            w.Write(gamer.Machine.id);
            w.Write(gamer.Gamertag);
            w.Write(gamer.IsGuest);
            w.Write(gamer.IsHost);
        }

        static byte[] Record(NetworkGamer gamer) => Message(JOINED, w => Write(w, gamer));

        // Queues a packet for its recipient, due after the simulated latency; a packet not sent
        // Reliable may be dropped by the simulated loss.
        void Deliver(NetworkGamer sender, LocalNetworkGamer recipient, byte[] data, SendDataOptions options)
        {
            if ((options & SendDataOptions.Reliable) == 0 && random.NextDouble() < SimulatedPacketLoss)
                return;
            packets.Enqueue(new Packet(DateTime.UtcNow + SimulatedLatency, sender, recipient, data));
        }

        // The gamer lists are replaced, never changed, so a list being walked stays as it was.
        void Publish()
        {
            AllGamers = gamers.ToList().AsReadOnly();
            RemoteGamers = gamers.Where(g => !g.IsLocal).ToList().AsReadOnly();
            LocalGamers = gamers.OfType<LocalNetworkGamer>().ToList().AsReadOnly();
        }

        NetworkGamer Find(byte id) => gamers.Find(g => g.Id == id);

        NetworkMachine Machine(byte id) => machines.TryGetValue(id, out NetworkMachine found) ? found : (machines[id] = new NetworkMachine(id));

        Link LinkTo(NetworkGamer gamer) => clients.Find(l => l.machine == gamer.Machine);

        void Broadcast(byte[] message) => clients.ForEach(l => l.Send(message));

        // What a probe is told: type, whether it can be joined, open slots, private slots and
        // the properties.
        byte[] Info()
        {
            return Message(INFO, w =>
            {
                w.Write((byte)type);
                w.Write(!IsDisposed && (SessionState == NetworkSessionState.Lobby || AllowJoinInProgress));
                w.Write(MaxGamers - gamers.Count);
                w.Write(PrivateGamerSlots);
                foreach (int? value in properties)
                {
                    w.Write(value.HasValue);
                    w.Write(value ?? 0);
                }
            });
        }

        static byte[] Message(byte kind, Action<BinaryWriter> fields)
        {
            MemoryStream buffer = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(buffer))
            {
                w.Write(kind);
                fields?.Invoke(w);
            }
            return buffer.ToArray();
        }

        void Listen()
        {
            IPAddress address = Address;
            for (int port = FirstPort; listener == null; port++)
            {
                if (port >= FirstPort + PORT_COUNT)
                    throw new InvalidOperationException("No free port to host on.");
                try
                {
                    listener = new TcpListener(IPAddress.IsLoopback(address) ? address : IPAddress.Any, port);
                    listener.Start();
                }
                catch (SocketException) { listener = null; }
            }
            Background(() =>
            {
                while (true)
                    Read(new Link(listener.AcceptTcpClient()));
            });
        }

        // Reads a link's messages on their own thread: probes are answered there, the rest are
        // left for Update, and a closed link is left as a null message.
        void Read(Link link)
        {
            Background(() =>
            {
                try
                {
                    while (true)
                    {
                        byte[] message = link.Receive(Timeout.Infinite);
                        if (message[0] == PROBE)
                        {
                            link.Send(Info());
                            continue;
                        }
                        lock (received)
                            received.Add(new KeyValuePair<Link, byte[]>(link, message));
                    }
                }
                finally
                {
                    lock (received)
                        received.Add(new KeyValuePair<Link, byte[]>(link, null));
                }
            });
        }

        static void Background(Action work)
        {
            new Thread(() => { try { work(); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        record struct Packet(DateTime due, NetworkGamer sender, LocalNetworkGamer recipient, byte[] data);

        // One TCP connection carrying length-framed messages.
        class Link
        {
            readonly TcpClient tcp;
            readonly NetworkStream stream;
            internal NetworkMachine machine;

            internal Link(TcpClient tcp)
            {
                this.tcp = tcp;
                tcp.NoDelay = true;
                stream = tcp.GetStream();
            }

            internal static Link Connect(IPEndPoint at)
            {
                TcpClient tcp = new TcpClient(at.AddressFamily);
                try
                {
                    if (tcp.ConnectAsync(at.Address, at.Port).Wait(1000))
                        return new Link(tcp);
                }
                catch (Exception) { }
                tcp.Dispose();
                throw new IOException("No session at " + at + ".");
            }

            // A lost link is found by its reader, so a failed send is let go.
            internal void Send(byte[] message)
            {
                byte[] frame = new byte[4 + message.Length];
                BitConverter.GetBytes(message.Length).CopyTo(frame, 0);
                message.CopyTo(frame, 4);
                lock (this)
                {
                    try { stream.Write(frame, 0, frame.Length); } catch (Exception) { }
                }
            }

            internal byte[] Receive(int timeout)
            {
                stream.ReadTimeout = timeout;
                byte[] length = new byte[4];
                stream.ReadExactly(length);
                byte[] message = new byte[BitConverter.ToInt32(length, 0)];
                stream.ReadExactly(message);
                return message;
            }

            internal void Close() => tcp.Close();
        }
    }
}
