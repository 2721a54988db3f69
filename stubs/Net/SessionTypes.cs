// Stand-in for the small types of XNA 3.1's Microsoft.Xna.Framework.Net (system link), written from
// the game's callers: the enums, the exceptions, the event arguments, the session properties and the
// sessions a search finds. The transport is described at the top of NetworkSession.cs.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    #region Enums

    public enum NetworkSessionType
    {
        SystemLink,
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended,
    }

    /// <summary>
    /// Over loopback every packet is delivered reliably and in order, whichever option is given.
    /// </summary>
    public enum SendDataOptions
    {
        InOrder,
        ReliableInOrder,
    }

    public enum NetworkSessionJoinError
    {
        SessionFull,
        SessionNotFound,
        SessionNotJoinable,
    }

    public enum NetworkSessionEndReason
    {
        HostEndedSession,
        RemovedByHost,
        Disconnected,
    }

    #endregion

    #region Exceptions

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
        public NetworkException(string message, Exception inner) : base(message, inner) { }
    }

    public class NetworkNotAvailableException : NetworkException
    {
        public NetworkNotAvailableException(string message, Exception inner) : base(message, inner) { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("Joining the session failed: " + joinError)
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }

    #endregion

    #region Event arguments

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    /// <summary>
    /// An accepted invitation: the gamer who accepted it.
    /// </summary>
    public class InviteAcceptedEventArgs : EventArgs
    {
        internal InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    #endregion

    #region Session properties

    /// <summary>
    /// Eight int? slots. Only the host writes them; its writes reach every member of the session
    /// (after their next Update) and every later search.
    /// </summary>
    public class NetworkSessionProperties
    {
        internal const int SlotCount = 8;

        int?[] m_Values = new int?[SlotCount];
        internal Action Changed;

        internal NetworkSessionProperties() { }

        public int? this[int index]
        {
            get { lock (m_Values) return m_Values[index]; }
            set
            {
                lock (m_Values) m_Values[index] = value;
                if (Changed != null)
                    Changed();
            }
        }

        internal int?[] ToArray()
        {
            lock (m_Values) return (int?[])m_Values.Clone();
        }

        internal void CopyFrom(int?[] values)
        {
            lock (m_Values) Array.Copy(values, m_Values, SlotCount);
        }
    }

    #endregion

    #region Found sessions

    /// <summary>
    /// The round trip measured by the search's own probes.
    /// </summary>
    public class QualityOfService
    {
        internal TimeSpan m_Total;
        internal int m_Samples;

        public bool IsAvailable
        {
            get { return m_Samples > 0; }
        }

        public TimeSpan AverageRoundtripTime
        {
            get { return m_Samples == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(m_Total.Ticks / m_Samples); }
        }
    }

    /// <summary>
    /// A session that answered a search, as it was when it answered.
    /// </summary>
    public class AvailableNetworkSession
    {
        internal IPEndPoint m_Host;
        internal List<SignedInGamer> m_LocalGamers;

        public string HostGamertag { get; internal set; }
        public int CurrentGamerCount { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }
        public NetworkSessionProperties SessionProperties { get; internal set; }
        public QualityOfService QualityOfService { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        /// <summary>
        /// A search holds nothing open once it has finished.
        /// </summary>
        public void Dispose() { }
    }

    #endregion
}
