/*
 * A grenade projectile. On creation it plays the owner's fire sound: a direct sound for a local
 * owner, a positional sound at Emitter otherwise. It also loads its texture and takes its radius,
 * speed and damage from the owner's heavy-class data. While alive, each update bends its direction
 * downward before the base bullet update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.GameObjects.Players;
using RalvaVel.Globals;
using XMLreader;

namespace RalvaVel.GameObjects.Bullets
{
    class Greaned : Bullet
    {
        public float DmgRadius
        {
            get { return m_dmgRadius; }
            set { m_dmgRadius = value;}
        }
		
		private float m_dmgRadius; 
		
        public Greaned(byte id, int radius, Vector2 position, Vector2 direction, BasePlayer owner)
            : base(id, radius, position, direction, owner)
        {
            if (Owner.isLocal)
            {
                g.Game.AudioCaller.SFX_PlayerFire(Owner.CurrentClass.ClassType, Core.SoundEngine.StateController.start);       
            }
            else
            {
                g.Game.AudioCaller.SFX_3D_PlayShot(Owner.CurrentClass.ClassType, Emitter);         
            }
            Texture = g.Game.Content.Load<Texture2D>("Projectiles/granat");
            // The owner's class data must be an xmlClassHeavy; any other type makes this cast
            // throw and construction fails.
            m_dmgRadius = ((xmlClassHeavy)(Owner.CurrentClass.Class)).GrenadeDamageRadius;
            Speed = ((xmlClassHeavy)(Owner.CurrentClass.Class)).GrenadeSpeed;
            Damage = ((xmlClassHeavy)(Owner.CurrentClass.Class)).GrenadeDamage;
        }

        protected override void Initialize()
        {
            BulletType = BulletType.Grenade;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (Dead != true)
            {
                // Adds 1/75 to Direction.Y on each live update, so after 75 updates the direction
                // has gained one full unit of downward Y. It runs before base.Update, so the bent
                // direction is already in place this frame.
                Direction += new Vector2(0, 1) / 75f;
            }
            base.Update(gameTime);
        } 
    }
}
