/*
 * Implements the heavy player class, whose alternate attack is a tongue made of a chain of physics
 * parts that extends along the arm direction and then retracts. Setting ToungeAttack true starts
 * the attack. Each Update then runs UpdateTounge before the base update, adding one part per
 * interval until there are seven, then switching to returning and removing one part per interval.
 * The attack ends when the last part goes or when ToungeAttack is set false. For a local player,
 * Initialize also joins a circular wheel body and a sensor rectangle for the feet to the main
 * body.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Core.Graphics;
using RalvaVel.GameObjects.Bullets;
#endregion


namespace RalvaVel.GameObjects.Players
{
    public class Heavy : BaseClass
    {
        /// <summary>
        /// Parts run in order from the base at the hand outward, and index 0 anchors the tongue
        /// animation.
        /// </summary>
        private List<ToungeParts> m_Parts = new List<ToungeParts>();
        /// <summary>
        /// Maximum part count; reaching it switches the tongue to returning.
        /// </summary>
        private const int m_ToungeRange = 7;

        /// <summary>
        /// Seconds between adding or removing one part. At 0.05, a local tongue grows from one to
        /// seven parts in six intervals, about 0.3 s. Remote owners get 0.025 in UpdateTounge, so
        /// their tongues step twice as fast.
        /// </summary>
        private float m_ToungeSpeed = 0.05f;

        private bool m_ToungeAttack;
        public bool ToungeAttack
        {
            get { return m_ToungeAttack; }
            // Setting false cancels at once: it resets the timer, disposes each part's body and
            // geom, empties the list and stops the tongue animation. Setting true only raises the
            // flag, and UpdateTounge creates the parts.
            set 
            { 
                m_ToungeAttack = value;
                if (m_ToungeAttack == false)
                {
                    m_ToungeAddTimer = 0.0f;
                    ///Dispose all parts of the tounge
                    foreach (ToungeParts part in m_Parts)
                    {
                        if (part.theBody != null)
                            part.theBody.Dispose();
                        if (part.theGeom != null)
                            part.theGeom.Dispose();
                    }
                    m_Parts.Clear();
                    ToungeReturning = false;
                    ClassAnimtation.StopTounge();
                }
            }
        }

        private bool m_ToungeReturning;
        public bool ToungeReturning
        {
            get { return m_ToungeReturning; }
            set { m_ToungeReturning = value; }
        }

        /// <summary>
        /// Time gathered since the last part was added or removed; it is reset to zero at each
        /// step.
        /// </summary>
        private float m_ToungeAddTimer;

        public Heavy(int theHead)
        {
            Head = theHead;
            Class = Globals.g.Game.Content.Load<XMLreader.xmlClassHeavy>("XML/classHeavy");
            ClassAnimtation = new Animation_Collection(0.3f, 3, Head);
            ClassAnimtation.PlayAnimation("idle", true, false);

            ParticleOffset = new Vector2(0, 80);
            Texture = Globals.g.Game.Content.Load<Texture2D>("Players/hitboxHeavy");
            ApplyBaseModifiers();

            ClassType = ClassType.Heavy;
        }

        /// <summary>
        /// The extra bodies exist only for the local player. Both sit a quarter of the texture
        /// height above startposition and are pinned to theBody by revolute joints at that point.
        /// The wheel's radius is half the texture width and its mass is half the player's.
        /// </summary>
        public override void Initialize(bool isLocal, Vector2 startposition)
        {
            base.Initialize(isLocal, startposition);

            if (isLocal == true)
            {
                Vector2 offsetVector = new Vector2(0, Texture.Height * 0.25f);

                segwayBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(Texture.Width * 0.5f, Mass * 0.5f);
                segwayBody.Position = startposition - offsetVector;
                segwayGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(Globals.g.PhysicSimulator, segwayBody, Texture.Width * 0.5f, 20);

                segwayBody.LinearDragCoefficient *= LinearDragCoefficient;

                // In Farseer, geoms that share a nonzero collision group do not collide with each
                // other, so the wheel and feet geoms pass through one another.
                segwayGeom.CollisionCategories = LocalCollisionCategory;
                segwayGeom.CollisionGroup = 1;
                segwayGeom.RestitutionCoefficient = RestitutionCoefficient;
                segwayGeom.FrictionCoefficient = Friction;
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateRevoluteJoint(Globals.g.PhysicSimulator, theBody, segwayBody, startposition - offsetVector);


                Globals.g.PhysicSimulator.Add(segwayBody);
                Globals.g.PhysicSimulator.Add(segwayGeom);
                feetBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(50, 10, 0.5f);
                feetGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(Globals.g.PhysicSimulator, feetBody, 50, 10, new Vector2(0, Texture.Width * 0.5f), 0, 0);
                feetBody.Position = startposition - offsetVector;
                feetGeom.CollisionCategories = LocalCollisionCategory;
                feetGeom.CollisionGroup = 1;
                feetGeom.CollisionEnabled = true;
                // The feet geom reports contacts to OnFeetCollision and OnFeetSeparation without
                // pushing anything. The fixed-angle joint keeps it level while the wheel turns.
                feetGeom.CollisionResponseEnabled = false;
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(Globals.g.PhysicSimulator, feetBody);
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateRevoluteJoint(Globals.g.PhysicSimulator, theBody, feetBody, startposition - offsetVector);

                Globals.g.PhysicSimulator.Add(feetBody);
                Globals.g.PhysicSimulator.Add(feetGeom);
                feetGeom.OnCollision += OnFeetCollision;
                feetGeom.OnSeparation += OnFeetSeparation;
            }
        }

        public override void Update(GameTime gameTime)
        {

            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Tongue parts are placed before base.Update runs for this frame.
            if (m_ToungeAttack == true)
                UpdateTounge(delta);
            base.Update(gameTime);

        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }


        private void UpdateTounge(float dt)
        {
            // The slower interval is assigned and never restored, so it stays for this instance.
            if(!Owner.isLocal)
                m_ToungeSpeed = 0.025f; 

            m_ToungeAddTimer += dt;

            float radians = 0;

            // The tongue direction is the up vector (0,-1) rotated by the arm rotation plus a
            // further 90 degrees toward the facing side: -90 when facing left, +90 otherwise.
            if (Owner.Direction.X  < 0)
                radians = MathHelper.ToRadians(-90);
            else
                radians = MathHelper.ToRadians(90);

            Vector2 upVector = new Vector2(0, -1);
            Matrix RotationMatrix = Matrix.CreateRotationZ(Owner.ArmRotation + (radians));
            Vector2 rotatedVector = Vector2.Transform(upVector, RotationMatrix);



            // A 35-unit hand offset at arm rotation plus 165 degrees, plus 145 units along the
            // tongue direction, gives the base point of the tongue.
            Matrix handMatrix = Matrix.CreateRotationZ(Owner.ArmRotation + MathHelper.ToRadians(165));
            Vector2 angleRotateHand = Vector2.Transform(upVector, handMatrix);
            angleRotateHand *= 35;

            //Get the arm offset
            Vector2 armOffset = theBody.Position + ClassAnimtation.ArmOffest + angleRotateHand;

            armOffset += (rotatedVector * 145);
            
            Vector2 firstPosition = armOffset;
            //package position The position of the tounge(or the whole thing)

            for (int i = 0; i < m_Parts.Count; i++)
            {
                // Each frame, part i is placed 40 units per index further out along the direction,
                // so part 3 sits 120 units from the base. Part 0 also sets the animation's tongue
                // offset and its length from the part count.
                m_Parts[i].theBody.Position = firstPosition + (rotatedVector * (float)(40 * i));
                if (i == 0)
                {
                    //Set the first part of the tounge
                    ClassAnimtation.ToungeOffset = (firstPosition + (rotatedVector * (float)(40 * i)));
                    ClassAnimtation.ToungeUpdate(m_Parts.Count - 1);
                }
            }
                
            if (m_ToungeReturning == false)
            {
                // The first part is added with no delay. It plays the start sound, through the
                // player sound call for a local owner or through the owner's 3D emitter for a
                // remote one.
                if (m_Parts.Count == 0)
                {
                    if (Owner.isLocal == true)
                        Globals.g.Game.AudioCaller.SFX_PlayerFireAlt(Owner.CurrentClass.ClassType, RalvaVel.Core.SoundEngine.StateController.start, false);
                    else
                        Globals.g.Game.AudioCaller.SFX_3D_PlayShotAlt(RalvaVel.Core.SoundEngine.StateController.start, Owner.CurrentClass.ClassType, Owner.Emitter, false);
                    ToungeParts newPart = new ToungeParts(Owner);
                    m_Parts.Add(newPart);

                    //This should only update the latest added.
                    m_Parts[m_Parts.Count - 1].theBody.Position = firstPosition + (rotatedVector * (float)(40 * m_Parts.Count));

                }
                else if (m_Parts.Count < m_ToungeRange)
                {
                    //the time passed, add a new piece of tounge
                    if (m_ToungeAddTimer >= m_ToungeSpeed)
                    {
                        //dispose the old geom so it doesn't stay on the screen
                        if (m_Parts.Count != 0 || m_Parts.Count != 1)
                            m_Parts[m_Parts.Count - 1].theGeom.Dispose();
                        // Resetting the timer makes the next part wait a full interval. At most
                        // one part is added per frame, even after a long frame.
                        m_ToungeAddTimer = 0.0f;
                        ToungeParts newPart = new ToungeParts(Owner);
                        m_Parts.Add(newPart);

                            ///This should only update the latest added.
                        m_Parts[m_Parts.Count - 1].theBody.Position = firstPosition + (rotatedVector * (float)(40 * m_Parts.Count));
                    }

                    //make the tounge return if we get at 
                    //max range
                    if (m_Parts.Count >= m_ToungeRange)
                    {
                        // From the next frame on, the retract branch runs instead.
                        m_ToungeReturning = true;
                    }
                }
            }

            else
            {
                ///Hide the bullet if the tounge total parts goes to zero
                if (m_Parts.Count <= 0)
                {
                    // These fields are cleared directly rather than through the ToungeAttack
                    // setter, so no dispose pass runs over the empty list.
                    m_ToungeReturning = false;
                    m_ToungeAttack = false;
                    ClassAnimtation.StopTounge();
                    m_ToungeAddTimer = 0.0f;
                    return;
                }

                if (m_ToungeAddTimer >= m_ToungeSpeed)
                {
                    //Remove the latest added node and make where the tounge is put smaller.
                    m_Parts[m_Parts.Count - 1].theBody.Dispose();
                    // One part is removed per interval from the outer end, and the animation
                    // length follows, so seven parts take seven intervals to retract.
                    m_Parts.RemoveAt(m_Parts.Count - 1);
                    //Update the tounge size.
                    ClassAnimtation.ToungeUpdate(m_Parts.Count - 1);
                    if (m_Parts.Count == 0)
                    {
                        m_ToungeReturning = false;
                        m_ToungeAttack = false;
                        ClassAnimtation.StopTounge();
                    }
                    m_ToungeAddTimer = 0.0f;

                }
            }
        }
    }
}
