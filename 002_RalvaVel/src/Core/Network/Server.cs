/*
 * Serializes game state into packets and sends each one from a local gamer into the network
 * session. Each write method builds a new PacketWriter, writes a PacketType byte first, then its
 * own fields, and ends with the same byte holding the combined ShootInfo and ServerInfo flags. The
 * NetworkSession passed to the constructor supplies the gamer list that the stats packet walks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.Globals;
using RalvaVel.GameObjects.Players;

namespace RalvaVel.Core.Network
{
    public class Server
    {
        private NetworkSession m_Session;
        private PacketReader m_PacketReader = new PacketReader();
        

        protected PacketReader PacketReader
        {
            get { return m_PacketReader; }
            set { m_PacketReader = value; }
        }
        protected NetworkSession Session
        {
            get { return m_Session; }
            set { m_Session = value; }
        }

        public Server(NetworkSession session)
        {
            Session = session;
        }

        private void ReadShootInfo(BasePlayer player)
        {

        }

        public void WriteShootInfo(LocalNetworkGamer gamer, BasePlayer player)
        {

        }

        public void WriteServerInfo(LocalNetworkGamer gamer, BasePlayer player)
        {
            // The field order is the wire format a reader must mirror: type byte, half-precision
            // timer, level byte, red and blue scores as ushort, then the flags byte. The casts
            // truncate, so a score of 70000 arrives as 4464.
            PacketWriter packet = new PacketWriter();
            packet.Write((byte)PacketType.ServerInfo);
            packet.Write(NetworkHelper.PackFloatToHalfSingle(g.GameManager.GameTimer));
            packet.Write((byte)g.GameManager.LevelManager.ActiveLevel);
            packet.Write((ushort)g.GameManager.RedScore);
            packet.Write((ushort)g.GameManager.BlueScore);
            packet.Write((byte)(SendUpdatesFlags.ShootInfo |
                                  SendUpdatesFlags.ServerInfo));
            gamer.SendData(packet, SendDataOptions.ReliableInOrder);
        }

        public void WriteStatsInfo(LocalNetworkGamer gamer)
        {
            PacketWriter packet = new PacketWriter();
            BasePlayer player;
            // Each gamer adds its own type byte, Id, kills and deaths as ushort, so the record
            // repeats once per gamer before a single trailing flags byte. Every gamer's Tag must
            // hold a BasePlayer.
            foreach (NetworkGamer networkGamer in Session.AllGamers)
            {
                player = networkGamer.Tag as BasePlayer;
                packet.Write((byte)PacketType.StatsInfo);
                packet.Write(networkGamer.Id);
                packet.Write((ushort)player.Kills);
                packet.Write((ushort)player.Deaths);
            }

            packet.Write((byte)(SendUpdatesFlags.ShootInfo |
                                  SendUpdatesFlags.ServerInfo));
            // InOrder keeps ordering but is not reliable, so a lost stats packet is not resent,
            // unlike the ReliableInOrder packets.
            gamer.SendData(packet, SendDataOptions.InOrder);
        }

        public void WriteOtherInfo(LocalNetworkGamer gamer, BasePlayer player)
        {
            PacketWriter packet = new PacketWriter();
            // Carries only the Terrain type byte and the flags byte, with no payload in between.
            packet.Write((byte)PacketType.Terrain);
            packet.Write((byte)(SendUpdatesFlags.ShootInfo |
                                  SendUpdatesFlags.ServerInfo));
            gamer.SendData(packet, SendDataOptions.ReliableInOrder);
        }
    }
}
