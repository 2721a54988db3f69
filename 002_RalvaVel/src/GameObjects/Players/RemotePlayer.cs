/*
 * Stands in for a networked player whose body floats without gravity. While it is alive, each
 * Update turns its arm and facing and then runs the shared BasePlayer update. While it is
 * respawning, each frame emits "preSpawn" particles just below the body, and Draw shows nothing.
 * The heal, invulnerable, honey and bee timers advance only while their matching tag flag is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using RalvaVel.GameObjects;
using RalvaVel.Globals;

namespace RalvaVel.GameObjects.Players
{
    public class RemotePlayer : BasePlayer
    {
        /// <summary>
        /// Holds the previous frame's theRespawn, so Update can tell which frame the respawn ended
        /// on.
        /// </summary>
        bool wasDead;
        float spawnEmitterTimer;
        float spawnStartEmitterTimer;

        Vector2 lastPosition = Vector2.Zero;

        public RemotePlayer(byte gamerid, string gamertag)
            : base(gamerid, gamertag)
        {

        }

        protected override void Initialize()
        {
            Direction = new Vector2(1.0f, 0.0f);
            ArmVector = new Vector2(1.0f, 0.0f);

            // Draw copies this depth into the animation's BaseLayer every frame.
            Layer = 0.305f;
            
            base.Initialize();

            CurrentClass = new Medium(Globals.g.settings.BearPlayerHead+1);
            CurrentClass.ClassAnimtation.PlayAnimation("idle",false,false);
        }

        public override void CreateBody(Vector2 startposition)
        {
            base.CreateBody(startposition);

            // The body does not fall under gravity locally.
            CurrentClass.theBody.IgnoreGravity = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (CurrentClass != null)
            {

                if (!this.theRespawn)
                {
                    Aim(ArmRotation, ArmVector, TurnRate);
                    lastPosition = this.CurrentClass.theBody.Position;
                    ChangeDirection();
                }
                else
                {
                    // The particles appear 50 units below the body position.
                    RalvaVel.Globals.g.ParticleManager.TriggerEmitter("preSpawn", new Vector2(CurrentClass.theBody.Position.X, CurrentClass.theBody.Position.Y + 50.0f));
                }

                // Because wasDead is overwritten each frame, this branch runs only on the first
                // frame after theRespawn turns false. On that frame the delay grows by one
                // DeltaTime, and emission needs the delay to reach 0.5 s. On every other frame the
                // else branch resets the delay.
                if (wasDead && theRespawn == false)
                {
                    spawnStartEmitterTimer += Globals.g.DeltaTime;

                    if (spawnStartEmitterTimer >= 0.5f)
                    {
                        spawnEmitterTimer += Globals.g.DeltaTime;
                        // Once the delay has passed, emission is throttled to once every 0.02 s,
                        // and the interval timer goes back to zero after each emission.
                        if (spawnEmitterTimer >= 0.02f)
                        {
                            spawnEmitterTimer = 0.0f;
                            RalvaVel.Globals.g.ParticleManager.TriggerEmitter("preSpawn", new Vector2(CurrentClass.theBody.Position.X, CurrentClass.theBody.Position.Y + 50.0f));
                        }
                    }
                }
                else
                {
                    spawnStartEmitterTimer = 0.0f;
                }

                wasDead = theRespawn;

                base.Update(gameTime);
            }

        }

        /// <summary>
        /// This gate and the three like it skip the base status logic entirely whenever the tag is
        /// false.
        /// </summary>
        protected override void UpdateHeal(float dt)
        {
            if (HealTag)
            {
                base.UpdateHeal(dt);
            }
        }

        protected override void UpdateInvurnable(float dt)
        {
            if (InvurnableTag)
            {
                base.UpdateInvurnable(dt);
            }
        }

        protected override void UpdateHoney(float dt)
        {
            if (HoneyTag)
            {
                base.UpdateHoney(dt);
            }
        }

        protected override void UpdateBee(float dt)
        {
            if (BeeTag)
            {
                base.UpdateBee(dt);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // A respawning player is not drawn at all.
            if (this.CurrentClass != null && this.theRespawn == false)
            {

                base.Draw(gameTime);
                this.CurrentClass.ClassAnimtation.BaseLayer = this.Layer;
                this.CurrentClass.ClassAnimtation.Draw(gameTime, Globals.g.SpriteBatch, this.CurrentClass.theBody.Position, this.CurrentClass.theBody.Rotation, 1.0f, this.SpriteEffect, Color.White, this.ArmRotation);

            }
        }
    }
}
