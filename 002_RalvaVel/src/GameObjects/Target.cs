/*
 * A static circular physics target that can slide back and forth along one axis, carry honey and
 * bee tags with timed particle effects, take repeated bee damage, and draw a health bar sized by
 * its hit points. Load must run before Update or Draw because both read theBody, and Emitter must
 * be assigned before Update because Update writes to it. Each Update copies the body position into
 * Position first, then moves the body, so the health bar drawn from Position trails the sprite,
 * drawn from theBody.Position, by one frame. Dead is only raised here when Hp reaches zero or
 * below.
 */
#region Using Statement
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RalvaVel.GameObjects.BaseObjects;

#endregion

namespace RalvaVel.GameObjects
{
    public class Target : FarseerObject
    {
        #region Variables
        //the emitter for the target
        private Core.SoundEngine.IEmitter m_emitter;
        
        //hp texture and box
        private Rectangle m_hpBar;
        protected Texture2D m_hpTexture;

        private bool m_dead;
        #region Tags
        //honey variables
        private bool m_honeyTag;
        private float m_HoneyTimer;
        /// <summary>
        /// Field initializers read the game stats once, when the target is constructed.
        /// </summary>
        private float m_HoneyMaxTimer = Globals.g.gameStats.HoneyDuration;
        private float m_HoneyEmitterTimer;

        //bee variables
        private bool m_beeTag;
        private float m_BeeDamageTimer;
        private float m_BeeDamageMaxTimer = Globals.g.gameStats.BeeDamageRate;
        private float m_BeeTimer;
        /// <summary>
        /// The bee duration and damage are chosen when tag_Bee is set to true, from whether honey
        /// is on at that moment, and stay fixed until it is set again.
        /// </summary>
        private float m_BeeMaxTimer;
        private float m_BeeEmitterTimer;
        private int m_BeeDamage;
        #endregion
        //hp
        private int m_hp = 10;
        #region movement variables
        private bool travelHor;
        private bool travelVer;
        int speed;
        int travelDistance;
        /// <summary>
        /// This starts at half the distance, so the target begins in the middle of its path. For
        /// example, with distance 200 it moves 100 forward, reverses, travels 200 back, and from
        /// then on swings 100 to either side of its start.
        /// </summary>
        float currentDistance;
        bool reversedDir;
        #endregion
        #endregion
        #region Properties
        public Core.SoundEngine.IEmitter Emitter
        {
            get { return m_emitter; }
            set { m_emitter = value;  }
        }
        public bool Dead
        {
            get { return m_dead; }
            set { m_dead = value; }
        }
        public int Hp
        {
            get { return m_hp; }
            set { m_hp = value; }
        }

        #region Tags
        public bool tag_Honey
        {
            get { return m_honeyTag; }
            // Any assignment, even true on a target already tagged, restarts the honey duration.
            // The emitter timer is cleared only when the tag is turned off.
            set
            {
                m_honeyTag = value;
                if (!m_honeyTag)
                {
                    m_HoneyEmitterTimer = 0f;
                }
                m_HoneyTimer = 0f;
            }
        }
        public bool tag_Bee
        {
            get { return m_beeTag; }
            // Every assignment restarts the bee duration, damage and emitter timers, so setting it
            // to true again gives a fresh full duration.
            set
            {
                m_beeTag = value;
                if (m_beeTag)
                {
                    if (tag_Honey)
                    {
                        m_BeeMaxTimer = Globals.g.gameStats.BeeDurationHoney;
                        m_BeeDamage = Globals.g.gameStats.BeeDamageHoney;
                    }
                    else
                    {
                        m_BeeMaxTimer = Globals.g.gameStats.BeeDuration;
                        m_BeeDamage = Globals.g.gameStats.BeeDamage;
                    }
                }

                m_BeeTimer = 0f;
                m_BeeDamageTimer = 0f;
                m_BeeEmitterTimer = 0f;
            }
        }
        #endregion
        #endregion
        public Target()
            : base()
        {

        }
        public Target(bool vertical, int distance, int speed)
        {
            //set travel data
            this.speed = speed;

            if (vertical)
            {
                travelVer = true;
                travelDistance = distance;
                // The cast truncates, so an odd distance such as 5 starts at 2.
                currentDistance = (int)(distance * 0.5f);
            }
            else
            {
                travelHor = true;
                travelDistance = distance;
                currentDistance = (int)(distance * 0.5f);
            }
        }

