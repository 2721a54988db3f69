using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.Levels
{
    /// <summary>
    /// Owns the level being played and forwards update and draw to it. Levels are numbered as
    /// the lobby offers them: 0 "Swamp" (Level_00) and 1 "Ruins" (Level_01). A match moves to
    /// the next level at the end of each round, after the last back to the first.
    /// </summary>
    public class LevelManager
    {
        private const int NumberOfLevels = 2;

        private BaseLevel m_Level;
        private int m_ActiveLevel;
        private bool m_ChangedLevel;

        #region Properties
        public int ActiveLevel { get { return m_ActiveLevel; } }
        public BaseLevel GetActiveLevel { get { return m_Level; } }

        /// <summary>
        /// Set by ChangeLevel; the owner clears it once the frame of the change is over.
        /// </summary>
        public bool ChangedLevel { get { return m_ChangedLevel; } set { m_ChangedLevel = value; } }

        // team one starts red, team two blue
        public Vector2 TeamSpawn_Red { get { return m_Level.TeamOneSpawnPoint; } }
        public Vector2 TeamSpawn_Blue { get { return m_Level.TeamTwoSpawnPoint; } }
        #endregion

        #region Initialization
        /// <summary>
        /// A match on the level picked in the lobby.
        /// </summary>
        public LevelManager(int startLevel)
            : this(startLevel, false)
        {
        }

        /// <summary>
        /// Practice passes true; its course stays on the level it starts on, as nothing there
        /// calls ChangeLevel.
        /// </summary>
        public LevelManager(int startLevel, bool practice)
        {
            LoadLevel(startLevel);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes the active level's geometry out of the simulator and builds the next level.
        /// </summary>
        public void ChangeLevel()
        {
            m_Level.Remove();
            LoadLevel((m_ActiveLevel + 1) % NumberOfLevels);
            m_ChangedLevel = true;
        }

        private void LoadLevel(int level)
        {
            if (level == 1)
            {
                m_Level = new Level_01(@"Levels\Level_01\");
            }
            else
            {
                level = 0;
                m_Level = new Level_00(@"Levels\Level_00\");
            }
            m_ActiveLevel = level;
            m_Level.Initialize();
        }

        public void Update(GameTime gameTime)
        {
            m_Level.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            m_Level.Draw(gameTime, spriteBatch);
        }

        public void DrawBG(GameTime gameTime, SpriteBatch spriteBatch)
        {
            m_Level.DrawBG(gameTime, spriteBatch);
        }

        public void DrawOverlay(GameTime gameTime, SpriteBatch spriteBatch)
        {
            m_Level.DrawOverlay(gameTime, spriteBatch);
        }

        /// <summary>
        /// Only Level_00 has water; it opens its own sprite batch with the camera matrix.
        /// </summary>
        public void DrawWater(GameTime gameTime, SpriteBatch spriteBatch, Matrix camera)
        {
            Level_00 level = m_Level as Level_00;
            if (level != null)
            {
                level.DrawWater(gameTime, spriteBatch, camera);
            }
        }
        #endregion
    }
}
