using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Core.Network;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Networking;
using RalvaVel.ScreenSystem.Screens;
using Xunit;

using static RalvaVel.Tests.TestGame;

namespace RalvaVel.Tests
{
    /// <summary>
    /// Issue 14: the game, run a frame at a time as Program.Main makes it (needs DISPLAY), hosts and
    /// finds system-link sessions from its main menu, pressed on the virtual pad, and joins the one
    /// an accepted invitation names (issue 19). The other machine is a session of the replacement
    /// in this test, speaking through the game's LobbyClient.
    /// </summary>
    public class MultiplayerSessionTests : IDisposable
    {
        readonly GameCore m_Game = TestGame.Game;
        NetworkSession m_Other;

        public MultiplayerSessionTests()
        {
            // As StartUpScreen leaves it: a profile signed in on pad one, and the main menu.
            TestGame.SignInWithoutScreens();
            g.ScreenManager.AddScreen(new BackgroundScreen(), null);
            g.ScreenManager.AddScreen(new MainMenuScreen(), PlayerIndex.One);
            TestGame.Frames(2);
        }

        public void Dispose()
        {
            TestGame.EndSystemLink(m_Other);
        }

        void RunUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 8000, "timed out");
                TestGame.Frames(1);
                if (m_Other != null)
                    m_Other.Update();
            }
        }

        /// <summary>
        /// Host Game from the main menu, and the other machine's search and join: returns the game's
        /// session once the joiner is in its lobby.
        /// </summary>
        NetworkSession HostAndJoin()
        {
            Guide.SetLicenseForTests(false);
            TestGame.Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            RunUntil(() => Screen<LobbyScreen>() != null);
            NetworkSession host = GameSession;
            Assert.True(host.IsHost);

            // Only the pad that hosts plays the lobby: keys the virtual pad follows aren't read twice.
            Assert.Equal(PlayerIndex.One, Screen<LobbyScreen>().ControllingPlayer);

            // The other machine finds the session as the list shows it, and joins.
            AvailableNetworkSession found = NetworkSession.EndFind(NetworkSession.BeginFind(
                NetworkSessionType.SystemLink, OtherGamer(), null, null, null)).Single();
            Assert.Equal(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, found.HostGamertag);
            Assert.Equal(new int[] { 1, 7 }, new[] { found.CurrentGamerCount, found.OpenPublicGamerSlots });
            Assert.Equal(new int?[] { 0, 0 }, new[] { found.SessionProperties[0], found.SessionProperties[1] });
            Assert.True(found.QualityOfService.IsAvailable);
            m_Other = NetworkSession.EndJoin(NetworkSession.BeginJoin(found, null, null));
            RunUntil(() => host.RemoteGamers.Count == 1);
            return host;
        }

        [Fact]
        public void HostGameOpensTheLobbyWhereTheJoinerGetsATeamAndBothSeeTheChoicesUntilStartGame()
        {
            NetworkSession host = HostAndJoin();
            LocalNetworkGamer other = m_Other.LocalGamers[0];
            TestGame.Frames(1);
            Assert.IsType<GameManager.Team>(host.RemoteGamers[0].Tag);

            // Its swap to Blue reaches the host's lobby; the host's swap and level reach it.
            NetworkGamer hostOnOther = m_Other.FindGamerById(host.LocalGamers[0].Id);
            TestGame.Press(Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            RunUntil(() =>
            {
                LobbyClient.WriteLobby(other, GameManager.Team.Blue);
                LobbyClient.ReadLobby(m_Other, other);
                return GameManager.Team.Blue.Equals(host.RemoteGamers[0].Tag)
                    && GameManager.Team.Blue.Equals(hostOnOther.Tag) && m_Other.SessionProperties[0] == 1;
            });

            TestGame.Press(Buttons.DPadUp, Buttons.DPadUp, Buttons.DPadUp, Buttons.A);
            RunUntil(() => m_Other.SessionState == NetworkSessionState.Playing && Screen<GameplayScreen>() != null);
            Assert.Equal(NetworkSessionState.Playing, host.SessionState);
        }

        [Fact]
        public void BInTheHostsLobbyAsksFirstAndYesEndsTheSessionForTheJoiner()
        {
            HostAndJoin();
            TestGame.Press(Buttons.B);
            Assert.Equal(Resources.ConfirmEndSession, Screen<MessageBoxScreen>().Message);
            Assert.NotNull(Screen<LobbyScreen>());

            TestGame.Press(Buttons.A);
            RunUntil(() => m_Other.SessionState == NetworkSessionState.Ended && Screen<MainMenuScreen>() != null);
            Assert.Null(GameSession);
            Assert.Null(Screen<LobbyScreen>());
            Assert.Equal(PlayerIndex.One, Screen<MainMenuScreen>().ControllingPlayer);
        }

        [Fact]
        public void FindGameSaysNoGamesFoundThenListsAHostAndJoinsItsLobby()
        {
            Guide.SetLicenseForTests(false);
            TestGame.Press(Buttons.DPadDown, Buttons.A);
            RunUntil(() => Screen<MessageBoxScreen>() != null);
            TestGame.Press(Buttons.B);

            m_Other = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink,
                OtherGamer(), 8, 0, null, null, null));
            m_Other.SessionProperties[0] = 1;
            TestGame.Press(Buttons.A);
            RunUntil(() => Screen<JoinSessionScreen>() != null);
            TestGame.Press(Buttons.A);
            RunUntil(() => Screen<LobbyScreen>() != null);

            // The host hears the joiner, who has taken the team with fewer players.
            Assert.False(GameSession.IsHost);
            RunUntil(() =>
            {
                LobbyClient.ReadLobby(m_Other, m_Other.LocalGamers[0]);
                return m_Other.RemoteGamers.Count == 1 && GameManager.Team.Blue.Equals(m_Other.RemoteGamers[0].Tag);
            });
            TestGame.Press(Buttons.A);
            RunUntil(() =>
            {
                LobbyClient.ReadLobby(m_Other, m_Other.LocalGamers[0]);
                return GameManager.Team.Red.Equals(m_Other.RemoteGamers[0].Tag);
            });

            // The host leaves: the game says so and goes back to the main menu of the pad that plays.
            m_Other.Dispose();
            m_Other = null;
            RunUntil(() => Screen<MainMenuScreen>() != null && Screen<MessageBoxScreen>() != null);
            Assert.Equal(Resources.ErrorHostEndedSession, Screen<MessageBoxScreen>().Message);
            Assert.Null(GameSession);
            Assert.Equal(PlayerIndex.One, Screen<MainMenuScreen>().ControllingPlayer);
        }

        [Fact]
        public void AnAcceptedInvitationJoinsTheInvitedSessionAndOneToAnEndedSessionSaysWhy()
        {
            Guide.SetLicenseForTests(false);
            m_Other = NetworkSessionTests.Host(8);
            AvailableNetworkSession invited = NetworkSessionTests.Find(PlayerIndex.Two);
            SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];

            // Each game this process has made subscribed to the static event: the kept game's stays.
            FieldInfo accepted = typeof(NetworkSession).GetField("InviteAccepted", BindingFlags.Static | BindingFlags.NonPublic);
            accepted.SetValue(null, Delegate.Combine(((Delegate)accepted.GetValue(null)).GetInvocationList()
                .Where(handler => handler.Target == m_Game).ToArray()));

            NetworkSession.AcceptInvitation(gamer, invited);
            RunUntil(() => Screen<LobbyScreen>() != null);
            Assert.Single(m_Game.Components.OfType<NetworkSessionComponent>());
            Assert.Equal(m_Other.LocalGamers[0].Gamertag, GameSession.RemoteGamers.Single().Gamertag);
            RunUntil(() => m_Other.RemoteGamers.Count == 1);
            Assert.Equal(gamer.Gamertag, m_Other.RemoteGamers[0].Gamertag);

            // The host ends the session; an invitation to it is then refused.
            m_Other.Dispose();
            m_Other = null;
            RunUntil(() => GameSession == null && Screen<MainMenuScreen>() != null);
            NetworkSession.AcceptInvitation(gamer, invited);
            RunUntil(() => Screen<NetworkErrorScreen>() != null);
            Assert.Null(GameSession);
            Assert.Null(Screen<LobbyScreen>());
        }

        [Fact]
        public void InTrialModeHostGameDoesNothing()
        {
            TestGame.Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            TestGame.Frames(5);
            Assert.Null(Screen<NetworkBusyScreen>());
            Assert.Null(GameSession);
            Assert.IsType<MainMenuScreen>(g.ScreenManager.GetScreens().Last());
        }
    }
}
