using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using RalvaVel.Core;
using RalvaVel.ScreenSystem;

using FarseerGames.FarseerPhysics;

namespace RalvaVel.Globals
{
    /// <summary>
    /// The game's shared state: set once by GameCore, ScreenManager and the screens, and read
    /// everywhere else. Internal, because StatsLogger and spManager have internal types.
    /// </summary>
    internal static class g
    {
        #region Game and graphics
        public static GameCore Game;
        public static GraphicsDeviceManager Graphics;
        public static GamerServicesComponent GameService;
        public static ScreenManager ScreenManager;
        public static SpriteBatch SpriteBatch;
        // (0, 0, viewport width, viewport height)
        public static Rectangle ScreenView;
        public static Random Random;
        public static GameTime GameTime;
        // seconds of the last update
        public static float DeltaTime;
        #endregion

        #region Fonts
        public static SpriteFont XboxFont;
        public static SpriteFont GameFont;
        public static SpriteFont MenuFont;
        public static SpriteFont MenuFont16;
        public static SpriteFont MenuFont20;
        public static SpriteFont MenuFont24;
        public static SpriteFont MenuFont28;
        public static SpriteFont MenuFont36;
        public static SpriteFont FeedbackFont;
        public static SpriteFont StatsFont;
        public static SpriteFont NameFont;
        public static SpriteFont DebugFont;
        #endregion

        #region Game state
        public static Settings settings;
        public static GameStats gameStats;
        public static GameType GameType;
        public static RalvaVel.Debug.DeathKillStats StatsLogger;
        public static PhysicsSimulator PhysicSimulator;
        public static PhysicsSimulatorView PhysicSimulatorView;
        public static ParticleManager ParticleManager;
        public static GameManager GameManager;
        public static SinglePlayerManager spManager;
        // the player who pressed Start on the start-up screen
        public static PlayerIndex ControllingPlayer;
        // null until the player picks a storage device
        public static StorageDevice StorageDevice;
        public static bool GamePaused;
        public static bool OtherScreenHasFocus;
        public static bool Debug;
        #endregion
    }
}
