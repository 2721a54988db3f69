using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// The sessions Find Game found, one row each. Picking one joins it behind the busy screen and
    /// opens its lobby; a failed join says why and leaves the list up. Back closes the list.
    /// </summary>
    class JoinSessionScreen : MenuScreen
    {
        #region Fields

        AvailableNetworkSessionCollection availableSessions;

        #endregion

        #region Initialization

        /// <summary>
        /// A found session is joined as it was found, so the session type takes no part here.
        /// </summary>
        public JoinSessionScreen(AvailableNetworkSessionCollection availableSessions, NetworkSessionType sessionType)
            : base(Resources.JoinGame)
        {
            this.availableSessions = availableSessions;

            foreach (AvailableNetworkSession availableSession in availableSessions)
            {
                AvailableSessionMenuEntry menuEntry = new AvailableSessionMenuEntry(availableSession);
                menuEntry.Selected += AvailableSessionMenuEntrySelected;
                MenuEntries.Add(menuEntry);
            }
        }

        #endregion

        #region Handle Input

        void AvailableSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            AvailableNetworkSession availableSession = ((AvailableSessionMenuEntry)sender).AvailableSession;

            try
            {
                IAsyncResult asyncResult = NetworkSession.BeginJoin(availableSession, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult, 0);
                busyScreen.OperationCompleted += JoinSessionOperationCompleted;

                ScreenManager.AddScreen(busyScreen, e.PlayerIndex);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), e.PlayerIndex);
            }
        }

        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // Joined: the lobby takes this list's place over the main menu.
            if (NetworkSessionComponent.EndJoin(ScreenManager, NetworkSession.EndJoin, e.AsyncResult, ControllingPlayer))
            {
                availableSessions.Dispose();
                ExitScreen();
            }
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            availableSessions.Dispose();

            base.OnCancel(playerIndex);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            DrawInterface(gameTime, Globals.g.SpriteBatch, Globals.g.MenuFont, ScreenManager.GraphicsDevice.Viewport);

            base.Draw(gameTime);
        }

        #endregion
    }
}
