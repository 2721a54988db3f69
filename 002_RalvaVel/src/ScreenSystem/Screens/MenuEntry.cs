#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    internal class MenuEntry
    {
        #region Fields

        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        private string text;
        private Vector2 m_TexturePos = Vector2.Zero;
        public Vector2 TexturePos
        {
            get { return m_TexturePos; }
            set { m_TexturePos = value; }
        }
        private Texture2D texture;
        /// <summary>
        /// Slider position and size.
        /// </summary>
        public Rectangle slider;
        /// <summary>
        /// Activates a slider.
        /// </summary>
        private bool sliderUse;

        private bool sliderCustomPosition;

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        private bool m_IsSelected;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }
        private bool m_PreSelected;
        public bool PreSelected
        {
            get { return m_PreSelected; }
            set { m_PreSelected = value; }
        }

        private float selectionFade;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Rectangle Slider
        {
            get { return slider; }
            set { slider = value; }
        }

        public bool SliderUse
        {
            get { return sliderUse; }
            set { sliderUse = value; }
        }

        public bool SliderCustomPosition
        {
            get { return sliderCustomPosition; }
            set { sliderCustomPosition = value; }
        }

        Vector2 sliderMaxValue = new Vector2(100.0f, 14.0f);
        public Vector2 SliderMaxValue
        {
            get { return sliderMaxValue; }
            set { sliderMaxValue = value; }
        }

        #endregion

        #region Events
        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;
        public event EventHandler<PlayerIndexEventArgs> SliderUp;
        public event EventHandler<PlayerIndexEventArgs> SliderDown;
        
        public bool isSelectAble = true;
        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Raised only when sliderUse is set, so SliderUp and SliderDown handlers on an entry
        /// without a slider never run.
        /// </summary>
        protected internal virtual void OnSliderUp(PlayerIndex playerIndex)
        {
            if (SliderUp != null && sliderUse)
                SliderUp(this, new PlayerIndexEventArgs(playerIndex));
        }

        protected internal virtual void OnSliderDown(PlayerIndex playerIndex)
        {
            if (SliderDown != null && sliderUse)
                SliderDown(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                   GameTime gameTime)
        {
            // PreSelected must be copied before IsSelected is overwritten below. It then holds the
            // previous update's selection, so comparing the two shows the update in which
            // selection changed.
            PreSelected = IsSelected;
            float transitionSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            // The fade moves 4 units per second and is clamped to [0, 1], so a full fade takes
            // 0.25 s. At 1/60 s per update it moves about 0.067 per step.
            if (isSelected)
            {
                selectionFade = Math.Min(selectionFade + transitionSpeed, 1);
            }
            else
            {
                selectionFade = Math.Max(selectionFade - transitionSpeed, 0);
            }
            IsSelected = isSelected;
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool centered, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in red, otherwise white.
            Color color = isSelected ? Color.Red : Color.White;
            float scale = 1.0f;
           
            // Modulate alpha to make text appear to fade in/out as the menu transitions.
            color = new Color(color, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont;

            // A half line height origin makes position the vertical centre of the text.
            // LineSpacing / 2 is integer division, so an odd spacing rounds down.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            if (centered)
            {
                origin = new Vector2(font.MeasureString(text).X / 2,font.LineSpacing / 2);
            }

            // The shadow is drawn first, one pixel down and right, so the coloured text covers it.
            // The shadow's alpha follows the screen transition too.
            spriteBatch.DrawString(font, text, position + Vector2.One, new Color(Color.Black, screen.TransitionAlpha), 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
            
            if (texture != null)
            {
                if (sliderUse)
                {
                    if (!sliderCustomPosition)
                    {
                        // Automatic placement writes back into slider, so Slider reports the
                        // position from the last Draw. A 200 px wide caption at X 100 puts the
                        // track at X 340.
                        slider.X = (int)(position.X + font.MeasureString(text).X * 1.2f);
                        slider.Y = (int)(position.Y + ((slider.Height / 2) - font.MeasureString(text).Y / 2));

                        // The dark track is sized by SliderMaxValue, and the bright slider
                        // rectangle is drawn over it. So slider.Width against SliderMaxValue.X is
                        // the filled share: Width 50 against the default 100 fills half.
                        spriteBatch.Draw(texture, new Rectangle(slider.X, slider.Y, (int)sliderMaxValue.X, (int)sliderMaxValue.Y), new Color(75, 0, 0, (int)screen.TransitionAlpha));
                        spriteBatch.Draw(texture, slider, new Color(255, 0, 0, (int)screen.TransitionAlpha));
                    }
                    else
                    {
                        // In custom mode slider.X is an offset from position.X that marks the
                        // right end of the track. Both bars start SliderMaxValue.X to the left of
                        // it, 5 px above position.Y, and slider.Y is not used.
                        Vector2 temp = new Vector2(slider.X + position.X, slider.Y);
                        spriteBatch.Draw(texture,
                            new Rectangle((int)temp.X - (int)sliderMaxValue.X, ((int)position.Y) - 5, (int)sliderMaxValue.X, (int)sliderMaxValue.Y), new Color(75, 0, 0, (int)screen.TransitionAlpha));

                        spriteBatch.Draw(texture,
                            new Rectangle((int)temp.X - (int)sliderMaxValue.X, ((int)position.Y) - 5, slider.Width, slider.Height), new Color(255, 0, 0, (int)screen.TransitionAlpha));
                    }
                }
                else
                {
                    // Without a slider the texture is an icon, centred 300 px to the right of the
                    // entry position.
                    origin = new Vector2(texture.Width / 2, texture.Height / 2);
                    spriteBatch.Draw(texture, position + new Vector2(300, 0), null, new Color(255, 255, 255, (int)screen.TransitionAlpha), 0, origin, Vector2.One, SpriteEffects.None, 0);
                }
            }
            
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Each entry advances the list by one MenuFont line, whatever the height of its slider
            // or icon.
            return Globals.g.MenuFont.LineSpacing;
        }
        
        public virtual void DrawMainMenuEntry(MenuScreen screen, Vector2 position, float scale, GameTime gameTime)
        {
            Color color = Color.White;

            // Trial-mode greying matches these exact captions, so an entry with changed text stays
            // white.
            if (Guide.IsTrialMode)
            {
                if (this.text == "Find Game" || this.text == "Host Game")
                {
                    color = Color.SlateGray;
                }
            }

            // Modulate alpha to make text appear to fade in/out as the menu transitions.
            byte alpha = screen.TransitionAlpha;
            // Smaller entries are capped dimmer. Scale 1.25 or above keeps the full transition
            // alpha, 0.95 up to 1.25 caps it at 200, and below 0.95 caps it at 150. For example,
            // scale 1.0 at alpha 255 draws at 200.
            if (scale < 1.25f)
            {
                if (alpha >= 200)
                    alpha = 200;
            }
            if (scale < 0.95f)
            {
                if (alpha >= 150)
                    alpha = 150;
            }
            color = new Color(color, alpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont;

            Vector2 origin = new Vector2(font.MeasureString(text).X / 2, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position + Vector2.One, new Color(Color.Black, alpha), 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Same as the overload above but with the caller's font. Here scale only picks the alpha
        /// cap; the text is always drawn at scale 1.
        /// </summary>
        public virtual void DrawMainMenuEntry(MenuScreen screen, SpriteFont font, Vector2 position, float scale, GameTime gameTime)
        {
            Color color = Color.White;

            if (Guide.IsTrialMode)
            {
                if (this.text == "Find Game" || this.text == "Host Game")
                {
                    color = Color.SlateGray;
                }
            }

            // Modulate alpha to make text appear to fade in/out as the menu transitions.
            byte alpha = screen.TransitionAlpha;
            if (scale < 1.25f)
            {
                if (alpha >= 200)
                    alpha = 200;
            }
            if (scale < 0.95f)
            {
                if (alpha >= 150)
                    alpha = 150;
            }
            color = new Color(color, alpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;

            Vector2 origin = new Vector2(font.MeasureString(text).X / 2, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position + Vector2.One, new Color(Color.Black, alpha), 0, origin, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0, origin, 1, SpriteEffects.None, 0);
        }

        #endregion
    }
}
