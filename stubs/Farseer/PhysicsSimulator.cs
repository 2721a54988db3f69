// Stand-in for Farseer Physics 2.x's PhysicsSimulator and CollisionCategory (FarseerGames.FarseerPhysics),
// written from the game's callers: a small 2D simulation in pixels with Y down. Adds and removes wait for
// the next Update. A step applies impulses, gravity, forces and drag, collides (callbacks, push-out,
// velocity into the surface taken out), then moves the bodies and holds the joints.

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// A geom's own categories (CollisionCategories) and the ones it accepts (CollidesWith).
    /// </summary>
    [Flags]
    public enum CollisionCategory
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        Cat30 = 1 << 29
    }

    public class PhysicsSimulator
    {
        #region Fields

        // Only feeds a debug view.
        public bool EnableDiagnostics;

        private Vector2 m_gravity;
        private List<Body> m_bodies = new List<Body>();
        private List<Geom> m_geoms = new List<Geom>();
        private List<Joint> m_joints = new List<Joint>();
        // Adds (true) and removes (false) in the order asked, done at the next Update.
        private List<KeyValuePair<object, bool>> m_pending = new List<KeyValuePair<object, bool>>();
        // Pairs that touched in the last step, the earlier geom of m_geoms first.
        private HashSet<(Geom, Geom)> m_touching = new HashSet<(Geom, Geom)>();
        private ContactList m_contacts = new ContactList();

        // Position passes over the revolute joints per step.
        private const int JointIterations = 10;
        // Push-out leaves this much overlap (pixels), so resting contacts keep touching every step.
        private const float AllowedPenetration = 0.1f;

        #endregion

        public PhysicsSimulator(Vector2 gravity)
        {
            m_gravity = gravity;
        }

        #region Add, Remove, Clear

        public void Add(Body body) { m_pending.Add(new KeyValuePair<object, bool>(body, true)); }
        public void Add(Geom geom) { m_pending.Add(new KeyValuePair<object, bool>(geom, true)); }
        internal void Add(Joint joint) { m_pending.Add(new KeyValuePair<object, bool>(joint, true)); }

        public void Remove(Body body) { m_pending.Add(new KeyValuePair<object, bool>(body, false)); }
        public void Remove(Geom geom) { m_pending.Add(new KeyValuePair<object, bool>(geom, false)); }
        public void Remove(Joint joint) { m_pending.Add(new KeyValuePair<object, bool>(joint, false)); }

        /// <summary>
        /// Empties the simulation at once; the gravity stays.
        /// </summary>
        public void Clear()
        {
            m_bodies.Clear();
            m_geoms.Clear();
            m_joints.Clear();
            m_pending.Clear();
            m_touching.Clear();
        }

        private void ProcessPending()
        {
            foreach (KeyValuePair<object, bool> item in m_pending)
            {
                if (!item.Value)
                    Drop(item.Key);
                else if (item.Key is Body body && !m_bodies.Contains(body))
                    m_bodies.Add(body);
                else if (item.Key is Geom geom && !m_geoms.Contains(geom))
                    m_geoms.Add(geom);
                else if (item.Key is Joint joint && !m_joints.Contains(joint))
                    m_joints.Add(joint);
            }
            m_pending.Clear();

            foreach (Body body in m_bodies.FindAll(b => b.IsDisposed))
                Drop(body);
            foreach (Geom geom in m_geoms.FindAll(g => g.IsDisposed))
                Drop(geom);
        }

        // Takes an object out without raising OnSeparation; a body takes its joints with it.
        private void Drop(object item)
        {
            if (item is Body body)
            {
                m_bodies.Remove(body);
                m_joints.RemoveAll(j => j.Involves(body));
            }
            else if (item is Geom geom)
            {
                m_geoms.Remove(geom);
                m_touching.RemoveWhere(pair => pair.Item1 == geom || pair.Item2 == geom);
            }
            else
            {
                m_joints.Remove((Joint)item);
            }
        }

        #endregion

        #region Update

        public void Update(float dt)
        {
            ProcessPending();
            BuildGroups();

            foreach (Body body in m_bodies)
                body.IntegrateVelocity(m_gravity, dt);

            // Bodies pinned together by revolute joints share one velocity (momentum kept).
            foreach (Body body in m_bodies)
            {
                if (body.Group.Count > 1 && body.Group[0] == body)
                    ShareVelocity(body.Group);
            }

            Collide();

            foreach (Body body in m_bodies)
                body.IntegratePosition(dt);

            foreach (Joint joint in m_joints)
            {
                if (joint is FixedAngleJoint fixedAngle)
                    fixedAngle.Hold();
            }
            // Puts the pinned points back together, e.g. after the game set all positions to one point.
            for (int i = 0; i < JointIterations; i++)
            {
                foreach (Joint joint in m_joints)
                {
                    if (joint is RevoluteJoint revolute)
                        revolute.Solve();
                }
            }
        }

        #endregion

        #region Groups of jointed bodies

        private void BuildGroups()
        {
            foreach (Body body in m_bodies)
                body.Group = new List<Body> { body };

            foreach (Joint joint in m_joints)
            {
                RevoluteJoint revolute = joint as RevoluteJoint;
                if (revolute == null || !m_bodies.Contains(revolute.Body1) || !m_bodies.Contains(revolute.Body2))
                    continue;

                List<Body> group = revolute.Body1.Group, other = revolute.Body2.Group;
                if (group == other)
                    continue;
                group.AddRange(other);
                foreach (Body body in other)
                    body.Group = group;
            }
        }

        // 0 for a group holding a static body.
        private static float InverseMass(List<Body> group)
        {
            float mass = 0;
            foreach (Body body in group)
            {
                if (body.IsStatic)
                    return 0;
                mass += body.Mass;
            }
            return 1 / mass;
        }

        private static Vector2 Velocity(List<Body> group)
        {
            Vector2 momentum = Vector2.Zero;
            float mass = 0;
            foreach (Body body in group)
            {
                momentum += body.LinearVelocity * body.Mass;
                mass += body.Mass;
            }
            return momentum / mass;
        }

        private static void ShareVelocity(List<Body> group)
        {
            Vector2 velocity = Velocity(group);
            foreach (Body body in group)
                body.LinearVelocity = velocity;
        }

        #endregion

        #region Collision

        private void Collide()
        {
            HashSet<(Geom, Geom)> touching = new HashSet<(Geom, Geom)>();

            for (int i = 0; i < m_geoms.Count; i++)
            {
                for (int j = i + 1; j < m_geoms.Count; j++)
                {
                    Geom a = m_geoms[i], b = m_geoms[j];
                    Vector2 normal;
                    float depth;
                    if (!Geom.CanCollide(a, b) || !Geom.Intersect(a, b, out normal, out depth))
                        continue;

                    // Both geoms are told every step; either answering false cancels this step's response.
                    bool respond = true;
                    if (a.OnCollision != null)
                        respond &= a.OnCollision(a, b, m_contacts);
                    if (b.OnCollision != null)
                        respond &= b.OnCollision(b, a, m_contacts);

                    if (!respond)
                    {
                        m_touching.Remove((a, b));
                        Separate(a, b);
                        continue;
                    }

                    touching.Add((a, b));
                    if (a.CollisionResponseEnabled && b.CollisionResponseEnabled)
                        Respond(a, b, normal, depth);
                }
            }

            foreach ((Geom, Geom) pair in m_touching)
            {
                if (!touching.Contains(pair))
                    Separate(pair.Item1, pair.Item2);
            }
            m_touching = touching;
        }

        private static void Separate(Geom a, Geom b)
        {
            if (a.OnSeparation != null)
                a.OnSeparation(a, b);
            if (b.OnSeparation != null)
                b.OnSeparation(b, a);
        }

        /// <summary>
        /// Pushes the bodies apart along the normal (from a to b) by inverse mass, then takes out the
        /// velocity that carries them into each other, with restitution and friction.
        /// </summary>
        private static void Respond(Geom a, Geom b, Vector2 normal, float depth)
        {
            List<Body> groupA = a.Body.Group, groupB = b.Body.Group;
            float inverseA = InverseMass(groupA), inverseB = InverseMass(groupB);
            float inverse = inverseA + inverseB;
            if (inverse == 0)
                return;

            float push = Math.Max(0, depth - AllowedPenetration) / inverse;
            Move(groupA, -normal * push * inverseA, Vector2.Zero);
            Move(groupB, normal * push * inverseB, Vector2.Zero);

            Vector2 relative = Velocity(groupB) - Velocity(groupA);
            float closing = Vector2.Dot(relative, normal);
            if (closing >= 0)
                return;

            float restitution = (a.RestitutionCoefficient + b.RestitutionCoefficient) * 0.5f;
            float friction = (a.FrictionCoefficient + b.FrictionCoefficient) * 0.5f;
            float normalImpulse = -(1 + restitution) * closing / inverse;
            Vector2 impulse = normal * normalImpulse;

            Vector2 tangent = relative - closing * normal;
            float slide = tangent.Length();
            if (slide > 0)
                impulse -= tangent / slide * Math.Min(slide / inverse, friction * normalImpulse);

            Move(groupA, Vector2.Zero, -impulse * inverseA);
            Move(groupB, Vector2.Zero, impulse * inverseB);
        }

        private static void Move(List<Body> group, Vector2 offset, Vector2 velocity)
        {
            foreach (Body body in group)
            {
                body.Position += offset;
                body.LinearVelocity += velocity;
            }
        }

        #endregion
    }
}
