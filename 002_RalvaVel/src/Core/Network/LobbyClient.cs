using Microsoft.Xna.Framework.Net;

namespace RalvaVel.Core.Network
{
    /// <summary>
    /// The lobby's packet: the sender's team. Every gamer sends it on every lobby frame, so a gamer
    /// who joins later hears everybody's team too. It is written as the game's own team info
    /// (Protocol.Teaminfo, the team, Protocol.End), so one that is still on its way when the match
    /// starts reads there as the same team.
    /// </summary>
    static class LobbyClient
    {
        #region Fields
        static PacketWriter s_Writer = new PacketWriter();
        static PacketReader s_Reader = new PacketReader();
        #endregion

        #region Methods
        /// <summary>
        /// Tells every gamer in the session which team this gamer is on.
        /// </summary>
        public static void WriteLobby(LocalNetworkGamer gamer, GameManager.Team team)
        {
            s_Writer.Write((byte)Protocol.Teaminfo);
            s_Writer.Write((byte)team);
            s_Writer.Write((byte)Protocol.End);
            gamer.SendData(s_Writer, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Reads the teams sent to this gamer into each sender's Tag, as a GameManager.Team. A remote
        /// gamer not heard from yet is put on Red, as the lobby puts those who are there when it
        /// opens, so every Tag holds a team.
        /// </summary>
        public static void ReadLobby(NetworkSession session, LocalNetworkGamer gamer)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(s_Reader, out sender);

                // The local gamer's own team is the lobby's to set, and its broadcast comes back.
                if (!sender.IsLocal && (Protocol)s_Reader.ReadByte() == Protocol.Teaminfo)
                {
                    sender.Tag = (GameManager.Team)s_Reader.ReadByte();
                }
            }

            foreach (NetworkGamer remoteGamer in session.RemoteGamers)
            {
                if (!(remoteGamer.Tag is GameManager.Team))
                {
                    remoteGamer.Tag = GameManager.Team.Red;
                }
            }
        }
        #endregion
    }
}
