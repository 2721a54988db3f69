#region Using Statements
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.Core.Graphics;
using RalvaVel.ScreenSystem;
using RalvaVel;
using RalvaVel.Globals;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    public class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The loading animation.
        /// </summary>
        Animation_Collection LoadingAnimation;

        /// <summary>
        /// If the loading is slow.
        /// </summary>
        bool loadingIsSlow;

        /// <summary>
        /// If other screens are gone.
        /// </summary>
        bool otherScreensAreGone;

        /// <summary>
        /// The screens to load.
        /// </summary>
        GameScreen[] screensToLoad;

        /// <summary>
        /// The thread loading the screen.
        /// </summary>
        Thread backgroundThread;

        /// <summary>
        /// The loader handle.
        /// </summary>
        EventWaitHandle backgroundThreadExit;

        // Information we need to pass from the UI thread to the
        // background thread, because XNA can't always be trusted
        // to give us access to these properties safely from anywhere
        // except the main game thread.
        GraphicsDevice graphicsDevice;
        /// <summary>
        /// These are read on the UI thread so the loader thread does not query XNA services itself.
        /// </summary>
        NetworkSession networkSession;
        IMessageDisplay messageDisplay;
        GameTime loadStartTime;

        /// <summary>
        /// The load animation timer.
        /// </summary>
        TimeSpan loadAnimationTimer = TimeSpan.Zero;

        #endregion

        #region Initialization

        /// <summary>
        /// The private constructor is called by the static Load method.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            // This evaluates to 4 with integer division, so Random.Next(1, lim) yields 1 to 3.
            int lim = (100 / 33) + 1;
            LoadingAnimation = new Animation_Collection(0f,
                g.Random.Next(1, lim), g.Random.Next(0, 5));

            LoadingAnimation.PlayAnimation("run", false, false);
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            
            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // Only when we are running in slow mode do we use a background
            // thread to update and draw the animation. If we aren't loading any
            // big assets, we just use the main thread and all the other calls
            // that would usually be getting made during the loading operation.
            if (loadingIsSlow)
            {
                // The thread is created here but only started in Update once the other screens are
                // gone.
                backgroundThread = new Thread(BackgroundWorkerThread);
                // A ManualResetEvent stays signalled after Set, so the worker loop exits on its
                // next wait.
                backgroundThreadExit = new ManualResetEvent(false);

                // The background thread needs access to these object so it can
                // update and draw the animation, but it must not touch them
                // directly because XNA isn't thread safe. So we cache local copies
                // of all the data it might need.


                // graphicsDevice stays null: MonoGame's OpenGL device can only be used on the game's
                // thread, so the worker updates the animation and the session but draws nothing.
                System.IServiceProvider services = screenManager.Game.Services;
                networkSession = (NetworkSession)
                    services.GetService(typeof(NetworkSession));
                messageDisplay = (IMessageDisplay)
                    services.GetService(typeof(IMessageDisplay));
            }
        }

        
        /// <summary>
        /// Activates the loading screen, which displays the loading animation while the specified screens load.
        /// </summary>
        /// <param name="screenManager">The screen manager.</param>
        /// <param name="loadingIsSlow">If loading is slow.</param>
        /// <param name="controllingPlayer">The controlling player index.</param>
        /// <param name="screensToLoad">The screens to load.</param>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                    PlayerIndex? controllingPlayer,
                                    params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the <see cref="loadingScreen"/> object.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="otherScreenHasFocus">If the other screens has focus.</param>
        /// <param name="coveredByOtherScreen">If covered by other screen.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update the load animation.
            UpdateLoadAnimation(gameTime);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // Start up the background thread that will update and
                // draw the screen animation while we are doing all the
                // normal load operations.
                if (backgroundThread != null)
                {
                    // GetGameTime offsets from this value. It must be set before Start, or the
                    // worker reads a null loadStartTime.
                    loadStartTime = gameTime;

                    // The thread runs while AddScreen below loads content synchronously on this
                    // thread.
                    backgroundThread.Start();
                }

                // Remove the loading screen from the screen manager.
                ScreenManager.RemoveScreen(this);

                // Activate the screens we are loading.
                foreach (GameScreen screen in screensToLoad)
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);

                // Stop the background thread so that the loading animation
                // finishes after at least one full cycle, regardless of how
                // quickly the actual loading finishes.
                if (backgroundThread != null)
                {
                    // Set must come before Join. Otherwise Join waits forever on the loop.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                // This discards the long load time so the first game frame doesn't receive a huge
                // elapsed time.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the <see cref="loadingScreen"/> object.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // Don't try to draw if other screens are still active (or if we are not actually loading any data).
            if (ScreenState == RalvaVel.ScreenSystem.ScreenState.Active &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // The flag is set in Draw, not Update, so loading starts only after this screen
                // has been drawn alone at least once.
                otherScreensAreGone = true;
            }

            // If we are not loading data in a background thread? 
            // Just update the animation when the loading screen is drawing.
            if (loadingIsSlow)
            {
                // Drawing goes to the off-screen target first, then the target is scaled by
                // ScreenScale onto the back buffer.
                g.Game.GraphicsDevice.SetRenderTarget(g.Game.RenderTarget);
                g.Game.GraphicsDevice.Clear(Color.Black);

                SpriteBatch spriteBatch = g.SpriteBatch;
                SpriteFont font = g.MenuFont;
                string message = Resources.Loading;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                Vector2 position = (viewportSize - textSize) / 2;
                position += new Vector2(0, LoadingAnimation.Animation_Run_Feet.FrameHeight / 2f + 10f);

                Color color = new Color(255, 255, 255, (int)TransitionAlpha);

                loadAnimationTimer += gameTime.ElapsedGameTime;
                // Five dots are added per second, cycling from 0 to 9. For example, at 2.3 s, 11
                // mod 10 gives 1 dot.
                int dotcount = ((int)(loadAnimationTimer.TotalSeconds * 5)) % 10;
                message += new string('.', dotcount);
                Vector2 animationPosition = new Vector2(g.ScreenView.Width / 2, g.ScreenView.Height / 2);
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

                LoadingAnimation.Draw(gameTime, g.SpriteBatch, animationPosition, 0,
                         1, SpriteEffects.None, color, 0);

                // A black copy offset by one pixel gives the text a drop shadow.
                spriteBatch.DrawString(font, message, position + Vector2.One, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                spriteBatch.DrawString(font, message, position, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.End();
                g.Game.GraphicsDevice.SetRenderTarget(null);
                g.Game.GraphicsDevice.Clear(Color.Black);
                g.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                g.SpriteBatch.Draw(
                    g.Game.RenderTarget,
                    new Vector2(g.ScreenView.Width * 0.5f, g.ScreenView.Height * 0.5f),
                    null,
                    Color.White,
                    0f,
                    new Vector2(
                        g.Game.RenderTarget.Width * 0.5f,
                        g.Game.RenderTarget.Height * 0.5f),
                    g.settings.ScreenScale,
                    SpriteEffects.None,
                    1);
                g.SpriteBatch.End();
            }
        }

        #endregion

        #region Threaded load operations


        /// <summary>
        /// Worker thread function that is used when we are loading something slow. This thread does 
        /// all the updating and drawing of the load animation, while the main thread is busy loading the actual level data. 
        /// This background thread is run until the loading thread tells us to stop.
        /// </summary>
        void BackgroundWorkerThread()
        {
            long lastTime = System.Diagnostics.Stopwatch.GetTimestamp();

            // WaitOne(33) makes the loop run at about 30 frames per second and returns true once
            // exit is signalled.
            while (!backgroundThreadExit.WaitOne(33))
            {
                GameTime gameTime = GetGameTime(ref lastTime);

                UpdateLoadAnimation(gameTime);

                DrawLoadAnimation(gameTime);

                UpdateNetworkSession();
            }
        }

        /// <summary>
        /// Prepares a virtual GameTime object for the background thread to use when updating and drawing the load
        /// animation. This is timed to match up with the time the normal load operation started, so the animation
        /// will behave as if it had been updated continuously on the ordinary foreground screen manager thread.
        /// </summary>
        /// <param name="lastTime">The last time.</param>
        GameTime GetGameTime(ref long lastTime)
        {
            long currentTimestamp = Stopwatch.GetTimestamp();
            long timeDelta = currentTimestamp - lastTime;
            lastTime = currentTimestamp;

            // Stopwatch ticks are converted to TimeSpan ticks. For example, with Frequency
            // 3,000,000, a delta of 100,000 gives 333,333 ticks, about 33 ms.
            TimeSpan elapsedTimeSpan = TimeSpan.FromTicks(timeDelta * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            return new GameTime(loadStartTime.TotalGameTime +
                                elapsedTimeSpan, elapsedTimeSpan);
        }

        /// <summary>
        /// Called by the worker thread to update the animation.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        void UpdateLoadAnimation(GameTime gameTime)
        {
            LoadingAnimation.Update(gameTime);

        }

        /// <summary>
        /// Called by the worker thread to draw the animation.
        /// </summary>
        void DrawLoadAnimation(GameTime gameTime)
        {
            // After a failure, graphicsDevice is set to null below, which turns later frames into
            // no-ops.
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;

            try
            {
                // Clear the background.
                graphicsDevice.Clear(Color.Black);

                // This calls the screen's own Draw from the worker thread, which also renders the
                // text and animation.
                Draw(gameTime);

                if (messageDisplay != null)
                {
                    messageDisplay.Update(gameTime);
                    messageDisplay.Draw(gameTime);
                }

                // Present is needed because the game loop is blocked and nothing else flips the
                // frame during the load.
                graphicsDevice.Present();
            }
            catch
            {
                // This probably just means that the screen manager's GraphicsDevice has been disposed, so we'll exit.
                graphicsDevice = null;
            }
        }

        /// <summary>
        /// Called by the worker thread to update the NetworkSession object.
        /// </summary>
        void UpdateNetworkSession()
        {
            // The session is pumped in every state, so a lobby, loading or playing session does
            // not time out during the load.
            if (networkSession == null)
                return;

            try
            {
                networkSession.Update();
            }
            catch
            {
                /*
                 * This probably just means that the screen manager's Network session
                 * has been disposed, so we'll exit.
                 * */
                networkSession = null;
            }
        }

        #endregion
    }
}
