using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RalvaVel;
using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    /// <summary>
    /// Start up screen that looks for a storage device
    /// </summary>
    class StartUpScreen : GameScreen
    {
        //string to be displayed initially
        private String startMessage = "Press Start";
        //player index constant
        PlayerIndex controllingPlayer;

        #region Flags
        //flags if storage device dialog menu has been shown
        bool m_showedStorage = false;
        //flags if player sign in menu has shown
        bool m_showedSignedIn  = false;
        //flags if device error message has been displayed
        bool m_showMessage= false;
        //flags for fading message
        bool fade = false;
        #endregion

        #region Variables
        //alpha value for the fading message
        float alpha = 0f;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public StartUpScreen()
        {
            // Both transition times are zero, so the prompt appears and leaves at once with no
            // fade.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        /// <summary>
        /// Custom Update for this Game State
        /// </summary>
        /// <param name="gameTime">Time passed since last called.</param>
        /// <param name="otherScreenHasFocus">Does this Game State have the Focus.</param>
        /// <param name="coveredByOtherScreen">Covered By another Game State.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //check for player sign ins
            if (m_showedSignedIn == false)
            {
                //loop players and check for Start button pressed
                for (int i = 0; i <= (int)PlayerIndex.Four; i++)
                {           
                    //if player has pressed Start button then
                    if (Input.IsNewButtonPressed(Buttons.Start, (PlayerIndex)i, out controllingPlayer) && (!Guide.IsVisible))
                    {
                        //set controlling player
                        Globals.g.ControllingPlayer = (PlayerIndex)i;

                        //if not signed in yet bring up that menu
                        if (Gamer.SignedInGamers.Count == 0)
                        {
                            //bring up the sign in menu
                            Guide.ShowSignIn(1, false);
                        }
                        //if signed player flag as set to true
                        m_showedSignedIn = true;
                    }
                }
            }

            //if player is signed in, storage device menu has not been shown
            //and the guide is not visible
            if ((m_showedSignedIn == true) && (m_showedStorage == false) && (Guide.IsVisible == false))
            {
                //bring up the storage device menu
                Guide.BeginShowStorageDeviceSelector(Globals.g.ControllingPlayer, StorageRequestCallback, null);                    
                //flag showed storage as true
                m_showedStorage = true;
            }

            //check if error message is set to be shown and storage device menu is not visible 
            //display error message box
            if ((m_showMessage == true) && (Guide.IsVisible == false))
            {
                // This box is requested again on every Update while the flag stays set and no
                // Guide is visible. Only the callback clears the flag, when "Select Device" is
                // chosen.
                string title = "Storage Device";
                string message = "You have not selected a storage device. Your settings will not be saved";
                // The option order sets the result: index 0 continues without storage, and index 1
                // reopens the selector in MessageRequestCallback.
                string[] mbOptions = { "Continue", "Select Device" };

                //message box that prompts user to select a storage device
                //or to continue but settings will not be saved
                Guide.BeginShowMessageBox(title, message, mbOptions, 0, MessageBoxIcon.Alert, MessageRequestCallback, null);
            }
        }
        /// <summary>
        /// Callback for the storage device menu.  Gets the players slected storage device and then moves into
        /// the main menu.
        /// </summary>
        /// <param name="result">Async operation callback </param>
        private void StorageRequestCallback(IAsyncResult result)
        {
            //if we have a result and it is complete
            if ((result != null) && (result.IsCompleted))
            {
                //set storage device
                Globals.g.StorageDevice = Guide.EndShowStorageDeviceSelector(result);

                //if storage has not been selected then
                if (Globals.g.StorageDevice == null)
                {
                    //flag error message to be shown
                    m_showMessage = true;
                }
                else //storage device is VALID
                {
                    //create players profile
                    if (Globals.g.settings.ReadData() == true)
                    {
                        //exit and bring up main menu
                        ExitScreen();
                        // ReadData returning true sends the player to the main menu. False sends
                        // them to the resolution screen instead.
                        Globals.g.ScreenManager.AddScreen(new MainMenuScreen(), Globals.g.ControllingPlayer);
                    }
                    else
                    {
                        //exit and bring up resolution menu
                        ExitScreen();
                        // ExitScreen runs before the next screen is added, so the start screen is
                        // marked as exiting before its replacement is queued.
                        Globals.g.ScreenManager.AddScreen(new ScreenSize(), Globals.g.ControllingPlayer);
                    }

                }
            }
        }

        /// <summary>
        /// Callback for the no device found error message
        /// </summary>
        /// <param name="result">Async operation callback </param>
        private void MessageRequestCallback(IAsyncResult result)
        {
            //if we have a result and it is complete
            if ((result != null) && (result.IsCompleted))
            {
                //get selected option
                int? choice = Guide.EndShowMessageBox(result);

                //player has chosen to continue w/o storage device
                if (choice == 0)
                {

                    //create players profile
                    Globals.g.settings.ReadData();
                    //exit and bring up resolution menu
                    ExitScreen();
                    // Continuing without a device always goes to the resolution screen. The result
                    // of ReadData is ignored here.
                    Globals.g.ScreenManager.AddScreen(new ScreenSize(), Globals.g.ControllingPlayer);
                }
                else //player has chosen to select device
                {
                    //if error message is shown
                    if (choice == 1)
                    {
                        //reset flags for storage and message
                        //so player may be taken back to the screen to re-select a device
                        m_showedStorage = false;
                        // Clearing both flags lets the next Update reopen the storage selector and
                        // stop reposting the message box. A null choice (box dismissed) leaves the
                        // flags set, so the box is shown again.
                        m_showMessage = false;
                    }
                }
            }
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime">Time passed since last called.</param>
        public override void Draw(GameTime gameTime)
        {
            //calculate message position
            Vector2 messagePos = new Vector2(Globals.g.ScreenView.Width * 0.5f, Globals.g.ScreenView.Height - 160);
            // Half the measured size is used as the origin, so the text is centred on messagePos.
            Vector2 messageOrigin = Globals.g.MenuFont28.MeasureString(startMessage) * 0.5f;

            //get the seconds passed
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //update alpha based on seconds
            if (fade == true)
            {
                // At 0.8 per second, one full fade from 1 to 0 takes about 1.25 seconds, and a
                // whole pulse about 2.5 seconds.
                alpha -= (0.8f * dt);
                // Alpha can overshoot slightly past 0 or 1 by one frame's step before the
                // direction flips, because it is never clamped.
                if (alpha <= 0.0f)
                {
                    fade = false;
                }
            }
            else
            {
                alpha += (0.8f * dt);
                if (alpha >= 1.0f)
                {
                    fade = true;
                }
            }

            //draw
            Globals.g.SpriteBatch.Begin();

            //draw string
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont28, startMessage, messagePos + Vector2.One, new Color(Color.Black, alpha),
                                             0, messageOrigin, 1, SpriteEffects.None, 1);
            // The white text is drawn after a black copy offset by one pixel, which gives it a
            // drop shadow.
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont28, startMessage, messagePos, new Color(Color.White, alpha),
                                             0, messageOrigin, 1, SpriteEffects.None, 0);

            Globals.g.SpriteBatch.End();
        }

    }
}
