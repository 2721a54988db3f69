// Stand-in for ProjectMercury's Renderer (Mercury Particle Engine 3.1), written from the game's
// callers: the base of the renderers that draw a particle effect on the given graphics device.

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        public abstract void LoadContent(ContentManager content);

        public abstract void RenderEffect(ParticleEffect effect, ref Matrix transform);
    }
}
