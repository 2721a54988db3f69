using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;

namespace RalvaVel.Core
{
    /// <summary>
    /// Debug view of the physics simulation, drawn only while Globals.g.Debug is set: Draw in
    /// level space inside the camera's batch, DrawPanel in screen space. The physics stand-in
    /// keeps its bodies and geoms to itself, so nothing is drawn.
    /// </summary>
    public class PhysicsSimulatorView
    {
        public PhysicsSimulatorView(PhysicsSimulator physicsSimulator, Game game)
        {
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
        }

        public void Draw(SpriteBatch spriteBatch)
        {
        }

        public void DrawPanel(SpriteBatch spriteBatch)
        {
        }
    }
}
