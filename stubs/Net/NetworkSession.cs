// Stand-in for XNA 3.1's NetworkSession (Microsoft.Xna.Framework.Net), a small working replacement of
// system-link sessions over UDP on this machine, written from the game's callers.
//
// How it works:
// - Address and ports. Every socket is bound to RALVAVEL_NET_ADDRESS (loopback when unset). A host binds
//   the first free port of the discovery range: RALVAVEL_NET_PORT (31337 when unset) and the seven ports
//   after it, so up to eight hosts can run on one machine. Joiners bind a port the system picks.
// - Find sends a probe to every port of the range three times and lists, for a short while, the hosts
//   that answer; each answer echoes its probe's time, which gives the measured round trip.
// - Star: clients talk to the host only; the host relays each packet to the gamer it is addressed to
//   (or to everyone). A broadcast is also delivered to its sender. One local gamer a process.
// - Every message between a client and the host is numbered; the receiver takes them in order (keeping
//   those that come early) and acknowledges, the sender resends what is not acknowledged. So joins,
//   leaves, properties, the state and every packet arrive once and in order.
// - Join: the joiner's first message names its gamertag; the host refuses (full, not in the lobby) or
//   answers with the joiner's Id, the state, the properties and the roster, and tells the others. Ids
//   are given by the host, from 1 up, never 0.
// - A thread per session receives, resends and sends a keep-alive every quarter second, whether or
//   not the game calls Update; a peer unheard for five seconds is dropped. Leaving (Dispose) says so
//   at once; when the host leaves, every client's session ends with HostEndedSession.
// - What the thread receives waits in a list that Update() works through: gamer collections, the
//   state of a client, the properties of a client and receive queues change only there. Update() may
//   run on any thread. GamerJoined is raised for gamers who come after the session was made or joined.
// - Join-in-progress and host migration stay off: a session that is playing refuses joiners.
// - Invitations come from the Xbox sign-in service, which is not rebuilt: AcceptInvitation, which
//   only the test assembly sees, stands in for a gamer accepting one to a session found on system
//   link. JoinInvited then joins that session as Join joins a found one.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        #region Constants

        const int PortCount = 8;
        const int FindProbes = 3;
        const int FindProbeInterval = 200;
        const int FindTime = 1000;
        const int JoinTime = 3000;
        const int TickTime = 50;
        const int ResendTime = 200;
        const int KeepAliveTime = 250;
        const int DropTime = 5000;

        // Datagrams.
        const byte Probe = 1, ProbeAnswer = 2, Message = 3, Ack = 4, Bye = 5, Refusal = 6;

        // Messages, carried in order.
        const byte JoinMsg = 1, WelcomeMsg = 2, JoinedMsg = 3, LeftMsg = 4, PropertiesMsg = 5, StateMsg = 6, PacketMsg = 7;

        #endregion

        #region Fields

        internal readonly object m_Lock = new object();

        readonly bool m_IsHost;
        readonly int m_MaxGamers;
        readonly NetworkSessionProperties m_Properties = new NetworkSessionProperties();
        NetworkSessionState m_State = NetworkSessionState.Lobby;

        LocalNetworkGamer m_LocalGamer;
        GamerCollection<LocalNetworkGamer> m_LocalGamers;
        GamerCollection<NetworkGamer> m_RemoteGamers = new GamerCollection<NetworkGamer>(new NetworkGamer[0]);
        GamerCollection<NetworkGamer> m_AllGamers;

        // Network side, guarded by m_Lock.
        Socket m_Socket;
        bool m_Closed, m_Disposed;
        readonly List<Link> m_Links = new List<Link>();
        readonly List<Action> m_Pending = new List<Action>();
        byte m_LastId = 1;

        // A joiner's wait for the host's answer.
        readonly ManualResetEventSlim m_Answered = new ManualResetEventSlim();
        NetworkSessionJoinError? m_Refused;
        SignedInGamer m_Joiner;

        // The session of the last accepted invitation.
        static AvailableNetworkSession s_Invited;

        #endregion

        /// <summary>
        /// The other end of a numbered message stream: the host, or (on the host) one client.
        /// </summary>
        sealed class Link
        {
            public IPEndPoint Remote;
            public byte Id;
            public string Gamertag;
            public uint NextSeq = 1, Expected = 1;
            public readonly List<KeyValuePair<uint, byte[]>> Unacked = new List<KeyValuePair<uint, byte[]>>();
            public readonly Dictionary<uint, byte[]> Early = new Dictionary<uint, byte[]>();
            public long LastHeard, LastSent, LastAck;
        }

        NetworkSession(bool isHost, int maxGamers)
        {
            m_IsHost = isHost;
            m_MaxGamers = maxGamers;
        }

        #region Events

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>
        /// Raised on the thread that accepts an invitation; only AcceptInvitation does.
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        #endregion

        #region Properties

        public bool IsHost
        {
            get { return m_IsHost; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return m_LocalGamers; }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { return m_RemoteGamers; }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return m_AllGamers; }
        }

        public NetworkSessionProperties SessionProperties
        {
            get { return m_Properties; }
        }

        public NetworkSessionState SessionState
        {
            get { return m_State; }
        }

        #endregion

        #region Settings

        static IPAddress Address
        {
            get
            {
                string text = Environment.GetEnvironmentVariable("RALVAVEL_NET_ADDRESS");
                return string.IsNullOrEmpty(text) ? IPAddress.Loopback : IPAddress.Parse(text);
            }
        }

        static int FirstPort
        {
            get
            {
                string text = Environment.GetEnvironmentVariable("RALVAVEL_NET_PORT");
                return string.IsNullOrEmpty(text) ? 31337 : int.Parse(text);
            }
        }

        #endregion

        #region Create, find and join

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
            AsyncCallback callback, object asyncState)
        {
            SignedInGamer gamer = FirstGamer(localGamers);
            int?[] values = sessionProperties == null ? null : sessionProperties.ToArray();
            return Begin(() => Create(gamer, maxGamers, values), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            return Begin(() => Find(gamers), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>
        /// Joins with the gamers that searched.
        /// </summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Join(availableSession, FirstGamer(availableSession.m_LocalGamers)), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        /// <summary>
        /// Joins the session of the last accepted invitation; with none, SessionNotFound.
        /// </summary>
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            SignedInGamer gamer = FirstGamer(localGamers);
            AvailableNetworkSession invited = s_Invited;
            return Begin(() =>
            {
                if (invited == null)
                    throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
                return Join(invited, gamer);
            }, callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        /// <summary>
        /// Stands in for the sign-in service: the gamer accepts an invitation to a session that
        /// Find returned, and InviteAccepted is raised on the calling thread. Only tests call it.
        /// </summary>
        internal static void AcceptInvitation(SignedInGamer gamer, AvailableNetworkSession session)
        {
            s_Invited = session;
            EventHandler<InviteAcceptedEventArgs> handler = InviteAccepted;
            if (handler != null)
                handler(null, new InviteAcceptedEventArgs(gamer));
        }

        static SignedInGamer FirstGamer(IEnumerable<SignedInGamer> gamers)
        {
            SignedInGamer gamer = gamers == null ? null : gamers.FirstOrDefault();
            if (gamer == null)
                throw new ArgumentException("A session needs a signed-in gamer.");
            return gamer;
        }

        static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object asyncState)
        {
            Task<T> task = Task.Factory.StartNew(state => work(), asyncState, CancellationToken.None,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        static NetworkSession Create(SignedInGamer gamer, int maxGamers, int?[] values)
        {
            NetworkSession session = new NetworkSession(true, maxGamers);
            if (values != null)
                session.m_Properties.CopyFrom(values);
            session.m_Properties.Changed = session.PropertiesChanged;

            int first = FirstPort;
            for (int port = first; port < first + PortCount && session.m_Socket == null; port++)
            {
                try
                {
                    session.m_Socket = Bind(port);
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode != SocketError.AddressAlreadyInUse)
                        throw new NetworkNotAvailableException("The network can't be used.", e);
                }
            }
            if (session.m_Socket == null)
                throw new NetworkException("Every system-link port from " + first + " is taken.");

            session.SetLocalGamer(new LocalNetworkGamer(session, 1, gamer, true), new NetworkGamer[0]);
            session.StartThread();
            return session;
        }

        static AvailableNetworkSessionCollection Find(List<SignedInGamer> gamers)
        {
            Dictionary<string, AvailableNetworkSession> found = new Dictionary<string, AvailableNetworkSession>();
            List<AvailableNetworkSession> list = new List<AvailableNetworkSession>();
            using (Socket socket = Bind(0))
            {
                byte[] buffer = new byte[65536];
                Stopwatch clock = Stopwatch.StartNew();
                int probes = 0, first = FirstPort;
                IPAddress address = Address;
                while (clock.ElapsedMilliseconds < FindTime)
                {
                    if (probes < FindProbes && clock.ElapsedMilliseconds >= probes * FindProbeInterval)
                    {
                        byte[] probe = Pack(Probe, w => w.Write(Stopwatch.GetTimestamp()));
                        for (int port = first; port < first + PortCount; port++)
                            socket.SendTo(probe, new IPEndPoint(address, port));
                        probes++;
                    }
                    if (!socket.Poll(10000, SelectMode.SelectRead))
                        continue;
                    EndPoint from = new IPEndPoint(address, 0);
                    int count;
                    try
                    {
                        count = socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }
                    if (count == 0 || buffer[0] != ProbeAnswer)
                        continue;

                    BinaryReader reader = new BinaryReader(new MemoryStream(buffer, 1, count - 1));
                    TimeSpan roundTrip = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - reader.ReadInt64()) / (double)Stopwatch.Frequency);
                    AvailableNetworkSession session;
                    if (!found.TryGetValue(from.ToString(), out session))
                    {
                        session = new AvailableNetworkSession();
                        session.m_Host = (IPEndPoint)from;
                        session.m_LocalGamers = gamers;
                        session.SessionProperties = new NetworkSessionProperties();
                        session.QualityOfService = new QualityOfService();
                        found.Add(from.ToString(), session);
                        list.Add(session);
                    }
                    session.HostGamertag = reader.ReadString();
                    session.CurrentGamerCount = reader.ReadByte();
                    session.OpenPublicGamerSlots = reader.ReadByte();
                    session.SessionProperties.CopyFrom(ReadProperties(reader));
                    session.QualityOfService.m_Total += roundTrip;
                    session.QualityOfService.m_Samples++;
                }
            }
            return new AvailableNetworkSessionCollection(list);
        }

        static NetworkSession Join(AvailableNetworkSession available, SignedInGamer gamer)
        {
            NetworkSession session = new NetworkSession(false, 0);
            session.m_Joiner = gamer;
            session.m_Socket = Bind(0);
            session.StartThread();
            lock (session.m_Lock)
            {
                Link host = new Link { Remote = available.m_Host, LastHeard = Now };
                session.m_Links.Add(host);
                session.Send(host, Pack(JoinMsg, w => w.Write(gamer.Gamertag)));
            }

            // The welcome is read by the session's thread, which also builds the gamer lists.
            session.m_Answered.Wait(JoinTime);
            NetworkSessionJoinError? error = session.m_Refused;
            if (session.m_LocalGamer == null && error == null)
                error = NetworkSessionJoinError.SessionNotFound;
            if (error != null)
            {
                session.Close();
                throw new NetworkSessionJoinException(error.Value);
            }
            return session;
        }

        #endregion

        #region Session

        public NetworkGamer FindGamerById(byte gamerId)
        {
            foreach (NetworkGamer gamer in m_AllGamers)
            {
                if (gamer.Id == gamerId)
                    return gamer;
            }
            return null;
        }

        /// <summary>
        /// The host starts the game; nobody needs to be ready. Joiners are refused from now on.
        /// </summary>
        public void StartGame()
        {
            if (!m_IsHost)
                throw new InvalidOperationException("Only the host can start the game.");
            lock (m_Lock)
            {
                m_State = NetworkSessionState.Playing;
                SendToClients(Pack(StateMsg, w => w.Write((byte)m_State)), null);
            }
        }

        /// <summary>
        /// Takes in what has arrived since the last call: gamers who joined or left, packets, and on a
        /// client the host's properties and state, or the end of the session.
        /// </summary>
        public void Update()
        {
            if (m_Disposed)
                throw new ObjectDisposedException("NetworkSession");
            Action[] work;
            lock (m_Lock)
            {
                work = m_Pending.ToArray();
                m_Pending.Clear();
            }
            foreach (Action action in work)
                action();
        }

        /// <summary>
        /// Leaves the session; a host ends it for everyone.
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            m_State = NetworkSessionState.Ended;
            if (m_LocalGamer != null)
                m_LocalGamer.HasLeftSession = true;
            Close();
        }

        void Close()
        {
            lock (m_Lock)
            {
                if (m_Closed)
                    return;
                m_Closed = true;
                byte[] bye = new byte[] { Bye };
                foreach (Link link in m_Links)
                {
                    for (int i = 0; i < 3; i++)
                        SendDatagram(link.Remote, bye);
                }
                m_Links.Clear();
                m_Socket.Close();
            }
        }

        #endregion

        #region Gamers (changed in Update only)

        void SetLocalGamer(LocalNetworkGamer local, IList<NetworkGamer> remote)
        {
            m_LocalGamer = local;
            m_LocalGamers = new GamerCollection<LocalNetworkGamer>(new LocalNetworkGamer[] { local });
            SetRemoteGamers(remote);
        }

        /// <summary>
        /// AllGamers is always the local gamer followed by the remote ones.
        /// </summary>
        void SetRemoteGamers(IList<NetworkGamer> remote)
        {
            m_RemoteGamers = new GamerCollection<NetworkGamer>(remote);
            m_AllGamers = new GamerCollection<NetworkGamer>(new NetworkGamer[] { m_LocalGamer }.Concat(remote).ToList());
        }

        void AddGamer(byte id, string gamertag)
        {
            NetworkGamer gamer = new NetworkGamer(this, id, gamertag, false);
            SetRemoteGamers(m_RemoteGamers.Concat(new[] { gamer }).ToList());
            if (GamerJoined != null)
                GamerJoined(this, new GamerJoinedEventArgs(gamer));
        }

        void RemoveGamer(byte id)
        {
            NetworkGamer gamer = FindGamerById(id);
            if (gamer == null || gamer.IsLocal)
                return;
            gamer.HasLeftSession = true;
            SetRemoteGamers(m_RemoteGamers.Where(g => g != gamer).ToList());
            if (GamerLeft != null)
                GamerLeft(this, new GamerLeftEventArgs(gamer));
        }

        void Deliver(byte senderId, byte[] data)
        {
            NetworkGamer sender = FindGamerById(senderId);
            if (sender != null)
                m_LocalGamer.Deliver(data, sender);
        }

        void End(NetworkSessionEndReason reason)
        {
            m_State = NetworkSessionState.Ended;
            if (SessionEnded != null)
                SessionEnded(this, new NetworkSessionEndedEventArgs(reason));
        }

        #endregion

        #region Sending

        internal void Send(LocalNetworkGamer sender, byte[] data, NetworkGamer recipient)
        {
            lock (m_Lock)
            {
                if (m_Closed)
                    return;
                if (recipient == null || recipient.IsLocal)
                    m_Pending.Add(() => Deliver(sender.Id, data));
                if (recipient != null && recipient.IsLocal)
                    return;

                byte[] payload = Pack(PacketMsg, w =>
                {
                    w.Write(sender.Id);
                    w.Write(recipient == null ? (byte)0 : recipient.Id);
                    w.Write(data);
                });
                if (m_IsHost)
                    SendToClients(payload, recipient == null ? (byte?)null : recipient.Id);
                else if (m_Links.Count > 0)
                    Send(m_Links[0], payload);
            }
        }

        void PropertiesChanged()
        {
            lock (m_Lock)
            {
                if (!m_Closed)
                    SendToClients(Pack(PropertiesMsg, w => WriteProperties(w, m_Properties.ToArray())), null);
            }
        }

        /// <summary>
        /// To every client, or to the one with the given Id.
        /// </summary>
        void SendToClients(byte[] payload, byte? id)
        {
            foreach (Link link in m_Links)
            {
                if (id == null || link.Id == id)
                    Send(link, payload);
            }
        }

        void Send(Link link, byte[] payload)
        {
            uint seq = link.NextSeq++;
            byte[] datagram = Pack(Message, w =>
            {
                w.Write(seq);
                w.Write(payload);
            });
            if (link.Unacked.Count == 0)
                link.LastSent = Now;
            link.Unacked.Add(new KeyValuePair<uint, byte[]>(seq, datagram));
            SendDatagram(link.Remote, datagram);
        }

        void SendDatagram(IPEndPoint to, byte[] datagram)
        {
            try
            {
                m_Socket.SendTo(datagram, to);
            }
            catch (SocketException)
            {
                // Resent, or the peer is dropped, by the session's thread.
            }
        }

        #endregion

        #region The session's thread

        static long Now
        {
            get { return Environment.TickCount64; }
        }

        static Socket Bind(int port)
        {
            Socket socket = new Socket(Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.Bind(new IPEndPoint(Address, port));
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            return socket;
        }

        void StartThread()
        {
            new Thread(Run) { IsBackground = true, Name = "NetworkSession" }.Start();
        }

        void Run()
        {
            byte[] buffer = new byte[65536];
            long nextTick = Now;
            Socket socket = m_Socket;
            IPAddress address = Address;
            while (!m_Closed)
            {
                try
                {
                    if (socket.Poll(TickTime * 1000, SelectMode.SelectRead))
                    {
                        EndPoint from = new IPEndPoint(address, 0);
                        int count = socket.ReceiveFrom(buffer, ref from);
                        lock (m_Lock)
                        {
                            if (!m_Closed && count > 0)
                                Receive((IPEndPoint)from, new BinaryReader(new MemoryStream(buffer, 0, count)));
                        }
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (EndOfStreamException)
                {
                    // Not one of ours.
                }

                if (Now >= nextTick)
                {
                    nextTick = Now + TickTime;
                    lock (m_Lock)
                    {
                        if (!m_Closed)
                            Tick();
                    }
                }
            }
        }

        void Receive(IPEndPoint from, BinaryReader reader)
        {
            byte kind = reader.ReadByte();
            Link link = m_Links.Find(l => l.Remote.Equals(from));
            if (link != null)
                link.LastHeard = Now;

            switch (kind)
            {
                case Probe:
                    if (m_IsHost)
                        AnswerProbe(from, reader.ReadInt64());
                    break;

                case Message:
                    uint seq = reader.ReadUInt32();
                    byte[] payload = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
                    if (link == null)
                    {
                        if (m_IsHost && seq == 1 && payload.Length > 0 && payload[0] == JoinMsg)
                            Admit(from, payload);
                        break;
                    }
                    // Messages that come before their turn wait for the ones missing.
                    if (seq > link.Expected)
                        link.Early[seq] = payload;
                    while (seq == link.Expected)
                    {
                        link.Expected++;
                        Handle(link, new BinaryReader(new MemoryStream(payload)));
                        if (!link.Early.Remove(link.Expected, out payload))
                            break;
                        seq = link.Expected;
                    }
                    if (m_Links.Contains(link))
                        SendAck(link);
                    break;

                case Ack:
                    if (link != null)
                    {
                        // The resend clock restarts only when the ack takes something off the list.
                        uint acked = reader.ReadUInt32();
                        if (link.Unacked.RemoveAll(p => p.Key <= acked) > 0)
                            link.LastSent = Now;
                    }
                    break;

                case Bye:
                    if (link != null)
                        Drop(link, NetworkSessionEndReason.HostEndedSession);
                    break;

                case Refusal:
                    if (!m_IsHost && link != null && m_LocalGamer == null)
                    {
                        m_Refused = (NetworkSessionJoinError)reader.ReadByte();
                        m_Answered.Set();
                    }
                    break;
            }
        }

        void AnswerProbe(IPEndPoint from, long stamp)
        {
            SendDatagram(from, Pack(ProbeAnswer, w =>
            {
                w.Write(stamp);
                w.Write(m_LocalGamer.Gamertag);
                w.Write((byte)(m_Links.Count + 1));
                w.Write((byte)Math.Max(0, m_MaxGamers - m_Links.Count - 1));
                WriteProperties(w, m_Properties.ToArray());
            }));
        }

        /// <summary>
        /// The host's answer to a joiner's first message.
        /// </summary>
        void Admit(IPEndPoint from, byte[] payload)
        {
            NetworkSessionJoinError? refusal = null;
            if (m_State != NetworkSessionState.Lobby)
                refusal = NetworkSessionJoinError.SessionNotJoinable;
            else if (m_Links.Count + 1 >= m_MaxGamers)
                refusal = NetworkSessionJoinError.SessionFull;
            if (refusal != null)
            {
                SendDatagram(from, new byte[] { Refusal, (byte)refusal.Value });
                return;
            }

            string gamertag = new BinaryReader(new MemoryStream(payload, 1, payload.Length - 1)).ReadString();
            Link link = new Link { Remote = from, Id = NextId(), Gamertag = gamertag, Expected = 2, LastHeard = Now };
            SendToClients(Pack(JoinedMsg, w =>
            {
                w.Write(link.Id);
                w.Write(gamertag);
            }), null);
            m_Links.Add(link);
            Send(link, Pack(WelcomeMsg, w =>
            {
                w.Write(link.Id);
                w.Write((byte)m_State);
                WriteProperties(w, m_Properties.ToArray());
                w.Write((byte)m_Links.Count);
                w.Write(m_LocalGamer.Id);
                w.Write(m_LocalGamer.Gamertag);
                foreach (Link other in m_Links)
                {
                    if (other != link)
                    {
                        w.Write(other.Id);
                        w.Write(other.Gamertag);
                    }
                }
            }));
            SendAck(link);
            m_Pending.Add(() => AddGamer(link.Id, gamertag));
        }

        byte NextId()
        {
            do
            {
                m_LastId = (byte)(m_LastId == 255 ? 1 : m_LastId + 1);
            }
            while (m_LastId == m_LocalGamer.Id || m_Links.Exists(l => l.Id == m_LastId));
            return m_LastId;
        }

        /// <summary>
        /// A message that arrived in its turn.
        /// </summary>
        void Handle(Link link, BinaryReader reader)
        {
            byte kind = reader.ReadByte();
            if (m_IsHost)
            {
                if (kind != PacketMsg)
                    return;
                reader.ReadByte();
                byte recipient = reader.ReadByte();
                byte[] data = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
                byte sender = link.Id;
                if (recipient == 0 || recipient == m_LocalGamer.Id)
                    m_Pending.Add(() => Deliver(sender, data));
                if (recipient != m_LocalGamer.Id)
                {
                    byte[] relayed = Pack(PacketMsg, w =>
                    {
                        w.Write(sender);
                        w.Write(recipient);
                        w.Write(data);
                    });
                    foreach (Link other in m_Links)
                    {
                        if (other != link && (recipient == 0 || other.Id == recipient))
                            Send(other, relayed);
                    }
                }
                return;
            }

            switch (kind)
            {
                case WelcomeMsg:
                    byte id = reader.ReadByte();
                    m_State = (NetworkSessionState)reader.ReadByte();
                    m_Properties.CopyFrom(ReadProperties(reader));
                    List<NetworkGamer> remote = new List<NetworkGamer>();
                    int count = reader.ReadByte();
                    for (int i = 0; i < count; i++)
                        remote.Add(new NetworkGamer(this, reader.ReadByte(), reader.ReadString(), i == 0));
                    SetLocalGamer(new LocalNetworkGamer(this, id, m_Joiner, false), remote);
                    m_Answered.Set();
                    break;

                case JoinedMsg:
                    byte joinedId = reader.ReadByte();
                    string gamertag = reader.ReadString();
                    m_Pending.Add(() => AddGamer(joinedId, gamertag));
                    break;

                case LeftMsg:
                    byte leftId = reader.ReadByte();
                    m_Pending.Add(() => RemoveGamer(leftId));
                    break;

                case PropertiesMsg:
                    int?[] values = ReadProperties(reader);
                    m_Pending.Add(() => m_Properties.CopyFrom(values));
                    break;

                case StateMsg:
                    NetworkSessionState state = (NetworkSessionState)reader.ReadByte();
                    m_Pending.Add(() => m_State = state);
                    break;

                case PacketMsg:
                    byte sender = reader.ReadByte();
                    reader.ReadByte();
                    byte[] data = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
                    m_Pending.Add(() => Deliver(sender, data));
                    break;
            }
        }

        /// <summary>
        /// Resends what is not acknowledged, keeps links alive and drops the silent.
        /// </summary>
        void Tick()
        {
            long now = Now;
            foreach (Link link in m_Links.ToArray())
            {
                if (now - link.LastHeard > DropTime)
                {
                    Drop(link, NetworkSessionEndReason.Disconnected);
                    continue;
                }
                if (link.Unacked.Count > 0 && now - link.LastSent >= ResendTime)
                {
                    link.LastSent = now;
                    foreach (KeyValuePair<uint, byte[]> datagram in link.Unacked)
                        SendDatagram(link.Remote, datagram.Value);
                }
                if (now - link.LastAck >= KeepAliveTime)
                    SendAck(link);
            }
        }

        void SendAck(Link link)
        {
            link.LastAck = Now;
            SendDatagram(link.Remote, Pack(Ack, w => w.Write(link.Expected - 1)));
        }

        /// <summary>
        /// A client that left or fell silent leaves the host's session; a host that did ends a client's.
        /// </summary>
        void Drop(Link link, NetworkSessionEndReason reason)
        {
            m_Links.Remove(link);
            if (m_IsHost)
            {
                byte id = link.Id;
                SendToClients(Pack(LeftMsg, w => w.Write(id)), null);
                m_Pending.Add(() => RemoveGamer(id));
            }
            else
            {
                m_Answered.Set();
                m_Pending.Add(() => End(reason));
            }
        }

        #endregion

        #region Wire format

        /// <summary>
        /// A datagram, or a message that a datagram carries: its kind, then what follows.
        /// </summary>
        static byte[] Pack(byte kind, Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(kind);
            write(writer);
            writer.Flush();
            return stream.ToArray();
        }

        static void WriteProperties(BinaryWriter writer, int?[] values)
        {
            foreach (int? value in values)
            {
                writer.Write(value.HasValue);
                writer.Write(value.GetValueOrDefault());
            }
        }

        static int?[] ReadProperties(BinaryReader reader)
        {
            int?[] values = new int?[NetworkSessionProperties.SlotCount];
            for (int i = 0; i < values.Length; i++)
            {
                bool has = reader.ReadBoolean();
                int value = reader.ReadInt32();
                values[i] = has ? value : (int?)null;
            }
            return values;
        }

        #endregion
    }
}
