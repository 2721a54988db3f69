/*
 * Holds one textured overlay with a fixed position, rotation and layer depth, and draws it through
 * the caller's SpriteBatch. When the texture is null, nothing is drawn and the origin stays at
 * zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RalvaVel;



namespace RalvaVel.Levels
{
	//Class for overlays
	public class Platform
	{
		 protected int m_ID;
		 protected Vector2 m_Position;
		 protected float m_Rotation;
		 protected Vector2 m_Origin;
		 protected Texture2D m_Texture;
		 protected float m_Layer;
		
		public Platform(int id, Vector2 pos, float rot, float layer, Texture2D overlay)
		{
			m_ID =id;
			m_Position = pos;
			m_Rotation = rot;
			m_Texture = overlay;
			m_Layer = layer;
		
			//Offset - Used for rotations
			if (m_Texture != null)
			{
				// The origin is the texture centre, so rotation turns the overlay about its middle
				// and m_Position marks where that centre lands. A 200x100 texture gets origin
				// (100, 50).
				m_Origin = new Vector2(overlay.Width * 0.5f, overlay.Height * 0.5f);
			}
		}

		//Draw overlays to the screen.
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (m_Texture != null)
			{
				spriteBatch.Draw(m_Texture, m_Position, null, Color.White, m_Rotation, m_Origin, 1.0f, SpriteEffects.None, m_Layer);
			}
		}
	}
}
