#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion
namespace RalvaVel.ScreenSystem
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance there could be a separate layer for the main menu, the
    /// options menu, the "are you sure you want to quit" message box, and
    /// the main game itself.
    /// </summary>
    public abstract class GameScreen
    {
        protected Texture2D border;
        protected Vector2 borderOrigin;
        protected Texture2D blank;
        #region Properties

        /// <summary>
        /// Normally when one screen is brought up over the top of another,
        /// the first screen will transition off to make room for the new
        /// one. This property indicates whether the screen is only a small
        /// popup, in which case screens underneath it do not need to bother
        /// transitioning off.
        /// </summary>
        public bool IsPopup
        {
            get
            {
                return isPopup;
            }
            protected set
            {
                isPopup = value;
            }
        }
        private bool isPopup;

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get
            {
                return transitionOnTime;
            }
            protected set
            {
                transitionOnTime = value;
            }
        }
        TimeSpan transitionOnTime = TimeSpan.Zero;

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get
            {
                return transitionOffTime;
            }
            protected set
            {
                transitionOffTime = value;
            }
        }
        TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition
        {
            get
            {
                return transitionPosition;
            }
            protected set
            {
                transitionPosition = value;
            }
        }
        /// <summary>
        /// Starts at 1, fully transitioned off, so every new screen fades in from transparent over
        /// its first updates.
        /// </summary>
        float transitionPosition = 1;

        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 255 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public byte TransitionAlpha
        {
            // The byte cast truncates: position 0.25 gives 191.25, drawn as 191. This assumes the
            // position stays in [0, 1], which UpdateTransition enforces at the ends.
            get { return (byte)(255 - TransitionPosition * 255); }
        }


        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }
        ScreenState screenState = ScreenState.TransitionOn;


        /// <summary>
        /// There are two possible reasons why a screen might be transitioning
        /// off. It could be temporarily going away to make room for another
        /// screen that is on top of it, or it could be going away for good.
        /// This property indicates whether the screen is exiting for real:
        /// if set, the screen will automatically remove itself as soon as the
        /// transition finishes.
        /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }
        bool isExiting = false;


        /// <summary>
        /// Checks whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // TransitionOn counts as active, so a screen takes input while still fading in.
                // TransitionOff and Hidden screens do not.
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn ||
                        screenState == ScreenState.Active);
            }
        }
        bool otherScreenHasFocus;


        /// <summary>
        /// Gets the manager that this screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }
        ScreenManager screenManager;


        /// <summary>
        /// Gets the index of the player who is currently controlling this screen,
        /// or null if it is accepting input from any player. This is used to lock
        /// the game to a specific player profile. The main menu responds to input
        /// from any connected gamepad, but whichever player makes a selection from
        /// this menu is given control over all subsequently displayed screens.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }
        PlayerIndex? controllingPlayer;

        #endregion

        #region Loading and Unloading
        public virtual void Initialize()
        {

        }
        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadContent()
        {
            
            // DrawInterface draws border and blank, so overrides of LoadContent must call this
            // base.
            border = Globals.g.Game.Content.Load<Texture2D>("border1");
            blank = Globals.g.Game.Content.Load<Texture2D>("Screen/blank");
            
            // Origin at half the border height, so each strip is centred vertically on the y it is
            // drawn at.
            borderOrigin = new Vector2(0, border.Height / 2);
        }


        /// <summary>
        /// Unload content for the screen.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        #endregion
        #region

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether the screen
        /// is active, hidden, or in the middle of a transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                          bool coveredByOtherScreen)
        {
            // Stored on every update; IsActive reads it, so IsActive reflects the most recent
            // Update call.
            this.otherScreenHasFocus = otherScreenHasFocus;
            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;
                // Exiting takes precedence over being covered. RemoveScreen runs in the update
                // where the position reaches 1.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    this.ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;
                }
            }
        }

        #endregion
        #region
        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration gives a step of 1, so the transition completes in one update.
            // Otherwise 16.7 ms of a 500 ms transition moves 0.033, about 30 updates in all.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Clamped only once an end is reached. Returns false when the target is reached
                // and true while still moving.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        /// <summary>
        /// Allows the screen to handle user input.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
        }
        #endregion
        #region Draw


        /// <summary>
        /// Allows the screen to draw itself.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {

        }

        /// <summary>
        /// Calls Begin and End itself, so it must be called while no SpriteBatch batch is open.
        /// </summary>
        protected virtual void DrawInterface(GameTime gameTime, SpriteBatch spriteBatch , SpriteFont font , Viewport view)
        {

            byte alpha = TransitionAlpha;
            // The black backdrop is capped at alpha 170 so the layer beneath stays partly visible.
            // The borders use the full TransitionAlpha.
            if (alpha > 170) alpha = 170;
            spriteBatch.Begin();
            // Leaves 100 px free at top and bottom. A 720 px high view gives a band from y 100 to
            // 620, with a border strip centred on each edge.
            Rectangle r = new Rectangle(0, 100, view.Width, view.Height - 200);

            spriteBatch.Draw(blank, r, new Color(Color.Black, alpha));

            r = new Rectangle(0, 100, view.Width, border.Height);

            spriteBatch.Draw(border, r, null, new Color(Color.White, TransitionAlpha), 0, borderOrigin, SpriteEffects.None, 0);

            r = new Rectangle(0, view.Height - 100, view.Width, border.Height);

            spriteBatch.Draw(border, r, null, new Color(Color.White, TransitionAlpha), 0, borderOrigin, SpriteEffects.None, 0);
            spriteBatch.End();

        }

        #endregion
        #region ExitScreen
        /// <summary>
        /// Tells the screen to go away. Unlike ScreenManager.RemoveScreen, which
        /// instantly kills the screen, this method respects the transition timings
        /// and will give the screen a chance to gradually transition off.
        /// </summary>
        public void ExitScreen()
        {
            // With no off time there is nothing to fade, so the screen is removed now rather than
            // on a later Update.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                this.ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }
        #endregion
    }
}
