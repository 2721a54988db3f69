/*
 * Shows a single feed line made of a gamertag followed by a message. It is measured once at
 * construction so that it ends 10 px from the right edge and is centred vertically on y = 15. Draw
 * moves it down 25 px per row index and fades its colour with the inherited Alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace RalvaVel.Core
{
    public class SessionFeedback : Feedback
    {
        
        private string m_Message;
        private Vector2 m_Position, m_Origin;
        private Color m_Color;

        public SessionFeedback(string gamertag, string message, Color color)
        {
            m_Message = gamertag + " " + message;

            float lenght = Globals.g.FeedbackFont.MeasureString(m_Message).X ;

            m_Position = new Vector2(Globals.g.ScreenView.Width - lenght - 10, 15);
            m_Origin = new Vector2(0.0f,Globals.g.FeedbackFont.MeasureString(m_Message).Y * 0.5f);
            m_Color = color;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spritebatch, int yPos)
        {
            // Rows are 25 px apart here, while kill entries use 35 px to fit their 30 px icon.
            float yOffset = yPos * 25; 

            Vector2 pos = new Vector2(0, yOffset);

            spritebatch.DrawString(Globals.g.FeedbackFont, m_Message, m_Position + pos,
                new Color(m_Color, Alpha), 0.0f, m_Origin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
