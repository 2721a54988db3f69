/*
 * Base types for game objects. BaseObject carries an ID and a position that starts at the origin,
 * and calls the virtual Initialize hook from its constructor. GraphObject adds sprite settings and
 * draws its Texture with them through the shared g.SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Globals;

namespace RalvaVel.GameObjects.BaseObjects
{
    public class BaseObject
    {
        private Vector2 m_Position;
        private int m_ID;

        //accessors
        public Vector2 Position { get { return m_Position; } set { m_Position = value; } }
        public int ID { get { return m_ID; } set { m_ID = value; } }


        public BaseObject()
        {
            m_Position=Vector2.Zero;
            
            // Runs from the base constructor, so an override executes after field initializers
            // (GraphObject's Scale is already One) but before any derived constructor body.
            Initialize();
        }
        protected virtual void Initialize()
        { }

    }
    public class GraphObject : BaseObject
    {
        private float m_Rotation;
        /// <summary>
        /// Defaults to One so a new object draws at its texture's natural size.
        /// </summary>
        private Vector2 m_Scale = Vector2.One;
        private float m_Layer;
        private SpriteEffects m_spriteEffect;
        private Texture2D m_texture;
        private Vector2 m_Origin;
        private Vector2 m_Direction;

        //accessors
        public Vector2 Scale { get { return m_Scale; } set { m_Scale = value; } }
        public float Rotation { get { return m_Rotation; } set { m_Rotation = value; } }
        public float Layer { get { return m_Layer; } set { m_Layer = value; } }
        public SpriteEffects SpriteEffect { get { return m_spriteEffect; } set { m_spriteEffect = value; } }
        public Texture2D Texture { get { return m_texture; } set { m_texture = value; } }
        public Vector2 Origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector2 Direction { get { return m_Direction; } set { m_Direction = value; } }

        
        public GraphObject()
        { }
        protected override void Initialize()
        {
            base.Initialize();
        }
        public virtual void Draw(GameTime gameTime)
        {
            // Draws the whole texture untinted. The caller must already have begun g.SpriteBatch.
            g.SpriteBatch.Draw(Texture, Position, null, Color.White,
                                     Rotation, Origin, m_Scale, m_spriteEffect, m_Layer);
        }


        
    }



}
