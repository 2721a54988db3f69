using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;

namespace RalvaVel.Tests
{
    // The Farseer 2.x stand-in, called as the game calls it, with the game's default numbers
    // (gravity 900, GameCore's 10 ms step, player mass 9 * 0.5, drag .001 * 1000, friction .4).
    public class PhysicsTests
    {
        private const float Step = 0.01f;
        private PhysicsSimulator m_sim = new PhysicsSimulator(new Vector2(0, 900));

        // A 40 px thick platform as BaseLevel makes one; the factories add and the caller adds again.
        private Geom Platform(Vector2 position, float width, float rotation)
        {
            Body body = BodyFactory.Instance.CreateRectangleBody(m_sim, width, 40, 1);
            body.IsStatic = true;
            body.Position = position;
            body.Rotation = rotation;
            Geom geom = GeomFactory.Instance.CreateRectangleGeom(m_sim, body, width, 40, 0.0f);
            geom.CollisionCategories = CollisionCategory.Cat30;
            geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat3;
            geom.CollisionGroup = 100;
            geom.Tag = "Wood";
            m_sim.Add(body);
            m_sim.Add(geom);
            return geom;
        }

        private Geom Box(Vector2 position)
        {
            Body body = BodyFactory.Instance.CreateRectangleBody(40, 40, 4.5f);
            body.Position = position;
            Geom geom = GeomFactory.Instance.CreateRectangleGeom(m_sim, body, 40, 40, Vector2.Zero, 0);
            geom.FrictionCoefficient = 0.4f;
            m_sim.Add(body);
            m_sim.Add(geom);
            return geom;
        }

        private void Run(int steps)
        {
            for (int i = 0; i < steps; i++)
                m_sim.Update(Step);
        }

        [Fact]
        public void BodyFallsOntoRotatedPlatformRestsAndSeparatesOnceWhenItLeaves()
        {
            Platform(Vector2.Zero, 400, MathHelper.ToRadians(-9.4f));
            Geom box = Box(new Vector2(0, -200));
            int collisions = 0, separations = 0;
            box.OnCollision += (self, other, contacts) => { collisions++; return true; };
            box.OnSeparation += (self, other) => separations++;

            Run(200);
            Vector2 rest = box.Body.Position;
            int before = collisions;
            Run(100);
            Assert.InRange(rest.Y, -50, -40);
            Assert.True(Vector2.Distance(rest, box.Body.Position) < 0.5f);
            Assert.Equal(before + 100, collisions);
            Assert.Equal(0, separations);

            box.Body.ApplyImpulse(new Vector2(0, -3000));
            Run(30);
            Assert.Equal(1, separations);
        }

