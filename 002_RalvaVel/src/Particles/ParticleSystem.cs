/*
 * Wraps a particle effect loaded through the game's content manager under a name. The constructors
 * load the effect, initialise it, and attach each emitter's texture from the Particles/Textures
 * folder. Trigger fires the whole effect, or only the emitters with a matching name, at a position
 * and advances it at once. Update advances the simulation by the frame's elapsed seconds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using ProjectMercury.Emitters;
using System;
using System.Xml.Serialization;
using RalvaVel.Globals;

namespace RalvaVel.Particles
{
    public class ParticleSystem
    {
        private string m_Name;

        /// <summary>
        /// Defaults to true and can only be set to false through the three-argument constructor or
        /// the property.
        /// </summary>
        private bool m_Front = true;

        private ParticleEffect m_ParticleEffect;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public bool Front
        {
            get { return m_Front; }
            set { m_Front = value; }
        }

        public ParticleEffect ParticleEffect
        {
            get { return m_ParticleEffect; }
            set { m_ParticleEffect = value; }
        }

        public ParticleSystem(string EmitterFilePath, string name)
        {
            m_Name = name;

            m_ParticleEffect = g.Game.Content.Load<ParticleEffect>(EmitterFilePath);
            m_ParticleEffect.Initialise();

            foreach (Emitter emitter in m_ParticleEffect)
            {
                if (emitter.ParticleTextureAssetName == null || emitter.ParticleTextureAssetName == "")
                {
                    // An emitter with a null or empty texture name stops construction with an
                    // exception.
                    throw new Exception("Emitter " + emitter.Name + " has no texture asset name");
                }
                emitter.ParticleTexture = g.Game.Content.Load<Texture2D>("Particles/Textures/" + emitter.ParticleTextureAssetName);

            }
        }

        public ParticleSystem(string EmitterFilePath, string name, bool drawInFront)
        {
            m_Name = name;
            m_Front = drawInFront;

            m_ParticleEffect = g.Game.Content.Load<ParticleEffect>(EmitterFilePath);
            m_ParticleEffect.Initialise();

            foreach (Emitter emitter in m_ParticleEffect)
            {
                if (emitter.ParticleTextureAssetName == null || emitter.ParticleTextureAssetName == "")
                {
                    throw new Exception("Emitter " + emitter.Name + " has no texture asset name");
                }
                emitter.ParticleTexture = g.Game.Content.Load<Texture2D>("Particles/Textures/" + emitter.ParticleTextureAssetName);

            }
        }

        public void Trigger(Vector2 position)
        {
            // Advances the effect straight after firing, using the global game time, so new
            // particles move on the same frame.
            m_ParticleEffect.Trigger(ref position);
            Update(g.GameTime);

        }

        public void Trigger(Vector2 position, string name)
        {
            // Fires only emitters whose Name matches. The effect is updated once per match, so two
            // emitters sharing a name advance the whole effect twice.
            foreach (Emitter emitter in m_ParticleEffect)
            {
                if (emitter.Name == name)
                {
                    emitter.Trigger(position);
                    Update(g.GameTime);
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            float totalSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            m_ParticleEffect.Update(totalSeconds);
        }
    }
}
