/*
 * Runs the game's own particle system and particle manager against built effects, on a real
 * graphics device. The constructor creates a GameCore and sets it in the g globals along with a
 * created device, a 10 ms GameTime and a Random, all before any particle object is made. Dispose
 * disposes that game after each test. One test triggers a single effect and advances it just short
 * of, then up to, its emitter's lifetime. The other checks that a trigger by name reaches only
 * that effect, and that a target break picks exactly one of four effects.
 */
using System;
using Microsoft.Xna.Framework;
using RalvaVel.Core;
using RalvaVel.Globals;
using RalvaVel.Particles;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// The game's ParticleSystem and ParticleManager over the built particle effects (needs DISPLAY,
    /// e.g. Xvfb).
    /// </summary>
    public class ParticleManagerTests : IDisposable
    {
        private readonly GameCore m_Game;

        public ParticleManagerTests()
        {
            m_Game = new GameCore();
            g.Game = m_Game;
            ((IGraphicsDeviceManager)g.Graphics).CreateDevice();
            g.GameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.01));
            g.Random = new Random();
        }

        public void Dispose()
        {
            m_Game.Dispose();
        }

        [Fact]
        public void TriggeredSystemHasLiveParticlesUntilTheirLifetimeEnds()
        {
            ParticleSystem death = new ParticleSystem("Particles/Emitters/death", "Death");
            death.Trigger(new Vector2(100, 100));
            float lifetime = death.ParticleEffect[0].Lifetime;
            // Before any Update, the effect's whole active count must equal one release of emitter
            // 0.
            Assert.Equal(death.ParticleEffect[0].ReleaseQuantity, death.ParticleEffect.ActiveParticlesCount);

            // Two updates at 0.8 and 0.2 of the lifetime add up to exactly the lifetime. With a 2
            // s lifetime, particles are still alive after 1.6 s and gone after a further 0.4 s.
            death.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(lifetime * 0.8f)));
            Assert.True(death.ParticleEffect.ActiveParticlesCount > 0);
            death.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(lifetime * 0.2f)));
            Assert.Equal(0, death.ParticleEffect.ActiveParticlesCount);
        }

        [Fact]
        public void TriggerByNameReachesOnlyThatEffect()
        {
            ParticleManager manager = new ParticleManager();
            g.ParticleManager = manager;
            manager.TriggerEmitter("Spawn", new Vector2(100, 100));
            Assert.True(manager.GetTriggerFromName("Spawn").ParticleEffect.ActiveParticlesCount > 0);
            Assert.Equal(0, manager.GetTriggerFromName("Death").ParticleEffect.ActiveParticlesCount);

            // A broken target fires exactly one of the four target effects.
            manager.TriggerTarget(new Vector2(100, 100));
            // Each of the four effects with live particles counts once, so 1 means one effect
            // fired, not several or none.
            int fired = 0;
            foreach (string name in new[] { "Target1", "Target2", "Target3", "Target4" })
                if (manager.GetTriggerFromName(name).ParticleEffect.ActiveParticlesCount > 0)
                    fired++;
            Assert.Equal(1, fired);
        }
    }
}
