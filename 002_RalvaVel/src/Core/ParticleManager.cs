using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ProjectMercury.Renderers;

namespace RalvaVel.Core
{
    /// <summary>
    /// This class will handle all the particles that spawn and draw to the screen.
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// One renderer is shared by every particle system, so all of them draw through the same
        /// sprite batch setup.
        /// </summary>
        private Renderer m_renderer;
        private List<Particles.ParticleSystem> m_particleList = new List<Particles.ParticleSystem>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public ParticleManager()
        {
            // The renderer has to be created and given its content before the first Draw call,
            // because Draw passes every effect straight to it.
            m_renderer = new SpriteBatchRenderer
            {
                GraphicsDeviceService = Globals.g.Graphics
            };

            //Load the default renderer for the particles that call for it
            m_renderer.LoadContent(Globals.g.Game.Content);

            //Load all the particle emitters files

            //Attack Effect
            Particles.ParticleSystem CannonBlastParticles = new Particles.ParticleSystem("Particles/Emitters/Tiger_blast_cartoon", "Blast");
            // Each system is looked up later by its second argument, and lookups stop at the first
            // match, so every name here must be unique.
            AddEmitterToList(CannonBlastParticles);
            //Attack Effect 
            Particles.ParticleSystem BeeEmitter = new Particles.ParticleSystem("Particles/Emitters/bees", "Bee");
            AddEmitterToList(BeeEmitter);
            //Heal Effect
            Particles.ParticleSystem HealEmitter = new Particles.ParticleSystem("Particles/Emitters/Heal_temp", "Heal");
            AddEmitterToList(HealEmitter);
            //Landing Grass
            Particles.ParticleSystem l_grassEmitter = new Particles.ParticleSystem("Particles/Emitters/land_grass", "l_grass");
            AddEmitterToList(l_grassEmitter);
            //Landing dirt
            Particles.ParticleSystem l_dirtEmitter = new Particles.ParticleSystem("Particles/Emitters/land_dust", "l_dust");
            AddEmitterToList(l_dirtEmitter);
            //Honey Let Shot Effect
            Particles.ParticleSystem HoneyEmitter = new Particles.ParticleSystem("Particles/Emitters/honey_klet", "Honey");
            AddEmitterToList(HoneyEmitter);
            //Nut shot effect
            Particles.ParticleSystem NutEmitter = new Particles.ParticleSystem("Particles/Emitters/nut_blast", "Nut");
            AddEmitterToList(NutEmitter);
            //Honey on screen effect
            Particles.ParticleSystem HoneyHitEmitter = new Particles.ParticleSystem("Particles/Emitters/honey_impact", "HoneyHit");
            AddEmitterToList(HoneyHitEmitter);
            //Invurnable
            Particles.ParticleSystem invurnableEmitter = new Particles.ParticleSystem("Particles/Emitters/shield", "Invurnable");
            AddEmitterToList(invurnableEmitter);
            //nut
            Particles.ParticleSystem nutSplatEmitter = new Particles.ParticleSystem("Particles/Emitters/Peanut_impact", "SeedHit");
            AddEmitterToList(nutSplatEmitter);
            //Tounge On screen effect
            Particles.ParticleSystem toungeHitEmitter = new Particles.ParticleSystem("Particles/Emitters/tounge_impact", "ToungeHit");
            AddEmitterToList(toungeHitEmitter);

            //bunny pre-spawn
            Particles.ParticleSystem prespawnEmitter = new Particles.ParticleSystem("Particles/Emitters/pre_spawn", "preSpawn");
            AddEmitterToList(prespawnEmitter);

            //bunny spawn
            Particles.ParticleSystem spawnEmitter = new Particles.ParticleSystem("Particles/Emitters/spawn_puff", "Spawn");
            AddEmitterToList(spawnEmitter);
            //dying
            Particles.ParticleSystem deathEmitter = new Particles.ParticleSystem("Particles/Emitters/death", "Death");
            AddEmitterToList(deathEmitter);


            //Target explosion effects
            Particles.ParticleSystem target1 = new Particles.ParticleSystem("Particles/Emitters/target_break1", "Target1");
            AddEmitterToList(target1);
            Particles.ParticleSystem target2 = new Particles.ParticleSystem("Particles/Emitters/target_break2", "Target2");
            AddEmitterToList(target2);
            Particles.ParticleSystem target3 = new Particles.ParticleSystem("Particles/Emitters/target_break3", "Target3");
            AddEmitterToList(target3);
            Particles.ParticleSystem target4 = new Particles.ParticleSystem("Particles/Emitters/target_break4", "Target4");
            AddEmitterToList(target4);

        }

        #region Public Methods

