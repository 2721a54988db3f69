/*
 * Draws a strip of two textures stacked vertically and repeated side by side a set number of
 * times, shifting it each frame by a fraction of the camera's velocity to give a parallax effect.
 * Update reads the player, level state and camera from the multiplayer or single-player manager
 * chosen by g.GameType, zeroes the offset on respawn or level change, and repositions the tile
 * rectangles. Draw then tiles from those rectangles. Textures load in the constructor, so g.Game's
 * content manager must exist by then.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RalvaVel.Globals;

namespace RalvaVel.Levels
{
    class ParallaxLayer
    {
        private int m_Loops;
        private string m_PathOne;
        private Texture2D m_TextureOne;
        private string m_PathTwo;
        private Texture2D m_TextureTwo;
        private Rectangle m_RectOne;
        private Rectangle m_RectTwo;

        private Vector2 m_PositionOffset;
        private Vector2 m_StartPosition;
        private Vector2 m_Position = Vector2.Zero;
        private float m_Speed;

        private bool m_StopUpdate;
        public bool StopUpdate { get { return m_StopUpdate; } set { m_StopUpdate = value; } }


        public ParallaxLayer(string pathone,string pathtwo,Vector2 startposition,Vector2 scale,int loops,float speed)
        {
            m_PathOne = pathone;
            m_TextureOne = g.Game.Content.Load<Texture2D>(m_PathOne);

            m_PathTwo = pathtwo;
            m_TextureTwo = g.Game.Content.Load<Texture2D>(m_PathTwo);

            m_Loops = loops;
            m_StartPosition = startposition;
            m_Speed = speed;
            // One tile's size is the first texture's size times scale; a 1024x512 texture at scale
            // (2, 2) gives 2048x1024. The second texture is stretched to this same size.
            m_PositionOffset = new Vector2(m_TextureOne.Width*scale.X, m_TextureOne.Height*scale.Y);
            

            m_RectOne = new Rectangle(
                0,
                (int)m_StartPosition.Y,
                (int)m_PositionOffset.X,
                (int)m_PositionOffset.Y);

            // The second texture sits directly below the first, one tile height lower.
            m_RectTwo = new Rectangle(
                0,
                (int)(m_StartPosition.Y + m_PositionOffset.Y),
                (int)m_PositionOffset.X,
                (int)m_PositionOffset.Y);

        }

        public  void Update(GameTime gameTime)
        {
            // For any other GameType the offset stays as it is and only the rectangles are
            // recomputed.
            if (g.GameType == GameType.MultiPlayer)
            {
                if (g.GameManager.Player.Respawned == true|| g.GameManager.ChangingLevel == true || g.GameManager.LevelManager.ChangedLevel==true)
                    m_Position = Vector2.Zero;

                else if (g.GameManager.Player.CurrentClass != null)
                {
                    // The offset accumulates across frames. X follows camera X times speed; Y
                    // follows a quarter of camera Y times (1 - speed). With speed 0.3 and velocity
                    // (10, 8): X += 3, Y += 1.4.
                    var tempVelocityX = g.GameManager.Camera.Velocity.X;
                    var tempVelocityY = g.GameManager.Camera.Velocity.Y;

                    var tempX = tempVelocityX * m_Speed;
                    m_Position.X += tempX;
                    tempX = tempVelocityY * (1 - m_Speed)*0.25f;
                    m_Position.Y += tempX;
                }
            }
            else if (g.GameType == GameType.SinglePlayer)
            {
                // Same logic as the multiplayer branch, read from spManager.
                if (g.spManager.Player.Respawned == true || g.spManager.ChangingLevel == true || g.spManager.LevelManager.ChangedLevel == true)
                    m_Position = Vector2.Zero;

                else if (g.spManager.Player.CurrentClass != null)
                {
                    var tempVelocityX = g.spManager.Camera.Velocity.X;
                    var tempVelocityY = g.spManager.Camera.Velocity.Y;

                    var tempX = tempVelocityX * m_Speed;
                    m_Position.X += tempX;
                    tempX = tempVelocityY * (1 - m_Speed)*0.25f;
                    m_Position.Y += tempX;
                }
            }

            // The int cast truncates, but m_Position keeps its fractional part, so small per-frame
            // moves still add up.
            m_RectOne.X = (int)(m_Position.X + m_StartPosition.X);
            m_RectTwo.X = (int)(m_Position.X + m_StartPosition.X);
            
            m_RectOne.Y = (int)(m_Position.Y + m_StartPosition.Y);
            m_RectTwo.Y = (int)(m_Position.Y + m_StartPosition.Y + m_PositionOffset.Y);
        }

        public void Draw(GameTime gameTime,float layer)
        {
            int width = m_RectOne.Width;
            int height = m_RectOne.Height;

            Rectangle rectangle1 = new Rectangle(m_RectOne.X, m_RectOne.Y, width, height);
            Rectangle rectangle2 = new Rectangle(m_RectTwo.X, m_RectTwo.Y, width, height);

            // Each pass draws both stacked tiles, then shifts them right by one tile width; with 3
            // loops and width 2048, tiles start at X, X+2048 and X+4096.
            for (int i = 0; i < m_Loops; i++)
            {
                g.SpriteBatch.Draw(m_TextureOne, rectangle1, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer);
                g.SpriteBatch.Draw(m_TextureTwo, rectangle2, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer);

                rectangle1 = new Rectangle(rectangle1.X + width, rectangle1.Y, width, height);
                rectangle2 = new Rectangle(rectangle2.X + width, rectangle2.Y, width, height);

            }
        }
    }
}
