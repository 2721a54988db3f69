using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.ScreenSystem.Screens
{
    using Core.ScreenSystem.Screens;
    using Globals;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;
    using Networking;
    using System;

    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        // Networking mode used for hosting and finding sessions.
        NetworkSessionType sessionType;
        Texture2D m_Arrow; //Arrow drawn in the background of the menu
        Vector2 m_ArrowOrigin; //Origin of the arrow
        Vector2 m_StartPosition; //Starting position to begin drawing menu options from
        Vector2 m_Position; //Current position from which to draw next menu option
        /// <summary>
        /// Set from the menu font's line spacing in LoadContent; Draw multiplies it by 1.25 or 1.5
        /// between rows.
        /// </summary>
        float yOffset; //Vertical spacing between menu options
        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen(): base("")
        {
            // Reset every time this screen is constructed, so the main menu always starts with no
            // game type chosen.
            Globals.g.GameType = GameType.Unknown;
            //We have to have it be able to be exited, because the options menu can open it
            CanBeCanceled = true;
            // We default to the system link networking mode.
            sessionType = NetworkSessionType.SystemLink;
            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Practice");
            MenuEntry findGameMenuEntry = new MenuEntry("Find Game");
            MenuEntry hostGameMenuEntry = new MenuEntry("Host Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit Game");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            // Exit Game goes through the same confirmation box as pressing cancel on the menu.
            exitMenuEntry.Selected += OnCancel;
            findGameMenuEntry.Selected += FindSessionsMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            hostGameMenuEntry.Selected += CreateSessionMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(findGameMenuEntry);
            MenuEntries.Add(hostGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            // Jungle ambience is stopped whenever this screen is constructed.
            g.Game.AudioCaller.ambience_jungle(Core.SoundEngine.StateController.stop);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        { }

        /// <summary>
        /// LoadContent
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            // Menu rows start centred horizontally, 250 pixels above the bottom; on a 1280x720
            // viewport that is (640, 470).
            m_StartPosition = new Vector2(viewport.Width / 2, viewport.Height - 250);
            yOffset = g.MenuFont.LineSpacing;

            m_Arrow = g.Game.Content.Load<Texture2D>("arrow");

            // A centre origin makes the arrow position and vertical flip work about its middle;
            // integer division drops the half pixel of an odd size.
            m_ArrowOrigin = new Vector2(m_Arrow.Width / 2, m_Arrow.Height / 2); //Center of the arrow
        }
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new SinglePlayerScreen());
        }
        void controlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new RalvaVel.Core.ScreenSystem.Screens.Controls(), null);
        }
        /// <summary>
        /// Event handler for when the Create Session menu entry is selected.
        /// </summary>
        void CreateSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode Host Game does nothing and shows no message.
            if (Guide.IsTrialMode)
                return;

            try
            {
                // Decide who is going to be our initial session host.
                var gamers = NetworkSessionComponent.ChooseGamers(sessionType, e.PlayerIndex);

                // Start an asynchronous BeginCreate operation.
                IAsyncResult asyncResult = NetworkSession.BeginCreate(sessionType, gamers,
                                                                      8, 0, null, null, null);

                // Activate the "Please wait..." screen, which will watch this async operation
                // and display the results when it completes. This not only prevents the player
                // from trying to do anything during the operation, but also blocks their guide.
                // Otherwise the user could flip over to a different gamer, ruining all sorts of
                // things that would assume the original player is the one who initiated the action.
                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult, 1f);
                busyScreen.OperationCompleted += CreateSessionOperationCompleted;

                ScreenManager.AddScreen(busyScreen, e.PlayerIndex);
            }
            catch (Exception exception)
            {
                // If something went wrong, display an error message.
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(errorScreen, e.PlayerIndex);
            }
        }

        /// <summary>
        /// Called when an asynchronous create network session operation finishes.
        /// </summary>
        void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // End the create network session operation.
                NetworkSession networkSession = NetworkSession.EndCreate(e.AsyncResult);

                // Create a component to manage the session, then add it to the game.
                NetworkSessionComponent.Create(ScreenManager, networkSession);

                // Go to the lobby screen, played from this menu's pad: the keyboard would
                // otherwise press every button twice, as the virtual pad and as another player.
                ScreenManager.AddScreen(new LobbyScreen(networkSession), ControllingPlayer);
            }
            catch (Exception exception)
            {
                // If something went wrong, display an error message.
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);

                // Shown for this menu's ControllingPlayer rather than the player who chose the
                // entry.
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when the Find Session menu entry is selected.
        /// </summary>
        void FindSessionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // As with hosting, trial mode ignores Find Game.
            if (Guide.IsTrialMode)
                return;

            try
            {
                // Decide who is going to perform the query.
                var gamers = NetworkSessionComponent.ChooseGamers(sessionType, e.PlayerIndex);

                // Start an asynchronous BeginFind operation.
                IAsyncResult asyncResult = NetworkSession.BeginFind(sessionType, gamers, null, null, null);

                // Activate the "Please wait..." screen.
                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult, 0);
                busyScreen.OperationCompleted += FindSessionsOperationCompleted;

                ScreenManager.AddScreen(busyScreen, e.PlayerIndex);
            }
            catch (Exception exception)
            {
                // If something went wrong, display an error message.
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);

                ScreenManager.AddScreen(errorScreen, e.PlayerIndex);
            }
        }

        /// <summary>
        /// Called when an asynchronous find network session operation finishes.
        /// </summary>
        void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            GameScreen resultScreen;

            try
            {
                // End the find network session operation.
                AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(e.AsyncResult);

                // An empty collection is disposed here because no screen receives it; a non-empty
                // one is handed to JoinSessionScreen and not disposed here.
                if (availableSessions.Count == 0)
                {
                    // If we didn't find any sessions, display a message.
                    availableSessions.Dispose();

                    resultScreen = new MessageBoxScreen(Resources.NoGamesFound, false);
                }
                else
                {
                    // If we found some sessions, display a menu so the user can pick one.
                    resultScreen = new JoinSessionScreen(availableSessions, sessionType);
                }
            }
            catch (Exception exception)
            {
                // If something went wrong, display an error message.
                resultScreen = new NetworkErrorScreen(exception);
            }

            // Every branch above assigns resultScreen, so exactly one screen is added per
            // completed search.
            ScreenManager.AddScreen(resultScreen, ControllingPlayer);
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new RalvaVel.Core.ScreenSystem.Screens.Credits(), null);
        }

        void OptionsMenuEntrySelected(Object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), null);
        }

        void PlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new PlayerCreation(), null);
        }

        /// <summary>
        /// Shows the profile sign-in screen for the given session type.
        /// </summary>
        void CreateOrFindSession(NetworkSessionType sessionType,
                                 PlayerIndex playerIndex)
        {
            ProfileSignInScreen screen = new ProfileSignInScreen(sessionType);

            // Add the screen to the screen manager.
            ScreenManager.AddScreen(screen, playerIndex);
        }
        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The one-argument constructor includes usage text, so this box can be accepted;
            // Accepted is the only path to exiting.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(Resources.ConfirmExitGame);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Accepting exit in trial mode shows the purchase offer and keeps the game running
            // instead of exiting.
            if (Guide.IsTrialMode)
            {
                // Index 0 of GetScreens is the bottom of the stack, the first screen added, not
                // the BuyScreen pushed just above it.
                g.ScreenManager.AddScreen(new RalvaVel.Core.ScreenSystem.Screens.BuyScreen(), g.ControllingPlayer);

                //Remove the trial screen afterwards, to avoid unintended behavior
                g.ScreenManager.RemoveScreen(g.ScreenManager.GetScreens()[0]);
            }
            else
            {
                // All audio is stopped before asking the game to exit.
                g.Game.AudioCaller.StopAll();
                ScreenManager.Game.Exit();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region Draw

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch batch = g.SpriteBatch;

            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            // Reset every frame so the row offsets added below do not accumulate across frames.
            m_Position = m_StartPosition;
            batch.Begin();

            // The upper arrow sits 285 pixels above the bottom, 35 above the first menu row; the
            // lower arrow below uses a fixed y of 681 and is flipped vertically.
            Vector2 arrowPosition = new Vector2(viewport.Width / 2, viewport.Height - 285);
            batch.Draw(m_Arrow, arrowPosition, null,
                       new Color(Color.White, TransitionAlpha), 0,
                       m_ArrowOrigin, 0.75f, SpriteEffects.None, 0);

            arrowPosition = new Vector2(viewport.Width / 2, 681);
            batch.Draw(m_Arrow, arrowPosition, null,
                       new Color(Color.White, TransitionAlpha), 0,
                        m_ArrowOrigin, 0.75f, SpriteEffects.FlipVertically, 0);

            // Five rows are drawn: two before the selection in small fonts, the selection large,
            // two after, all wrapping around the list. With six entries and selectedEntry 0 this
            // gives 4, 5, 0, 1, 2.
            int menuEntryPosition = selectedEntry - 2;

            #region Draw current options using this looping if statement
                    // selectedEntry - 2 is negative only for the first two entries: -2 maps to
                    // Count-2 and -1 to Count-1. With selectedEntry 1 this gives 5, and the next
                    // row wraps to 0.
                    if(menuEntryPosition < -1) { menuEntryPosition = menuEntries.Count - 2; }
                    else if (menuEntryPosition < 0){ menuEntryPosition = menuEntries.Count - 1; }

                    menuEntries[menuEntryPosition].DrawMainMenuEntry(this, g.MenuFont16, m_Position, 0.7f, gameTime);

                    menuEntryPosition++;
                    if(menuEntryPosition >= menuEntries.Count) { menuEntryPosition = 0; }

                    // Spacing grows toward the selection, 1.25, 1.5, 1.5, 1.25 line spacings,
                    // matching the 0.7, 0.975, 1.3 scales.
                    m_Position.Y += yOffset * 1.25f;
                    menuEntries[menuEntryPosition].DrawMainMenuEntry(this, g.MenuFont24, m_Position, 0.975f, gameTime);

                    m_Position.Y += yOffset * 1.5f;
                    menuEntries[selectedEntry].DrawMainMenuEntry(this, g.MenuFont36, m_Position, 1.3f, gameTime);

                    m_Position.Y += yOffset * 1.5f;
                    // Restart from the selection, since the counter already points at the
                    // selection itself.
                    menuEntryPosition = selectedEntry + 1;
                    if(menuEntryPosition >= menuEntries.Count) { menuEntryPosition = 0; }
                    menuEntries[menuEntryPosition].DrawMainMenuEntry(this, g.MenuFont24, m_Position, 0.975f, gameTime);

                    menuEntryPosition++;
                    if (menuEntryPosition >= menuEntries.Count) { menuEntryPosition = 0; }
                    m_Position.Y += yOffset * 1.25f;
                    menuEntries[menuEntryPosition].DrawMainMenuEntry(this, g.MenuFont16, m_Position, 0.7f, gameTime);
                    #endregion
            batch.End();
        }
        #endregion

    }
}
