#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.Core;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Set once the storage selector has been opened from this menu.
        /// </summary>
        bool m_ShowedStorage = false;
        bool m_ShowedMsg = false;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base("")
        {
            // Create our menu entries.
            MenuEntry playerEntry = new MenuEntry("Customize");
            MenuEntry controlsEntry = new MenuEntry("Controls");
            MenuEntry soundOptionsEntry = new MenuEntry("Sound");
            MenuEntry screenSizeEntry = new MenuEntry("Screen Size");
            MenuEntry storageMenuEntry = new MenuEntry("Change Storage Device");

            playerEntry.Selected += PlayerMenuEntrySelected;
            controlsEntry.Selected += controlsMenuEntrySelected;
            soundOptionsEntry.Selected += soundOptionsMenuEntrySelected;
            screenSizeEntry.Selected += ScreenSizeMenuSelected;
            storageMenuEntry.Selected += StorageMenuEntrySelected;

            MenuEntries.Add(playerEntry);
            MenuEntries.Add(controlsEntry);
            MenuEntries.Add(soundOptionsEntry);
            MenuEntries.Add(screenSizeEntry);
            MenuEntries.Add(storageMenuEntry);
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            SpriteFont font = Globals.g.MenuFont;

            DrawInterface(gameTime, spriteBatch, font, viewport);

            base.Draw(gameTime);
        }

        #endregion

        #region Storage request methods
        /// <summary>
        /// Runs when the Guide's storage selector closes. A null device means the user picked
        /// nothing, and the current device and settings stay as they are.
        /// </summary>
        void StorageRequestCallback(IAsyncResult result)
        {
            if (result != null)
            {
                if (result.IsCompleted)
                {
                    // The settings are read again so that values stored on the newly chosen device
                    // take effect.
                    StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
                    if (device != null)
                    {
                        Globals.g.StorageDevice = device;

                        // Reload Settings with new device.
                        Globals.g.settings.ReadData();
                    }
                }
            }
        }
        #endregion
        #region MenuEntry Handlers

        void StorageMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The selector is only requested while the Guide is hidden, because the Guide cannot
            // show a second dialog while one is already open.
            if (!Guide.IsVisible)
            {
                Guide.BeginShowStorageDeviceSelector(Globals.g.ControllingPlayer, StorageRequestCallback, null);
                m_ShowedStorage = true;
            }
        }

        /// <summary>
        /// Event handler for when the Customize menu entry is selected.
        /// </summary>
        void PlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new PlayerCreation(), null);
        }

        /// <summary>
        /// Event handler for when the Controls menu entry is selected.
        /// </summary>
        void controlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new RalvaVel.Core.ScreenSystem.Screens.Controls(),
                                         null);
        }

        /// <summary>
        /// Event handler for when the SoundOptions menu entry is selected.
        /// </summary>
        void soundOptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SoundOptions(), null);
        }

        void ScreenSizeMenuSelected(object sender, PlayerIndexEventArgs e)
        {
            // Options closes itself before the screen size screen opens, so the two are never
            // stacked.
            ExitScreen();

            Globals.g.ScreenManager.AddScreen(new ScreenSize(true), Globals.g.ControllingPlayer);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Handles the user cancelling out of the options menu.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            base.OnCancel(playerIndex);
        }


        #endregion
    }
}