        protected override void Initialize()
        {
            #region hp
            m_hpTexture = Globals.g.Game.Content.Load<Texture2D>("Screen/blank");
            // DrawHealth overwrites all four fields of this rectangle on every draw.
            m_hpBar = new Rectangle((int)Position.X, (int)Position.Y - 100, 50, 3);
            #endregion

            base.Initialize();
        }

        #region XNA
        public override void Load(GraphicsDevice graphicsDevice,
                                  PhysicsSimulator physicsSimulator, byte id)
        {
            Texture = Globals.g.Game.Content.Load<Texture2D>("target");

            // Set the origin to the middle of the texture
            Origin = new Vector2((float)Texture.Width / 2f, (float)Texture.Height / 2f);

            // The radius is half the texture width, so the collision circle matches the sprite.
            // The body is static, so the simulator does not move it; Update moves it by setting
            // its position directly.
            theBody = BodyFactory.Instance.CreateCircleBody(physicsSimulator, Texture.Width / 2.0f, 1.0f);
            theBody.IgnoreGravity = true;
            theBody.Position = this.Position;
            theBody.IsStatic = true;
            theGeom = GeomFactory.Instance.CreateCircleGeom(physicsSimulator, theBody, Texture.Width / 2.0f, 5);
            // no friction when hitting this object
            theGeom.FrictionCoefficient = 0f;

            //Add this ot the target collision group
            theGeom.CollisionGroup = 1;
            // The geometry tag and the object's ID hold the same id, so the geometry seen in a
            // collision and this target can be matched.
            theGeom.Tag = id;
            this.ID = id;

            // add the body to the physics simulator
            physicsSimulator.Add(theBody);
            physicsSimulator.Add(theGeom);
        }
        public void Remove()
        {
            // Remove plays the particle burst and the death sound as well; JustRemove below only
            // takes the body and geometry out of the simulator.
            Globals.g.ParticleManager.TriggerTarget(theBody.Position);

            //remove
            Globals.g.PhysicSimulator.Remove(theBody);
            Globals.g.PhysicSimulator.Remove(theGeom);

            //sound
            Globals.g.Game.AudioCaller.SFX_PracticeDie(m_emitter);
        }

