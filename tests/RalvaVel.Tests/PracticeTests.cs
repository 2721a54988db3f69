using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core;
using RalvaVel.Core.ScreenSystem.Screens;
using RalvaVel.GameObjects;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem.Screens;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// The practice course as a player goes through it with the pad: Practice on the main menu,
    /// a class (Squirrel, Bear, Tiger), the targets, and the grade.
    /// </summary>
    public class PracticeTests
    {
        // Title, then the main menu.
        static void ToMainMenu(GameDriver driver)
        {
            // One update a frame, whatever a frame costs here.
            driver.Game.MaxElapsedTime = driver.Game.TargetElapsedTime;
            StartTests.ToMainMenu(driver);
        }

        // Practice on the main menu, and the class that many presses of Down reach.
        static SinglePlayerManager Practice(GameDriver driver, int classDowns)
        {
            driver.Press(Buttons.A);
            Assert.True(driver.RunUntil(() => driver.Screen<ClassSelection>() != null, 500));
            // Its header, once it has faded in, is white over the shadow a pixel down and right.
            ClassSelection selection = driver.Screen<ClassSelection>();
            Assert.True(driver.RunUntil(() => selection.TransitionAlpha == 255, 120));
            driver.Frames(1);
            Assert.True(HeaderIsWhiteOverItsShadow());
            for (int i = 0; i < classDowns; i++)
                driver.Press(Buttons.DPadDown);
            driver.Press(Buttons.A);
            Assert.Null(driver.Screen<ClassSelection>());
            return g.spManager;
        }

        // In the frame drawn last, the bright pixels of the header "Class Selection" against the
        // dark pixels right below and right of one of them: as many when the shadow covers the
        // header, far fewer when the header covers the shadow.
        static bool HeaderIsWhiteOverItsShadow()
        {
            Vector2 size = g.MenuFont28.MeasureString("Class Selection");
            Rectangle box = new Rectangle(640 - (int)size.X / 2, 145 - (int)size.Y / 2, (int)size.X + 2, (int)size.Y + 2);
            Color[] pixels = new Color[box.Width * box.Height];
            g.Game.RenderTarget.GetData(0, box, pixels, 0, pixels.Length);
            Func<int, int, bool> bright = (x, y) => pixels[y * box.Width + x].R > 200 && pixels[y * box.Width + x].B > 200;
            int white = 0, shadow = 0;
            for (int y = 1; y < box.Height; y++)
                for (int x = 1; x < box.Width; x++)
                {
                    if (bright(x, y))
                        white++;
                    else if (bright(x - 1, y - 1) && pixels[y * box.Width + x].B < 60)
                        shadow++;
                }
            return white > 100 && shadow * 2 < white;
        }

        // Fires with the button while holding a target still where the shot of a player facing
        // right meets it, until the condition holds.
        static bool ShootUntil(GameDriver driver, Buttons button, Target target, Func<bool> condition)
        {
            Vector2 spot = g.spManager.Player.Position + new Vector2(150, 0);
            target.theBody.Position = spot;
            driver.Pad.SetButton(button, true);
            driver.Frames(3);
            driver.Pad.SetButton(button, false);
            return driver.RunUntil(() => { target.theBody.Position = spot; return condition(); }, 300);
        }

        [Fact]
        public void EachClassStandsOnTheLevelAndItsShotsTakeTheTargets()
        {
            int[] targets = { 12, 10, 12 };
            using (GameDriver driver = new GameDriver())
            {
                ToMainMenu(driver);
                for (int classDowns = 0; classDowns < 3; classDowns++)
                {
                    SinglePlayerManager practice = Practice(driver, classDowns);
                    Assert.Equal(targets[classDowns], practice.Targets.Count);

                    // It lands on the plank under the red spawn and stays there.
                    Assert.True(driver.RunUntil(() => !practice.Player.CurrentClass.Jumping, 200));
                    driver.Frames(30);
                    Vector2 standing = practice.Player.Position;
                    Assert.False(practice.Player.CurrentClass.Jumping);
                    Assert.Equal(972f, standing.X, 1);
                    Assert.InRange(standing.Y, 760f - 150f, 888f);

                    // The primary fire breaks a target, with its particles.
                    Target first = practice.Targets[0];
                    Assert.True(ShootUntil(driver, Buttons.RightTrigger, first, () => !practice.Targets.Contains(first)));
                    Assert.True(first.Hp <= 0);
                    Assert.Equal(targets[classDowns] - 1, practice.Targets.Count);
                    Assert.Contains(new[] { "Target1", "Target2", "Target3", "Target4" },
                        name => g.ParticleManager.GetTriggerFromName(name).ParticleEffect.ActiveParticlesCount > 0);

                    // The secondary fire (nuts, bees, tongue) takes health too.
                    Target second = practice.Targets[0];
                    driver.Frames(60);
                    Assert.True(ShootUntil(driver, Buttons.RightShoulder, second, () => second.Hp < 10));
                    // The target a nut hits takes its area damage once.
                    if (classDowns == 0)
                        Assert.Equal(10 - ((XMLreader.xmlClassLight)practice.Player.CurrentClass.Class).NutDamage, second.Hp);

                    // Start pauses; Leave Practice goes back to the main menu.
                    driver.Press(Buttons.Start);
                    Assert.NotNull(driver.Screen<SpPauseMenuScreen>());
                    driver.Press(Buttons.DPadDown);
                    driver.Press(Buttons.A);
                    Assert.True(driver.RunUntil(() => driver.Screen<MainMenuScreen>() != null && driver.Screen<SinglePlayerScreen>() == null, 500));
                }
            }
        }

        [Fact]
        public void BResetsTheCourseAndTheLastTargetLeadsToTheGrade()
        {
            using (GameDriver driver = new GameDriver())
            {
                ToMainMenu(driver);
                SinglePlayerManager practice = Practice(driver, 0);
                driver.Frames(30);
                practice.Targets[0].Hp = 0;
                Assert.True(driver.RunUntil(() => practice.Targets.Count == 11, 5));
                float clock = practice.GameTimer;
                Assert.True(clock > 0.2f);

                driver.Press(Buttons.B);
                Assert.Equal(12, practice.Targets.Count);
                Assert.True(practice.GameTimer < clock);

                // 40 s on the Squirrel's clock is a B (between 35 and 50 s); the grade comes half a
                // second after the last target.
                practice.GameTimer = 40f;
                foreach (Target target in practice.Targets)
                    target.Hp = 0;
                Assert.True(driver.RunUntil(() => practice.Targets.Count == 0, 5));
                driver.Frames(40);
                Assert.Null(driver.Screen<GradeScreen>());
                Assert.True(driver.RunUntil(() => driver.Screen<GradeScreen>() != null, 20));
                Assert.Equal(2, driver.Screen<GradeScreen>().Score);

                driver.Press(Buttons.A);
                Assert.True(driver.RunUntil(() => driver.Screen<MainMenuScreen>() != null, 500));
            }
        }
    }
}