        /// <summary>
        /// Update the manager and all the particles in it
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Every system is updated each frame, even when it has no live particles, so that
            // particles from earlier triggers keep ageing and expire.
            foreach (Particles.ParticleSystem ps in m_particleList)
            {
                ps.Update(gameTime);
            }
        }
        /// <summary>
        /// Draw all the particles in the list that belong to the front or back layer
        /// </summary>
        /// <param name="DrawFront">whether to draw the front or the back particles</param>
        /// <param name="matrix">transform to render with</param>
        public void Draw(bool DrawFront,Matrix matrix)
        {
            // Each system is drawn on only one pass, either front or back, so Draw is expected to
            // be called once per layer each frame.
            foreach (Particles.ParticleSystem ps in m_particleList)
            {
                //Check if it has any particles to render.
                //Also check if its a front or back particle to render then render it
                if (ps.ParticleEffect.ActiveParticlesCount > 0 && ps.Front == DrawFront)
                    m_renderer.RenderEffect(ps.ParticleEffect, ref matrix);
            }
        }

        /// <summary>
        /// Get an emitter by its name
        /// </summary>
        /// <param name="name">name of the emitter you want</param>
        public Particles.ParticleSystem GetTriggerFromName(string name)
        {
            // A null or empty name returns null without searching, so callers must handle null for
            // both this case and an unknown name.
            if (String.IsNullOrEmpty(name))
                return null;
            foreach (Particles.ParticleSystem particle in m_particleList)
            {
                //find the one that matches the name
                if (particle.Name == name)
                    return particle;
            }

            return null;
        }

        /// <summary>
        /// Add an emitter to the list
        /// </summary>
        public void AddEmitterToList(Particles.ParticleSystem ps)
        {
            // Null entries are never stored, which lets Update and Draw use each entry without a
            // null check.
            if (ps == null)
                return;

            m_particleList.Add(ps);
        }

        /// <summary>
        /// Remove emitter from the list
        /// </summary>
        /// <param name="ps">Emitter to be removed</param>
        public void RemoveEmitterFromList(Particles.ParticleSystem ps)
        {
            if (ps == null)
                return;
            // The list is changed inside its own foreach. This only works because the loop breaks
            // right after Remove and never moves the enumerator again.
            foreach (Particles.ParticleSystem particle in m_particleList)
            {
                if (particle == ps)
                {
                    m_particleList.Remove(particle);
                    break;
                }
            }
        }

        /// <summary>
        /// Trigger a particle system and give its spawn position
        /// </summary>
        /// <param name="name">Name of the emitter</param>
        /// <param name="pos">spawn position</param>
        public void TriggerEmitter(string name, Vector2 pos)
        {
            // An unknown name does nothing, and only the first system with a matching name is
            // triggered.
            foreach (Particles.ParticleSystem particle in m_particleList)
            {
                if (particle.Name == name)
                {
                    particle.Trigger(pos);
                    break;
                }
            }
        }
        public void TriggerTarget(Vector2 pos)
        {
            // The upper bound of Next is exclusive, so rand is 1, 2, 3 or 4, one for each target
            // effect.
            int rand = Globals.g.Random.Next(1, 5);
            switch (rand)
            {
                case 1:
                    Globals.g.ParticleManager.TriggerEmitter("Target1", pos);
                    break;
                case 2:
                    Globals.g.ParticleManager.TriggerEmitter("Target2", pos);

                    break;
                case 3:
                    Globals.g.ParticleManager.TriggerEmitter("Target3", pos);

                    break;
                case 4:
                    Globals.g.ParticleManager.TriggerEmitter("Target4", pos);
                    break;
                default:
                    Globals.g.ParticleManager.TriggerEmitter("Target1", pos);

                    break;
            }
        }


        /// <summary>
        /// Change the release color of an emitter's controller
        /// </summary>
        /// <param name="name">Name of the emitter to change</param>
        /// <param name="Index">The controller index to change</param>
        /// <param name="color">The color you want to change to</param>
        public void ChangeEmitterColor(string name, int Index, Color color)
        {
            // Every system with this name is recolored, but an index past the end stops the whole
            // search at that system.
            foreach (Particles.ParticleSystem particle in m_particleList)
            {
                if (particle.Name == name)
                {
                    // Count - 1 is the last valid controller index. For an effect with 3
                    // controllers, Index 3 or more is rejected, while a negative Index still
                    // reaches the indexer.
                    if (Index > particle.ParticleEffect.Count - 1)
                        break;
                    // This only changes the release colour, so particles already emitted keep
                    // their old colour.
                    particle.ParticleEffect[Index].ReleaseColour = color.ToVector3();
                }    
            }
        }
    
        #endregion
    }
}