        public void JustRemove()
        {
            Globals.g.PhysicSimulator.Remove(theBody);
            Globals.g.PhysicSimulator.Remove(theGeom);
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            Position = theBody.Position;

            //update emitter position
            m_emitter.Position = this.Position;
            m_emitter.Emulated3DPosition = new Vector3(this.Position.X + (float)Math.Cos(this.Position.X), 0, this.Position.X + (float)Math.Sin(this.Position.X));
            
            // Bee damage can take Hp below zero; Dead stays true once set, because nothing here
            // clears it.
            if (m_hp <= 0)
            {
                Dead = true;
            }

            //travel up and down
            #region Travel Stuff
            if (travelHor)
            {
                //move forward
                if (!reversedDir)
                {
                    // The speed is in units per second; multiplying by DeltaTime makes the step
                    // independent of the frame rate.
                    theBody.Position += new Vector2(speed * Globals.g.DeltaTime, 0);
                }
                else
                {
                    theBody.Position -= new Vector2(speed * Globals.g.DeltaTime, 0);
                }

                //decrement distance
                currentDistance -= speed * Globals.g.DeltaTime;
                if (currentDistance <= 0)
                {
                    // Any overshoot below zero is dropped rather than carried over, so a leg can
                    // run a fraction of a step longer than travelDistance.
                    currentDistance = travelDistance;
                    reversedDir = !reversedDir;
                }
            }
            else if (travelVer)
            {
                //move forward
                if (!reversedDir)
                {
                    theBody.Position += new Vector2(0, speed * Globals.g.DeltaTime);
                }
                else
                {
                    theBody.Position -= new Vector2(0, speed * Globals.g.DeltaTime);
                }

                //decrement distance
                currentDistance -= speed * Globals.g.DeltaTime;
                if (currentDistance <= 0)
                {
                    currentDistance = travelDistance;
                    reversedDir = !reversedDir;
                }
            }
            #endregion

            #region Tag Stuff
            #region Honey
            if (tag_Honey)
            {
                m_HoneyTimer += Globals.g.DeltaTime;

                //emitter
                m_HoneyEmitterTimer += Globals.g.DeltaTime;

                // The timer resets to zero, so this fires at most once per frame. When a frame
                // lasts longer than 0.01 seconds, for example about 0.0167 seconds at 60 frames
                // per second, it fires every frame.
                if (m_HoneyEmitterTimer >= 0.01f)
                {
                    Globals.g.ParticleManager.TriggerEmitter("Honey", this.Position);
                    m_HoneyEmitterTimer = 0f;
                }

                if (m_HoneyTimer >= m_HoneyMaxTimer)
                {
                    // Clearing the tag through the property also resets the honey and emitter
                    // timers.
                    tag_Honey = false;
                }
            }
            #endregion

            #region Bee
            if (tag_Bee)
            {
                m_BeeDamageTimer += Globals.g.DeltaTime;

                //emitter
                m_BeeEmitterTimer += Globals.g.DeltaTime;

                if (m_BeeEmitterTimer >= 0.015f)
                {
                    m_BeeEmitterTimer = 0f;
                    Globals.g.ParticleManager.TriggerEmitter("Bee", this.Position);
                }

                // Damage comes in ticks. With illustrative values of a 1-second rate, 2 damage and
                // a 5-second duration, the target loses 2 hit points about every second, roughly
                // 10 in total. The end check comes after the damage check, so the final tick can
                // land on the same frame the tag expires.
                if (m_BeeDamageTimer >= m_BeeDamageMaxTimer)
                {

                    Hp -= m_BeeDamage;
                    m_BeeDamageTimer = 0f;
                }

                m_BeeTimer += Globals.g.DeltaTime;
                if (m_BeeTimer >= m_BeeMaxTimer)
                {
                    // Going through the property resets all three bee timers.
                    tag_Bee = false;
                }
            }
            #endregion
            #endregion



            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the target and its health bar.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // The sprite is drawn at the body position, which Update has already moved this frame.
            Globals.g.SpriteBatch.Draw(Texture, theBody.Position, null, Color.White, theBody.Rotation,
                Origin, Scale, SpriteEffect, Layer);


            DrawHealth();
        }

        private void DrawHealth()
        {
            Color outer = Color.Black;
            Color hp = Color.Green;

            // The bar width is the hit points in pixels: 10 hit points give a 10×8 green bar and a
            // 12×10 black border. The bar's origin is its center, so it is centered on Position.X,
            // 55 units above the target.
            m_hpBar.Width = m_hp;
            m_hpBar.Height = 8;
            m_hpBar.X = (int)Position.X;
            m_hpBar.Y = (int)(Position.Y - 55f);

            Globals.g.SpriteBatch.Draw(m_hpTexture, m_hpBar, m_hpBar, hp, 0, new Vector2(m_hpBar.Width * 0.5f, m_hpBar.Height * 0.5f), SpriteEffects.None, 0f);

            m_hpBar.Width = m_hp + 2;
            m_hpBar.Height = 10;

            // The black bar is 2 pixels wider and taller than the green one and has a slightly
            // different layer depth. Which of the two appears in front depends on the sort mode
            // the caller used to begin the SpriteBatch.
            Globals.g.SpriteBatch.Draw(m_hpTexture, m_hpBar, m_hpBar, outer, 0, new Vector2(m_hpBar.Width * 0.5f, m_hpBar.Height * 0.5f), SpriteEffects.None, 0.00001f);
        }
        #endregion
    }
}
