/*
 * Base class for updatable game objects: it adds a per-frame Update hook, empty by default, on top
 * of GraphObject and passes Initialize straight to the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Globals;
using Microsoft.Xna.Framework.Input;
using RalvaVel.GameObjects;
using System.Xml.Serialization;

namespace RalvaVel.GameObjects.BaseObjects
{
    public class GameObject : GraphObject
    {
        public GameObject()
        {

        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
