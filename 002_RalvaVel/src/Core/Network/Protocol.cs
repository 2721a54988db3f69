namespace RalvaVel.Core.Network
{
    /// <summary>
    /// The byte in front of each part of a game packet. Client writes one part after another and
    /// closes the packet with End; its reader takes parts until it meets End, and drops the rest of
    /// a packet at a value it doesn't know.
    /// </summary>
    enum Protocol : byte
    {
        Timestamp = 1,
        Clientinfo,
        Shootinfo,
        Deathinfo,
        Teaminfo,
        Classinfo,
        Serverinfo,
        Statsinfo,
        Otherinfo,
        // The byte Server closes its packets with.
        End = (byte)(SendUpdatesFlags.ShootInfo | SendUpdatesFlags.ServerInfo)
    }

    /// <summary>
    /// The parts Server writes. Client reads them, so each is the Protocol value of the same part.
    /// </summary>
    enum PacketType : byte
    {
        ServerInfo = (byte)Protocol.Serverinfo,
        StatsInfo = (byte)Protocol.Statsinfo,
        Terrain = (byte)Protocol.Otherinfo
    }

    /// <summary>
    /// Server closes each packet with ShootInfo | ServerInfo, which is Protocol.End. The bits sit
    /// above every other Protocol value, so the closing byte can't be read as a part.
    /// </summary>
    [System.Flags]
    enum SendUpdatesFlags : byte
    {
        None = 0,
        ShootInfo = 0x40,
        ServerInfo = 0x80
    }
}
