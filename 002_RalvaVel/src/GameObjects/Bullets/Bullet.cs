/*
 * Models a circular projectile in a Farseer physics simulation. The constructor builds the
 * texture, body and geometry through Load and adds them to the global simulator. Update then moves
 * the body along Direction each frame while the bullet is alive, and Draw renders it centred on
 * the body. Hits arrive through the geometry's OnCollision handler, which reads the other
 * geometry's Tag to find a networked player in multiplayer or a Target in single player, applies
 * the per-type damage helpers, and triggers particle effects and a positional sound. The shared
 * Dead flag is set at the end of every collision call, which stops movement and makes later
 * contacts skip damage, effects and sound. Remove takes the body and geometry out of the simulator
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using RalvaVel.Core;
using RalvaVel.GameObjects.Players;
using RalvaVel.GameObjects.BaseObjects;
using RalvaVel.Core.SoundEngine;


namespace RalvaVel.GameObjects.Bullets
{
    /// <summary>
    /// The Nuts and Seeds subclasses run this constructor first and then overwrite Texture, Speed,
    /// Damage and BulletType. Until they do, Speed is 800, Damage is 0 and BulletType keeps its
    /// default.
    /// </summary>
    public class Bullet : FarseerObject
    {
        ///////////////////////////////////////////////////////////////////
        /// fields
        ///
        #region Fields
        // sound
        private IEmitter m_emitter;
        /// <summary>
        /// Selects which damage helper, particle emitter and sound branch OnCollision and PlaySound
        /// take.
        /// </summary>
        private BulletType m_BulletType;

        // owner of bullet
        private BasePlayer m_Owner;

        // bullets id
        private byte m_BulletID;
        /// <summary>
        /// Sizes the generated texture, the physics body and the geometry, and serves as the draw
        /// origin. It must therefore be set before Load runs, which the constructor does.
        /// </summary>
        private int m_Radius;
        /// <summary>
        /// Starts as Cat1 and is replaced in Load by Cat4 or Cat5, depending on the owner's
        /// geometry category. For an owner in any other category it stays Cat1.
        /// </summary>
        private CollisionCategory CollisionCategory = CollisionCategory.Cat1;
        /// <summary>
        /// Multiplied by Direction and Globals.g.DeltaTime in Update to get the per-frame
        /// displacement. Subclasses overwrite it from class data.
        /// </summary>
        private float m_Speed = 800f;
        /// <summary>
        /// Subtracted from player health or target Hp by the damage helpers.
        /// </summary>
        private int m_Damage;

        /// <summary>
        /// Once true, Update stops moving and rotating the body, and OnCollision skips all damage,
        /// effects and sound. Collisions set it, and Seeds also sets it when its lifetime runs out.
        /// </summary>
        public bool Dead = false;

        #endregion // Fields

        ///////////////////////////////////////////////////////////////////
        /// setter and getter
        ///
        #region Setter and Getter
        // sound
        public IEmitter Emitter { get { return m_emitter; } set { m_emitter = value; } }
        public BulletType BulletType { get { return m_BulletType; } set { m_BulletType = value; } }
        public BasePlayer Owner { get { return m_Owner; } set { m_Owner = value; } }
        public byte BulletID { get { return m_BulletID; } set { m_BulletID = value; } }
        public int Radius { get { return m_Radius; } set { m_Radius = value; } }
        public float Speed { get { return m_Speed; } set { m_Speed = value; } }
        public int Damage { get { return m_Damage; } set { m_Damage = value; } }

        #endregion //Getter und Setter


        ///////////////////////////////////////////////////////////////////
        /// con- and destructor
        ///
        #region con-/destructor
        public Bullet(byte id, int radius, Vector2 position, Vector2 direction, BasePlayer owner) : base()
        {
            // init
            this.BulletID = id;
            // Radius, Position and Owner must be assigned before the Load call below. Load reads
            // all three to size the body, place it and pick collision categories.
            this.Radius = radius;
            this.Position = position;
            this.Direction = direction;
            this.Owner = owner;
            // m_emitter is a value, so it can take its owner here without being created first.
            m_emitter.Owner = this.Owner;
            // The bullet is registered in the global simulation inside the base constructor. This
            // happens before any subclass constructor body runs, so subclasses see a body that
            // already exists.
            this.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator);
            m_emitter.Position = theBody.Position;
            // The emulated 3D position uses only the body's X coordinate, offset by its cosine and
            // sine, and ignores Y. For example, X = 0 gives (1, 0, 0).
            m_emitter.Emulated3DPosition = new Vector3(theBody.Position.X + (float)Math.Cos(theBody.Position.X), 0, theBody.Position.X + (float)Math.Sin(theBody.Position.X));
        }
        #endregion // con-/destructor

        protected override void Initialize()
        {
            base.Initialize();
        }
        #region loading content
        /// <summary>
        /// Load Bullet Content and init Farseer Body and Geom
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="physicsSimulator"></param>
        public virtual void Load(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator)
        {

            // Generated circle texture in yellow and black at the bullet's radius. Nuts and Seeds
            // replace it with a loaded sprite after this has run.
            Texture = DrawingHelper.CreateCircleTexture(graphicsDevice, Radius, Color.Yellow, Color.Black);
            // Create Farseer Body
            theBody = BodyFactory.Instance.CreateCircleBody(physicsSimulator, Radius, 1);
            // Update moves the body directly along Direction, so physics gravity is switched off.
            // Nuts bends its Direction itself instead.
            theBody.IgnoreGravity = true;
            theBody.Position = Position;
            // Create Farseer Geometry
            theGeom = GeomFactory.Instance.CreateCircleGeom(physicsSimulator, theBody, Radius, 5);
            theGeom.FrictionCoefficient = 0;

            // Set Collision Category
            if (Owner.CurrentClass.theGeom.CollisionCategories == CollisionCategory.Cat2)
            {
                CollisionCategory = CollisionCategory.Cat4;
            }
            else if (Owner.CurrentClass.theGeom.CollisionCategories == CollisionCategory.Cat3)
            {
                CollisionCategory = CollisionCategory.Cat5;
            }
            theGeom.CollisionCategories = CollisionCategory;
            // Set categories, to differentiate between the different objects (and relevant for drawing).
            theGeom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat4 | CollisionCategory.Cat5) & ~Owner.CurrentClass.theGeom.CollisionCategories;
            // OnCollision handles a contact only when geom1's Tag is byte 0. It also treats a byte
            // 0 Tag on the other geometry as neither a gamer nor a target, so bullet-on-bullet
            // contacts deal no direct damage.
            theGeom.Tag = (byte)0;
            // link OnCollision event handler
            theGeom.OnCollision += new CollisionEventHandler(OnCollision);

            // Body and geometry are added only after all their properties are set. Remove is the
            // matching call that takes them out.
            physicsSimulator.Add(theBody);
            physicsSimulator.Add(theGeom);
        }
        #endregion //loading content

        #region public functions
        /// <summary>
        /// Remove geom and body from simulator.
        /// </summary>
        public void Remove()
        {
            // Removes the same body and geometry that Load added to the global simulator. It
            // leaves Dead unchanged.
            Globals.g.PhysicSimulator.Remove(theBody);
            Globals.g.PhysicSimulator.Remove(theGeom);
        }
        #endregion public functions

        #region update and draw functions
        /// <summary>
        /// Update bullet
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The stored emitter follows the body every frame, even after death, using the same
            // X-only 3D mapping as the constructor.
            m_emitter.Position = theBody.Position;
            m_emitter.Emulated3DPosition = new Vector3(theBody.Position.X + (float)Math.Cos(theBody.Position.X), 0, theBody.Position.X + (float)Math.Sin(theBody.Position.X));
            // Dead bullets neither rotate nor move, but base.Update still runs.
            if (!Dead)
            {
                // Set Rotation to lookatvector of flower
                theBody.Rotation =
                (float)Math.Atan2((double)Direction.X, (double)(Direction.Y * -1));
                // With the π/2 offset, a rightward Direction (1, 0) gives Atan2(1, −0) − π/2 = 0.
                // An upward Direction (0, −1) gives Atan2(0, 1) − π/2 = −π/2.
                theBody.Rotation -= (float)Math.PI / 2;

                // Position is set directly rather than through velocity, so each frame moves by
                // Direction × Speed × DeltaTime. For example, Direction (1, 0), Speed 800 and
                // DeltaTime 0.016 move the body 12.8 units right. Direction is not normalised
                // here, so its length scales the speed.
                theBody.Position += Direction * this.Speed * Globals.g.DeltaTime;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw Bullet
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Drawn at the body position with origin (Radius, Radius), so a texture 2 × Radius
            // across is centred on the body, at layer depth 0.5.
            Globals.g.SpriteBatch.Draw(Texture, theBody.Position, null, Color.White,
                                            theBody.Rotation, new Vector2(Radius, Radius), 1, SpriteEffects.None, 0.5f);
        }
        #endregion

        #region Event Handlers and functions
        /// <summary>
        /// Collision functionality
        /// </summary>
        /// <param name="geom1">Bullet geom</param>
        /// <param name="geom2">Geometry that hit bullet</param>
        /// <param name="contactList"></param>
        /// <returns></returns>
        public virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // geom1 is taken to be this bullet's geometry, which Load tags 0. This check and the
            // Dead flag together let only the first contact while alive apply damage, effects and
            // sound.
            if (!Dead && (byte)geom1.Tag == 0)
            {
                // A null Tag on the other geometry skips the target handling, but the per-type
                // effects and sound further down still run.
                if (geom2.Tag != null)
                {
                    Type dType = geom2.Tag.GetType();
                    if (dType.Name == "String")
                    {
                        String strData = geom2.Tag as String;
                    }
                    else if (dType.Name == "Byte" && (byte)geom2.Tag != 0 )
                    {
                        if (Globals.g.GameType == GameType.MultiPlayer)
                        {
                            byte GamerID = (byte)geom2.Tag;
                            // Both the hit gamer and the bullet's owner are looked up by id in the
                            // current network session.
                            NetworkGamer hitGamer = Globals.g.GameManager.Session.FindGamerById(GamerID);
                            NetworkGamer ownerGamer = Globals.g.GameManager.Session.FindGamerById(this.Owner.GamerID);

                            // If either one is no longer in the session, the bullet dies and
                            // returns at once, before any effects or sound.
                            if (hitGamer == null || ownerGamer == null)
                            {
                                Dead = true;
                                return true;
                            }
                            // Each gamer's Tag is expected to hold its BasePlayer.
                            BasePlayer player = hitGamer.Tag as BasePlayer;
                            BasePlayer owner = ownerGamer.Tag as BasePlayer;

                            // Damage and death are applied only on the machine where the hit
                            // player is local.
                            if (player.isLocal)
                            {
                                // Hits on teammates deal no damage and record nothing.
                                if (owner.Team != player.Team)
                                {
                                    // Do the damage
                                    if (owner.CurrentClass.ClassType != ClassType.Heavy 
                                        && !((LocalPlayer)player).tag_Invurnable)
                                    {
                                        // Only Honey, Bee and Seed deal direct damage here. None
                                        // of them applies when the shooter's class is Heavy or the
                                        // local player's tag_Invurnable is set. Nut and Grenade
                                        // damage comes only from the area helpers further down.
                                        if (this.m_BulletType == BulletType.Honey)
                                        {
                                            CalculateHoneyDamage();
                                        }
                                        else if (this.m_BulletType == BulletType.Bee)
                                        {
                                            CalculateBeeDamage(owner);
                                        }
                                        else if (this.m_BulletType == BulletType.Seed)
                                        {
                                            CalculateSeedDamage();
                                        }
                                        
                                    }

                                    // This check runs whether or not this hit changed health. On
                                    // death, health is clamped to 0 before the respawn.
                                    if (player.Health <= 0)
                                    {
                                        player.Health = 0;
                                        // if it's the local player -> sound & respawn
                                        if (player.isLocal)
                                        {
                                            Globals.g.Game.AudioCaller.SFX_Player_death(StateController.start, player.CurrentClass.ClassType);
                                            player.Respawn(player.StartPosition);
                                        }
                                        
                                        // Kill bookkeeping runs once per death: the death and kill
                                        // counters, the killer id, the bullet type as cause, the
                                        // team score, a feedback entry, and a stats log line keyed
                                        // by the owner's gamertag.
                                        player.Deaths += 1;
                                        owner.Kills += 1;
                                        player.KilledBy = Owner.GamerID;
                                        player.DiedBy = this.BulletType;
                                        Globals.g.GameManager.AddScore(owner.Team);
                                        Globals.g.GameManager.FeedBackList.Add(new DeathFeedback(hitGamer, ownerGamer, this.BulletType));
                                        Globals.g.StatsLogger.time_Death(Owner.GamerTag, this.BulletType.ToString());
                                    }
                                }
                            }

                        }
                        else if (Globals.g.GameType == GameType.SinglePlayer)
                        {
                            // In single player the byte Tag is a Target id, resolved through the
                            // single-player manager.
                            byte tID = (byte)geom2.Tag;
                            Target tgt = Globals.g.spManager.FindTargetByID(tID);

                            // An unknown id kills the bullet without any effects or sound.
                            if (tgt == null)
                            {
                                Dead = true;
                                return true;
                            }
                            else
                            {
                                // Honey, Bee and Seed damage the target directly. Honey and Seed
                                // also trigger their hit particles here, and the shared block
                                // below triggers them again.
                                if (m_BulletType == BulletType.Honey)
                                {
                                    CalculateHoneyDamage(tgt);
                                    Globals.g.ParticleManager.TriggerEmitter("HoneyHit", theBody.Position + Direction * 20);
                                }
                                else if (m_BulletType == BulletType.Bee)
                                {
                                    CalculateBeeDamage(tgt);
                                }
                                else if (m_BulletType == BulletType.Seed)
                                {
                                    CalculateSeedDamage(tgt);
                                    Globals.g.ParticleManager.TriggerEmitter("SeedHit", theBody.Position);
                                }
                                else if (m_BulletType == BulletType.Nut)
                                {
                                    // Nut and Grenade area damage runs once, below, for every
                                    // hit.
                                    Globals.g.ParticleManager.TriggerEmitter("Nut", theBody.Position);
                                }
                                else if (m_BulletType == BulletType.Grenade)
                                {
                                    Globals.g.ParticleManager.TriggerEmitter("Blast", theBody.Position);
                                }
                                // Dead is set here, before the shared block. That block does not
                                // check the flag, so the effects and sound still follow.
                                Dead = true;
                            }
                        }
                    }
                }

                // Runs for every hit, including walls and hits on teammates. Grenade and Nut area
                // damage therefore applies wherever the shot lands.
                if (this.BulletType == BulletType.Grenade)
                {
                    Globals.g.ParticleManager.TriggerEmitter("Blast", theBody.Position);
                    // The area helpers measure from the current body position and cast this bullet
                    // to Greaned or Nuts to read DmgRadius. Only those subclasses can therefore
                    // carry the Grenade and Nut types.
                    CalculateGranadeDamage();
                }
                else if(m_BulletType == BulletType.Nut)
                {
                    Globals.g.ParticleManager.TriggerEmitter("Nut", theBody.Position);
                    CalculateNutDamage();
                }
                else if (this.BulletType == BulletType.Honey)
                {
                    Globals.g.ParticleManager.TriggerEmitter("HoneyHit", theBody.Position + Direction * 20);
                }
                else if (this.BulletType == BulletType.Seed)
                {
                    Globals.g.ParticleManager.TriggerEmitter("SeedHit", theBody.Position);
                }

                // A positional sound plays for every handled contact, including ones that hit no
                // player or target.
                PlaySound();
            }

            // Reached on every call, so even a contact that was skipped above marks the bullet
            // dead.
            Dead = true;
            return true;
        }
        /// <summary>
        /// The single-argument helpers act on Globals.g.GameManager.Player rather than on a
        /// passed-in player. Health may go below 0 here, and the caller clamps it.
        /// </summary>
        private void CalculateSeedDamage()
        {
            Globals.g.GameManager.Player.Health -= this.Damage;
        }
        /// <summary>
        /// Hp is reduced without clamping.
        /// </summary>
        private void CalculateSeedDamage(Target t)
        {
            t.Hp -= this.Damage;
        }

        /// <summary>
        /// Applies area damage around the body position, using DmgRadius from the Nuts subclass as
        /// the radius.
        /// </summary>
        private void CalculateNutDamage()
        {
            // Multiplayer
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                NetworkGamer localGamer = Globals.g.GameManager.Session.FindGamerById(Globals.g.GameManager.Player.GamerID);
                NetworkGamer ownerGamer = Globals.g.GameManager.Session.FindGamerById(this.Owner.GamerID);
                // If the local player or the shooter is missing from the session, no area damage
                // is applied.
                if (ownerGamer == null || localGamer == null)
                {
                    return;
                }
                // Only the session's own player is considered, and only when its team differs from
                // the shooter's. The Heavy and invulnerability checks used for direct hits are not
                // applied here.
                BasePlayer player = Globals.g.GameManager.Player;
                BasePlayer owner = ownerGamer.Tag as BasePlayer;
                // are different teams
                if (player.Team != Owner.Team)
                {
                    // Distances are compared squared. With DmgRadius 50, a player 40 units away is
                    // hit (1600 ≤ 2500), while one 60 units away is not (3600 > 2500).
                    float difference = Vector2.DistanceSquared(player.Position, this.theBody.Position);
                    if (difference > Math.Pow(((Nuts)this).DmgRadius, 2))
                    {
                        return;
                    }
                    else if (difference <= Math.Pow(((Nuts)this).DmgRadius, 2))
                    {
                        // On death, health is clamped to 0 and the player respawns at its start
                        // position. The same kill bookkeeping as for a direct hit follows, with
                        // Nut as the cause.
                        player.Health -= this.Damage;
                        //if local player is dead, sound & respawn
                        if (player.Health <= 0)
                        {
                            Globals.g.Game.AudioCaller.SFX_Player_death(StateController.start, player.CurrentClass.ClassType);
                            player.Health = 0;
                            player.Respawn(player.StartPosition);
                            player.Deaths += 1; // respawn
                            owner.Kills += 1;
                            player.KilledBy = Owner.GamerID;
                            player.DiedBy = BulletType.Nut;
                            Globals.g.GameManager.AddScore(owner.Team);
                            Globals.g.GameManager.FeedBackList.Add(new DeathFeedback(localGamer, ownerGamer, BulletType.Nut));
                            Globals.g.StatsLogger.time_Death(Owner.GamerTag, this.BulletType.ToString());
                        }
                    }
                }
            }
            // Single Player
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                // In single player every target within DmgRadius takes the full Damage, with no
                // team filter and no falloff.
                foreach (Target t in Globals.g.spManager.Targets)
                {
                    float difference = Vector2.DistanceSquared(t.Position, this.theBody.Position);
                    if (difference <= Math.Pow(((Nuts)this).DmgRadius, 2))
                    {
                        t.Hp -= this.Damage;
                    }
                }
            }
        }

        /// <summary>
        /// Besides the damage, sets tag_Honey on the player.
        /// </summary>
        private void CalculateHoneyDamage()
        {
            Globals.g.GameManager.Player.Health -= this.Damage;
            Globals.g.GameManager.Player.tag_Honey = true;
        }
        private void CalculateHoneyDamage(Target t)
        {
            t.Hp -= this.Damage;
            t.tag_Honey = true;
        }
        /// <summary>
        /// Bee bullets deal no health damage. They only set tag_Bee and record the shooter in
        /// BeeOwner.
        /// </summary>
        private void CalculateBeeDamage(BasePlayer owner)
        {
            Globals.g.GameManager.Player.tag_Bee = true;
            Globals.g.GameManager.Player.BeeOwner = owner;
        }
        /// <summary>
        /// The target version only sets tag_Bee and leaves Hp unchanged.
        /// </summary>
        private void CalculateBeeDamage(Target t)
        {
            t.tag_Bee = true;
        }

        /// <summary>
        /// Same steps as CalculateNutDamage, but reads DmgRadius from Greaned and records Grenade
        /// as the cause of death.
        /// </summary>
        private void CalculateGranadeDamage()
        {
            // Multiplayer
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                NetworkGamer localGamer = Globals.g.GameManager.Session.FindGamerById(Globals.g.GameManager.Player.GamerID);
                NetworkGamer ownerGamer = Globals.g.GameManager.Session.FindGamerById(this.Owner.GamerID);
                if (ownerGamer == null || localGamer == null)
                {
                    return;
                }
                BasePlayer player = Globals.g.GameManager.Player;
                BasePlayer owner = ownerGamer.Tag as BasePlayer;
                // check if in range of explosion
                // are different teams
                if (player.Team != Owner.Team)
                {
                    float difference = Vector2.DistanceSquared(player.Position, this.theBody.Position);
                    if (difference > Math.Pow(((Greaned)this).DmgRadius, 2))
                    {
                        return;
                    }
                    else if (difference <= Math.Pow(((Greaned)this).DmgRadius, 2))
                    {
                        // Do the damage
                        player.Health -= this.Damage;
                        //if local player is dead, sound & respawn
                        if (player.Health <= 0)
                        {
                            Globals.g.Game.AudioCaller.SFX_Player_death(StateController.start, player.CurrentClass.ClassType);
                            player.Health = 0;
                            player.Respawn(player.StartPosition);
                            player.Deaths += 1;
                            owner.Kills += 1;
                            player.KilledBy = Owner.GamerID;
                            player.DiedBy = BulletType.Grenade;
                            Globals.g.GameManager.AddScore(owner.Team);
                            Globals.g.GameManager.FeedBackList.Add(new DeathFeedback(localGamer, ownerGamer, BulletType.Grenade));
                            Globals.g.StatsLogger.time_Death(Owner.GamerTag, this.BulletType.ToString());
                        }
                    }
                }
            }
            // Single Player
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                foreach (Target t in Globals.g.spManager.Targets)
                {
                    float difference = Vector2.DistanceSquared(t.Position, this.theBody.Position);
                    if (difference <= Math.Pow(((Greaned)this).DmgRadius, 2))
                    {
                        t.Hp -= this.Damage;
                    }
                }
            }
        }
        private void CalculateFlowerDamage(Geom geom1, Geom geom2)
        {
        }

        private void PlaySound()
        {
            // A new emitter is placed at the body position with the same X-only 3D mapping, so the
            // sound plays where the contact happened.
            IEmitter emitter = new IEmitter();
            emitter.Position = theBody.Position;
            emitter.Emulated3DPosition = new Vector3(theBody.Position.X + (float)Math.Cos(theBody.Position.X), 0, theBody.Position.X + (float)Math.Sin(theBody.Position.X));
            // Every type other than None and Bee plays the explosion cue for its type. Bee instead
            // stops the Medium class's alternate shot sounds, both the 3D one and the player fire
            // one.
            if (this.BulletType != BulletType.None && this.BulletType != BulletType.Bee)
            {
                Globals.g.Game.AudioCaller.SFX_3D_ShootExplosion(this.BulletType, emitter);
            }
            if (this.BulletType == BulletType.Bee)
            {
                Globals.g.Game.AudioCaller.SFX_3D_PlayShotAlt(StateController.stop, ClassType.Medium, emitter, false);
                Globals.g.Game.AudioCaller.SFX_PlayerFireAlt(ClassType.Medium, StateController.stop, false);
            }
        }
        #endregion // Event Handlers and functions
    }
}
