using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace RalvaVel.GameObjects.BaseObjects
{
    /// <summary>
    /// A game object carried by the physics simulator: one body and the geometry that collides
    /// for it. Players, bullets, tongue parts and targets build both themselves and add them to
    /// the simulator; Remove methods of the subclasses take them out again.
    /// </summary>
    public class FarseerObject : GameObject
    {
        #region Fields
        // the body moved by the simulator, and its collision shape
        public Body theBody;
        public Geom theGeom;
        #endregion

        public FarseerObject()
        {
        }

        #region Load
        /// <summary>
        /// Builds the body and geometry in the given simulator; a subclass overrides it with its
        /// own shape. The id is the object's ID, which subclasses also put on the geom's Tag so a
        /// collision can find the object again.
        /// </summary>
        public virtual void Load(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, byte id)
        {
            ID = id;
        }
        #endregion
    }
}
