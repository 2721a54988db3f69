// Stand-in for Farseer Physics 2.x's collision geometry (FarseerGames.FarseerPhysics.Collisions), written
// from the game's callers: rectangles (with a body offset and rotation) and circles, the collision filter,
// the collision callbacks, and a separating-axis test that gives the push-out normal and depth.

using System;

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// Called on each geom of a touching pair, itself first, every step; false cancels the response.
    /// </summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    /// <summary>
    /// Called on each geom of a pair when it stops touching.
    /// </summary>
    public delegate void SeparationEventHandler(Geom geometry1, Geom geometry2);

    /// <summary>
    /// Farseer's contact points; the game only passes it on.
    /// </summary>
    public class ContactList
    {
    }

    public sealed class Geom
    {
        #region Fields

        public object Tag;
        public CollisionCategory CollisionCategories = CollisionCategory.All;
        public CollisionCategory CollidesWith = CollisionCategory.All;
        // Geoms in one non-zero group never collide.
        public int CollisionGroup;
        public bool CollisionEnabled = true;
        // False makes a sensor: callbacks but no push.
        public bool CollisionResponseEnabled = true;
        public float FrictionCoefficient;
        public float RestitutionCoefficient;
        public CollisionEventHandler OnCollision;
        public SeparationEventHandler OnSeparation;

        private Body m_body;
        private Vector2 m_offset;
        private float m_rotationOffset;
        // A circle has a radius; a rectangle has half its width and height.
        private float m_radius;
        private Vector2 m_halfSize;

        internal bool IsDisposed;

        #endregion

        internal Geom(Body body, Vector2 offset, float rotationOffset, float radius, Vector2 size)
        {
            m_body = body;
            m_offset = offset;
            m_rotationOffset = rotationOffset;
            m_radius = radius;
            m_halfSize = size * 0.5f;
            body.Geoms.Add(this);
        }

        public Body Body
        {
            get { return m_body; }
        }

        /// <summary>
        /// The simulator drops the geom at its next Update.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        #region Placement

        private bool IsCircle
        {
            get { return m_radius > 0; }
        }

        private Vector2 Center
        {
            get { return m_body.Position + Vector2.Rotate(m_offset, m_body.Rotation); }
        }

        // The rectangle's own x axis; its y axis is (-X.Y, X.X).
        private Vector2 AxisX
        {
            get
            {
                float angle = m_body.Rotation + m_rotationOffset;
                return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            }
        }

        // Half the rectangle's extent along a unit axis.
        private float Extent(Vector2 axis)
        {
            Vector2 x = AxisX;
            return Math.Abs(Vector2.Dot(x, axis)) * m_halfSize.X + Math.Abs(x.X * axis.Y - x.Y * axis.X) * m_halfSize.Y;
        }

        #endregion

        #region Collision tests

        /// <summary>
        /// The filter: one body, one non-zero group, a disabled geom or two static bodies skip the pair,
        /// and so does a pair where neither side's categories meet the other's CollidesWith.
        /// </summary>
        internal static bool CanCollide(Geom a, Geom b)
        {
            if (a.m_body == b.m_body || (a.CollisionGroup != 0 && a.CollisionGroup == b.CollisionGroup))
                return false;
            if (!a.CollisionEnabled || !b.CollisionEnabled || (a.m_body.IsStatic && b.m_body.IsStatic))
                return false;
            return (a.CollisionCategories & b.CollidesWith) != CollisionCategory.None
                || (b.CollisionCategories & a.CollidesWith) != CollisionCategory.None;
        }

        /// <summary>
        /// True when the geoms overlap, with the unit normal from a to b and the depth to push them apart.
        /// </summary>
        internal static bool Intersect(Geom a, Geom b, out Vector2 normal, out float depth)
        {
            normal = Vector2.Zero;
            depth = 0;
            Vector2 d = b.Center - a.Center;
            float reach = (a.IsCircle ? a.m_radius : a.m_halfSize.Length()) + (b.IsCircle ? b.m_radius : b.m_halfSize.Length());
            if (d.LengthSquared() >= reach * reach)
                return false;

            if (a.IsCircle && b.IsCircle)
            {
                float distance = d.Length();
                normal = distance > 0 ? d / distance : Vector2.UnitY;
                depth = a.m_radius + b.m_radius - distance;
                return true;
            }
            if (a.IsCircle)
            {
                bool hit = BoxCircle(b, a, -d, out normal, out depth);
                normal = -normal;
                return hit;
            }
            if (b.IsCircle)
                return BoxCircle(a, b, d, out normal, out depth);

            // Two rectangles: the axis of least overlap among the four sides.
            depth = float.MaxValue;
            Vector2 ax = a.AxisX, bx = b.AxisX;
            foreach (Vector2 axis in new Vector2[] { ax, new Vector2(-ax.Y, ax.X), bx, new Vector2(-bx.Y, bx.X) })
            {
                float along = Vector2.Dot(d, axis);
                float overlap = a.Extent(axis) + b.Extent(axis) - Math.Abs(along);
                if (overlap <= 0)
                    return false;
                if (overlap < depth)
                {
                    depth = overlap;
                    normal = along < 0 ? -axis : axis;
                }
            }
            return true;
        }

        // d runs from the rectangle's centre to the circle's; the normal points from the rectangle
        // to the circle.
        private static bool BoxCircle(Geom box, Geom circle, Vector2 d, out Vector2 normal, out float depth)
        {
            Vector2 x = box.AxisX, y = new Vector2(-x.Y, x.X);
            Vector2 local = new Vector2(Vector2.Dot(d, x), Vector2.Dot(d, y));
            Vector2 nearest = Vector2.Clamp(local, -box.m_halfSize, box.m_halfSize);

            if (nearest != local)
            {
                // The centre is outside: push along the line from the nearest point of the rectangle.
                Vector2 away = local - nearest;
                float distance = away.Length();
                away /= distance;
                normal = x * away.X + y * away.Y;
                depth = circle.m_radius - distance;
                return depth > 0;
            }

            // The centre is inside: push out through the nearest side.
            float gapX = box.m_halfSize.X - Math.Abs(local.X), gapY = box.m_halfSize.Y - Math.Abs(local.Y);
            if (gapX < gapY)
            {
                normal = local.X < 0 ? -x : x;
                depth = gapX + circle.m_radius;
            }
            else
            {
                normal = local.Y < 0 ? -y : y;
                depth = gapY + circle.m_radius;
            }
            return true;
        }

        #endregion
    }
}
