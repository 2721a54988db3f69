// Stand-in for Farseer Physics 2.x's factories (FarseerGames.FarseerPhysics.Factories), written from the
// game's callers. The overloads that take the simulator add what they make to it.

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        private static BodyFactory s_instance = new BodyFactory();

        public static BodyFactory Instance
        {
            get { return s_instance; }
        }

        public Body CreateRectangleBody(float width, float height, float mass)
        {
            return new Body(mass, mass * (width * width + height * height) / 12);
        }

        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            Body body = CreateRectangleBody(width, height, mass);
            physicsSimulator.Add(body);
            return body;
        }

        public Body CreateCircleBody(float radius, float mass)
        {
            return new Body(mass, mass * radius * radius / 2);
        }

        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            Body body = CreateCircleBody(radius, mass);
            physicsSimulator.Add(body);
            return body;
        }
    }

    public class GeomFactory
    {
        private static GeomFactory s_instance = new GeomFactory();

        public static GeomFactory Instance
        {
            get { return s_instance; }
        }

        // The size of Farseer's collision grid is not used: the narrow phase here needs none.
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, float collisionGridSize)
        {
            return CreateRectangleGeom(physicsSimulator, body, width, height, Vector2.Zero, 0);
        }

        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, Vector2 offset, float rotationOffset, float collisionGridSize)
        {
            return CreateRectangleGeom(physicsSimulator, body, width, height, offset, rotationOffset);
        }

        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            Geom geom = new Geom(body, offset, rotationOffset, 0, new Vector2(width, height));
            physicsSimulator.Add(geom);
            return geom;
        }

        // A true circle: the number of edges of Farseer's polygon is not used.
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int numberOfEdges)
        {
            Geom geom = new Geom(body, Vector2.Zero, 0, radius, Vector2.Zero);
            physicsSimulator.Add(geom);
            return geom;
        }
    }

    public class JointFactory
    {
        private static JointFactory s_instance = new JointFactory();

        public static JointFactory Instance
        {
            get { return s_instance; }
        }

        public FixedAngleJoint CreateFixedAngleJoint(PhysicsSimulator physicsSimulator, Body body)
        {
            FixedAngleJoint joint = new FixedAngleJoint(body);
            physicsSimulator.Add(joint);
            return joint;
        }

        public RevoluteJoint CreateRevoluteJoint(PhysicsSimulator physicsSimulator, Body body1, Body body2, Vector2 initialAnchorPosition)
        {
            RevoluteJoint joint = new RevoluteJoint(body1, body2, initialAnchorPosition);
            physicsSimulator.Add(joint);
            return joint;
        }
    }
}
