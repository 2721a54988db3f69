/*
 * Loads particle effects and their textures from built content through a ContentManager rooted at
 * "Content", on a plain Game whose graphics device is created up front. The tests drive each
 * effect through the ProjectMercury API directly: Initialise, Trigger, Update and rendering. One
 * test checks that every listed effect loads, that each emitter's texture loads, and that
 * particles outlive 0.9 and expire by 1.1 of the longest emitter lifetime. The other renders a
 * tuned death effect into a 64×64 target and checks where its pixels land.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// The ProjectMercury stand-in (stubs/Mercury) and the particle effects of the built content
    /// (needs DISPLAY, e.g. Xvfb).
    /// </summary>
    public class ParticleTests : IDisposable
    {
        private readonly Game m_Game;
        private readonly GraphicsDeviceManager m_Graphics;
        private readonly ContentManager m_Content;

        public ParticleTests()
        {
            m_Game = new Game();
            m_Graphics = new GraphicsDeviceManager(m_Game);
            ((IGraphicsDeviceManager)m_Graphics).CreateDevice();
            m_Content = new ContentManager(m_Game.Services, "Content");
        }

        public void Dispose()
        {
            // Unloads the assets before disposing the game that owns the graphics device.
            m_Content.Unload();
            m_Game.Dispose();
        }

        [Fact]
        public void EveryEffectTheGameLoadsReleasesTexturedParticlesThatExpire()
        {
            foreach (string name in new[] { "Tiger_blast_cartoon", "bees", "Heal_temp", "land_grass", "land_dust",
                "honey_klet", "nut_blast", "honey_impact", "shield", "Peanut_impact", "tounge_impact", "pre_spawn",
                "spawn_puff", "death", "target_break1", "target_break2", "target_break3", "target_break4" })
            {
                ParticleEffect effect = m_Content.Load<ParticleEffect>("Particles/Emitters/" + name);
                effect.Initialise();
                Assert.True(effect.Count > 0, name);
                // Takes the longest lifetime over all emitters. At 0.9 of it the longest-lived
                // particles are still active, and the total of 1.1 is past every emitter's
                // lifetime. With 1.5 s, that is 1.35 s, then another 0.3 s.
                float lifetime = 0f;
                foreach (Emitter emitter in effect)
                {
                    Assert.NotNull(m_Content.Load<Texture2D>("Particles/Textures/" + emitter.ParticleTextureAssetName));
                    lifetime = Math.Max(lifetime, emitter.Lifetime);
                }

                Vector2 position = new Vector2(100, 100);
                effect.Trigger(ref position);
                Assert.True(effect.ActiveParticlesCount > 0, name);
                effect.Update(lifetime * 0.9f);
                Assert.True(effect.ActiveParticlesCount > 0, name);
                effect.Update(lifetime * 0.2f);
                Assert.Equal(0, effect.ActiveParticlesCount);
            }
        }

        [Fact]
        public void RendererDrawsEachParticleWhereItMovedThroughTheMatrix()
        {
            ParticleEffect effect = m_Content.Load<ParticleEffect>("Particles/Emitters/death");
            effect.Initialise();
            Emitter emitter = effect[0];
            emitter.ParticleTexture = m_Content.Load<Texture2D>("Particles/Textures/" + emitter.ParticleTextureAssetName);
            // These overrides make the picture predictable: 100 particles at 40 px/s form the
            // ring, and scale 4 makes each particle cover pixels. The 10 s lifetime keeps them all
            // alive through the half-second update. Pure red leaves G at 0, so a non-zero R marks
            // a drawn pixel.
            emitter.ReleaseQuantity = 100;
            emitter.ReleaseSpeed = 40f;
            emitter.ReleaseScale = 4f;
            emitter.Lifetime = 10f;
            emitter.ReleaseColour = new Vector3(1, 0, 0);

            Vector2 position = new Vector2(10, 10);
            effect.Trigger(ref position);
            // Half a second at 40 px/s: a ring of radius 20 round the trigger point.
            effect.Update(0.5f);

            Renderer renderer = new SpriteBatchRenderer { GraphicsDeviceService = m_Graphics };
            renderer.LoadContent(m_Content);
            GraphicsDevice device = m_Graphics.GraphicsDevice;
            RenderTarget2D target = new RenderTarget2D(device, 64, 64);
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            // Translating by 22 moves the trigger point (10, 10) to (32, 32), the centre of the
            // 64×64 target.
            Matrix transform = Matrix.CreateTranslation(22, 22, 0);
            renderer.RenderEffect(effect, ref transform);
            device.SetRenderTarget(null);
            Color[] pixels = new Color[64 * 64];
            target.GetData(pixels);

            // Drawn round (32, 32), where the matrix puts the trigger point, and only on the ring.
            int drawn = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i].R == 0)
                    continue;
                drawn++;
                Assert.Equal(0, pixels[i].G);
                // Pixel i lies at column i % 64 and row i / 64, taken at its centre. For i = 2080
                // that is (32.5, 32.5).
                float distance = Vector2.Distance(new Vector2(i % 64 + 0.5f, i / 64 + 0.5f), new Vector2(32, 32));
                // Allows 4 px either side of the radius-20 ring for the scaled particle size.
                Assert.InRange(distance, 16f, 24f);
            }
            Assert.True(drawn > 50);
        }
    }
}
