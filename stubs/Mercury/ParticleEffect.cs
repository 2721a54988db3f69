// Stand-in for ProjectMercury's ParticleEffect (Mercury Particle Engine 3.1), written from the game's
// callers: an effect is a list of emitters, loaded as MonoGame XML content, that are triggered,
// updated and counted together.

using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    public class ParticleEffect : IEnumerable<Emitter>
    {
        #region Fields

        [ContentSerializer(ElementName = "Emitters")]
        private List<Emitter> m_Emitters = new List<Emitter>();

        #endregion

        #region Properties

        public int Count
        {
            get { return m_Emitters.Count; }
        }

        public Emitter this[int index]
        {
            get { return m_Emitters[index]; }
        }

        /// <summary>
        /// Live particles of all the emitters.
        /// </summary>
        public int ActiveParticlesCount
        {
            get
            {
                int count = 0;
                foreach (Emitter emitter in m_Emitters)
                    count += emitter.ActiveParticlesCount;
                return count;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes every emitter ready to release particles; call it once after loading.
        /// </summary>
        public void Initialise()
        {
            foreach (Emitter emitter in m_Emitters)
                emitter.Initialise();
        }

        public void Trigger(ref Vector2 position)
        {
            foreach (Emitter emitter in m_Emitters)
                emitter.Trigger(position);
        }

        /// <summary>
        /// Ages and moves every emitter's particles by the elapsed time in seconds.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            foreach (Emitter emitter in m_Emitters)
                emitter.Update(deltaSeconds);
        }

        public IEnumerator<Emitter> GetEnumerator()
        {
            return m_Emitters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
