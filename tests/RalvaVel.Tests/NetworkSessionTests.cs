/*
 * Runs system-link hosting, finding and joining inside one test process through the Begin/End
 * pairs of Microsoft.Xna.Framework.Net. The static helpers are also what the multiplayer test
 * classes use. Host, Find and Join each wait for their asynchronous call to finish. PumpUntil then
 * calls Update on the sessions until the awaited event, packet or property change has arrived.
 * Gamertags carry the process id so that Find picks out this process's host alone.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// Two system-link sessions of one process over loopback, called as the game calls them.
    /// </summary>
    public class NetworkSessionTests
    {
        /// <summary>
        /// The process id is appended to every gamertag, so hosts made by another test process on
        /// the same network don't match Find's Single.
        /// </summary>
        static readonly string s_Tag = Environment.ProcessId.ToString();

        static SignedInGamer[] Gamer(string name, PlayerIndex player)
        {
            return new[] { new SignedInGamer(name + s_Tag, player) };
        }

        internal static NetworkSession Host(int maxGamers)
        {
            return NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink,
                Gamer("Host", PlayerIndex.One), maxGamers, 0, null, null, null));
        }

        internal static AvailableNetworkSession Find(PlayerIndex player)
        {
            AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(
                NetworkSessionType.SystemLink, Gamer("Client" + player, player), null, null, null));
            // Single fails if no host with this process's tag answers, or if more than one does.
            return found.Single(s => s.HostGamertag == "Host" + s_Tag);
        }

        internal static NetworkSession Join(AvailableNetworkSession available)
        {
            return NetworkSession.EndJoin(NetworkSession.BeginJoin(available, null, null));
        }

        internal static void PumpUntil(Func<bool> done, params NetworkSession[] sessions)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
                foreach (NetworkSession session in sessions)
                    session.Update();
                // The short sleep gives loopback traffic time to arrive between updates. The 5 s
                // limit turns a hang into a failed assert.
                Thread.Sleep(10);
            }
        }

        static byte Receive(LocalNetworkGamer gamer, out NetworkGamer sender)
        {
            PacketReader reader = new PacketReader();
            gamer.ReceiveData(reader, out sender);
            byte value = reader.ReadByte();
            // Each packet must carry exactly one byte. Because the writer is reused for every
            // send, this also shows that each send went out with only the byte just written.
            Assert.Throws<System.IO.EndOfStreamException>(() => reader.ReadByte());
            return value;
        }

        [Fact]
        public void HostedSessionIsFoundJoinedCarriesPacketsAndEndsWithItsHost()
        {
            NetworkSession host = Host(8);
            host.SessionProperties[0] = 1;
            host.SessionProperties[1] = 2;

            AvailableNetworkSession available = Find(PlayerIndex.Two);
            Assert.Equal(1, available.CurrentGamerCount);
            // Eight slots less the host's own gamer leave 7 open, as the host plus one client in a
            // session of 2 leave 0 later.
            Assert.Equal(7, available.OpenPublicGamerSlots);
            Assert.Equal(2, available.SessionProperties[1]);
            Assert.True(available.QualityOfService.IsAvailable);

            NetworkGamer joined = null;
            host.GamerJoined += (s, e) => joined = e.Gamer;
            NetworkSession client = Join(available);
            // Only the host is updated, since GamerJoined is raised on the host's side.
            PumpUntil(() => joined != null, host);

            // Ids agree on both machines, are distinct and never 0.
            LocalNetworkGamer hostGamer = host.LocalGamers[0], clientGamer = client.LocalGamers[0];
            Assert.Equal(clientGamer.Id, joined.Id);
            Assert.Equal("ClientTwo" + s_Tag, joined.Gamertag);
            NetworkGamer hostSeen = client.RemoteGamers.Single();
            Assert.True(hostSeen.IsHost && !client.IsHost);
            Assert.Equal(hostGamer.Id, hostSeen.Id);
            Assert.NotEqual(hostGamer.Id, clientGamer.Id);
            Assert.DoesNotContain((byte)0, client.AllGamers.Select(g => g.Id));
            Assert.Equal(1, client.SessionProperties[0]);

            // A packet to the host reaches the host only; the host's broadcasts reach everyone, the
            // host too, in order and from the host.
            PacketWriter writer = new PacketWriter();
            writer.Write((byte)7);
            clientGamer.SendData(writer, SendDataOptions.InOrder, hostSeen);
            PumpUntil(() => hostGamer.IsDataAvailable, host, client);
            NetworkGamer sender;
            Assert.Equal(7, Receive(hostGamer, out sender));
            Assert.Same(joined, sender);

            // The property is changed before the broadcasts. The client reading 0 at the end shows
            // the change reached it along with the packets.
            host.SessionProperties[0] = 0;
            writer.Write((byte)1);
            hostGamer.SendData(writer, SendDataOptions.ReliableInOrder);
            writer.Write((byte)2);
            hostGamer.SendData(writer, SendDataOptions.ReliableInOrder);
            foreach (LocalNetworkGamer gamer in new[] { clientGamer, hostGamer })
            {
                PumpUntil(() => gamer.IsDataAvailable, host, client);
                Assert.Equal(1, Receive(gamer, out sender));
                Assert.Equal(hostGamer.Id, sender.Id);
                PumpUntil(() => gamer.IsDataAvailable, host, client);
                Assert.Equal(2, Receive(gamer, out sender));
            }
            Assert.False(clientGamer.IsDataAvailable);
            Assert.Equal(0, client.SessionProperties[0]);

            // The host leaving ends the client's session.
            NetworkSessionEndReason? reason = null;
            // The handler is attached before the host is disposed, so the end is not missed.
            client.SessionEnded += (s, e) => reason = e.EndReason;
            host.Dispose();
            PumpUntil(() => reason != null, client);
            Assert.Equal(NetworkSessionEndReason.HostEndedSession, reason);
            Assert.Equal(NetworkSessionState.Ended, client.SessionState);
            client.Dispose();
        }

        [Fact]
        public void JoiningAFullOrPlayingSessionFails()
        {
            // A session of two is full once the client joins, so a third gamer's join must fail.
            NetworkSession host = Host(2);
            NetworkSession client = Join(Find(PlayerIndex.Two));
            try
            {
                AvailableNetworkSession available = Find(PlayerIndex.Three);
                Assert.Equal(0, available.OpenPublicGamerSlots);
                NetworkSessionJoinException full = Assert.Throws<NetworkSessionJoinException>(() => Join(available));
                Assert.Equal(NetworkSessionJoinError.SessionFull, full.JoinError);

                host.StartGame();
                PumpUntil(() => client.SessionState == NetworkSessionState.Playing, client);
                // The stale listing still shows the session full. The expected SessionNotJoinable
                // means the playing state is what the join reports here.
                NetworkSessionJoinException playing = Assert.Throws<NetworkSessionJoinException>(() => Join(available));
                Assert.Equal(NetworkSessionJoinError.SessionNotJoinable, playing.JoinError);
            }
            finally
            {
                // Both sessions are disposed even when an assert fails, so no leftover host
                // answers a later test's Find.
                client.Dispose();
                host.Dispose();
            }
        }
    }
}
