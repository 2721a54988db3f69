using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;

namespace RalvaVel.Core
{
    /// <summary>
    /// Debug view of the physics simulation, drawn only while Globals.g.Debug is set: Draw in
    /// level space inside the camera's batch, DrawPanel in screen space. The physics stand-in
    /// keeps its bodies and geoms to itself, so both draw nothing yet.
    /// </summary>
    public class PhysicsSimulatorView
    {
        private PhysicsSimulator m_PhysicsSimulator;
        private Game m_Game;
        private SpriteFont m_Font;

        public PhysicsSimulatorView(PhysicsSimulator physicsSimulator, Game game)
        {
            m_PhysicsSimulator = physicsSimulator;
            m_Game = game;
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            m_Font = content.Load<SpriteFont>(@"Fonts\diagnosticFont");
        }

        public void Draw(SpriteBatch spriteBatch)
        {
        }

        public void DrawPanel(SpriteBatch spriteBatch)
        {
        }
    }
}
