/*
 * Acts as the game's root object. It sets up a fixed 1280x720 window and rendering, creates the
 * shared services (input, audio, gamer services, screen manager, settings, stats, physics) and
 * publishes them through the Globals.g singleton that other code reads. Each frame, Update stores
 * the frame time in Globals, updates input and the feedback list, and watches the storage device.
 * Draw renders the registered components and the feedback entries into an offscreen target, then
 * scales that image onto the back buffer. InitializeGame is called later to build either the
 * network GameManager or the single-player manager for a match.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Screens;
using RalvaVel.ScreenSystem.Networking;

using RalvaVel.Core;
using RalvaVel.Core.SoundEngine;

using FarseerGames.FarseerPhysics;

namespace RalvaVel
{
    public class GameCore : Microsoft.Xna.Framework.Game
    {
        #region Fields

        GraphicsDeviceManager Graphics;

        ScreenManager ScreenManager;
        GameManager GameManager;
        Core.SinglePlayerManager spManager;

        Input input;

        GamerServicesComponent GameService;

        // settings 
        Core.Settings settings;

        AudioManager m_AudioManager;
        AudioCaller m_AudioCaller;

        Debug.DeathKillStats m_StatLogger;
        #endregion

        #region Properties
        
        public Core.SoundEngine.AudioManager AudioManager
        {
            get { return m_AudioManager; }
            set { m_AudioManager = value;}
        }

        public Core.SoundEngine.AudioCaller AudioCaller
        {
            get { return m_AudioCaller; }
            set { m_AudioCaller = value; }
        }
   
        #endregion
        
        /// <summary>
        /// Feed entries in list order; DrawFeedBack gives the last entry row 0 at the top and
        /// pushes earlier entries down.
        /// </summary>
        public List<Core.Feedback> FeedBackList = new List<Core.Feedback>();

        RenderTarget2D m_renderTarget;
        public RenderTarget2D RenderTarget
        {
            get { return m_renderTarget; }
        }
        /// <summary>
        /// Storage connection state seen on the previous Update, used to spot the frame on which
        /// the device disconnects.
        /// </summary>
        bool m_StoragePreState;

        bool m_ShowedMessage;

        #region Initialization
        public GameCore()
        {
            Graphics = new GraphicsDeviceManager(this);

            Globals.g.Graphics = Graphics;

            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            Graphics.PreferredBackBufferWidth = 1280;
            Graphics.PreferredBackBufferHeight = 720;
            Graphics.IsFullScreen = false; // a 1280x720 window (the 360 always ran full screen)
            Graphics.SynchronizeWithVerticalRetrace = true;

            IsMouseVisible = false;
            // With a fixed step, a 10 ms target asks for 100 updates per second.
            TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 10);
            IsFixedTimeStep = true;
            this.Window.Title = "Jungle Friendzy";
            this.Window.AllowUserResizing = false;
            Graphics.ApplyChanges();

            Guide.SimulateTrialMode = false;

            // Created after ApplyChanges so its size matches the viewport set above; every frame
            // is drawn into it first, and Draw then scales it to the screen.
            m_renderTarget = new RenderTarget2D(Graphics.GraphicsDevice,
                Graphics.GraphicsDevice.Viewport.Width,
                Graphics.GraphicsDevice.Viewport.Height, false, Graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.None);


            input = new Input(this);
            
            // AUDIO-MANAGER
            m_AudioManager = new AudioManager(this);
            // AudioCaller wraps the manager; only the manager is added to Components, so it is the
            // one the game loop updates.
            m_AudioCaller = new AudioCaller(m_AudioManager);
            Components.Add(m_AudioManager);
            
            GameService = new GamerServicesComponent(this);
            Globals.g.GameService = GameService;
           
            // Menu setup registers GameService as a component, which is why GameService must be
            // created just before this call.
            if (!InitializeMenu())
                throw new Exception("Couldn't Initialize Menu");

            // InitializeGlobals fills Globals.g.ScreenView from the viewport, which feedback
            // layout and the final draw rely on.
            if (!InitializeGlobals())
                throw new Exception("Couldn't Initialize Globals");



            #region League stuff
            settings = new Core.Settings();
            Globals.g.settings = settings;
            Globals.g.settings.ReadData();

            #endregion

            #region GameStats
            // Game stats must exist before the physics simulator below, which takes its gravity
            // from them.
            Globals.g.gameStats = new Core.GameStats();
            Globals.g.GameType = GameType.Unknown;
            #endregion

            #region Stats Logger
            m_StatLogger = new Debug.DeathKillStats();
            Globals.g.StatsLogger = m_StatLogger;
            #endregion

            // Creates a simulator
            Globals.g.PhysicSimulator = new PhysicsSimulator(new Vector2(0, (float)Globals.g.gameStats.Gravity));
            Globals.g.PhysicSimulator.EnableDiagnostics = true;

            // Creates a debug simulator
            Globals.g.PhysicSimulatorView = new PhysicsSimulatorView(Globals.g.PhysicSimulator, this);
            // base.Initialize initialises the registered components and then runs LoadContent, so
            // the physics debug view must already exist here.
            base.Initialize();
        }

        protected override void LoadContent()
        {           
            Globals.g.XboxFont = Content.Load<SpriteFont>(@"Fonts/xboxFont");

            Globals.g.PhysicSimulatorView.LoadContent(
                GraphicsDevice, Content);
        }
        #endregion

        #region Unloading
        protected override void UnloadContent()
        {
        }
        #endregion

        #region Update And Draw
        protected override void Update(GameTime gameTime)
        {
            // Frame time is published before anything else updates, so input, feedback and the
            // components updated by base.Update all see this frame's values.
            Globals.g.GameTime = gameTime;
            Globals.g.DeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;


            input.Update(gameTime);
            UpdateFeedBack(gameTime);

            // The check raises the box only on the frame the device goes from connected to
            // disconnected. m_StoragePreState is refreshed every frame, so if the Guide is open on
            // that frame, no box appears for that disconnection.
            if (Globals.g.StorageDevice != null)
            {
                if (!m_ShowedMessage &&                     // Not already shown
                    m_StoragePreState &&                    // Last time storage present
                    !Globals.g.StorageDevice.IsConnected && // Not now
                    !Guide.IsVisible)                       // Guide not visible
                {
                    string title = "Storage Device";
                    string message = "Storage device disconnected. " +
                        "Your settings will no longer be saved. Unless you " +
                        "choose a new storage device under options.";

                    string[] buttonTitles = new string[1];
                    buttonTitles[0] = "Continue";

                    // Shown asynchronously with a single Continue button; completion is delivered
                    // to MessageRequestCallback.
                    Guide.BeginShowMessageBox(title, message, buttonTitles, 0,
                    MessageBoxIcon.Alert, MessageRequestCallback, null);
                }
                m_StoragePreState = Globals.g.StorageDevice.IsConnected;
            }
            
            base.Update(gameTime);
        }


        /// <summary>
        /// Completion callback for the storage message box; it only reads whether the call
        /// completed and acts on nothing.
        /// </summary>
        private void MessageRequestCallback(IAsyncResult result)
        {
            if (result != null)
            {
                bool completed = result.IsCompleted;
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Saves all things drawn to a rendertarget
            GraphicsDevice.SetRenderTarget(m_renderTarget);
            GraphicsDevice.Clear(Color.Black);
            
            // Set before base.Draw so the components start drawing with alpha blending into the
            // offscreen target.
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            base.Draw(gameTime);

            // Feed entries are drawn after the components so they overlay the screens; BackToFront
            // sorts by layer depth, and every feed draw uses depth 0.
            Globals.g.SpriteBatch.Begin(SpriteSortMode.BackToFront,
            BlendState.AlphaBlend);

            DrawFeedBack(gameTime);
            Globals.g.SpriteBatch.End();

            // start drawing to the screen securing that the resolution is 1280 x 720
            GraphicsDevice.SetRenderTarget(null);
            // In the second pass, the offscreen image is drawn at the centre of ScreenView with
            // its own centre as origin. The ScreenScale setting therefore shrinks or enlarges it
            // around the middle of the screen, with the black clear filling any border.
            GraphicsDevice.Clear(Color.Black);

            Globals.g.SpriteBatch.Begin(SpriteSortMode.BackToFront,
           BlendState.AlphaBlend);

            Globals.g.SpriteBatch.Draw(m_renderTarget,
                new Vector2(Globals.g.ScreenView.Width * 0.5f, Globals.g.ScreenView.Height * 0.5f),
                null,
                Color.White, 0.0f, new Vector2(m_renderTarget.Width * 0.5f,
                m_renderTarget.Height * 0.5f),
                Globals.g.settings.ScreenScale,
                SpriteEffects.None, 1.0f);

            Globals.g.SpriteBatch.End();
        }

        internal void UpdateFeedBack(GameTime gameTime)
        {
            // Walking from the end keeps the loop valid if an entry's Update removes itself or a
            // later entry from the list.
            for (int i = FeedBackList.Count -1 ; i >= 0; i--)
            {
                FeedBackList[i].Update(gameTime);
            }
        }

        internal void DrawFeedBack(GameTime gameTime)
        {
            for (int i = FeedBackList.Count - 1; i >= 0; i--)
            {
                // The row index is Count - i - 1. With three entries, the last one (i = 2) goes in
                // row 0 at the top and the first one (i = 0) in row 2.
                FeedBackList[i].Draw(gameTime, Globals.g.SpriteBatch, FeedBackList.Count - i - 1);
            }
        }
        #endregion

        #region Init
        bool InitializeGlobals()
        {
            Globals.g.Game = this;
            Globals.g.Random = new Random();

            int width = Graphics.GraphicsDevice.Viewport.Width;
            int height = Graphics.GraphicsDevice.Viewport.Height;
            // ScreenView is taken once from the viewport at startup; feedback layout and the final
            // scaled draw measure against it.
            Globals.g.ScreenView = new Rectangle(0, 0, width, height);

            return true;
        }
        
        /// <summary>
        /// Initializes a new component that adds menusystem
        /// </summary>
        bool InitializeMenu()
        {
            // Registers the screen manager and gamer services as components, opens the first
            // screen and routes accepted invites to NetworkSessionComponent.
            ScreenManager = new ScreenManager(this);
            
            Components.Add(ScreenManager);
            Components.Add(GameService);
            
            // Activate the first screens.
            ScreenManager.AddScreen(new LogoWELVEREX(), null); 
            
            // Our Screen Accept Invite function
            NetworkSession.InviteAccepted += (sender, e) =>
                    {
                        // NetworkSession.InviteAccepted is a static event, so this handler stays
                        // subscribed for the life of the process.
                        NetworkSessionComponent.InviteAccepted(ScreenManager, e);
                    };

            RalvaVel.Globals.g.ScreenManager = ScreenManager;

            return true;
        }
        /// <summary>
        /// Start the game base on type of game
        /// </summary>
        public bool InitializeGame(NetworkSession session, int startlevel, 
            GameManager.Team startteam, float timer, GameType gametype)
        {

            // Bodies from any previous match are cleared before a new manager is built.
            Globals.g.PhysicSimulator.Clear();

            // Both managers are reset first, so for any game type other than MultiPlayer or
            // SinglePlayer both stay null. Writing them to Globals below also clears whichever
            // manager is not used this match.
            GameManager = null;
            spManager = null;

            // Session, level, team and timer are passed on only in multiplayer; the single-player
            // manager is built without arguments.
            if (gametype == GameType.MultiPlayer)
            {
                GameManager
                        = new GameManager(session, startlevel, startteam, timer);

                Globals.g.GameManager = GameManager;

                // The multiplayer manager is initialised before its content is loaded; the
                // single-player manager only gets Initialize here.
                GameManager.Initialize();
                GameManager.LoadContent();

            }
            else if (gametype == GameType.SinglePlayer)
            {
                spManager
                    = new Core.SinglePlayerManager();

                Globals.g.spManager = spManager;

                spManager.Initialize();

            }

            Globals.g.GameManager = GameManager;
            Globals.g.spManager = spManager;

            // Each new match starts unpaused, and the method returns true in every path.
            Globals.g.GamePaused = false;

            return true;
        }
        #endregion
    }
}
