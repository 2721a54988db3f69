using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Globals;
using FarseerPhysics.Collision.Shapes;
using RalvaVel.Usables;
using FarseerPhysics.Collision;
using Microsoft.Xna.Framework.Input;
using RalvaVel.GameObjects;
using SharkProject.Input;
using System.Xml.Serialization;
using FarseerPhysics.Dynamics.Contacts;

namespace RalvaVel.GameObjects.BaseObjects
{
    /// <summary>
    /// Base for game objects; Update does nothing here and is meant to be overridden.
    /// </summary>
    public class GameObject : GraphObject
    {
        public GameObject()
        {

        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Empty by default so subclasses only override when they have per-frame work.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
