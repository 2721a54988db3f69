// Stand-in for Farseer Physics 2.x's Body and joints (FarseerGames.FarseerPhysics.Dynamics and
// .Dynamics.Joints), written from the game's callers. A body's geoms follow its Position and Rotation.

using System.Collections.Generic;

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public sealed class Body
    {
        #region Fields

        public Vector2 Position;
        public float Rotation;
        public Vector2 LinearVelocity;
        public float AngularVelocity;
        public bool IgnoreGravity;
        // Static bodies never integrate, but the game may still move them through Position.
        public bool IsStatic;
        // The drag force is -LinearVelocity * LinearDragCoefficient.
        public float LinearDragCoefficient = 0.001f;

        private float m_mass;
        private float m_momentOfInertia;
        private Vector2 m_force;
        private Vector2 m_impulse;

        internal bool IsDisposed;
        internal List<Geom> Geoms = new List<Geom>();
        // The bodies this one is pinned to by revolute joints, itself included (rebuilt every step).
        internal List<Body> Group;

        #endregion

        internal Body(float mass, float momentOfInertia)
        {
            m_mass = mass;
            m_momentOfInertia = momentOfInertia;
            Group = new List<Body> { this };
        }

        public float Mass
        {
            get { return m_mass; }
        }

        #region Forces and impulses

        // Forces and impulses are used up by the next step.
        public void ApplyForce(ref Vector2 force) { m_force += force; }
        public void ApplyForce(Vector2 force) { m_force += force; }
        public void ApplyImpulse(ref Vector2 impulse) { m_impulse += impulse; }
        public void ApplyImpulse(Vector2 impulse) { m_impulse += impulse; }
        public void ClearForce() { m_force = Vector2.Zero; }
        public void ClearImpulse() { m_impulse = Vector2.Zero; }

        public void ApplyAngularImpulse(float impulse)
        {
            AngularVelocity += impulse / m_momentOfInertia;
        }

        #endregion

        /// <summary>
        /// The simulator drops the body and its geoms at its next Update.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
            foreach (Geom geom in Geoms)
                geom.Dispose();
        }

        #region Stepping

        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            if (IsStatic)
                return;

            LinearVelocity += m_impulse / m_mass;
            Vector2 force = m_force - LinearVelocity * LinearDragCoefficient;
            if (!IgnoreGravity)
                force += gravity * m_mass;
            LinearVelocity += force * (dt / m_mass);

            m_force = Vector2.Zero;
            m_impulse = Vector2.Zero;
        }

        internal void IntegratePosition(float dt)
        {
            if (IsStatic)
                return;

            Position += LinearVelocity * dt;
            Rotation += AngularVelocity * dt;
        }

        #endregion
    }
}

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        internal abstract bool Involves(Body body);
    }

    /// <summary>
    /// Keeps a body at the angle it had when the joint was made.
    /// </summary>
    public class FixedAngleJoint : Joint
    {
        private Body m_body;
        private float m_angle;

        internal FixedAngleJoint(Body body)
        {
            m_body = body;
            m_angle = body.Rotation;
        }

        internal override bool Involves(Body body) { return body == m_body; }

        internal void Hold()
        {
            m_body.Rotation = m_angle;
            m_body.AngularVelocity = 0;
        }
    }

    /// <summary>
    /// Pins a point of one body to a point of another; both may still turn about it.
    /// </summary>
    public class RevoluteJoint : Joint
    {
        internal Body Body1, Body2;
        // The anchor in each body's own frame.
        private Vector2 m_anchor1, m_anchor2;

        internal RevoluteJoint(Body body1, Body body2, Vector2 worldAnchor)
        {
            Body1 = body1;
            Body2 = body2;
            m_anchor1 = Vector2.Rotate(worldAnchor - body1.Position, -body1.Rotation);
            m_anchor2 = Vector2.Rotate(worldAnchor - body2.Position, -body2.Rotation);
        }

        internal override bool Involves(Body body) { return body == Body1 || body == Body2; }

        /// <summary>
        /// Moves both bodies, by inverse mass, so that their anchors meet.
        /// </summary>
        internal void Solve()
        {
            float inverse1 = Body1.IsStatic ? 0 : 1 / Body1.Mass;
            float inverse2 = Body2.IsStatic ? 0 : 1 / Body2.Mass;
            if (inverse1 + inverse2 == 0)
                return;

            Vector2 error = Body2.Position + Vector2.Rotate(m_anchor2, Body2.Rotation)
                - Body1.Position - Vector2.Rotate(m_anchor1, Body1.Rotation);
            Body1.Position += error * (inverse1 / (inverse1 + inverse2));
            Body2.Position -= error * (inverse2 / (inverse1 + inverse2));
        }
    }
}
