/*
 * Implements a physics-driven projectile owned by a player whose class is cast to Heavy. It takes
 * its damage from that class's configuration. The constructor builds a circular Farseer body and
 * geometry whose collision category comes from the owner's category, so it passes through its own
 * side. On contact, ToungeCollision applies knockback and damage: in multiplayer to the struck
 * networked player, and in single player to a target looked up by byte tag. Most tagged contacts
 * set the owner's ToungeReturning flag, after which later contacts are ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using RalvaVel.GameObjects.Players;
using RalvaVel.Globals;
using Microsoft.Xna.Framework.Net;
using RalvaVel.GameObjects.BaseObjects;
using RalvaVel.Core;
using RalvaVel.GameObjects;

namespace RalvaVel.GameObjects.Bullets
{
    class ToungeParts : FarseerObject
    {

        int m_Damage;
        
        bool m_dead = false;

        BasePlayer m_Owner;

        public bool Dead
        {
            get { return m_dead; }
            set { m_dead = value; }
        }

        public ToungeParts(BasePlayer owner)
        {
            m_Owner = owner;
            // Drawn just above the owner's layer.
            Layer = m_Owner.Layer+0.0002f;

            // Requires the owner's class data to be an xmlClassHeavy, otherwise the cast throws.
            m_Damage = ((XMLreader.xmlClassHeavy)(m_Owner.CurrentClass.Class)).ToungeDamage;

            createBody();

            
        }

        public void createBody()
        {
            Texture = DrawingHelper.CreateCircleTexture(Globals.g.Graphics.GraphicsDevice, 10, Color.Yellow, Color.Black);
            
            // Circle body of radius 20 and mass 1 that ignores gravity, placed at the object's
            // current Position.
            theBody = BodyFactory.Instance.CreateCircleBody(g.PhysicSimulator, 20, 1.0f);
            theBody.IgnoreGravity = true;
            theBody.Position = this.Position;
            g.PhysicSimulator.Add(theBody);
            theGeom = GeomFactory.Instance.CreateCircleGeom(g.PhysicSimulator, theBody, 20f, 5);
            theGeom.FrictionCoefficient = 0.0f;
            CollisionCategory category;
            // Maps the owner's category to the projectile's own category: Cat2 becomes Cat4, Cat3
            // becomes Cat5, and any other category becomes None.
            if (m_Owner.CurrentClass.theGeom.CollisionCategories == CollisionCategory.Cat2)
            {
                category = CollisionCategory.Cat4;
            }
            else if (m_Owner.CurrentClass.theGeom.CollisionCategories == CollisionCategory.Cat3)
            {
                category = CollisionCategory.Cat5;
            }
            else
            {
                category = CollisionCategory.None;
            }
            theGeom.CollisionCategories = category;
            // Collides with every category except the owner's.
            theGeom.CollidesWith = CollisionCategory.All & ~m_Owner.CurrentClass.theGeom.CollisionCategories;
            theGeom.OnCollision += new CollisionEventHandler(ToungeCollision);
            // Tagged with byte 0, so another projectile's handler treats a contact with this one
            // as carrying no gamer or target ID.
            theGeom.Tag = (byte)0;

            g.PhysicSimulator.Add(theGeom);
        }
        
        public override void Draw(GameTime gameTime)
        {
            // Drawn at the body's position and rotation, at a fixed layer depth of 0.5.
            g.SpriteBatch.Draw(Texture, theBody.Position, null, Color.White,
                   theBody.Rotation, new Vector2(10, 10), 1.0f, SpriteEffects.None, 0.5f);
            base.Draw(gameTime);
        }

        private bool ToungeCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Once the projectile is returning, contacts are still resolved but have no effect.
            if (((Heavy)(m_Owner.CurrentClass)).ToungeReturning) { return true; }
            if (geom2.Tag != null)
            {
                g.ParticleManager.TriggerEmitter("ToungeHit", theBody.Position);

                Type tagtype = geom2.Tag.GetType();
                // A string-tagged geometry only sends the projectile back, with no damage.
                if (tagtype.Name == "String")
                {
                    ((Heavy)(m_Owner.CurrentClass)).ToungeReturning = true;
                }
                else if (tagtype.Name == "Byte")
                {

                    if (g.GameType == GameType.MultiPlayer)
                    {
                        // In multiplayer, byte 0 means no gamer. It causes no damage and does not
                        // set ToungeReturning.
                        if ((byte)geom2.Tag != (byte)0)
                        {

                            byte gamerID = (byte)geom2.Tag;
                            NetworkGamer hitGamer = g.GameManager.Session.FindGamerById(gamerID);
                            NetworkGamer ownerGamer = g.GameManager.Session.FindGamerById(m_Owner.GamerID);
                            BasePlayer hitPlayer = hitGamer.Tag as BasePlayer;
                            BasePlayer ownerPlayer = ownerGamer.Tag as BasePlayer;

                            // If either gamer has no BasePlayer attached, the handler leaves
                            // without setting ToungeReturning.
                            if (ownerPlayer == null || hitPlayer == null)
                            {
                                return true;
                            }

                            //knock back effect
                            if (hitPlayer.isLocal)
                            {
                                // Only the machine owning the struck player applies knockback and
                                // damage.
                                float angle = 0;
                                if (m_Owner.Direction.X < 0)
                                {
                                    angle = (float)(-(Math.PI / 2));
                                }
                                else
                                {
                                    angle = (float)((Math.PI / 2));
                                }

                                ((LocalPlayer)hitPlayer).tag_Freeze = true;
                               
                                Vector2 force = new Vector2(0, -1);
                                // Rotating (0,-1) by angle θ gives (sin θ, -cos θ). Facing right
                                // with an arm rotation of 0, θ is π/2, so the Y part is 0 and the
                                // knockback is (45000, 0). With an arm rotation of π/4, θ is 3π/4
                                // and the Y part is about 0.707, which adds about 35355.
                                Matrix orientation = Matrix.CreateRotationZ(m_Owner.ArmRotation+angle);
                                Vector2 rotatedForce = Vector2.Transform(force, orientation);

                                // Cancels the player's current momentum, so the knockback starts
                                // from rest.
                                hitPlayer.CurrentClass.theBody.ApplyImpulse(hitPlayer.CurrentClass.theBody.LinearVelocity * -hitPlayer.CurrentClass.theBody.Mass);


                                // The horizontal push is fixed, and its sign follows the owner's
                                // facing. Only the rotated Y component scales the vertical push.
                                Vector2 knockbackForce = new Vector2((float)45000, 0);
                                knockbackForce += new Vector2((float)0, rotatedForce.Y * 50000);
                                if (m_Owner.Direction.X < 0)
                                {
                                    knockbackForce.X = -knockbackForce.X;
                                }
                                hitPlayer.CurrentClass.theBody.ApplyImpulse(ref knockbackForce);
                                
                                hitPlayer.Health -= m_Damage;

                                
                                // On death, health is clamped to 0 and the player respawns at the
                                // start position. The kill is credited to the owner's team score,
                                // the death feed and the stats log.
                                if (hitPlayer.Health <= 0)
                                {
                                    g.Game.AudioCaller.SFX_Player_death(Core.SoundEngine.StateController.start, hitPlayer.CurrentClass.ClassType);
                                    hitPlayer.Health = 0;
                                    hitPlayer.Respawn(hitPlayer.StartPosition);
                                    hitPlayer.Deaths += 1;
                                    ownerPlayer.Kills += 1;
                                    hitPlayer.KilledBy = m_Owner.GamerID;
                                    hitPlayer.DiedBy = BulletType.Tounge;
                                    g.GameManager.AddScore(ownerPlayer.Team);
                                    g.GameManager.FeedBackList.Add(new DeathFeedback(hitGamer, ownerGamer, BulletType.Tounge));
                                    g.StatsLogger.time_Death(m_Owner.GamerTag, BulletType.Tounge.ToString());
                                }
                            }
                            ((Heavy)(m_Owner.CurrentClass)).ToungeReturning = true;
                        }
                    }
                    else if (g.GameType == GameType.SinglePlayer)
                    {
                        // In single player, a non-zero byte is a target ID and loses m_Damage hit
                        // points. Any byte tag, including 0, sends the projectile back.
                        if ((byte)geom2.Tag != (byte)0)
                        {

                            byte tag = (byte)geom2.Tag;
                            Target target = g.spManager.FindTargetByID(tag);
                            target.Hp -= m_Damage;

                        }
                        ((Heavy)(m_Owner.CurrentClass)).ToungeReturning = true;
                    }
                }
            }
            // Returns true on every path, so the physics engine resolves every contact.
            return true;
        }
    }
}
