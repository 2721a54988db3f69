using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Core.Network;
using RalvaVel.GameObjects.Players;
using RalvaVel.Globals;
using RalvaVel.Levels;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// A host and a client that joined it: two system-link sessions of one process over loopback.
    /// </summary>
    public class MultiplayerTests : IDisposable
    {
        readonly NetworkSession m_Host, m_Client;

        public MultiplayerTests()
        {
            m_Host = NetworkSessionTests.Host(8);
            m_Client = NetworkSessionTests.Join(NetworkSessionTests.Find(PlayerIndex.Two));
            PumpUntil(() => m_Host.AllGamers.Count == 2);
        }

        public void Dispose()
        {
            m_Client.Dispose();
            m_Host.Dispose();
            g.GameManager = null;
        }

        void PumpUntil(Func<bool> done)
        {
            NetworkSessionTests.PumpUntil(done, m_Host, m_Client);
        }

        // Players only as the packets use them (Tag, kills and deaths): nothing of the match is built.
        static T Bare<T>()
        {
            return (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        }

        [Fact]
        public void ServerInfoThenStatsInfoReadByTheClientGiveBackWhatTheHostWrote()
        {
            GameManager match = Bare<GameManager>();
            typeof(GameManager).GetField("m_LevelManager", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(match, Bare<LevelManager>());
            g.GameManager = match;
            foreach (NetworkGamer gamer in m_Host.AllGamers)
            {
                BasePlayer player = Bare<RemotePlayer>();
                player.Kills = gamer.Id + 2;
                player.Deaths = gamer.Id + 5;
                gamer.Tag = player;
            }
            foreach (NetworkGamer gamer in m_Client.AllGamers)
                gamer.Tag = Bare<RemotePlayer>();

            match.GameTimer = 123.5f;
            match.RedScore = 4;
            match.BlueScore = 300;
            Server server = new Server(m_Host);
            server.WriteServerInfo(m_Host.LocalGamers[0], null);
            server.WriteStatsInfo(m_Host.LocalGamers[0]);
            match.GameTimer = match.RedScore = match.BlueScore = 0;

            // The level byte lies between the timer and the scores: the client skips it, and every
            // field after it reads right only if it is where the client expects it.
            Client client = new Client(m_Client);
            PumpUntil(() =>
            {
                client.ReadGameStateFromSession(m_Client.LocalGamers[0]);
                return m_Client.AllGamers.All(gamer => ((BasePlayer)gamer.Tag).Deaths != 0);
            });
            Assert.Equal(123.5f, match.GameTimer);
            Assert.Equal(4, match.RedScore);
            Assert.Equal(300, match.BlueScore);
            foreach (NetworkGamer gamer in m_Client.AllGamers)
            {
                Assert.Equal(gamer.Id + 2, ((BasePlayer)gamer.Tag).Kills);
                Assert.Equal(gamer.Id + 5, ((BasePlayer)gamer.Tag).Deaths);
            }
        }

        [Fact]
        public void TeamWrittenInTheLobbyIsReadIntoTheSendersTagOnTheOtherSide()
        {
            LocalNetworkGamer hostGamer = m_Host.LocalGamers[0];
            NetworkGamer clientOnHost = m_Host.RemoteGamers.Single();

            // Not heard from yet, the gamer who joined is on Red.
            LobbyClient.ReadLobby(m_Host, hostGamer);
            Assert.Equal(GameManager.Team.Red, clientOnHost.Tag);

            LobbyClient.WriteLobby(m_Client.LocalGamers[0], GameManager.Team.Blue);
            PumpUntil(() =>
            {
                LobbyClient.ReadLobby(m_Host, hostGamer);
                return GameManager.Team.Blue.Equals(clientOnHost.Tag);
            });
        }
    }
}
