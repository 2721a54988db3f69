/*
 * Draws a popup scoreboard over the game that lists every gamer in a network session under a red
 * or blue team column, with kills and deaths. Each gamer's Tag is read as a BasePlayer for team,
 * name and stats. When the game manager reports a level change, the table is pushed down and a
 * strip above it shows the winning team and both team scores. Draw rebuilds all rectangles and
 * positions from the current screen view on every frame. GetGamerPic separately starts an
 * asynchronous profile fetch whose result is stored in a field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Core.ScreenSystem;
using RalvaVel.ScreenSystem;
using RalvaVel.GameObjects.Players;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    public class ScoreBoard : GameScreen
    {
        /// <summary>
        /// Session whose AllGamers are listed on each Draw; it is supplied by the caller and not
        /// changed here.
        /// </summary>
        private NetworkSession m_session;

        /// <summary>
        /// Dark translucent panel behind the table; it is recomputed every frame and shrunk to the
        /// winner strip during a level change.
        /// </summary>
        private Rectangle m_bgRec;
        private Texture2D m_bgTex;

        private Texture2D m_Border;

        /// <summary>
        /// Team1 colours the red column and Team2 the blue column; the winner text uses its own
        /// colours.
        /// </summary>
        private Color m_Team1Color = Color.Red;
        private Color m_Team2Color = Color.SkyBlue;

        /// <summary>
        /// Filled in by endGetProfile when an asynchronous profile request completes.
        /// </summary>
        GamerProfile profile;

        /// <summary>
        /// Zero transition times make the scoreboard appear and vanish at once, and it is marked as
        /// a popup so it sits over the screen beneath. Both textures are loaded once here and
        /// reused by every Draw.
        /// </summary>
        public ScoreBoard(NetworkSession session)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
            m_session = session;
            IsPopup = true;
            m_bgRec = new Rectangle();

            m_bgTex = Globals.g.Game.Content.Load<Texture2D>("Screen/Blank");
            m_Border = Globals.g.Game.Content.Load<Texture2D>("border1");
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 offset = Vector2.Zero;
            // During a level change everything moves 35 pixels down to leave room for the winner
            // strip above the table.
            if (Globals.g.GameManager.ChangingLevel == true)
            {
                offset = new Vector2(0, 35);
            }
            // Column origins: red starts 50 pixels from the left and blue 475 pixels from the
            // right edge. On a 720-pixel-high view with a level change, both start at y = 180 + 35
            // = 215.
            Vector2 red = new Vector2(50, (Globals.g.ScreenView.Height / 4)) + offset;
            Vector2 blue = new Vector2(Globals.g.ScreenView.Width - 475, (Globals.g.ScreenView.Height / 4)) + offset;

            // The panel starts 20 pixels above the header row and is half the view tall, so with
            // the example above it covers y 195 to 555.
            m_bgRec = new Rectangle(Globals.g.ScreenView.X, (int)red.Y - 20, Globals.g.ScreenView.Width, (Globals.g.ScreenView.Height / 2));

            // The border strip is centred on the panel's top edge by moving it up half its own
            // height.
            Rectangle borderRec = new Rectangle(Globals.g.ScreenView.X, ((int)red.Y - 20) - (m_Border.Height / 2), Globals.g.ScreenView.Width, m_Border.Height);

            // BackToFront sorting draws higher layer depths first, so the panel at 1.0 lies behind
            // shadows at 0.1, which lie behind text at 0.
            Globals.g.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);

            Globals.g.SpriteBatch.Draw(m_Border, borderRec, null, Color.White);
            // The same rectangle is moved down by the panel height to draw a second border on the
            // panel's bottom edge.
            borderRec.Y += m_bgRec.Height;
            Globals.g.SpriteBatch.Draw(m_Border, borderRec, null, Color.White);

            Globals.g.SpriteBatch.Draw(m_bgTex, m_bgRec, null, new Color(0, 0, 0, 125), 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);

            if (Globals.g.GameManager.ChangingLevel == true)
            {
                // Moving up by the panel height plus 70 puts this border 70 pixels above the top
                // border, framing the winner strip.
                borderRec.Y -= m_bgRec.Height + 70;
                Globals.g.SpriteBatch.Draw(m_Border, borderRec, null, Color.White);

                // The panel rectangle is reused as a 70-pixel strip directly above the table.
                m_bgRec.Y -= 70;
                m_bgRec.Height = 70;
                Globals.g.SpriteBatch.Draw(m_bgTex, m_bgRec, null, new Color(0, 0, 0, 125), 0.0f, Vector2.Zero, SpriteEffects.None, 1.0f);

                string text = "It's a Draw";
                Color winColor = Color.White;
                // Equal scores keep the white "It's a Draw" text.
                if (Globals.g.GameManager.RedScore > Globals.g.GameManager.BlueScore)
                {
                    text = "Red Team Wins";
                    winColor = Color.Red;
                }
                else if (Globals.g.GameManager.BlueScore > Globals.g.GameManager.RedScore)
                {
                    text = "Blue Team Wins";
                    winColor = Color.CornflowerBlue;
                }

                // The title is centred horizontally at a fixed y of 145, and the black copy one
                // pixel down and right acts as a drop shadow.
                Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, text, new Vector2(Globals.g.ScreenView.Width * .5f - Globals.g.MenuFont.MeasureString(text).X * .5f, 145), winColor);
                Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, text, new Vector2(Globals.g.ScreenView.Width * .5f - Globals.g.MenuFont.MeasureString(text).X * .5f, 145) + Vector2.One, Color.Black, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                // The red score is centred on the quarter-width line and the blue score on the
                // three-quarter line.
                text = Globals.g.GameManager.RedScore.ToString();
                Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, text, new Vector2(Globals.g.ScreenView.Width * .25f - Globals.g.MenuFont.MeasureString(text).X * .5f, 145), Color.Red);
                Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, text, new Vector2(Globals.g.ScreenView.Width * .25f - Globals.g.MenuFont.MeasureString(text).X * .5f, 145) + Vector2.One, Color.Black, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

                text = Globals.g.GameManager.BlueScore.ToString();
                Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, text, new Vector2(Globals.g.ScreenView.Width * .75f - Globals.g.MenuFont.MeasureString(text).X * .5f, 145), Color.CornflowerBlue);
                Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, text, new Vector2(Globals.g.ScreenView.Width * .75f - Globals.g.MenuFont.MeasureString(text).X * .5f, 145) + Vector2.One, Color.Black, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            }

            // Each label is drawn twice: a black shadow offset by one pixel and at depth 0.1, then
            // the coloured text on top.
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Player", red + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Player", red, m_Team1Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // Kills sit 200 pixels right of Player, and Deaths another 100 further right.
            red.X += 200;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Kills", red + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Kills", red, m_Team1Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            red.X += 100;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Deaths", red + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Deaths", red, m_Team1Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Player", blue + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Player", blue, m_Team2Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            blue.X += 200;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Kills", blue + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Kills", blue, m_Team2Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            blue.X += 100;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Deaths", blue + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, "Deaths", blue, m_Team2Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            BasePlayer sp;
            // Rows stack 25 pixels apart under each team's header, in session order; gamers on
            // neither team are not listed.
            foreach (NetworkGamer networkGamer in m_session.AllGamers)
            {
                sp = networkGamer.Tag as BasePlayer;
                if (sp.Team == GameManager.Team.Red)
                {
                    red.Y += 25;
                    // X is reset to the column start because the header row and each earlier row
                    // moved it 300 pixels right.
                    red.X = 50;
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.GamerTag, red + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.GamerTag, red, m_Team1Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    red.X += 200;
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Kills.ToString(), red + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Kills.ToString(), red, m_Team1Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    red.X += 100;
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Deaths.ToString(), red + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Deaths.ToString(), red, m_Team1Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                else if (sp.Team == GameManager.Team.Blue)
                {
                    blue.Y += 25;
                    // Same reset for the blue column, using the same right-edge offset as its
                    // header.
                    blue.X = Globals.g.ScreenView.Width - 475;
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.GamerTag, blue + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.GamerTag, blue, m_Team2Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    blue.X += 200;
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Kills.ToString(), blue + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Kills.ToString(), blue, m_Team2Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    blue.X += 100;
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Deaths.ToString(), blue + Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, .1f);
                    Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, sp.Deaths.ToString(), blue, m_Team2Color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
            }

            // The batch is ended before base.Draw so the base screen draws outside this sprite
            // batch.
            Globals.g.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Passes the gamer as the async state so the callback can finish the request on that same
        /// gamer.
        /// </summary>
        public void GetGamerPic(NetworkGamer gamer)
        {
            gamer.BeginGetProfile(new AsyncCallback(endGetProfile), gamer);
        }

        /// <summary>
        /// Runs when the request completes; the result overwrites any previously fetched profile.
        /// </summary>
        void endGetProfile(IAsyncResult result)
        {
            profile = (result.AsyncState as Gamer).EndGetProfile(result);
        }
    }
}
