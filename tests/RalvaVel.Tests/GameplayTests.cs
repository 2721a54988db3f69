/*
 * Checks LevelManager and two animation players. LevelManager is built over the global g fields
 * (game, view, physics simulator) after a graphics device exists. ChangeLevel is then checked both
 * by its spawn points and by whether a physics probe still hits a wall. The probe in Touches takes
 * the stepping as an action, which lets MatchTests step whole frames with it instead of a bare
 * simulator step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using RalvaVel.Core.Graphics;
using RalvaVel.Globals;
using RalvaVel.Levels;
using Xunit;

namespace RalvaVel.Tests
{
    public class GameplayTests
    {
        // Inside Level_00's right wall (column 7); open air in Level_01, which is 10 columns wide.
        private static readonly Vector2 SwampWall = new Vector2(3840, 768);

        [Fact]
        public void ChangeLevelBuildsTheNextLevelAndTakesTheOldGeometryOut()
        {
            // The GameCore is created only for its graphics manager and is never run.
            using (GameCore game = new GameCore())
            {
                // The levels need only a graphics device for their art, the simulator and the view.
                ((IGraphicsDeviceManager)g.Graphics).CreateDevice();
                g.Game = game;
                g.ScreenView = new Rectangle(0, 0, 1280, 720);
                // The gravity points down the screen, as y grows downward.
                g.PhysicSimulator = new PhysicsSimulator(new Vector2(0, 900));
                LevelManager levels = new LevelManager(0);
                Assert.True(Touches(SwampWall));

                // Changing from level 0 gives level 1 and raises ChangedLevel.
                levels.ChangeLevel();
                Assert.Equal(1, levels.ActiveLevel);
                Assert.True(levels.ChangedLevel);
                Assert.Equal(new Vector2(1024, 2400), levels.TeamSpawn_Red);
                Assert.Equal(new Vector2(4096, 2400), levels.TeamSpawn_Blue);
                // The wall's geometry is no longer in the simulator, so the old level's geoms were
                // removed.
                Assert.False(Touches(SwampWall));

                // A second change returns to level 0 and rebuilds its wall.
                levels.ChangeLevel();
                Assert.Equal(0, levels.ActiveLevel);
                Assert.Equal(new Vector2(972, 760), levels.TeamSpawn_Red);
                Assert.True(Touches(SwampWall));
            }
        }

        [Fact]
        public void AnimationControlKeepsThePlayingClipAndStartsANewOneAtItsFirstFrame()
        {
            // Going by the assertions, these clips run from frame 1 to frame 3, and one 11 ms
            // update moves them a frame.
            Animation run = new Animation("Run", null, new Point(10, 10), new Point(3, 1), 10, 1, 3, true);
            Animation idle = new Animation("Idle", null, new Point(10, 10), new Point(3, 1), 10, 1, 3, true);
            AnimationControl control = new AnimationControl();

            control.PlayAnimation(run);
            control.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(11)));
            // Playing the clip already playing does not restart it, so frame 2 stays.
            control.PlayAnimation(run);
            Assert.Equal(2, control.FrameIndex);

            idle.FrameIndex = 3;
            // A different clip starts at its first frame, even though its own FrameIndex was left
            // at 3.
            control.PlayAnimation(idle);
            Assert.Same(idle, control.Animation);
            Assert.Equal(1, control.FrameIndex);

            // One that does not loop (the Squirrel's begin-fly) stops on its last frame, and on its
            // first when reversed.
            Animation once = new Animation("Once", null, new Point(10, 10), new Point(3, 1), 10, 1, 3, false);
            control.PlayAnimation(once);
            // Six updates would pass frame 3, but a clip that does not loop stops there. Reversed,
            // it stops at frame 1.
            for (int i = 0; i < 6; i++)
                control.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(11)));
            Assert.Equal(3, control.FrameIndex);
            once.Reversed = true;
            for (int i = 0; i < 6; i++)
                control.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(11)));
            Assert.Equal(1, control.FrameIndex);
        }

        [Fact]
        public void AScreenAnimationPlayedOnceFinishesOnItsLastFrameAndKeepsTheTextureItWasGiven()
        {
            // This is the ScreenSystem class, not the one above. Reverse is only switched to check
            // its setter before playing forward.
            RalvaVel.ScreenSystem.Animation once = new RalvaVel.ScreenSystem.Animation((Texture2D)null, 100f, 3, 3, 1, true);
            once.Initialize();
            once.Reverse = true;
            Assert.True(once.Reverse);
            once.Reverse = false;
            for (int i = 0; i < 4; i++)
                once.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(11)));
            Assert.True(once.IsFinished);
            // Four 11 ms updates finish it on frame 2, its last, so this class counts from 0.
            Assert.Equal(2, once.CurrentFrame);
        }

        // Steps the simulator with a small probe at the point: true if any geom touched it.
        private static bool Touches(Vector2 point)
        {
            return Touches(point, () => g.PhysicSimulator.Update(0.01f));
        }

        // A small probe at the point over the step given: true if any geom touched it.
        internal static bool Touches(Vector2 point, Action step)
        {
            // The body has radius 5 and mass 1. IgnoreGravity keeps it from falling during the
            // step.
            Body body = BodyFactory.Instance.CreateCircleBody(g.PhysicSimulator, 5, 1);
            body.Position = point;
            body.IgnoreGravity = true;
            Geom probe = GeomFactory.Instance.CreateCircleGeom(g.PhysicSimulator, body, 5, 5);
            bool touched = false;
            // Returning false drops the contact, so the probe neither pushes nor is pushed.
            probe.OnCollision += (self, other, contacts) => { touched = true; return false; };
            step();
            // Removing the probe leaves the simulator as it was for later probes and level
            // changes.
            g.PhysicSimulator.Remove(probe);
            g.PhysicSimulator.Remove(body);
            return touched;
        }
    }
}
