/*
 * Defines the Light player class. It loads its stats from XML content, builds extra physics bodies
 * for a locally controlled player, and adds burst firing and a glide on top of the shared update.
 * Each frame, Update advances the primary and secondary fire timers and shoots through Owner. It
 * then either starts a glide on a fresh button or trigger press during a jump, or keeps an active
 * glide moving at a fixed horizontal speed until that input is released. Glide and EndGlide switch
 * MaxSpeed between the glide fall value and the game-wide limits, and both cancel any firing. The
 * Firing/BulletsFired and SecFiring/NutsFired property pairs hold the burst state that Update
 * counts against.
 */
using Microsoft.Xna.Framework;
using RalvaVel.Core.Graphics;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core;
using XMLreader;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RalvaVel.GameObjects.Players
{
    public class Light : BaseClass
    {
        /// <summary>
        /// Starts as pressed so that a button already held when the player is created is not seen
        /// as a fresh press on the first frame. Update stores both values at its end for edge
        /// detection.
        /// </summary>
        bool lastButton = true;
        float lastTrigger = 0;

        #region Properties

        #region GlideFly

        private bool m_GlideFly;
        public bool GlideFly
        {
            get { return m_GlideFly; }
            set { m_GlideFly = value; }
        }

        #endregion
        #region Glided

        /// <summary>
        /// Set by Glide and not cleared anywhere in this class. Once true, it blocks Update from
        /// starting another glide until something else resets it.
        /// </summary>
        private bool m_Glided;
        public bool Glided
        {
            get { return m_Glided; }
            set { m_Glided = value; }
        }
        #endregion

        #region GlidingDirection

        /// <summary>
        /// Holds -1, 0 or 1, taken from the sign of horizontal velocity when the glide started. A
        /// value of 0 makes Update follow Facing instead.
        /// </summary>
        private float m_GlidingDirection;
        public float GlidingDirection
        {
            get { return m_GlidingDirection; }
            set { m_GlidingDirection = value; }
        }

        #endregion


        #endregion
        #region Fields

        /// <summary>
        /// Copied from the loaded class XML in the constructor. GlideSpeed is the horizontal speed
        /// forced on every glide frame; GlideFall becomes the Y limit of MaxSpeed while gliding.
        /// </summary>
        public float m_GlideSpeed;
        public float m_GlideFall;

        #region  Firing

        private bool m_Firing;
        private int m_BulletsFired;

        /// <summary>
        /// Delay between burst shots, built up from DeltaTime. The first shot also waits the full
        /// delay after firing starts, so a three-shot burst needs at least 0.45 of accumulated
        /// time.
        /// </summary>
        private float m_FireTimerMax = .15f;
        private float m_FireTimer = 0;

        


        public bool Firing
        {
            get { return m_Firing; }
            set { 
                m_Firing = value;
                // Turning firing off clears the shot count and the timer, so the next burst starts
                // from zero. Setting BulletsFired to 0 re-enters its setter, which stops there
                // because 0 is below 3.
                if (!m_Firing)
                {
                    BulletsFired = 0;
                    m_FireTimer = 0;
                }

            }
        }
        public int BulletsFired
        {
            get{return m_BulletsFired;}
            set{
                m_BulletsFired = value;
                // The third shot ends the burst, so a burst fires at most three shots; turning
                // Firing off then resets the count.
                if (m_BulletsFired >= 3)
                {
                    Firing = false;
                }
            }
        }

        private bool m_SecFiring;
        private int m_nutsFired = 0;
        private float m_NutsFireTimer = 0;

        public bool SecFiring
        {
            get { return m_SecFiring; }
            set
            {
                m_SecFiring = value;
                // Unlike Firing, the secondary burst is reset when it is switched on, not when it
                // is switched off.
                if (m_SecFiring)
                {
                    m_nutsFired = 0;
                    m_NutsFireTimer = 0;
                }
            }
        }

        public int NutsFired
        {

            get { return m_nutsFired; }
            set
            {
                m_nutsFired = value;
                if (m_nutsFired >= 3)
                {
                    // Writes the field directly instead of going through the SecFiring setter. The
                    // count and timer keep their end values until SecFiring is next set to true.
                    m_SecFiring = false;
                }
            }
        }

        #endregion
        #endregion
        #region Constructors

        /// <summary>
        /// The casts below rely on XML/classLight loading as an xmlClassLight. ApplyBaseModifiers
        /// runs only after Class and Texture are assigned.
        /// </summary>
        public Light(int theHead)
        {
            Head = theHead;
            Class = RalvaVel.Globals.g.Game.Content.Load<xmlClassLight>("XML/classLight");
            ClassAnimtation = new Animation_Collection(0.3f, 1, Head);
            ClassAnimtation.PlayAnimation("idle", true, false);
            ParticleOffset = new Vector2(0, 30);
            Texture = RalvaVel.Globals.g.Game.Content.Load<Texture2D>("Players/hitboxLight");
            ApplyBaseModifiers();
            ClassType = ClassType.Light;
            m_GlideSpeed = ((xmlClassLight)Class).GlideSpeed;
            m_GlideFall = ((xmlClassLight)Class).GlideFall;
        }

        #endregion

        #region Methods

        public override void Initialize(bool isLocal, Vector2 startposition)
        {
            base.Initialize(isLocal, startposition);

            // The wheel and the feet sensor are built only for a local player. For a remote one,
            // segwayBody and feetBody are not set here, which is why Glide checks Owner.isLocal
            // before touching segwayBody.
            if (isLocal)
            {
                // Both extra bodies are placed at the start position minus this offset. For
                // example, an 80-pixel-high texture gives 80 * 0.25 + 8 = 28.
                Vector2 localOffset = new Vector2(0, Texture.Height * .25f + 8);
                // A wheel whose radius is half the texture width and whose mass is half of Mass.
                // The revolute joint below pins it to theBody so it can turn freely.
                segwayBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(Texture.Width * .5f, Mass * .5f);
                segwayBody.Position = startposition - localOffset;

                segwayGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(Globals.g.PhysicSimulator, segwayBody, Texture.Width * .5f, 20);
                segwayBody.LinearDragCoefficient *= LinearDragCoefficient;
                segwayGeom.CollisionCategories = LocalCollisionCategory;
                // The wheel and the feet share collision group 1, which in Farseer keeps geoms of
                // the same nonzero group from colliding with each other.
                segwayGeom.CollisionGroup = 1;
                segwayGeom.RestitutionCoefficient = RestitutionCoefficient;
                segwayGeom.FrictionCoefficient = Friction;

                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateRevoluteJoint(Globals.g.PhysicSimulator, theBody, segwayBody, startposition - localOffset);

                Globals.g.PhysicSimulator.Add(segwayBody);
                Globals.g.PhysicSimulator.Add(segwayGeom);

                feetBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(40, 10, .5f);
                // A 40 by 10 box whose geometry is offset along Y by half the texture width from
                // its body.
                feetGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(Globals.g.PhysicSimulator, feetBody, 40, 10, new Vector2(0, Texture.Width * .5f), 0, 0);
                
                feetBody.Position = startposition - localOffset;
                feetGeom.CollisionCategories = LocalCollisionCategory;
                feetGeom.CollisionGroup = 1;
                feetGeom.CollisionEnabled = true;
                // Contacts are still detected, so OnFeetCollision and OnFeetSeparation fire, but
                // with no response the box never pushes anything.
                feetGeom.CollisionResponseEnabled = false;
                // The fixed angle joint stops the feet box from rotating, while the revolute joint
                // keeps it attached to theBody.
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(Globals.g.PhysicSimulator, feetBody);
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateRevoluteJoint(Globals.g.PhysicSimulator, theBody, feetBody, startposition - localOffset);
                Globals.g.PhysicSimulator.Add(feetBody);
                Globals.g.PhysicSimulator.Add(feetGeom);

                feetGeom.OnCollision += OnFeetCollision;
                feetGeom.OnSeparation += OnFeetSeparation;


            }
        }

        public override void Update(GameTime gameTime)
        {
            PlayerIndex p;
            
            // Both inputs are read every frame before any branch, so lastButton and lastTrigger at
            // the end always hold this frame's values.
            float LTrigger = Input.IsNewTriggerPressed(Triggers.Left, RalvaVel.Globals.g.ControllingPlayer, out p);
            bool isButton = Input.IsButtonDown(Buttons.A, Globals.g.ControllingPlayer, out p); 


            // The fire timer grows each frame and fires once it reaches 0.15, except while the
            // BeginFly animation plays. In that case the timer keeps growing, and the shot comes
            // on the first frame after that state ends.
            if (Firing)
            {
                ClassAnimtation.SqurrielAttack();
                m_FireTimer += Globals.g.DeltaTime;
                if (m_FireTimer >= m_FireTimerMax)
                {
                    if (ClassAnimtation.State != AnimationState.BeginFly)
                    {
                        Owner.Shoot(Owner.Position, Owner.Direction, false);
                        BulletsFired += 1;
                        m_FireTimer = 0;
                        Owner.createdShot = true;
                    }
                }
            }
            // Secondary fire uses a fixed 0.25 delay and passes true to Shoot. The NutsFired
            // setter stops it after three shots.
            if (SecFiring)
            {
                m_NutsFireTimer += Globals.g.DeltaTime;

                if (m_NutsFireTimer >= .25)
                {
                    Owner.Shoot(new Vector2(Owner.Position.X, Owner.Position.Y), Owner.Direction, true);
                    m_NutsFireTimer = 0;
                    NutsFired += 1;
                    Owner.createdShot = true;
                }

            }


            // A glide can start only during a jump, not during respawn, and not while a glide is
            // running or once Glided has been set.
            if (Jumping && !Owner.theRespawn && !GlideFly && !Glided)
            {
                if (Globals.g.settings.Preset == 1)
                {

                    // Preset 1 needs a rising edge of A: down this frame, up last frame. Other
                    // presets need a left trigger reading above 0.5 that differs from last frame's
                    // reading.
                    if (isButton && isButton != lastButton)
                    {
                        Glide();
                    }

                }
                else if (LTrigger > 0.5f && LTrigger != lastTrigger)
                {
                    Glide();
                }
            }

            else if (GlideFly)
            {
                // Keeps the fly animation unless firing has already switched it to FlyShoot, so a
                // shot in flight is not overwritten by Fly.
                if (Firing)
                {
                    if (ClassAnimtation.State != AnimationState.FlyShoot)
                    {
                        ClassAnimtation.Fly();
                    }
                }
                else
                {
                    ClassAnimtation.Fly();
                }
                // Horizontal velocity is set outright each frame, overriding whatever X velocity
                // the simulation produced. With a direction of 0, Facing picks the side.
                if (GlidingDirection > 0)
                {
                    theBody.LinearVelocity.X = m_GlideSpeed;
                }
                else if (GlidingDirection < 0)
                {
               
                        theBody.LinearVelocity.X = -m_GlideSpeed;
                    
                }
                else
                {
                    if (Facing)
                    {
                        theBody.LinearVelocity.X = m_GlideSpeed;
                    }
                    else
                    {
                        theBody.LinearVelocity.X = -m_GlideSpeed;
                    }
                }

                // Releasing the same control ends the glide: A released for preset 1, otherwise a
                // current left trigger value below 0.5.
                if (Globals.g.settings.Preset == 1)
                {
                    if (!isButton)
                    {
                        EndGlide(); 
                    }
                }
                else
                {
                    float LT = Input.GetLeftTriggerValue(Globals.g.ControllingPlayer, out p);
                    if (LT < 0.5f)
                    {
                        EndGlide();
                    }
                }

            }


            lastButton = isButton;
            lastTrigger = LTrigger;
       
            // Runs after the glide has set the velocity for this frame.
            base.Update(gameTime);
        }

        /// <summary>
        /// Cancels both bursts and marks the glide as started. It replaces only the Y component of
        /// MaxSpeed with GlideFall, records the direction from the sign of X velocity, and zeroes
        /// vertical velocity so the glide begins level.
        /// </summary>
        private void Glide()
        {
            #region Turn off shooting
            Firing = false;
            SecFiring = false;
            #endregion

            GlideFly = true;
            Glided = true;
            MaxSpeed = new Vector2(MaxSpeed.X, m_GlideFall);
            if (theBody.LinearVelocity.X > 0)
            {
                GlidingDirection = 1;
            }
            else if (theBody.LinearVelocity.X < 0)
            {
                GlidingDirection = -1;
            }
            else
            {
                GlidingDirection = 0;
            }
            ClassAnimtation.BeginFly();
            theBody.LinearVelocity = new Vector2(theBody.LinearVelocity.X, 0);

            //Makes sure that segway doesnt spin

            if (Owner.isLocal)
            {
                segwayBody.AngularVelocity = 0;
            }
        }
        /// <summary>
        /// Restores MaxSpeed from gameStats rather than from the value before the glide. Glided is
        /// left set.
        /// </summary>
        public void EndGlide()
        {

            Firing = false;
            SecFiring = false;
            ClassAnimtation.QuitFly();
            GlideFly = false;
            MaxSpeed = new Vector2((float)Globals.g.gameStats.MaxSpeedX, (float)Globals.g.gameStats.MaxSpeedY);
        }

        #endregion
    }






}
