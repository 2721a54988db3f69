using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.Levels
{
    public class Tile
    {
        // The tiles ID
        protected int m_ID;
        // The tiles row
        protected int m_Row;
        // The tiles Column
        protected int m_Column;
        // The tiles position in the world
        protected Vector2 m_Position;
        // The tiles origin
        protected Vector2 m_Origin;
        // The texture for the tile
        protected Texture2D m_Texture;
        // Is the texture to be flipped??
        protected SpriteEffects m_SpriteEffect;
        // The bodies layer position for drawing
        private float m_Layer;
        public float Layer
        {
            get { return m_Layer; }
        }

        // Construct the tile using the ID given
        public Tile(int id, int row, int column, Vector2 pos, float layer, Texture2D texture, SpriteEffects effect)
        {
            m_ID = id;
            m_Row = row;
            m_Column = column;
            m_Position = pos;
            m_Texture = texture;
            m_Layer = layer;
            m_SpriteEffect = effect;
            // The origin is set to the texture's center, so m_Position marks the tile's center
            // rather than its top-left corner. For a 64x32 texture the origin is (32, 16). With no
            // texture the origin stays zero.
            if (m_Texture != null)
            {
                m_Origin = new Vector2(texture.Width * 0.5f, texture.Height * 0.5f);
            }
        }

        // Draw the texture to the screen
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // A tile built without a texture keeps its place in the grid but draws nothing.
            if (m_Texture != null)
            {
                // Rotation 0 and scale 1 draw the texture at its own size, centered on m_Position.
                spriteBatch.Draw(m_Texture, m_Position, null, Color.White, 0.0f, m_Origin, 1.0f, m_SpriteEffect, m_Layer);
            }
        }
    }
}
