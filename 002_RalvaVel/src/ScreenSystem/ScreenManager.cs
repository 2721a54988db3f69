#region Using Statements
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace RalvaVel.ScreenSystem
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        Texture2D blankTexture;
        bool isInitialized;
        bool traceEnabled;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the screen list is traced on every update.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        #endregion

        #region Public Attributes

        /// <summary>
        /// screens is ordered bottom to top, so the last entry is the topmost screen.
        /// screensToUpdate is a per-frame copy consumed from its end.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        public InputState input = new InputState();

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(GameCore game)
            : base(game)
        {

        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Set after base.Initialize, which runs LoadContent for screens already added; screens
            // added afterwards load their content in AddScreen.
            isInitialized = true;
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// LoadContent.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            Globals.g.SpriteBatch = new SpriteBatch(GraphicsDevice);
            Globals.g.GameFont = content.Load<SpriteFont>(@"Fonts\MenuFont");
            // GameFont and MenuFont name the same asset; ContentManager hands back the cached
            // instance for the second load.
            Globals.g.MenuFont = content.Load<SpriteFont>(@"Fonts\MenuFont");
            Globals.g.MenuFont16 = content.Load<SpriteFont>(@"Fonts\MenuFont16");
            Globals.g.MenuFont20 = content.Load<SpriteFont>(@"Fonts\MenuFont20");
            Globals.g.MenuFont24 = content.Load<SpriteFont>(@"Fonts\MenuFont24");
            Globals.g.MenuFont28 = content.Load<SpriteFont>(@"Fonts\MenuFont28");
            Globals.g.MenuFont36 = content.Load<SpriteFont>(@"Fonts\MenuFont36");
            Globals.g.FeedbackFont = content.Load<SpriteFont>(@"Fonts\FeedbackFont");
            Globals.g.StatsFont = content.Load<SpriteFont>(@"Fonts\StatsFont");
            Globals.g.NameFont = content.Load<SpriteFont>(@"Fonts\NameFont");
            Globals.g.DebugFont = content.Load<SpriteFont>(@"Fonts\diagnosticFont");
            blankTexture = content.Load<Texture2D>(@"Screen\blank");

            // Screens added before the manager was initialized get their content loaded here.
            foreach(GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach(GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }


        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);
            // While the game window is inactive, no screen receives input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Taken from the end, so screens are visited top down and input goes to the
                // highest screen that is transitioning on or active.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens that are transitioning off or hidden neither take input nor cover the
                // screens beneath them.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Draws each screen in the stack.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Drawn bottom to top so higher screens paint over lower ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // These are set before Initialize and LoadContent, so the screen can reach its
            // ScreenManager while loading.
            screen.IsExiting = false;

            // Before initialization, loading is deferred to this manager's LoadContent.
            if (isInitialized)
            {
                screen.Initialize();
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropped from this frame's update copy, so a screen removed during Update is not
            // updated later in the same frame.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            // Returns a copy with index 0 as the bottom screen; changing the array does not change
            // the stack.
            return screens.ToArray();
        }

        /// <summary>
        /// Used to change the alpha of the screenmanager to be black
        /// at the given value, it is agnostic (that is to say, it does not require
        /// further stateful information to achieve the value it has set when called)
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // Opens and closes its own batch, so this must not be called between another Begin and
            // End on the shared SpriteBatch.
            Globals.g.SpriteBatch.Begin();

            // alpha is expected in 0-255; the byte cast keeps only the low eight bits, so 256
            // draws no shade.
            Globals.g.SpriteBatch.Draw(blankTexture,
                                   new Rectangle(0, 0, viewport.Width, viewport.Height),
                                   new Color(0, 0, 0, (int)(byte)alpha));

            Globals.g.SpriteBatch.End();
        }

        #endregion
    }
}