        [Fact]
        public void JumpImpulseLiftsTheJointedRigAbout300Pixels()
        {
            // Medium's rig for a 64 x 100 hitbox, started at (0, 0) on a level platform.
            Platform(new Vector2(0, 23), 400, 0);
            Body main = BodyFactory.Instance.CreateRectangleBody(64, 61.6f, 4.5f);
            main.Position = new Vector2(0, -45);
            main.LinearDragCoefficient *= 1000;
            GeomFactory.Instance.CreateRectangleGeom(m_sim, main, 64, 61.6f, new Vector2(0, -20), 0).CollisionGroup = 1;
            JointFactory.Instance.CreateFixedAngleJoint(m_sim, main);
            Body wheel = BodyFactory.Instance.CreateCircleBody(32, 4.5f);
            wheel.Position = new Vector2(0, -29);
            wheel.LinearDragCoefficient *= 1000;
            GeomFactory.Instance.CreateCircleGeom(m_sim, wheel, 32, 20).CollisionGroup = 1;
            JointFactory.Instance.CreateRevoluteJoint(m_sim, main, wheel, wheel.Position);
            Body feet = BodyFactory.Instance.CreateRectangleBody(40, 10, 0.5f);
            feet.Position = wheel.Position;
            Geom feetGeom = GeomFactory.Instance.CreateRectangleGeom(m_sim, feet, 40, 10, new Vector2(0, 32), 0, 0);
            feetGeom.CollisionGroup = 1;
            feetGeom.CollisionResponseEnabled = false;
            JointFactory.Instance.CreateFixedAngleJoint(m_sim, feet);
            JointFactory.Instance.CreateRevoluteJoint(m_sim, main, feet, wheel.Position);
            m_sim.Add(main);
            m_sim.Add(wheel);
            m_sim.Add(feet);

            // A respawn puts all three bodies on one point; the joints pull the rig together again.
            main.Position = wheel.Position = feet.Position = new Vector2(0, -100);
            Run(100);
            Assert.True(Vector2.Distance(wheel.Position - main.Position, new Vector2(0, 16)) < 0.1f);
            Assert.InRange(wheel.Position.Y, -29.5f, -28.5f);

            // JumpForce -7000 on the main body: -7000 / 9.5 = -737 px/s, 300 px at g = 900 before the drag.
            float restY = main.Position.Y, topY = restY;
            Vector2 jump = new Vector2(0, -7000);
            main.ApplyImpulse(ref jump);
            for (int i = 0; i < 250; i++)
            {
                m_sim.Update(Step);
                topY = System.Math.Min(topY, main.Position.Y);
            }
            Assert.InRange(restY - topY, 255, 310);
            // It lands as one: back at rest, the main body as still as the wheel.
            Assert.InRange(main.Position.Y, restY - 0.5f, restY + 0.5f);
            Assert.True(main.LinearVelocity.Length() < 1);
            Assert.True(Vector2.Distance(feet.Position, wheel.Position) < 0.1f);
        }

        [Fact]
        public void EitherSideAcceptingIsEnoughForAPairToCollide()
        {
            Platform(Vector2.Zero, 400, 0);
            // A Blue local player: Cat3, which the level's mask leaves out, but it accepts the level.
            Geom blue = Box(new Vector2(-100, -100));
            blue.CollisionCategories = CollisionCategory.Cat3;
            blue.CollidesWith = ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat5);
            // A Blue remote player accepts only Cat4: neither side accepts the other.
            Geom remote = Box(new Vector2(100, -100));
            remote.CollisionCategories = CollisionCategory.Cat3;
            remote.CollidesWith = CollisionCategory.Cat4;

            Run(100);
            Assert.InRange(blue.Body.Position.Y, -41, -39);
            Assert.True(remote.Body.Position.Y > 100);
        }

        [Fact]
        public void OnCollisionReturningFalseLetsTheBodyPass()
        {
            Platform(Vector2.Zero, 400, 0);
            Geom box = Box(new Vector2(0, -100));
            int collisions = 0, separations = 0;
            box.OnCollision += (self, other, contacts) => { collisions++; return false; };
            box.OnSeparation += (self, other) => separations++;

            Run(100);
            Assert.True(box.Body.Position.Y > 100);
            Assert.True(collisions > 0);
            // Each cancelled step also ends the contact.
            Assert.Equal(collisions, separations);
        }

        [Fact]
        public void RemoveDuringAStepTakesEffectAtTheNextUpdateWithoutSeparation()
        {
            Platform(Vector2.Zero, 400, 0);
            Geom box = Box(new Vector2(0, -100));
            int collisions = 0, separations = 0;
            box.OnCollision += (self, other, contacts) =>
            {
                collisions++;
                m_sim.Remove(self.Body);
                m_sim.Remove(self);
                return true;
            };
            box.OnSeparation += (self, other) => separations++;

            while (collisions == 0)
                m_sim.Update(Step);
            // The step that asked still pushed the box out; from the next one it is gone.
            Vector2 removedAt = box.Body.Position;
            Assert.InRange(removedAt.Y, -41, -39);
            Run(50);
            Assert.Equal(removedAt, box.Body.Position);
            Assert.Equal(1, collisions);
            Assert.Equal(0, separations);
        }
    }
}
