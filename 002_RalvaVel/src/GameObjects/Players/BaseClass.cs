/*
 * Builds and drives a player character's physics body in a Farseer simulation. Global game stats
 * are scaled by per-class multipliers, a rectangle body and geometry are built for the Light,
 * Medium or Heavy shape, and move input becomes forces, animation speeds and sounds.
 * ApplyBaseModifiers fills Mass, friction, drag and the other values that Initialize then reads
 * when it builds the body and adds it to the shared simulator. Move and StopMoving read the
 * Jumping and Colliding flags, which the body and feet collision handlers keep current.
 * OnFeetCollision also records the floor material that picks step, jump and landing sounds and
 * particles, and DestroyBody disposes the bodies and geometries.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RalvaVel.GameObjects.Players
{
    /// <summary>
    /// Selects which body builder Initialize runs. Light also turns on the glide checks, which cast
    /// this object to Light.
    /// </summary>
    public enum ClassType { Light, Medium, Heavy }

    /// <summary>
    /// Player body and movement logic shared by all classes. Wherever ClassType is Light, the code
    /// casts this to Light, so such an instance must really be a Light or the cast throws
    /// InvalidCastException.
    /// </summary>
    public class BaseClass : BaseObjects.FarseerObject
    {
        #region Fields
        /// <summary>
        /// Read through Owner in Move and DestroyBody, so it must be set before either runs; its
        /// isLocal flag decides whether feet and segway parts exist.
        /// </summary>
        BasePlayer owner;
        #region LightClass Fields
        #endregion LightClass Fields

        /// <summary>
        /// Last run-feet frame index (4 or 10) at which a footstep sound was considered. It lets
        /// the sound play once per arrival at that frame, not once per Move call.
        /// </summary>
        int LastFrame = 0;
        #region AbilityFields
        #endregion AbilityFields

        #region ClassAnimFields
        /// <summary>
        /// Holds the run, idle and shoot animations. Move rewrites their frame timing on each call.
        /// </summary>
        Core.Graphics.Animation_Collection m_ClassAnimtation;
        #endregion ClassAnimFields

        #region BodyFields
        /// <summary>
        /// Multiplier applied to MaxSpeed.X on every read, never stored into m_MaxSpeed, so
        /// resetting MaxSpeed keeps the effect in force.
        /// </summary>
        private float m_effectModSpeed = 1.0f;
        #endregion BodyFields

        #endregion Fields

        #region Propeties
        public BasePlayer Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        
        #region AbilityProps
        #endregion AbilityProps

        #region BodyProps
        public Core.Graphics.Animation_Collection ClassAnimtation
        {
            get { return m_ClassAnimtation; }
            set { m_ClassAnimtation = value; }
        }
        /// <summary>
        /// Per-class multipliers and camera zoom. ApplyBaseModifiers dereferences this, so it must
        /// be set first.
        /// </summary>
        XMLreader.xmlClass m_Class;

        public XMLreader.xmlClass Class
        {
            get { return m_Class; }
            set { m_Class = value; }
        }

        int m_linearDragCoefficient;

        public int LinearDragCoefficient
        {
            get { return m_linearDragCoefficient; }
            set { m_linearDragCoefficient = value; }
        }
        float m_restitutionCoefficient;

        public float RestitutionCoefficient
        {
            get { return m_restitutionCoefficient; }
            set { m_restitutionCoefficient = value; }
        }
        float m_friction;

        public float Friction
        {
            get { return m_friction; }
            set { m_friction = value; }
        }
        int m_mass;

        public int Mass
        {
            get { return m_mass; }
            set { m_mass = value; }
        }
        int m_jumpImpulse;

        public int JumpImpulse
        {
            get { return m_jumpImpulse; }
            set { m_jumpImpulse = value; }
        }
        float m_speed;

        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }
        int m_Health;

        public int Health
        {
            get { return m_Health; }
            set { m_Health = value; }
        }
        int m_Ammo;

        public int Ammo
        {
            get { return m_Ammo; }
            set { m_Ammo = value; }
        }

        float m_FireRate;

        public float FireRate
        {
            get { return m_FireRate; }
            set { m_FireRate = value; }
        }
        float m_SecFireRate;

        public float SecFireRate
        {
            get { return m_SecFireRate; }
            set { m_SecFireRate = value; }
        }

        float m_Reload;

        public float Reload
        {
            get { return m_Reload; }
            set { m_Reload = value; }
        }

        Vector2 m_MaxSpeed;

        public Vector2 MaxSpeed
        {
            get
            {
                // Only the horizontal limit is scaled: with a stored X of 300 and EffectModSpeed
                // 0.5, the getter returns X 150 and Y unchanged.
                return new Vector2(m_MaxSpeed.X * m_effectModSpeed, m_MaxSpeed.Y);
            }
            set { m_MaxSpeed = value; }
        }
        float m_CameraZoom;

        public float CameraZoom
        {
            get { return m_CameraZoom; }
            set { m_CameraZoom = value; }
        }
        float m_modMoveSpeed;

        public float modMoveSpeed
        {
            get { return m_modMoveSpeed; }
            set { m_modMoveSpeed = value; }
        }
        float m_modJumpHeight;

        public float modJumpHeight
        {
            get { return m_modJumpHeight; }
            set { m_modJumpHeight = value; }
        }
        float m_modHealth;

        public float modHealth
        {
            get { return m_modHealth; }
            set { m_modHealth = value; }
        }
        float m_modReload;

        public float modReload
        {
            get { return m_modReload; }
            set { m_modReload = value; }
        }
        float m_modFireRate;

        public float modFireRate
        {
            get { return m_modFireRate; }
            set { m_modFireRate = value; }
        }
        float m_modSecFireRate;

        public float ModSecFireRate
        {
            get { return m_modSecFireRate; }
            set { m_modSecFireRate = value; }
        }

        float m_modAmmo;

        public float ModAmmo
        {
            get { return m_modAmmo; }
            set { m_modAmmo = value; }
        }


        public float EffectModSpeed
        {
            get { return m_effectModSpeed; }
            set { m_effectModSpeed = value; }
        }

        /// <summary>
        /// Starts at Cat2, the same bit as the red team category. ChangeCollisionCategory later
        /// overwrites the geometry's categories directly, not through this field.
        /// </summary>
        private FarseerGames.FarseerPhysics.CollisionCategory m_LocalCollisionCategory = FarseerGames.FarseerPhysics.CollisionCategory.Cat2;

        public FarseerGames.FarseerPhysics.CollisionCategory LocalCollisionCategory
        {
            get { return m_LocalCollisionCategory; }
            set { m_LocalCollisionCategory = value; }
        }
        /// <summary>
        /// Starts at Cat3, the same bit as the blue team category. Local geometries exclude this
        /// bit, so they never collide with remote players.
        /// </summary>
        private FarseerGames.FarseerPhysics.CollisionCategory m_RemoteCollisionCategory = FarseerGames.FarseerPhysics.CollisionCategory.Cat3;

        public FarseerGames.FarseerPhysics.CollisionCategory RemoteCollisionCategory
        {
            get { return m_RemoteCollisionCategory; }
            set { m_RemoteCollisionCategory = value; }
        }
        private FarseerGames.FarseerPhysics.CollisionCategory TeamCollisionCategory_Red = FarseerGames.FarseerPhysics.CollisionCategory.Cat2;
        private FarseerGames.FarseerPhysics.CollisionCategory TeamCollisionCategory_Blue = FarseerGames.FarseerPhysics.CollisionCategory.Cat3;
        /// <summary>
        /// Feet and segway parts are nulled for remote characters. Code that touches them without a
        /// null check, such as StopMoving, DestroyBody and the local branch of
        /// ChangeCollisionCategory, needs a local character whose parts are set.
        /// </summary>
        public FarseerGames.FarseerPhysics.Dynamics.Body feetBody;
        public FarseerGames.FarseerPhysics.Dynamics.Body segwayBody;
        public FarseerGames.FarseerPhysics.Collisions.Geom feetGeom;
        public FarseerGames.FarseerPhysics.Collisions.Geom segwayGeom;
        public FarseerGames.FarseerPhysics.Dynamics.Joints.FixedAngleJoint angleJoint;


        ClassType m_classType;

        public ClassType ClassType
        {
            get { return m_classType; }
            set { m_classType = value; }
        }
        int m_Head;

        public int Head
        {
            get { return m_Head; }
            set { m_Head = value; }
        }

        /// <summary>
        /// Starts true, so a new character counts as airborne until OnFeetCollision reports ground.
        /// </summary>
        bool m_Jumping = true;

        public bool Jumping
        {
            get { return m_Jumping; }
            set { m_Jumping = value; }
        }
        /// <summary>
        /// A single flag, not a contact count: one separation clears it even if another contact is
        /// still active.
        /// </summary>
        bool m_Colliding;

        public bool Colliding
        {
            get { return m_Colliding; }
            set { m_Colliding = value; }
        }
        bool m_Facing;

        public bool Facing
        {
            get { return m_Facing; }
            set { m_Facing = value; }
        }

        /// <summary>
        /// Added to the body position when landing particles are emitted.
        /// </summary>
        Vector2 m_particleOffset = new Vector2(0,0);

        public Vector2 ParticleOffset
        {
            get { return m_particleOffset; }
            set { m_particleOffset = value; }
        }
        /// <summary>
        /// Empty until a string-tagged geometry touches the feet; passed to every jump, step and
        /// land sound call.
        /// </summary>
        string m_FloorMaterial = "";

        #endregion BodyProps
        #endregion Properties

        #region Public Functions
        #region Constructors
        public BaseClass()
        {
        }
        #endregion Constructors

        /// <summary>
        /// Loads base values from the global gameStats, then class multipliers from m_Class, then
        /// scales. Because base values are reloaded first, repeated calls do not compound for most
        /// stats. Integer stats truncate: jump force 333 with JumpHeight 1.5 gives 499.5, stored as
        /// 499.
        /// </summary>
        protected void ApplyBaseModifiers()
        {
            this.m_linearDragCoefficient = RalvaVel.Globals.g.gameStats.LinearDragCoefficient;
            this.m_mass = RalvaVel.Globals.g.gameStats.Mass;
            this.m_jumpImpulse = RalvaVel.Globals.g.gameStats.JumpForce;
            this.m_friction = RalvaVel.Globals.g.gameStats.Friction;
            this.m_restitutionCoefficient = RalvaVel.Globals.g.gameStats.RestitutionCoefficient;
            this.m_speed = RalvaVel.Globals.g.gameStats.MoveForce;
            this.m_FireRate = RalvaVel.Globals.g.gameStats.FireRate;
            this.m_SecFireRate = RalvaVel.Globals.g.gameStats.SecondaryFireRate;
            // Camera zoom comes straight from the class data, not from gameStats, and is not
            // scaled.
            this.m_CameraZoom = this.m_Class.CameraZoom;
            this.m_Ammo = RalvaVel.Globals.g.gameStats.Ammo;
            this.m_Reload = RalvaVel.Globals.g.gameStats.Reload;

            this.m_MaxSpeed = new Vector2(RalvaVel.Globals.g.gameStats.MaxSpeedX, RalvaVel.Globals.g.gameStats.MaxSpeedY);

            this.m_modAmmo = this.m_Class.Ammo;
            this.m_modFireRate = this.m_Class.FireRate;
            this.m_modSecFireRate = this.m_Class.SecondaryFireRate;
            this.m_modHealth = this.m_Class.Health;
            this.m_modJumpHeight = this.m_Class.JumpHeight;
            this.m_modMoveSpeed = this.m_Class.Movement;
            this.m_modReload = this.m_Class.Reload;

            // Health is not loaded from gameStats; it scales whatever value Health holds at the
            // time of the call.
            this.m_Health = (int)(this.m_Health * this.m_modHealth);
            this.m_Ammo = (int)(this.m_Ammo * this.m_modAmmo);
            this.m_FireRate *= this.m_modFireRate;
            this.m_SecFireRate *= this.m_modSecFireRate;
            this.m_Reload *= this.m_modReload;

            // m_speed is a float, but the cast drops the fraction: MoveForce 500 times Movement
            // 1.25 gives 625, while 1.001 gives 500.
            this.m_speed = (int)(this.m_speed * this.m_modMoveSpeed);
            this.m_jumpImpulse = (int)(this.m_jumpImpulse * this.m_modJumpHeight);
        }

        /// <summary>
        /// Builds the body for the current ClassType at startposition. It needs Texture, Mass,
        /// friction, drag and collision categories set beforehand. A ClassType outside the three
        /// cases builds nothing.
        /// </summary>
        public virtual void Initialize(bool isLocal, Vector2 startposition)
        {
            
            int bodyMass = this.Mass;

            if (!isLocal)
                bodyMass += 1;

            switch (ClassType)
            {
                case ClassType.Light:
                    CreateLightBody(isLocal, startposition, bodyMass);
                    break;
                case ClassType.Medium:
                    CreateMediumBody(isLocal, startposition, bodyMass);
                    break;
                case ClassType.Heavy:
                    CreateHeavyBody(isLocal, startposition, bodyMass);
                    break;
            }

            // Runs after the switch because the handlers attach to the theGeom just built. Only
            // local characters track Colliding, so it stays false for remote ones.
            if (isLocal)
            {
                this.theGeom.OnCollision += new FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler(OnBodyCollision);
                this.theGeom.OnSeparation += new FarseerGames.FarseerPhysics.Collisions.SeparationEventHandler(OnBodySeparation);
            }
        }

        /// <summary>
        /// Local: a hitbox shortened by half the texture width, mass Mass*0.5, drag and friction
        /// from the class, a fixed-angle joint, and collisions with everything except remote
        /// players. Remote: a full-texture box of mass 1 that collides only with Cat1.
        /// </summary>
        private void CreateLightBody(bool local, Vector2 startposition, int mass)
        {
            if (local)
            {
                // For a 64x128 texture, the offset is (0, -18) and the box is 64 wide by 128 - 32
                // = 96 high.
                Vector2 offset = new Vector2(0, -(this.Texture.Width * 0.25f + 2));

                float boxWidth = (float)this.Texture.Width;
                float boxHeight = (float)this.Texture.Height - ((float)this.Texture.Width * 0.5f);

                this.theBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(boxWidth, boxHeight, (float)(this.Mass * 0.5));
                this.theGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(RalvaVel.Globals.g.PhysicSimulator, theBody, boxWidth, boxHeight, offset, 0);

                // From here on, theBody is the body the geometry holds, so later settings land on
                // the simulated body.
                this.theBody = this.theGeom.Body;

                // Lifts the spawn point by half the texture height minus 5; for height 128, Y
                // drops by 59.
                this.theBody.Position = (startposition - new Vector2(0, ((float)this.Texture.Height * 0.5f) - 5));
                this.theBody.LinearDragCoefficient = this.theBody.LinearDragCoefficient * this.LinearDragCoefficient;

                this.theGeom.CollisionCategories = this.LocalCollisionCategory;
                // Every category bit except the remote one, so the local player passes through
                // remote players.
                this.theGeom.CollidesWith = ~(this.RemoteCollisionCategory);
                // In Farseer, geometries that share a nonzero CollisionGroup do not collide with
                // each other. Every player geometry built here uses group 1.
                this.theGeom.CollisionGroup = 1;

                this.theGeom.RestitutionCoefficient = this.RestitutionCoefficient;
                this.theGeom.FrictionCoefficient = this.Friction;

                // The fixed-angle joint stops the upright box from tipping over under contact
                // forces.
                this.angleJoint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(RalvaVel.Globals.g.PhysicSimulator, this.theBody);

                RalvaVel.Globals.g.PhysicSimulator.Add(this.theBody);
                RalvaVel.Globals.g.PhysicSimulator.Add(this.theGeom);


            }

            else
            {
                // Remote characters use the full texture rectangle, mass 1, and no drag, friction
                // or restitution settings from the class.
                this.theBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(this.Texture.Width, this.Texture.Height, 1);
                this.theBody.Position = startposition;
                this.theGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(RalvaVel.Globals.g.PhysicSimulator, this.theBody, this.Texture.Width, this.Texture.Height, new Vector2(4, 0), 0);
                this.theBody.Position = startposition;

                this.theGeom.CollisionCategories = this.RemoteCollisionCategory;
                // Only Cat1 is accepted here. ChangeCollisionCategory later replaces this with a
                // team bit.
                this.theGeom.CollidesWith = FarseerGames.FarseerPhysics.CollisionCategory.Cat1;
                this.theGeom.CollisionGroup = 1;

                this.angleJoint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance .CreateFixedAngleJoint(RalvaVel.Globals.g.PhysicSimulator, this.theBody);

                RalvaVel.Globals.g.PhysicSimulator.Add(this.theBody);
                RalvaVel.Globals.g.PhysicSimulator.Add(this.theGeom);

                // Remote characters have no feet or segway; the null checks in Move rely on these
                // being null.
                this.feetBody = null;
                this.feetGeom = null;
                this.segwayBody = null;
                this.segwayGeom = null;
            }
        }
        /// <summary>
        /// Same build as CreateLightBody except for the sizes: the hitbox is shortened by 0.6 of
        /// the texture width and offset up by a quarter width plus 4.
        /// </summary>
        private void CreateMediumBody(bool local, Vector2 startposition, int mass)
        {
            if (local)
            {
                // For a 64x128 texture, the offset is (0, -20) and the box height is 128 - 38.4 =
                // 89.6.
                Vector2 offset = new Vector2(0, -(this.Texture.Width * 0.25f + 4));

                float boxWidth = (float)this.Texture.Width;
                float boxHeight = (float)this.Texture.Height - ((float)this.Texture.Width * 0.6f);

                this.theBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(boxWidth, boxHeight, (float)(this.Mass * 0.5));
                this.theGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(RalvaVel.Globals.g.PhysicSimulator, theBody, boxWidth, boxHeight, offset, 0);

                this.theBody = this.theGeom.Body;

                this.theBody.Position = (startposition - new Vector2(0, ((float)this.Texture.Height * 0.5f) - 5));
                this.theBody.LinearDragCoefficient = this.theBody.LinearDragCoefficient * this.LinearDragCoefficient;

                this.theGeom.CollisionCategories = this.LocalCollisionCategory;
                this.theGeom.CollidesWith = ~(this.RemoteCollisionCategory);
                this.theGeom.CollisionGroup = 1;

                this.theGeom.RestitutionCoefficient = this.RestitutionCoefficient;
                this.theGeom.FrictionCoefficient = this.Friction;

                this.angleJoint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(RalvaVel.Globals.g.PhysicSimulator, this.theBody);

                RalvaVel.Globals.g.PhysicSimulator.Add(this.theBody);
                RalvaVel.Globals.g.PhysicSimulator.Add(this.theGeom);


            }
            else
            {
                this.theBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(this.Texture.Width, this.Texture.Height, 1);
                this.theBody.Position = startposition;
                this.theGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(RalvaVel.Globals.g.PhysicSimulator, this.theBody, this.Texture.Width, this.Texture.Height, new Vector2(4, 0), 0);
                this.theBody.Position = startposition;

                this.theGeom.CollisionCategories = this.RemoteCollisionCategory;
                this.theGeom.CollidesWith = FarseerGames.FarseerPhysics.CollisionCategory.Cat1;
                this.theGeom.CollisionGroup = 1;

                this.angleJoint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(RalvaVel.Globals.g.PhysicSimulator, this.theBody);

                RalvaVel.Globals.g.PhysicSimulator.Add(this.theBody);
                RalvaVel.Globals.g.PhysicSimulator.Add(this.theGeom);

                this.feetBody = null;
                this.feetGeom = null;
                this.segwayBody = null;
                this.segwayGeom = null;
            }
        }
        /// <summary>
        /// Local heavy: the body rectangle is 20 shorter than the geometry, which has the same
        /// width and is offset up by 15. Remote heavy: both are 10 shorter than the texture, and
        /// the geometry is offset down by 9.
        /// </summary>
        private void CreateHeavyBody(bool local, Vector2 startposition, int mass)
        {
            if (local)
            {

                // For a 64x128 texture, the body is 64 by 69.6 and the geometry is 64 by 89.6.
                this.theBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(this.Texture.Width, (this.Texture.Height - ((float)this.Texture.Width * 0.6f)) - 20, (float)(this.Mass * 0.5));
                this.theGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(RalvaVel.Globals.g.PhysicSimulator, this.theBody, this.Texture.Width, (this.Texture.Height - ((float)this.Texture.Width * 0.6f)), new Vector2(0, -15), 0);

                this.theBody = this.theGeom.Body;

                this.theBody.Position = (startposition - new Vector2(0, ((float)this.Texture.Height * 0.5f) - 5));
                this.theBody.LinearDragCoefficient = this.theBody.LinearDragCoefficient * this.LinearDragCoefficient;

                this.theGeom.CollisionCategories = this.LocalCollisionCategory;
                this.theGeom.CollidesWith = ~(this.RemoteCollisionCategory);
                this.theGeom.CollisionGroup = 1;

                this.theGeom.RestitutionCoefficient = this.RestitutionCoefficient;
                this.theGeom.FrictionCoefficient = this.Friction;

                this.angleJoint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(RalvaVel.Globals.g.PhysicSimulator, this.theBody);

                RalvaVel.Globals.g.PhysicSimulator.Add(this.theBody);
                RalvaVel.Globals.g.PhysicSimulator.Add(this.theGeom);


            }
            else
            {
                this.theBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(this.Texture.Width, (this.Texture.Height - 10), 1);
                this.theBody.Position = startposition;
                this.theGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(RalvaVel.Globals.g.PhysicSimulator, this.theBody, this.Texture.Width, (this.Texture.Height-10), new Vector2(0, 9), 0);
                this.theBody.Position = startposition;

                this.theGeom.CollisionCategories = this.RemoteCollisionCategory;
                this.theGeom.CollidesWith = FarseerGames.FarseerPhysics.CollisionCategory.Cat1;
                this.theGeom.CollisionGroup = 1;

                this.angleJoint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(RalvaVel.Globals.g.PhysicSimulator, this.theBody);

                RalvaVel.Globals.g.PhysicSimulator.Add(this.theBody);
                RalvaVel.Globals.g.PhysicSimulator.Add(this.theGeom);

                this.feetBody = null;
                this.feetGeom = null;
                this.segwayBody = null;
                this.segwayGeom = null;
            }
        }

        /// <summary>
        /// Sets team collision bits. Remote Red is put in Cat2 and collides only with Cat5; remote
        /// Blue is put in Cat3 and collides only with Cat4. A team other than Red or Blue leaves
        /// everything unchanged.
        /// </summary>
        public void ChangeCollisionCategory(GameManager.Team team, bool local)
        {

            switch (team)
            {
                case GameManager.Team.Red:
                    this.theGeom.CollisionCategories = this.TeamCollisionCategory_Red;
                    this.theGeom.CollidesWith = FarseerGames.FarseerPhysics.CollisionCategory.Cat5;
                    // Local red overrides the remote mask: hitbox, segway and feet collide with
                    // every bit except Cat2, Cat3 and Cat4, so no player of either team blocks it.
                    if (local)
                    {
                        this.theGeom.CollidesWith = ~(this.TeamCollisionCategory_Blue | this.TeamCollisionCategory_Red | FarseerGames.FarseerPhysics.CollisionCategory.Cat4);
                        this.segwayGeom.CollisionCategories = this.TeamCollisionCategory_Red;
                        this.segwayGeom.CollidesWith = ~(this.TeamCollisionCategory_Blue | this.TeamCollisionCategory_Red | FarseerGames.FarseerPhysics.CollisionCategory.Cat4);
                        this.feetGeom.CollisionCategories = this.TeamCollisionCategory_Red;
                        this.feetGeom.CollidesWith = ~(this.TeamCollisionCategory_Blue | this.TeamCollisionCategory_Red | FarseerGames.FarseerPhysics.CollisionCategory.Cat4);
                    }
                    break;
                case GameManager.Team.Blue:
                    this.theGeom.CollisionCategories = this.TeamCollisionCategory_Blue;
                    this.theGeom.CollidesWith = FarseerGames.FarseerPhysics.CollisionCategory.Cat4;
                    // Mirror of the red case: local blue excludes Cat2, Cat3 and Cat5 instead of
                    // Cat4.
                    if (local)
                    {
                        this.theGeom.CollidesWith = ~(this.TeamCollisionCategory_Blue | this.TeamCollisionCategory_Red | FarseerGames.FarseerPhysics.CollisionCategory.Cat5);
                        this.segwayGeom.CollisionCategories = this.TeamCollisionCategory_Blue;
                        this.segwayGeom.CollidesWith = ~(this.TeamCollisionCategory_Blue | this.TeamCollisionCategory_Red | FarseerGames.FarseerPhysics.CollisionCategory.Cat5);
                        this.feetGeom.CollisionCategories = this.TeamCollisionCategory_Blue;
                        this.feetGeom.CollidesWith = ~(this.TeamCollisionCategory_Blue | this.TeamCollisionCategory_Red | FarseerGames.FarseerPhysics.CollisionCategory.Cat5);
                    }
                    break;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Disposes the main body and geometry, plus the feet and segway parts when Owner is local.
        /// Owner must be set, and for local characters all four parts must exist.
        /// </summary>
        public void DestroyBody()
        {
            this.theBody.Dispose();
            this.theGeom.Dispose();


            if (this.Owner.isLocal)
            {
                this.feetBody.Dispose();
                this.feetGeom.Dispose();
                this.segwayBody.Dispose();
                this.segwayGeom.Dispose();
            }
        }

        /// <summary>
        /// Plays the jump sound for the current floor material, then applies an impulse of (0,
        /// JumpImpulse). It does not check Jumping itself.
        /// </summary>
        public void Jump()
        {


            RalvaVel.Globals.g.Game.AudioCaller.SFX_Player_jump(m_FloorMaterial, RalvaVel.Core.SoundEngine.StateController.start);

            Vector2 jumpImpulse = new Vector2(0, this.JumpImpulse);
            this.theBody.ApplyImpulse(ref jumpImpulse);
        }

        /// <summary>
        /// Direction is expected in -1..1 and sets both the force and the run animation speed. When
        /// paused, a grounded body is frozen in place, while an airborne one keeps its normal
        /// handling.
        /// </summary>
        public void Move(float direction)
        {

            if (RalvaVel.Globals.g.GamePaused)
            {
                if (!Jumping)
                {
                    this.theBody.LinearVelocity = Vector2.Zero;
                    this.theBody.ClearForce();
                    this.theBody.ClearImpulse();
                    return;
                }

            }

            if (this.ClassType == Players.ClassType.Light)
            {
                // A gliding Light character ignores move input. Its horizontal motion is left to
                // the glide, within the speed limit.
                if (((Light)this).GlideFly)
                {
                    theBody.LinearVelocity.X = MathHelper.Clamp(theBody.LinearVelocity.X, -this.MaxSpeed.X, this.MaxSpeed.X);
                    return;
                }
            }

            // A frozen local player ignores input. Otherwise the raw MaxSpeed is reset to the
            // gameStats values; EffectModSpeed still scales X when MaxSpeed is read.
            if (this.Owner.isLocal)
            {
                if (((LocalPlayer)Owner).tag_Freeze)
                {
                    return;
                }
                this.MaxSpeed = new Vector2(RalvaVel.Globals.g.gameStats.MaxSpeedX, RalvaVel.Globals.g.gameStats.MaxSpeedY);

            }
            // Force scales with stick deflection: Speed 600 with direction -0.5 gives a force of
            // -300.
            Vector2 moveForce = new Vector2((this.Speed) * direction, 0);
            // frameTimeFactor works out to 2 - |direction|. Full deflection gives 1, so 40 ms per
            // frame; half gives 1.5, so 60 ms; zero gives 2, so 80 ms. Lighter input plays the run
            // cycle more slowly.
            float frameTimeFactor = direction;
            if (frameTimeFactor < 0)
            {
                frameTimeFactor = -frameTimeFactor;
                frameTimeFactor = 1 - frameTimeFactor;
            }
            else
            {
                frameTimeFactor = 1 - frameTimeFactor;
            }
            frameTimeFactor += 1;

            ClassAnimtation.Animation_Run_Body_Left.MillisecondsPerFrame = (int)(40 * frameTimeFactor);
            ClassAnimtation.Animation_Run_Feet.MillisecondsPerFrame = (int)(40*frameTimeFactor);
            ClassAnimtation.Animation_Run_Head.MillisecondsPerFrame = (int)(40 * frameTimeFactor);
            if (this.ClassType == ClassType.Light)
            {
                ClassAnimtation.AnimRunningAttackBody.MillisecondsPerFrame = (int)(40*frameTimeFactor);
            }
            // Set when the input points against the current Direction.X, so the run animation can
            // play its turn.
            bool turned = false;

            if (direction < 0)
            {
                if (this.Direction.X > 0)
                {
                    turned = true;
                }
                // The body is still moving right faster than 30 while the input points left.
                // Pending force and the segway spin are cleared, and the push switches to
                // TurnForce so the turn brakes harder than normal running. Only local characters
                // have a segway.
                if (theBody.LinearVelocity.X > 30)
                {
                    this.theBody.ClearForce();
                    if (this.segwayBody != null)
                        this.segwayBody.AngularVelocity = 0;
                    moveForce.X = (RalvaVel.Globals.g.gameStats.TurnForce) * direction;
                    // Here TurnForce is applied only outside the speed limit. Inside the limit,
                    // the check below applies the same moveForce, so the turning force is used in
                    // both cases.
                    if ((theBody.LinearVelocity.X > MaxSpeed.X) || (theBody.LinearVelocity.X < -MaxSpeed.X))
                    {
                        theBody.ApplyForce(ref moveForce);
                    }
                }
            }
            if (direction > 0)
            {
                if (this.Direction.X < 0)
                {
                    turned = true;
                }
                // Mirror of the leftward case: the body still moves left faster than 30 while the
                // input points right, so the push switches to TurnForce.
                if (theBody.LinearVelocity.X < -30)
                {
                    this.theBody.ClearForce();
                    if (this.segwayBody != null)
                        this.segwayBody.AngularVelocity = 0;
                    moveForce.X = (RalvaVel.Globals.g.gameStats.TurnForce) * direction;
                    if ((theBody.LinearVelocity.X > MaxSpeed.X) || (theBody.LinearVelocity.X < -MaxSpeed.X))
                    {
                        theBody.ApplyForce(ref moveForce);
                    }
                }
            }
            // Run animation and segway spin apply only on the ground. A running-shoot animation is
            // not interrupted.
            if (!Jumping)
            {
                if (ClassAnimtation.State != Core.Graphics.AnimationState.RunShoot)
                {
                    ClassAnimtation.PlayAnimation("run", Facing, turned);
                }
                // The segway wheel gets a tenth of the move force as angular impulse: Speed 600 at
                // full right gives 60. This is skipped while the main hitbox is touching
                // something.
                if (!this.Colliding && this.segwayBody != null)
                    this.segwayBody.ApplyAngularImpulse((this.Speed * direction) / 10);
            }
            // The bounds are strict, so at exactly ±MaxSpeed.X no more force is added.
            if (theBody.LinearVelocity.X < MaxSpeed.X && theBody.LinearVelocity.X > -MaxSpeed.X)
            {
                theBody.ApplyForce(ref moveForce);
            }
            // Frames 4 and 10 of the feet cycle are footfalls. In a lap, frame 4 plays a step
            // (LastFrame becomes 4), frames 5 to 9 leave LastFrame alone, frame 10 plays again,
            // and the next frame 4 plays again. Repeated Move calls on the same frame stay silent.
            if (ClassAnimtation.Animation_Run_Feet.FrameIndex == 4 || ClassAnimtation.Animation_Run_Feet.FrameIndex == 10)
            {
                if (!this.Jumping)
                {
                    int frameIndex = ClassAnimtation.Animation_Run_Feet.FrameIndex;
                    if (this.LastFrame != frameIndex)
                    {
                        RalvaVel.Globals.g.Game.AudioCaller.SFX_Player_Move(m_FloorMaterial, RalvaVel.Core.SoundEngine.StateController.start);
                    }
                    this.LastFrame = frameIndex;
                }
            }
            // Final hard limit: with MaxSpeed.X at 150, a velocity of 180 becomes 150. The limit
            // holds even after TurnForce or glide pushes.
            theBody.LinearVelocity.X = MathHelper.Clamp(theBody.LinearVelocity.X, -MaxSpeed.X, MaxSpeed.X);
        }

        /// <summary>
        /// Brakes horizontal motion when input stops, with separate thresholds on the ground (100,
        /// WalkStopForce) and in the air (30, JumpStopForce). It dereferences segwayBody
        /// unconditionally, which remote builders leave null.
        /// </summary>
        public void StopMoving()
        {
            if (this.ClassType == Players.ClassType.Light)
            {
                if (((Light)this).GlideFly)
                {
                    return;
                }
               
            }
            this.segwayBody.AngularVelocity = 0;
            if (!Jumping)
            {
                // Shooting and tongue animations keep playing; only other states switch to idle.
                if (ClassAnimtation.State != Core.Graphics.AnimationState.IdleShoot && ClassAnimtation.State != Core.Graphics.AnimationState.RunShoot && ClassAnimtation.State != Core.Graphics.AnimationState.Tounge)
                {
                    ClassAnimtation.PlayAnimation("idle", Facing, false);
                }

                // Above 100 in either direction, a counter force brakes the body over several
                // frames; with a positive WalkStopForce it pushes against the motion. At velocity
                // -150 the force is +WalkStopForce. At 80, the else branch zeroes X on the spot.
                if (theBody.LinearVelocity.X < -100)
                {
                    theBody.ApplyForce(new Vector2(RalvaVel.Globals.g.gameStats.WalkStopForce, 0));
                    return;
                }
                else if (theBody.LinearVelocity.X > 100)
                {
                    theBody.ApplyForce(new Vector2(-RalvaVel.Globals.g.gameStats.WalkStopForce, 0));
                    return;
                }
                else
                {
                    // Both the segway and the main body are stopped, so the wheel does not drag
                    // the body onward.
                    this.segwayBody.LinearVelocity.X = 0;
                    this.theBody.LinearVelocity.X = 0;
                }
            }
            else if (this.Jumping)
            {
                // In the air, the snap threshold is 30 instead of 100. A velocity of 25 is zeroed
                // at once, while 40 gets -JumpStopForce.
                if (theBody.LinearVelocity.X < -30)
                {
                    theBody.ApplyForce(new Vector2(RalvaVel.Globals.g.gameStats.JumpStopForce, 0));
                    return;
                }
                else if (theBody.LinearVelocity.X > 30)
                {
                    theBody.ApplyForce(new Vector2(-RalvaVel.Globals.g.gameStats.JumpStopForce, 0));
                    return;
                }
                else
                {
                    theBody.LinearVelocity.X = 0;
                }

            }
        }
        #endregion Public Functions

        #region Collisions Logic


        /// <summary>
        /// Any contact on the main hitbox marks Colliding, which suppresses segway spin in Move,
        /// and ends a glide. Returning true lets Farseer resolve the contact normally.
        /// </summary>
        private bool OnBodyCollision(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            Colliding = true;

            if (this.ClassType == ClassType.Light)
            {
                if (((Light)this).GlideFly)
                {
                    ((Light)this).EndGlide();
                }

            }

            return true;
        }

        private void OnBodySeparation(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2)
        {

            Colliding = false;
        }

        /// <summary>
        /// Being called when the player lands on some objects
        /// </summary>
        protected bool OnFeetCollision(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            if (this.theBody == null)
                return false;
            #region safe check
            if (geom1 == null || geom2 == null)
            {
                return false;
            }

            // GetType is called on geom2.Tag, so every geometry the feet can touch needs a
            // non-null Tag, or this throws NullReferenceException.
            Type tagType = (geom2.Tag).GetType();

            // A string tag is the floor material. It stays recorded after leaving that floor and
            // feeds later jump, step and land sounds.
            if (tagType.Name == "String")
            {
                m_FloorMaterial = geom2.Tag as string;
            }
            #endregion safe check

            if (this.Jumping)
            {
                if (this.ClassType == ClassType.Light)
                {
                    if (((Light)this).GlideFly)
                    {
                        ((Light)this).EndGlide();
                    }

                }

                // Only falls faster than 100 are checked. intensity = vy / 1000, and effects need
                // at least 0.65, so vy 650 or more. At vy 800, intensity is 0.8 + 0.2 = 1.0 for
                // the rumble strength; at vy 500, nothing plays.
                if (this.theBody.LinearVelocity.Y > 100)
                {
                    float intensity = this.theBody.LinearVelocity.Y / 1000;
                    if (intensity < 0.65)
                    {
                        intensity = 0.0f;
                    }
                    else
                    {
                        intensity += 0.2f;
                        Input.RumblePad(RalvaVel.Globals.g.ControllingPlayer, intensity, intensity, 0.1f);
                        RalvaVel.Globals.g.Game.AudioCaller.SFX_Player_Land(m_FloorMaterial, RalvaVel.Core.SoundEngine.StateController.start);

                        // Particles exist only for the Grass and Rock materials; any other
                        // material lands with sound and rumble only.
                        if (m_FloorMaterial == "Grass")
                            RalvaVel.Globals.g.ParticleManager.TriggerEmitter("l_grass", this.theBody.Position + m_particleOffset);
                        else if (m_FloorMaterial == "Rock")
                            RalvaVel.Globals.g.ParticleManager.TriggerEmitter("l_dust", this.theBody.Position + m_particleOffset);

                    }
                }
                // The land animation plays on every airborne touch, whatever the fall speed.
                ClassAnimtation.Land(false);
            }
            // Landing resets the airborne flag and, for Light, both glide flags, so a new glide is
            // allowed.
            this.Jumping = false;

            if (this.ClassType == ClassType.Light)
            {
                ((Light)this).Glided = false;
            }
            if (this.ClassType == ClassType.Light)
            {
                ((Light)this).GlideFly = false;
            }

            // A byte tag of 0 marks a surface that does not hold the character: Jumping goes back
            // to true and returning false rejects the contact. The landing steps above have
            // already run for it.
            if (tagType.Name == "Byte")
            {
                if ((byte)geom2.Tag == 0)
                {
                    this.Jumping = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Leaving any surface marks the character airborne. The jump animation plays only when
        /// vertical velocity is below -30, the opposite sign from the landing check.
        /// </summary>
        protected void OnFeetSeparation(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2)
        {
            if (theBody == null)
                return;
            #region safe check
            if (geom1 == null || geom2 == null)
            {
                return;
            }
            #endregion safe check            

            if (this.theBody.LinearVelocity.Y < -30)
            {
                ClassAnimtation.Jump();
            }


            this.Jumping = true;
        }

        #endregion Collisions Logic
    }
}
