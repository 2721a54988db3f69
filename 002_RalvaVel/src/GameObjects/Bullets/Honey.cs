/*
 * A projectile for the medium class. It plays a fire sound, loops a honey animation and falls in
 * an arc. Speed and damage come from the owner's medium-class data, so the owner must hold that
 * class. Update bends the direction downward before the base bullet update, and Draw renders the
 * animation at the physics body's position and rotation.
 */
using Microsoft.Xna.Framework;
using RalvaVel.Core.Graphics;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.GameObjects.Players;
using RalvaVel.GameObjects.Bullets;


namespace RalvaVel.GameObjects.Bullets
{
    class Honey : Bullet
    {

        private AnimationControl m_animControl = null;

        private Animation m_HoneyLoop = null;

        public Honey(byte id, int radius, Vector2 position, Vector2 direction, BasePlayer owner, float rotation)
            : base(id, radius, position, direction, owner)
        {
            // The local player's shot uses the plain fire sound, while other players' shots play a
            // 3D sound through the bullet's Emitter.
            if (Owner.isLocal)
            {
                Globals.g.Game.AudioCaller.SFX_PlayerFire(Owner.CurrentClass.ClassType, Core.SoundEngine.StateController.start);
            }
            else
            {
                Globals.g.Game.AudioCaller.SFX_3D_PlayShot(Owner.CurrentClass.ClassType, Emitter);
            }
            Rotation = rotation;

            BulletType = BulletType.Honey;
            m_animControl = new AnimationControl();
            m_HoneyLoop = new Animation("Honey", Globals.g.Game.Content.Load<Texture2D>("Projectiles/Honung_loop"), new Point(80, 80), new Point(3, 2), 10, 0, 6, true);
            m_animControl.PlayAnimation(m_HoneyLoop);
            // The casts throw InvalidCastException if the owner's class data is not
            // xmlClassMedium.
            Speed = ((XMLreader.xmlClassMedium)Owner.CurrentClass.Class).HoneySpeed;
            Damage = ((XMLreader.xmlClassMedium)Owner.CurrentClass.Class).HoneyDamage;
        }
        protected override void Initialize()
        {
            base.Initialize();

        }
        public override void Update(GameTime gameTime)
        {
            m_animControl.Update(gameTime);
            // Each frame Y grows by Globals.g.DeltaTime, so the path curves steadily downward
            // before base.Update runs.
            Direction = new Vector2(Direction.X, Direction.Y + 1 * Globals.g.DeltaTime);
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // Draws at the physics body's position and rotation, not at a separately stored
            // position.
            m_animControl.Draw(gameTime, Globals.g.SpriteBatch,theBody.Position,theBody.Rotation,1,SpriteEffects.None,0.5f,Color.White);
        }
    }
}
