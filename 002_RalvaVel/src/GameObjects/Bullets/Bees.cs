using Microsoft.Xna.Framework;
using XMLreader;
using RalvaVel.Core.SoundEngine;

namespace RalvaVel.GameObjects.Bullets
{
    /// <summary>
    /// This is what holds all the information for the bee atack
    /// Used by Shark Class medium
    /// </summary>
    class Bees : Bullet
    {
        //actable timer internal use
        private float m_lifeTimer;
        private float m_lifeTimerMax;
        private float m_emiterSpawnTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bees"/> class
        /// </summary>
        /// <param name="id">Id of the Bee</param>
        /// <param name="radius">Radius of the Bee</param>
        /// <param name="position">Position</param>
        /// <param name="direction">Direction</param>
        /// <param name="owner">owner</param>
        public Bees(byte id, int radius, Vector2 position, Vector2 direction, Players.BasePlayer owner)
            : base(id, radius, position, direction, owner)
        {
            //play sound
            Globals.g.Game.AudioCaller.SFX_3D_PlayShotAlt(StateController.start, Owner.CurrentClass.ClassType, this.Emitter, false);

            BulletType = BulletType.Bee;       //set its type
            
            //get xml information
            Speed = (((xmlClassMedium)Owner.CurrentClass.Class).BeeSpeed);      //Gets speed of bullet
            // Bee speed and lifetime are read from the owner's class data. The owner's class must
            // be an xmlClassMedium, or the cast throws.
            m_lifeTimerMax = (((xmlClassMedium)Owner.CurrentClass.Class).BeeLifeTime);    //Gets Life time of bullet
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

       public override void Update(GameTime gameTime)
        {
            m_lifeTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            m_emiterSpawnTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Life Timer Over
            if (m_lifeTimer >= m_lifeTimerMax)
            {
                // The stop call repeats on every Update after the lifetime is reached, for as long
                // as the bee is still updated.
                Globals.g.Game.AudioCaller.SFX_3D_PlayShotAlt(StateController.stop, Players.ClassType.Medium, this.Emitter, false);
                Dead = true;
            }
            // A "Bee" particle burst is emitted about every 0.03 seconds. The burst is placed 75
            // units ahead along Direction.
            if (m_emiterSpawnTimer >= (3*0.01f))
           {
               Globals.g.ParticleManager.TriggerEmitter("Bee", theBody.Position + Direction*75f);
               m_emiterSpawnTimer = 0f;
           }
           
           base.Update(gameTime);
        }

       /// <summary>
       /// The bee is left empty here; only its particles show.
       /// </summary>
       public override void Draw(GameTime gameTime)
       {
       } 
    }
}
