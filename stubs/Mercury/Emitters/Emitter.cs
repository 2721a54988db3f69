// Stand-in for ProjectMercury's Emitter (Mercury Particle Engine 3.1), written from the game's
// callers: each trigger releases a number of particles at a point, flying out in random directions
// at the release speed; they live for the emitter's lifetime and are drawn with its texture,
// scale and colour.

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.Emitters
{
    internal struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Age;
    }

    public class Emitter
    {
        #region Fields

        private static readonly Random s_Random = new Random();

        private List<Particle> m_Particles;

        #endregion

        #region Properties (read from the effect file)

        public string Name { get; set; }

        /// <summary>
        /// The texture's name under the game's particle texture folder.
        /// </summary>
        public string ParticleTextureAssetName { get; set; }

        /// <summary>
        /// Particles released by one trigger.
        /// </summary>
        public int ReleaseQuantity { get; set; }

        /// <summary>
        /// Seconds a particle lives.
        /// </summary>
        public float Lifetime { get; set; }

        /// <summary>
        /// Pixels a second.
        /// </summary>
        public float ReleaseSpeed { get; set; }

        /// <summary>
        /// Drawn width of a particle in pixels.
        /// </summary>
        public float ReleaseScale { get; set; }

        public Vector3 ReleaseColour { get; set; }

        #endregion

        #region Properties

        [ContentSerializerIgnore]
        public Texture2D ParticleTexture { get; set; }

        internal int ActiveParticlesCount
        {
            get { return m_Particles == null ? 0 : m_Particles.Count; }
        }

        internal List<Particle> Particles
        {
            get { return m_Particles; }
        }

        #endregion

        #region Methods

        internal void Initialise()
        {
            m_Particles = new List<Particle>(ReleaseQuantity);
        }

        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity; i++)
            {
                double angle = s_Random.NextDouble() * MathHelper.TwoPi;
                Particle particle;
                particle.Position = position;
                particle.Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * ReleaseSpeed;
                particle.Age = 0f;
                m_Particles.Add(particle);
            }
        }

        internal void Update(float deltaSeconds)
        {
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle particle = m_Particles[i];
                particle.Age += deltaSeconds;
                if (particle.Age >= Lifetime)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                particle.Position += particle.Velocity * deltaSeconds;
                m_Particles[i] = particle;
            }
        }

        #endregion
    }
}
