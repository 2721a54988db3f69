#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// Simple structure made to give more information on a menu box's nature,
    /// various functions, etc.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        bool includeExtras;

        #endregion
        #region Properties

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        #endregion
        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion


        #region Initialization


        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message) : this(message, true)
        { }

        /// <summary>
        /// Constructor to include usage text.
        /// </summary>
        public MessageBoxScreen(string message, Boolean includeUsageText)
        {
            includeExtras = includeUsageText;
            this.message = message;
            // As a popup, this box does not mark the screens beneath it as covered, so they keep
            // drawing behind it.
            IsPopup = true;

            // Transitions of one hundredth of a second each way make the box appear and close
            // almost at once.
            TransitionOnTime = TimeSpan.FromSeconds(0.01);
            TransitionOffTime = TimeSpan.FromSeconds(0.01);
        }
        public override void LoadContent()
        { base.LoadContent(); }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if(input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select only raises Accepted and closes the box when usage text is included; a
                // box without it closes only on cancel.
                if (includeExtras)
                {
                    // Raise the accepted event, then exit the message box.
                    if (Accepted != null)
                    {
                        Accepted(this, new PlayerIndexEventArgs(playerIndex));
                    }

                    ExitScreen();
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                {
                    // Cancel always closes the box, with or without usage text.
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }

                ExitScreen();
            }
        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch batch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Centres the text: a 400x40 message on a 1280x720 viewport lands at (440, 340).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Both button glyphs sit 130 pixels above the bottom: the right one 150 from the right
            // edge, the left one 75 from the left.
            Vector2 BButton = new Vector2(viewport.Width - 150, viewport.Height - 130);
            Vector2 AButton = new Vector2(75, viewport.Height - 130);
            // This origin lifts each string by half a line spacing; the division is done in
            // integers before the cast.
            Vector2 origin = new Vector2(0, (float)(font.LineSpacing / 2));
            Vector2 ButtonOrigin = RalvaVel.Globals.g.XboxFont.MeasureString(")") * .5f;

            Color color = new Color(Color.White, TransitionAlpha);

            DrawInterface(gameTime, batch, font, viewport);

            // Draw the message box text.
            batch.Begin();
            // A black copy one pixel down and right is drawn first, then the white text over it,
            // as a drop shadow.
            batch.DrawString(font, message, textPosition + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);
            batch.DrawString(font, message, textPosition, color, 0, origin, 1, SpriteEffects.None, 0);

            // With usage text the left slot is labelled Yes and the right slot No; otherwise only
            // the right slot is drawn, labelled Back.
            if(includeExtras) {
                batch.DrawString(Globals.g.XboxFont, "'", AButton, new Color(Color.White, TransitionAlpha), 0f, ButtonOrigin, 0.5f, SpriteEffects.None, 0);
                // Each label starts at its glyph position plus half the measured glyph width,
                // minus 12 pixels.
                AButton.X += (ButtonOrigin.X - 12f);
                batch.DrawString(font, "Yes", AButton + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);
                batch.DrawString(font, "Yes", AButton, color, 0, origin, 1, SpriteEffects.None, 0);
            
                batch.DrawString(RalvaVel.Globals.g.XboxFont, ")", BButton, new Color(Color.White, TransitionAlpha), 0f, ButtonOrigin, 0.5f, SpriteEffects.None, 0);
                BButton.X += (ButtonOrigin.X - 12f);
                batch.DrawString(font, "No" , BButton + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);
                batch.DrawString(font, "No", BButton, color, 0, origin, 1, SpriteEffects.None, 0);
            }
            else
            {
                batch.DrawString(Globals.g.XboxFont, ")", BButton, new Color(Color.White, TransitionAlpha), 0f, ButtonOrigin, 0.5f, SpriteEffects.None, 0);
                BButton.X += (ButtonOrigin.X - 12f);
                batch.DrawString(font, "Back", BButton + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);
                batch.DrawString(font, "Back", BButton, color, 0, origin, 1, SpriteEffects.None, 0);
            }
            batch.End();
        }


        #endregion
    }
}
