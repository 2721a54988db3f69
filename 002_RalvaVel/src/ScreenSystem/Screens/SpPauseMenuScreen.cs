using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// The single-player pause menu comes up over the practice course, giving the player the
    /// choice to resume or to leave for the main menu.
    /// </summary>
    class SpPauseMenuScreen : MenuScreen
    {
        public SpPauseMenuScreen()
            : base("")
        {
            // Popup, so the course underneath stays visible while this menu is open.
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            resumeGameMenuEntry.Selected += OnCancel;

            MenuEntry leaveMenuEntry = new MenuEntry("Leave Practice");
            leaveMenuEntry.Selected += LeaveMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(leaveMenuEntry);
        }

        void LeaveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The loading screen closes every screen, the course included, and brings back the
            // main menu; SinglePlayerScreen restarts the menu music as it exits.
            Globals.g.GamePaused = false;
            LoadingScreen.Load(ScreenManager, false, Globals.g.ControllingPlayer, new BackgroundScreen(), new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            DrawInterface(gameTime, sb, Globals.g.MenuFont, viewport);

            base.Draw(gameTime);
        }
    }
}
