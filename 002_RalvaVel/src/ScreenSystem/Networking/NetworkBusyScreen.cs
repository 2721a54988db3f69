/*
 * Shows a popup with a running character animation and a "Networking" caption with cycling dots
 * while an IAsyncResult is pending. The constructor starts a network sound, LoadContent picks a
 * random look for the animation, and Update counts down a minimum display time. Only when the
 * operation has completed, that time has run out and OperationCompleted has a subscriber does it
 * stop the sound. It then raises the event with the same result, exits and drops the result so the
 * event fires once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Core.Graphics;
using RalvaVel.ScreenSystem;
using RalvaVel.Core.SoundEngine;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Popup screen shown while a network operation is in progress.
    /// </summary>
    class NetworkBusyScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Set to null once completion is reported, and the null check in Update then keeps the
        /// event from being raised again.
        /// </summary>
        IAsyncResult asyncResult;
        private Animation_Collection Animations;
        private TimeSpan loadAnimationTimer;

        /// <summary>
        /// Minimum number of seconds the popup stays up, counted down in Update; it keeps going
        /// negative while the operation is still running.
        /// </summary>
        private float Timer;

        /// <summary>
        /// Without a subscriber, a completed operation never makes this screen exit, because the
        /// exit sits inside the same check.
        /// </summary>
        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        #endregion
        #region Initialization


        /// <summary>
        /// Creates the busy screen for the given asynchronous operation.
        /// </summary>
        public NetworkBusyScreen(IAsyncResult asyncResult, float loadTimer)
        {
            Timer = loadTimer;

            this.asyncResult = asyncResult;

            IsPopup = true;

            // Transitions in and out are near-instant at 0.01 s.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.01);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.01);

            // Paired with the stop call in Update when completion is reported.
            Globals.g.Game.AudioCaller.SFX_network_working(StateController.start);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // Random.Next excludes its upper bound, so legID is 1 to 3 and skinID is 0 to 4.
            int legID = Globals.g.Random.Next(1, 4);
            int skinID = Globals.g.Random.Next(0, 5);

            Animations = new Animation_Collection(0.0f, legID, skinID);


            Animations.PlayAnimation("run", false, false); ;

           

            base.LoadContent();
        }



        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the busy screen and raises OperationCompleted once the
        /// operation has finished and the minimum display time has passed.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            Timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            Animations.Update(gameTime);

            
            // if we don't have the ascyresult anymore, it means we should exit this
            // screen
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                if (OperationCompleted != null && Timer < 0)
                {

                    // The sound stops before the event handlers run, and the screen exits after
                    // them.
                    Globals.g.Game.AudioCaller.SFX_network_working(StateController.stop);
                    OperationCompleted(this, new OperationCompletedEventArgs(this.asyncResult));
                    this.ExitScreen();
                    this.asyncResult = null;
                }
            }
        }

        #region Custom DrawInterface Function
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont;

            string message = "Networking";

            // Center the text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Moves the caption below the centre by half the feet frame height plus 10 px, so it
            // sits under the character drawn at screen centre.
            textPosition += new Vector2(0.0f,
                                        Animations.Animation_Run_Feet.FrameHeight / 2.0f + 10.0f);


            // Fade the popup alpha during transitions.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            // Animate the dots after the busy text
            this.loadAnimationTimer += gameTime.ElapsedGameTime;
            // Runs at five steps per second, adding one dot every 0.2 s up to four. At the fifth
            // step the timer resets and that frame shows one dot, after which the count restarts
            // from none.
            int dotCount = (int)(this.loadAnimationTimer.TotalSeconds * 5) % 10;
            if (dotCount > 4)
            {
                this.loadAnimationTimer = TimeSpan.Zero;
                dotCount = 1;
            }

           message += new string('.', dotCount);
            

            // The character is drawn at the centre of ScreenView, the point the caption offset
            // above is measured from.
            Vector2 playerPos = new Vector2(Globals.g.ScreenView.Width / 2,
                                            Globals.g.ScreenView.Height / 2);

            DrawInterface(gameTime, spriteBatch, font, viewport);

            // Draw the animations and the text.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            Animations.Draw(gameTime,
                            RalvaVel.Globals.g.SpriteBatch,
                            playerPos, // Where to draw it
                            0.0f,  // Angle
                            0.85f, // Scale
                            SpriteEffects.None, // Flipping
                            color, // Opacity
                            0.0f); // Depth


            
            // Under BackToFront sorting, this black copy at depth 1, offset one pixel down and
            // right, is drawn first, so it shows as a shadow behind the caption at depth 0.
            spriteBatch.DrawString(font, message, textPosition + new Vector2(1, 1),
                                   Color.Black, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            spriteBatch.DrawString(font, message, textPosition, color,
                                   0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.End();
        }
        #endregion



        #endregion
    }
}
