/*
 * Draws the end-of-practice popup showing the grade and the elapsed time. The constructor loads a
 * blank texture and a border texture. Each Draw call works out the popup rectangle again from
 * Globals.g.ScreenView. It then draws two border strips and a translucent black panel, followed by
 * a heading, a grade letter chosen from Score, and a time string built from the single-player
 * manager's minute, second and GameTimer values. Score starts at 1, so the screen shows a C until
 * a caller sets it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using System.Globalization;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    /// <summary>
    /// This is what gets pushed onto the screen at the end of the single player mode
    /// Tells the player what grade they got and their time
    /// </summary>
    class GradeScreen : RalvaVel.ScreenSystem.GameScreen
    {
        //private variables
        Rectangle m_bgRec = new Rectangle();    //actual popup rectangle
        /// <summary>
        /// Stretched over the whole popup rectangle and tinted black at alpha 125, so the screen
        /// behind shows through.
        /// </summary>
        Texture2D m_bgTex;                      //BG texture
        Texture2D m_Border;                     //Border texture
        /// <summary>
        /// Score to dictate grade needed.
        /// </summary>
        public int Score
        {
            get
            {
                return m_Score;
            }
            set
            {
                m_Score = value;
            }
        }
        //Score of the game
        int m_Score = 1;// Default score is 1 

        /// <summary>
        /// Constructor
        /// </summary>
        public GradeScreen()
        {
            //set to cover screen
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            // Zero transition times make the popup appear and disappear at once, with no fade.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            IsPopup = true; //TRUE = no updates to be called on things behind this menu

            //load content
            m_bgTex = Globals.g.Game.Content.Load<Texture2D>("Screen/Blank");
            // Both textures are loaded here rather than in LoadContent, so Draw can use them from
            // the first frame.
            m_Border = Globals.g.Game.Content.Load<Texture2D>("border1");

        }

        /// <summary>
        /// This gets called each frame
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {


            // Setting location and size of the popup
            m_bgRec = new Rectangle(Globals.g.ScreenView.X, Globals.g.ScreenView.Height / 4 - 20, Globals.g.ScreenView.Width, Globals.g.ScreenView.Height / 2);
            // The strip is centred on the popup's top edge. For example, with a view height of 720
            // and a border height of 20, the popup top is 160 and the strip's Y is 150.
            Rectangle borderRec = new Rectangle(Globals.g.ScreenView.X, Globals.g.ScreenView.Height / 4 - 20 - m_Border.Height / 2, Globals.g.ScreenView.Width, m_Border.Height);

            // Draw borders
            Globals.g.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);


            Globals.g.SpriteBatch.Draw(m_Border, borderRec, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
            // Moving the strip down by the popup height centres it on the bottom edge. With the
            // numbers above, 150 + 360 gives 510, so the strip straddles 520.
            borderRec.Y += m_bgRec.Height;
            Globals.g.SpriteBatch.Draw(m_Border, borderRec, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);

            // Draw Background
            Globals.g.SpriteBatch.Draw(m_bgTex, m_bgRec, null, new Color(0, 0, 0, 125), 0, Vector2.Zero, SpriteEffects.None, 1);






            // Draw text
            String text = "Practice Complete";
            // The origin is half the measured size, so position marks the text's centre. Adding
            // origin.Y * 2 (one full text height) keeps the text below the popup top.
            Vector2 origin = Globals.g.GameFont.MeasureString(text) * 0.5f;
            Vector2 position = new Vector2(Globals.g.ScreenView.Width * 0.5f, m_bgRec.Y + origin.Y * 2 + 5);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, text, position, Color.White, 0, origin, 1.3f, SpriteEffects.None, 0);
            // The shadow is offset one pixel and drawn at depth 0.5. Under BackToFront sorting it
            // lands behind the white text at depth 0 and in front of the panel at depth 1.
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, text, position + Vector2.One, Color.Black, 0, origin, 1.3f, SpriteEffects.None, 0.5f);

            // Grade text
            text = "Grade: ";
            origin = Globals.g.GameFont.MeasureString(text) * 0.5f;
            position = new Vector2(Globals.g.ScreenView.Width * 0.5f - 20, m_bgRec.Y + origin.Y * 2 + 175);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, text, position, Color.White, 0, origin, 1, SpriteEffects.None, 0);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, text, position + Vector2.One, Color.Black, 0, origin, 1, SpriteEffects.None, 0.5f);

            // When m_Score is not 1, 2 or 3, text still holds "Grade: " and is drawn again in
            // white where the letter would go.
            Color gradeColor = Color.White;
            // Draw the grade
            if (m_Score == 3)
            {
                text = "A";
                gradeColor = Color.Yellow;
            }
            else if (m_Score == 2)
            {
                text = "B";
                gradeColor = Color.Yellow;
            }
            else if (m_Score == 1)
            {
                text = "C";
                gradeColor = Color.Yellow;
            }
            origin = Globals.g.GameFont.MeasureString(text) * 0.5f;
            position = new Vector2(Globals.g.ScreenView.Width * 0.5f + 50, m_bgRec.Y + origin.Y * 2 + 175);
            // A rotation of 0.383 radians tilts the letter, and the 1.8 scale makes it larger than
            // the label.
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, text, position, gradeColor, 0.383f, origin, 1.8f, SpriteEffects.None, 0);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, text, position + Vector2.One, Color.Black, 0.383f, origin, 1.8f, SpriteEffects.None, 0.5f);


            // Calculate the time
            String Minutes;
            String Seconds;
            String Milliseconds;

            Minutes = Globals.g.spManager.m_Minutes.ToString() + ":";
            Seconds = Globals.g.spManager.m_Seconds.ToString();

           
           
            // The two digits after the current culture's decimal separator become the fraction
            // part. "12.345" gives "34", "12.5" gives "50", and text with no separator gives "00".
            Milliseconds = Globals.g.spManager.GameTimer.ToString();
            var timerText = Milliseconds;
            if (timerText.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                int posStart = timerText.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                if (timerText.Length > posStart + 2)
                {
                    // we already have 2 decimal places - we are perfect
                    Milliseconds = timerText.Substring(posStart + 1, 2);
                }
                else if (timerText.Length > posStart + 1)
                {
                    // only display one decimal place;
                    Milliseconds = timerText.Substring(posStart + 1, 1) + "0";
                }
            }
            else
            {
                Milliseconds = "00";
            }

            // Values below 10 get a leading zero, so 5 becomes "05:".
            if (Globals.g.spManager.m_Minutes < 10)
            {
                Minutes = "0" + Globals.g.spManager.m_Minutes.ToString() + ":";
            }
            if (Globals.g.spManager.m_Seconds < 10)
            {
                 Seconds = "0" + Globals.g.spManager.m_Seconds.ToString();
            }
            // If the seconds value prints with a fraction, everything from the separator on is
            // dropped, so "07.5" becomes "07".
            if (Seconds.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                Seconds = Seconds.Substring(0, Seconds.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }
            
            
            
            
            
            
            // Draw the time

            String textTmp = "Time: " + Minutes + Seconds + ":" + Milliseconds;
            // The final string looks like "Time: 01:07:34", with minutes, whole seconds and two
            // fraction digits.
            origin = Globals.g.GameFont.MeasureString(textTmp) * 0.5f;
            position = new Vector2(Globals.g.ScreenView.Width * 0.5f, m_bgRec.Y + origin.Y * 2 + 75);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, textTmp, position, Color.White, 0, origin, 1, SpriteEffects.None, 0);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, textTmp, position + Vector2.One, Color.Black, 0, origin, 1, SpriteEffects.None, 0.5f);




            // The batch is ended before base.Draw, so the base class can begin its own batch.
            Globals.g.SpriteBatch.End();

            base.Draw(gameTime);
        }


    }

}
