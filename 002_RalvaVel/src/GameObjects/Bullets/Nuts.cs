/*
 * Defines the nut projectile. It is a Bullet that starts a shot cue on creation and takes its
 * speed, damage radius and damage from the owner's Light class data. Depending on the fly flag, it
 * either follows a gravity-bent path or moves only vertically. The cue handle is kept so that
 * Update can stop it once the nut is dead, while collision, area damage and removal come from
 * Bullet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Core;
using RalvaVel.Core.Graphics;
using RalvaVel.GameObjects.Players;
using RalvaVel.Core.SoundEngine;

namespace RalvaVel.GameObjects.Bullets
{
    /// <summary>
    /// The constructor casts the owner's current class to Light and its data to xmlClassLight, so
    /// the owner must be of that class.
    /// </summary>
    class Nuts : Bullet
    {
        /// <summary>
        /// Fixed at construction. It selects the flying speed and radius and the vertical-only
        /// motion in Update.
        /// </summary>
        private bool m_flying = false;
        public bool Flying { get { return m_flying; } set { m_flying = value; } }

        /// <summary>
        /// Read by Bullet's nut area damage through a cast and squared there for the distance test.
        /// </summary>
        private float m_dmgRadius;
        public float DmgRadius { get { return m_dmgRadius; } set { m_dmgRadius = value; } }
        private Cue flySound;


        /// <summary>
        /// Nuss.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="radius"></param>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="owner"></param>
        /// <param name="fly"></param>
        public Nuts(byte id, int radius, Vector2 position, Vector2 direction, BasePlayer owner, bool fly)
           : base(id, radius, position, direction, owner)
        {
            // Replaces the generated circle texture that Bullet.Load has already set.
            Texture = Globals.g.Game.Content.Load<Texture2D>("Projectiles/nut");
            m_flying = fly;
            bool flying = false;
            // The cue variant follows the owner's glide or fly animation state, independently of
            // the fly argument.
            if (((Light)Owner.CurrentClass).GlideFly || ((Light)Owner.CurrentClass).ClassAnimtation.State == AnimationState.Fly)
            {
                flying = true;
            }
            this.flySound = Globals.g.Game.AudioCaller.SFX_3D_PlayShotAlt(StateController.start, Owner.CurrentClass.ClassType, Emitter, flying);
            // The fly argument selects between the ground and flying values for speed and damage
            // radius.
            if (!m_flying)
            {
                this.Speed = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).NutSpeed;
                m_dmgRadius = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).NutDamageRadius;
            }
            else
            {
                this.Speed = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).NutSpeedFlying;
                m_dmgRadius = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).NutDamageRadiusFlying;
            }
            this.BulletType = BulletType.Nut;
            this.Damage = ((XMLreader.xmlClassLight)Owner.CurrentClass.Class).NutDamage;
        }
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (!Dead)
            {
                if (!m_flying)
                {
                    // gravity is acting on this item
                    Vector2 gravity = new Vector2(0f, .5f);
                    // Each frame adds (0, 0.02) to Direction, so the nut curves toward positive Y.
                    // After 50 frames Direction.Y has grown by 1. The bend is per frame and is not
                    // scaled by time.
                    Direction += gravity / 25;
                    // Only this branch calls base.Update, so only it gets Bullet's rotation, its
                    // Direction-based movement and the emitter update.
                    base.Update(gameTime);
                }
                else
                {
                    // flight -> ignore directional influence
                    this.theBody.Position -= new Vector2(0f, Direction.Y * this.Speed * Globals.g.DeltaTime);
                }
            }
            else
            {
                // Once dead the nut no longer moves, and the cue is stopped as authored if it is
                // still playing.
                if (this.flySound.IsPlaying)
                {
                    this.flySound.Stop(AudioStopOptions.AsAuthored);
                }
            }
        }
    }
}
