#region Using Statements
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core;
using RalvaVel.Core.SoundEngine;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class SinglePlayerScreen : GameScreen
    {

        #region Fields

        /// <summary>
        /// Counts as active until the screen starts to exit.
        /// </summary>
        bool IsActive
        {
            get { return !IsExiting; }
        }

        Random random = new Random();


        #endregion
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public SinglePlayerScreen()
        {
            // The game type is set in the constructor, before LoadContent runs InitializeGame.
            Globals.g.GameType = GameType.SinglePlayer;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Loading can take a while, so elapsed time is reset afterwards; otherwise the first
            // Update would see a large time step.
            Globals.g.Game.InitializeGame(null, 0, GameManager.Team.Red, 10, GameType.SinglePlayer);
            Thread.Sleep(0);
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            //Nothing
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game and switches back to the menu
        /// music when the screen is exiting.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Shared so that game code can tell when a popup such as the pause menu has focus.
            Globals.g.OtherScreenHasFocus = otherScreenHasFocus;

            // Not while exiting: the next screens are built already (the main menu resets
            // g.GameType), and the course must not run under another game type.
            if (IsActive)
                Globals.g.spManager.Update(gameTime);

            // Menu music starts as soon as the exit transition begins.
            if (IsExiting)
                Globals.g.Game.AudioCaller.music_menu(StateController.start);
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.

            if (ControllingPlayer != null)
            {
                HandlePlayerInput(input, ControllingPlayer.Value);
            }
        }

        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                // The pause flag is set before the pause menu is added, and it is cleared again on
                // any frame this screen handles input without a pause request.
                Globals.g.GamePaused = true;
                ScreenManager.AddScreen(new RalvaVel.ScreenSystem.Screens.SpPauseMenuScreen(), ControllingPlayer);
                return false;
            }
            else
            {
                Globals.g.GamePaused = false;
                return true;
            }
        }



        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Globals.g.Game.GraphicsDevice.Clear(Color.CornflowerBlue);

            Globals.g.spManager.Draw(gameTime);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }


        #endregion
    }
}
