/*
 * Defines the Medium player class. The constructor loads its stats and hitbox texture and starts
 * the idle animation. For a local player only, Initialize adds a wheel body jointed to the main
 * body and a rotation-locked feet sensor that reports contacts through OnFeetCollision and
 * OnFeetSeparation. Update adds no behavior of its own beyond the base update.
 */
using RalvaVel.Core.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XMLreader;
using RalvaVel.Core;

namespace RalvaVel.GameObjects.Players
{
    public class Medium : BaseClass
    {
        public Medium(int theHead)
        {
            Head = theHead;
            // The content at this path must deserialize to xmlClassMedium or the load throws.
            Class = RalvaVel.Globals.g.Game.Content.Load<xmlClassMedium>("XML/classMedium");
            // The second argument selects this class's animation set; reloadAnimation rebuilds it
            // with the same value.
            ClassAnimtation = new Animation_Collection(0.3f, 2, Head);
            ClassAnimtation.PlayAnimation("idle", true, false);
            ParticleOffset = new Vector2(0, 40);
            Texture = RalvaVel.Globals.g.Game.Content.Load<Texture2D>("Players/hitboxMedium");
            ApplyBaseModifiers();
            ClassType = ClassType.Medium;
        }
        /// <summary>
        /// Rebuilds the animation set for another head and restarts idle. The Head property itself
        /// is left unchanged.
        /// </summary>
        public void reloadAnimation(int TheHead)
        {
            ClassAnimtation = new Animation_Collection(0.3f, 2, TheHead);
            ClassAnimtation.PlayAnimation("idle", true, false);
        }

        public override void Initialize(bool isLocal, Vector2 startposition)
        {
            base.Initialize(isLocal, startposition);


            if (isLocal)
            {
                // Offset shared by the wheel and the feet. For example, an 80-pixel-high texture
                // gives 80 * 0.25 + 4 = 24.
                Vector2 localOffset = new Vector2(0, Texture.Height * .25f + 4);
                segwayBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(Texture.Width * .5f, Mass*.5f);
                
                segwayBody.Position = startposition - localOffset;

                segwayGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(Globals.g.PhysicSimulator, segwayBody, Texture.Width * .5f, 20);
                segwayBody.LinearDragCoefficient *= LinearDragCoefficient;
                segwayGeom.CollisionCategories = LocalCollisionCategory;
                // Collision group 1 is shared with the feet, so Farseer does not collide the wheel
                // and the feet with each other.
                segwayGeom.CollisionGroup = 1;
                segwayGeom.RestitutionCoefficient = RestitutionCoefficient;
                segwayGeom.FrictionCoefficient = Friction;

                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateRevoluteJoint(Globals.g.PhysicSimulator, theBody, segwayBody, startposition-localOffset);

                Globals.g.PhysicSimulator.Add(segwayBody);
                Globals.g.PhysicSimulator.Add(segwayGeom);

                feetBody = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(40, 10, .5f);
                feetGeom = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(Globals.g.PhysicSimulator, feetBody, 40, 10, new Vector2(0, Texture.Width * .5f), 0, 0);

                feetBody.Position = startposition - localOffset;
                feetGeom.CollisionCategories = LocalCollisionCategory;
                feetGeom.CollisionGroup = 1;
                feetGeom.CollisionEnabled = true;
                // The feet detect contacts and raise the events hooked below but never push other
                // geoms.
                feetGeom.CollisionResponseEnabled = false;
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateFixedAngleJoint(Globals.g.PhysicSimulator, feetBody);
                FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreateRevoluteJoint(Globals.g.PhysicSimulator, theBody, feetBody, startposition - localOffset);
                Globals.g.PhysicSimulator.Add(feetBody);
                Globals.g.PhysicSimulator.Add(feetGeom);

                feetGeom.OnCollision += OnFeetCollision;
                feetGeom.OnSeparation += OnFeetSeparation;


            }
        }

        /// <summary>
        /// Only defers to the base update; Medium has no class-specific abilities here.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
