// Stand-in for ProjectMercury's SpriteBatchRenderer (Mercury Particle Engine 3.1), written from the
// game's callers: draws each live particle as a sprite of its emitter's texture, centred on the
// particle, ReleaseScale pixels wide, in the emitter's colour and fading out over its lifetime.

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    public class SpriteBatchRenderer : Renderer
    {
        private SpriteBatch m_SpriteBatch;

        /// <summary>
        /// Creates the sprite batch; the particle textures come with the emitters.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            m_SpriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        public override void RenderEffect(ParticleEffect effect, ref Matrix transform)
        {
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transform);
            foreach (Emitter emitter in effect)
            {
                Texture2D texture = emitter.ParticleTexture;
                Vector2 origin = new Vector2(texture.Width, texture.Height) / 2f;
                float scale = emitter.ReleaseScale / texture.Width;
                Color colour = new Color(emitter.ReleaseColour);
                foreach (Particle particle in emitter.Particles)
                {
                    float opacity = 1f - particle.Age / emitter.Lifetime;
                    m_SpriteBatch.Draw(texture, particle.Position, null, colour * opacity, 0f, origin, scale, SpriteEffects.None, 0f);
                }
            }
            m_SpriteBatch.End();
        }
    }
}
