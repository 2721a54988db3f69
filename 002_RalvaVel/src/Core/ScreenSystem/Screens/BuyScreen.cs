/*
 * Shows a purchase screen that loops a trailer video behind a translucent band along the bottom.
 * The band carries a two-line message and two button prompts. Update keeps the video playing and,
 * after a short delay, reads the controlling player's A and B buttons. A opens the marketplace
 * when that player may buy. B stops audio and video and exits the game. Draw puts everything into
 * one sprite batch sorted back to front, so the layer depth of each call, not the call order,
 * decides what covers what.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Video = Stubs.Media.Video;
using VideoPlayer = Stubs.Media.VideoPlayer;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    class BuyScreen : RalvaVel.ScreenSystem.GameScreen
    {
        private Video m_trailer;
        private VideoPlayer m_VideoPlayer;
        /// <summary>
        /// Fetched again from the player on every Draw while the video is not stopped.
        /// </summary>
        private Texture2D m_VideoTexture;
        private Texture2D m_Border;

        private Rectangle m_bgRec;
        private Texture2D m_bgTex;

        public BuyScreen()
        {
            m_trailer = Globals.g.Game.Content.Load<Video>("Video/trailer");
            m_VideoPlayer = new VideoPlayer(Globals.g.Game.GraphicsDevice);
            // Band 150 pixels tall whose top is 175 pixels above the bottom edge, leaving a
            // 25-pixel gap below it; on a 720-pixel-high view it spans y 545 to 695.
            m_bgRec = new Rectangle(0,
                                  Globals.g.ScreenView.Height - 175,
                                  Globals.g.ScreenView.Width,
                                  150);
            m_bgTex = Globals.g.Game.Content.Load<Texture2D>("Screen/Blank");
            m_Border = Globals.g.Game.Content.Load<Texture2D>("border1");
        }

        /// <summary>
        /// Seconds since the screen began updating; it is never reset, so buttons are ignored only
        /// during the first 0.1 s and are then read on every frame.
        /// </summary>
        private float m_inputTimer;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Starts the trailer on the first update, looped, and starts it again whenever the
            // player reports Stopped.
            if (m_VideoPlayer.State == MediaState.Stopped)
            {
                m_VideoPlayer.IsLooped = true;
                m_VideoPlayer.Play(m_trailer);
            }

            m_inputTimer += Globals.g.DeltaTime;
            if (m_inputTimer >= .1f)
            {
                PlayerIndex playerToGetInput;
                // Only a new press by the controlling player counts; B is checked only when A was
                // not newly pressed this frame.
                if (Input.IsNewButtonPressed(Buttons.A, Globals.g.ControllingPlayer, out playerToGetInput))
                {
                    // When CanBuyGame returns false, the A press does nothing and the screen stays
                    // up.
                    if (Globals.g.ControllingPlayer.CanBuyGame())
                        Guide.ShowMarketplace(Globals.g.ControllingPlayer);
                }
                else if (Input.IsNewButtonPressed(Buttons.B, Globals.g.ControllingPlayer, out playerToGetInput))
                {
                    // Audio and video are stopped before the player is disposed and the game told
                    // to exit; Update still goes on to base.Update afterwards.
                    Globals.g.Game.AudioCaller.StopAll();
                    m_VideoPlayer.Stop();
                    m_VideoPlayer.Dispose();
                    Globals.g.Game.Exit();
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Anchor for the button prompts near the bottom-right corner; each later prompt and
            // label is placed by shifting this vector.
            Vector2 pos = new Vector2(Globals.g.ScreenView.Width - 180,
                                      Globals.g.ScreenView.Height - 70);
            // Half the glyph's measured size, so the glyph is centred on pos.
            Vector2 origin = Globals.g.XboxFont.MeasureString(")") * 0.5f;

            // With BackToFront, depth 1 is drawn furthest back and 0 in front: video 1, band 0.6,
            // borders 0.55, text shadows 0.5, glyphs and text 0.
            Globals.g.SpriteBatch.Begin(SpriteSortMode.BackToFront,
                                        BlendState.AlphaBlend);

            // Black at alpha 175 of 255, so the trailer stays partly visible through the band;
            // unlike the text, it does not fade with TransitionAlpha.
            Globals.g.SpriteBatch.Draw(m_bgTex,
                                       m_bgRec,
                                       null,
                                       new Color(0, 0, 0, 175),
                                       0f,
                                       Vector2.Zero,
                                       SpriteEffects.None,
                                       0.6f);

            // Border strip stretched across the full width at the band's top edge, keeping the
            // texture's own height.
            Rectangle r = new Rectangle(0,
                                        Globals.g.ScreenView.Height - 175,
                                        Globals.g.ScreenView.Width,
                                        m_Border.Height);

            Globals.g.SpriteBatch.Draw(m_Border,
                                       r,
                                       null,
                                       Color.White,
                                       0f,
                                       Vector2.Zero,
                                       SpriteEffects.None,
                                       0.55f);

            // Moving down by the band height of 150 puts the second strip on the band's bottom
            // edge, at view height minus 25.
            r.Y += m_bgRec.Height;
            Globals.g.SpriteBatch.Draw(m_Border,
                                       r,
                                       null,
                                       Color.White,
                                       0f,
                                       Vector2.Zero,
                                       SpriteEffects.None,
                                       0.55f);


            // Fetches and draws a frame only while the player is playing or paused; calling
            // GetTexture every frame keeps the shown frame in step with playback.
            if (m_VideoPlayer.State != MediaState.Stopped)
            {
                m_VideoTexture = m_VideoPlayer.GetTexture();

                // Drawn at the screen midpoint with the texture's GetCenter() as origin and scale
                // 1, so the video is centred at its own size rather than stretched to the view.
                Globals.g.SpriteBatch.Draw(m_VideoTexture,
                                           new Vector2(Globals.g.ScreenView.Width * 0.5f,
                                                       Globals.g.ScreenView.Height * 0.5f),
                                           null,
                                           Color.White,
                                           0f,
                                           m_VideoTexture.GetCenter(),
                                           1f,
                                           SpriteEffects.None,
                                           1f);
            }

            Globals.g.SpriteBatch.DrawString(Globals.g.XboxFont,
                                             ")",
                                             pos,
                                             new Color(Color.White, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0f);
            // The label starts 25 pixels right of the glyph and 5 pixels higher; on a 1280x720
            // view the glyph sits at (1100, 650) and this label at (1125, 645).
            pos.X += 25; pos.Y -= 5;
            // Zeroing origin.X makes the text start at pos, while the Y origin keeps half the
            // measured height to centre the line vertically.
            origin = Globals.g.MenuFont.MeasureString("No, Thanks") * 0.5f;
            origin.X = 0;
            // A black copy one pixel down and right at depth 0.5 sits behind the white copy at
            // depth 0, forming a drop shadow; every label below uses the same pair.
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "No, Thanks",
                                             pos + Vector2.One,
                                             new Color(Color.Black, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0.5f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "No, Thanks",
                                             pos,
                                             new Color(Color.White, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0f);

            // Returns to the glyph column and moves 50 pixels up for the second prompt: (1100,
            // 600) on 1280x720, with its label at (1125, 595) after the next shift.
            pos.X -= 25; pos.Y -= 50;
            origin = Globals.g.XboxFont.MeasureString("'") * 0.5f;
            Globals.g.SpriteBatch.DrawString(Globals.g.XboxFont,
                                             "'",
                                             pos,
                                             new Color(Color.White, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0f);
            pos.X += 25; pos.Y -= 5;
            origin = Globals.g.MenuFont.MeasureString("Unlock") * 0.5f;
            origin.X = 0;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "Unlock",
                                             pos + Vector2.One,
                                             new Color(Color.Black, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0.5f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "Unlock",
                                             pos,
                                             new Color(Color.White, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0f);

            // Message lines start 50 pixels from the left; the first is centred 15 pixels above
            // the band's middle, at view height minus 115, i.e. y 605 on a 720-pixel view.
            pos.X = 50;
            pos.Y = m_bgRec.Y + (m_bgRec.Height * 0.5f) - 15;
            origin = Globals.g.MenuFont.MeasureString("Purchase the full game to unlock the ") * 0.5f;
            origin.X = 0;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "Purchase the full game to unlock the ",
                                             pos + Vector2.One,
                                             new Color(Color.Black, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0.5f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "Purchase the full game to unlock the ",
                                             pos,
                                             new Color(Color.White, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0f);

            // The second message line sits 30 pixels lower, at y 635 on a 720-pixel view.
            pos.X = 50;
            pos.Y = pos.Y + 30;
            origin = Globals.g.MenuFont.MeasureString("online multiplayer experience.") * 0.5f;
            origin.X = 0;
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "online multiplayer experience.",
                                             pos + Vector2.One,
                                             new Color(Color.Black, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0.5f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont36,
                                             "online multiplayer experience.",
                                             pos,
                                             new Color(Color.White, TransitionAlpha),
                                             0f,
                                             origin,
                                             0.5f,
                                             SpriteEffects.None,
                                             0f);

            Globals.g.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
