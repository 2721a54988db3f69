#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// Lets the player shrink the picture until its edges show on the television. The scale
    /// takes effect at once (GameCore draws every frame with it) and a frame marks the picture's
    /// edges. Accept saves it and goes on to the main menu, or back to the options when opened
    /// from there.
    /// </summary>
    class ScreenSize : MenuScreen
    {
        #region Fields
        // The smallest scale and the step of one press; the largest is 1, a full picture.
        const float MinScale = 0.8f;
        const float ScaleStep = 0.01f;

        /// <summary>
        /// True when opened from the options menu, which closed itself to open this screen.
        /// </summary>
        bool m_FromOptions;
        /// <summary>
        /// The scale at opening, restored when the player backs out to the options.
        /// </summary>
        float m_OldScale;

        MenuEntry m_SizeEntry;
        #endregion

        #region Initialization
        public ScreenSize()
            : this(false)
        {
        }

        public ScreenSize(bool fromOptions)
            : base("Screen Size")
        {
            m_FromOptions = fromOptions;
            m_OldScale = Globals.g.settings.ScreenScale;

            // Straight after start-up there is nothing to go back to.
            CanBeCanceled = fromOptions;

            m_SizeEntry = new MenuEntry("Screen Size");
            m_SizeEntry.SliderUse = true;
            m_SizeEntry.SliderUp += SizeSliderUp;
            m_SizeEntry.SliderDown += SizeSliderDown;

            MenuEntry acceptEntry = new MenuEntry("Accept");
            acceptEntry.Selected += AcceptMenuEntrySelected;

            MenuEntries.Add(m_SizeEntry);
            MenuEntries.Add(acceptEntry);

            SetSlider();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // blank only exists after base.LoadContent.
            m_SizeEntry.Texture = blank;
        }
        #endregion

        #region MenuEntry Handlers
        void SizeSliderUp(object sender, PlayerIndexEventArgs e)
        {
            ChangeScale(ScaleStep);
        }

        void SizeSliderDown(object sender, PlayerIndexEventArgs e)
        {
            ChangeScale(-ScaleStep);
        }

        void ChangeScale(float step)
        {
            Globals.g.settings.ScreenScale = MathHelper.Clamp(Globals.g.settings.ScreenScale + step, MinScale, 1.0f);
            SetSlider();
        }

        /// <summary>
        /// The slider runs from MinScale (empty) to 1 (full, 100 px).
        /// </summary>
        void SetSlider()
        {
            int width = (int)Math.Round((Globals.g.settings.ScreenScale - MinScale) / (1.0f - MinScale) * 100);
            m_SizeEntry.Slider = new Rectangle(0, 0, MathHelper.Clamp(width, 0, 100), 14);
        }

        void AcceptMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Globals.g.settings.WriteData();
            ExitScreen();

            if (m_FromOptions)
                ScreenManager.AddScreen(new OptionsMenuScreen(), null);
            else
                ScreenManager.AddScreen(new MainMenuScreen(), Globals.g.ControllingPlayer);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Backing out keeps the old scale.
            Globals.g.settings.ScreenScale = m_OldScale;
            base.OnCancel(playerIndex);
            ScreenManager.AddScreen(new OptionsMenuScreen(), null);
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            SpriteFont font = Globals.g.MenuFont;

            // Straight after start-up there is no Back prompt.
            if (m_FromOptions)
                DrawInterface(gameTime, spriteBatch, font, viewport);
            else
                BaseDrawInterface(gameTime, spriteBatch, font, viewport);

            // A frame along the picture's edges: they should just show on the screen.
            Color color = new Color(Color.White, TransitionAlpha);
            Rectangle view = Globals.g.ScreenView;
            spriteBatch.Begin();
            spriteBatch.Draw(blank, new Rectangle(view.X, view.Y, view.Width, 4), color);
            spriteBatch.Draw(blank, new Rectangle(view.X, view.Bottom - 4, view.Width, 4), color);
            spriteBatch.Draw(blank, new Rectangle(view.X, view.Y, 4, view.Height), color);
            spriteBatch.Draw(blank, new Rectangle(view.Right - 4, view.Y, 4, view.Height), color);
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}
