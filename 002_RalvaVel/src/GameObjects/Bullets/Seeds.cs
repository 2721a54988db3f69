/*
 * Defines the seed projectile, a short-lived Bullet. On creation it plays a fire sound, the plain
 * one for a local owner and the 3D one otherwise. It takes its lifetime, speed and damage from the
 * owner's Light class data. Update advances a life timer, sets Dead when the timer runs out,
 * derives the fade alpha and then defers to Bullet for movement. Draw uses the faded colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.GameObjects.Players;
using RalvaVel.Core;
using RalvaVel.Core.SoundEngine;

namespace RalvaVel.GameObjects.Bullets
{
    class Seeds : Bullet
    {
        /// <summary>
        /// Lifetime in seconds. The constructor always overwrites this default.
        /// </summary>
        float m_LifeTimerMax = 0.2f;
        /// <summary>
        /// Its alpha channel is rewritten every Update from m_Alpha.
        /// </summary>
        Color color = new Color(Color.White, 255);
        private int m_Alpha = 255;


        private float m_LifeTimer;
        private float fadeTimer;

        private bool m_flying;


        public Seeds(byte id, int radius, Vector2 position, Vector2 direction, BasePlayer owner, bool fly)
            : base(id, radius, position, direction, owner)
        {
            // The local owner hears the plain fire sound, while other players' seeds play a 3D
            // shot sound at the base emitter.
            if (this.Owner.isLocal)
            {
                Globals.g.Game.AudioCaller.SFX_PlayerFire(this.Owner.CurrentClass.ClassType, StateController.start);
            }
            else
            {
                Globals.g.Game.AudioCaller.SFX_3D_PlayShot(Owner.CurrentClass.ClassType, Emitter);
            }

            Texture = Globals.g.Game.Content.Load<Texture2D>("Projectiles/seed");

            m_flying = fly;
            // The fly argument picks the flying or ground lifetime and speed.
            if (m_flying)
            {
                m_LifeTimerMax = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).SeedDeathTimeFlying;
            }
            else
            {
                m_LifeTimerMax = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).SeedDeathTime;
            }

            if (m_flying)
            {
                this.Speed = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).SeedSpeedFlying;
            }
            else
            {
                this.Speed = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).SeedSpeed;
            }
            this.Damage = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).SeedDamage;
            this.BulletType = BulletType.Seed;
        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // Game seconds since creation. Reaching the maximum marks the seed dead, which stops
            // base movement, but the fade continues.
            m_LifeTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_LifeTimer >= m_LifeTimerMax)
            {
                Dead = true;
            }
            // Fading starts 0.2 s before the lifetime ends, and alpha falls to 0 over those
            // 0.2 s. Lifetimes at or under 0.2 s fade from the first frame over the whole life.
            if (m_LifeTimer >= m_LifeTimerMax - 0.2)
            {
                fadeTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Example with a 1.0 s lifetime: fading starts at 0.8 s. After 0.1 s of fading,
                // alpha is (int)(255 − 255 × 0.1 / 0.2) = 127.
                m_Alpha = (int)(255 - (255 * fadeTimer / MathHelper.Min(0.2f, m_LifeTimerMax)));
            }

            // Once fadeTimer passes the fade length the formula goes negative. Clamping keeps
            // alpha at 0 so the byte cast below does not wrap.
            m_Alpha = MathHelper.Clamp(m_Alpha, 0, 255);
            color.A = (byte)m_Alpha;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Same as Bullet.Draw, except that it uses the faded colour instead of white.
            Globals.g.SpriteBatch.Draw(Texture, theBody.Position, null, color,
                                           theBody.Rotation, new Vector2(Radius, Radius), 1, SpriteEffects.None, 0.5f);
        }

    }
}
