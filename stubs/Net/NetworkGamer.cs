// Stand-in for XNA 3.1's NetworkGamer, LocalNetworkGamer and GamerCollection (Microsoft.Xna.Framework.Net),
// written from the game's callers. A gamer object lives as long as the gamer stays in the session on
// this machine; its Tag is this machine's own. The transport is described at the top of NetworkSession.cs.

using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A read-only list of gamers. A session hands out a new one whenever its gamers change, so a
    /// list being enumerated never changes under the enumerator.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers) : base(gamers) { }
    }

    public class NetworkGamer : Gamer
    {
        #region Fields

        internal readonly NetworkSession m_Session;

        #endregion

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost)
        {
            m_Session = session;
            Id = id;
            Gamertag = gamertag;
            IsHost = isHost;
        }

        #region Properties

        /// <summary>
        /// Given by the host; the same on every machine, unique in the session and never 0.
        /// </summary>
        public byte Id { get; private set; }

        public bool IsHost { get; private set; }

        public virtual bool IsLocal
        {
            get { return false; }
        }

        public bool HasLeftSession { get; internal set; }

        #endregion
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        #region Fields

        // Packets that have reached this gamer; filled only in NetworkSession.Update, guarded by the
        // session's lock.
        readonly Queue<KeyValuePair<byte[], NetworkGamer>> m_Received = new Queue<KeyValuePair<byte[], NetworkGamer>>();

        #endregion

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer, bool isHost)
            : base(session, id, signedInGamer.Gamertag, isHost)
        {
            SignedInGamer = signedInGamer;
        }

        #region Properties

        public override bool IsLocal
        {
            get { return true; }
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get { lock (m_Session.m_Lock) return m_Received.Count > 0; }
        }

        #endregion

        #region Sending and receiving

        /// <summary>
        /// Sends to every gamer in the session, this one included. The writer is emptied.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            m_Session.Send(this, data.TakeData(), null);
        }

        /// <summary>
        /// Sends to one gamer only. The writer is emptied.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            m_Session.Send(this, data.TakeData(), recipient);
        }

        /// <summary>
        /// Loads the next packet into the reader and names its sender; returns its size.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte[], NetworkGamer> packet;
            lock (m_Session.m_Lock)
                packet = m_Received.Dequeue();
            data.Load(packet.Key);
            sender = packet.Value;
            return packet.Key.Length;
        }

        internal void Deliver(byte[] data, NetworkGamer sender)
        {
            lock (m_Session.m_Lock)
                m_Received.Enqueue(new KeyValuePair<byte[], NetworkGamer>(data, sender));
        }

        /// <summary>
        /// There is no voice here: nothing is recorded or sent.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable) { }

        #endregion
    }
}
