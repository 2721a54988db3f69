using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Core.SoundEngine;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Keeps the network session of the lobby and the match. The session is a game service (the
    /// loading screen reads it from there) and is updated every frame; gamers who join or leave are
    /// told of, and a session that ends says why and goes back to the main menu. Leaving asks first.
    /// </summary>
    class NetworkSessionComponent : GameComponent
    {
        #region Fields

        ScreenManager m_ScreenManager;
        NetworkSession m_Session;
        IMessageDisplay m_MessageDisplay;

        // Why the session ended; set by SessionEnded, which the session raises in its Update.
        string m_EndMessage;

        #endregion

        #region Initialization

        NetworkSessionComponent(ScreenManager screenManager, NetworkSession session)
            : base(screenManager.Game)
        {
            m_ScreenManager = screenManager;
            m_Session = session;

            // The session is updated before the screens, so a gamer who joins is in the lobby's
            // Update (which gives the gamer a team) before the lobby draws the teams.
            UpdateOrder = -1;

            IServiceProvider services = screenManager.Game.Services;
            if (services.GetService(typeof(IMessageDisplay)) == null)
            {
                screenManager.Game.Services.AddService(typeof(IMessageDisplay), new MessageDisplay());
            }
            m_MessageDisplay = (IMessageDisplay)services.GetService(typeof(IMessageDisplay));

            m_Session.GamerJoined += GamerJoined;
            m_Session.GamerLeft += GamerLeft;
            m_Session.SessionEnded += SessionEnded;
        }

        /// <summary>
        /// Takes a session that was just created or joined into the game's keeping.
        /// </summary>
        public static void Create(ScreenManager screenManager, NetworkSession session)
        {
            Game game = screenManager.Game;

            game.Services.AddService(typeof(NetworkSession), session);
            game.Components.Add(new NetworkSessionComponent(screenManager, session));
        }

        /// <summary>
        /// The gamers a session is created or looked for with: the one signed in on the pad that
        /// asked. A system-link session is played on a local profile, whatever its privileges.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

            // NetworkErrorScreen tells the player that nobody is signed in to do this.
            if (gamer == null)
                throw new GamerPrivilegeException();

            return new SignedInGamer[] { gamer };
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            // Joins, leaves, packets and the end of the session all come in here.
            m_Session.Update();

            if (m_EndMessage != null)
            {
                Close();

                // The lobby keeps the menu music playing; a match stopped it.
                if (Globals.g.GameType == GameType.MultiPlayer)
                    Globals.g.Game.AudioCaller.music_menu(StateController.start);

                // The menu listens to the pad that plays, as StartUpScreen opened it: Host and
                // Find make the session with the gamer signed in on that pad.
                LoadingScreen.Load(m_ScreenManager, false, Globals.g.ControllingPlayer, new BackgroundScreen(), new MainMenuScreen(),
                    new MessageBoxScreen(m_EndMessage, false));
            }
        }

        #endregion

        #region Session events

        void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            m_MessageDisplay.ShowMessage(Resources.MessageGamerJoined, e.Gamer.Gamertag);
        }

        void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            m_MessageDisplay.ShowMessage(Resources.MessageGamerLeft, e.Gamer.Gamertag);
        }

        void SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            switch (e.EndReason)
            {
                case NetworkSessionEndReason.HostEndedSession:
                    m_EndMessage = Resources.ErrorHostEndedSession;
                    break;
                case NetworkSessionEndReason.RemovedByHost:
                    m_EndMessage = Resources.ErrorRemovedByHost;
                    break;
                default:
                    m_EndMessage = Resources.ErrorDisconnected;
                    break;
            }
        }

        #endregion

        #region Leaving

        /// <summary>
        /// Asks the player to confirm, then leaves the session (the host's leaving ends it for
        /// everyone) and goes back to the main menu.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            NetworkSessionComponent component = Find(screenManager.Game);
            if (component == null)
                return;

            string message = component.m_Session.IsHost ? Resources.ConfirmEndSession : Resources.ConfirmLeaveSession;
            MessageBoxScreen confirmBox = new MessageBoxScreen(message);

            confirmBox.Accepted += (sender, e) =>
            {
                component.Close();
                LoadingScreen.Load(screenManager, false, Globals.g.ControllingPlayer, new BackgroundScreen(), new MainMenuScreen());
            };

            screenManager.AddScreen(confirmBox, playerIndex);
        }

        /// <summary>
        /// Leaves the session being played, if any, and joins the session the invitation names
        /// from the main menu, as a session picked from the list is joined.
        /// </summary>
        public static void InviteAccepted(ScreenManager screenManager, InviteAcceptedEventArgs e)
        {
            NetworkSessionComponent component = Find(screenManager.Game);
            if (component != null)
                component.Close();

            PlayerIndex playerIndex = e.Gamer.PlayerIndex;
            GameScreen joinScreen;
            try
            {
                IAsyncResult asyncResult = NetworkSession.BeginJoinInvited(new SignedInGamer[] { e.Gamer }, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult, 0);
                busyScreen.OperationCompleted += (sender, args) =>
                    EndJoin(screenManager, NetworkSession.EndJoinInvited, args.AsyncResult, playerIndex);
                joinScreen = busyScreen;
            }
            catch (Exception exception)
            {
                joinScreen = new NetworkErrorScreen(exception);
            }

            LoadingScreen.Load(screenManager, false, playerIndex, new BackgroundScreen(), new MainMenuScreen(), joinScreen);
        }

        /// <summary>
        /// Ends a join begun behind a NetworkBusyScreen: the joined session is kept and its lobby
        /// opens, or NetworkErrorScreen says why the join failed. True when joined.
        /// </summary>
        internal static bool EndJoin(ScreenManager screenManager, Func<IAsyncResult, NetworkSession> endJoin,
            IAsyncResult asyncResult, PlayerIndex? playerIndex)
        {
            try
            {
                NetworkSession session = endJoin(asyncResult);

                Create(screenManager, session);
                screenManager.AddScreen(new LobbyScreen(session), playerIndex);
                return true;
            }
            catch (Exception exception)
            {
                screenManager.AddScreen(new NetworkErrorScreen(exception), playerIndex);
                return false;
            }
        }

        /// <summary>
        /// Lets go of the session and leaves it; a second call does nothing.
        /// </summary>
        void Close()
        {
            if (!Game.Components.Remove(this))
                return;

            m_Session.GamerJoined -= GamerJoined;
            m_Session.GamerLeft -= GamerLeft;
            m_Session.SessionEnded -= SessionEnded;

            Game.Services.RemoveService(typeof(NetworkSession));
            m_Session.Dispose();
        }

        static NetworkSessionComponent Find(Game game)
        {
            foreach (IGameComponent component in game.Components)
            {
                if (component is NetworkSessionComponent)
                    return (NetworkSessionComponent)component;
            }
            return null;
        }

        #endregion
    }
}
