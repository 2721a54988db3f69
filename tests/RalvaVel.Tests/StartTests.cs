/*
 * Drives the game from its first frame through the two logos, the title and Start, checking which
 * screen is up at each point. ToTitle skips the logos with A and waits for the title. ToMainMenu
 * then writes a settings file and presses Start, so the start finds saved settings and goes
 * straight to the main menu. Without a saved file, Start shows the screen-size choice first, and
 * its result is written and read back with ReadSettings. Other tests use these helpers to reach
 * the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem.Screens;
using RalvaVel.Core.ScreenSystem.Screens;
using Xunit;

namespace RalvaVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void LogosLeadToTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Frames(1);
                // The first frame shows the first logo; left alone, the logos give way to the
                // title within 3000 frames.
                Assert.NotNull(driver.Screen<LogoWELVEREX>());
                Assert.True(driver.RunUntil(() => driver.Screen<StartUpScreen>() != null && driver.Screen<LogoSG>() == null, 3000));
            }
        }

        /// <summary>
        /// Skips both logos with A, as a player may, and waits for "Press Start".
        /// </summary>
        internal static void ToTitle(GameDriver driver)
        {
            // One frame first, so the first logo is up to take the presses; each A skips one logo.
            driver.Frames(1);
            driver.Press(Buttons.A);
            driver.Press(Buttons.A);
            Assert.True(driver.RunUntil(() => driver.Screen<StartUpScreen>() != null && driver.Screen<LogoSG>() == null));
        }

        /// <summary>
        /// A settings file on the driver's storage folder, as an earlier start left it.
        /// </summary>
        internal static void SaveSettings(float screenScale)
        {
            // Ends the selector call at once, so a storage device for pad one is set before the
            // file is written.
            g.StorageDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
            Settings saved = new Settings();
            saved.ScreenScale = screenScale;
            saved.WriteData();
        }

        /// <summary>
        /// The settings file as the next start reads it.
        /// </summary>
        internal static Settings ReadSettings()
        {
            Settings read = new Settings();
            Assert.True(read.ReadData());
            return read;
        }

        /// <summary>
        /// The title, a settings file saved with the given screen scale, and Start: the main menu.
        /// </summary>
        internal static void ToMainMenu(GameDriver driver, float screenScale = 1f)
        {
            ToTitle(driver);
            // Saved after the title is up and before Start, so the Start press finds the file.
            SaveSettings(screenScale);
            driver.Press(Buttons.Start);
            Assert.True(driver.RunUntil(() => driver.Screen<MainMenuScreen>() != null, 100));
        }

        [Fact]
        public void StartWithSavedSettingsReachesTheMainMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                ToMainMenu(driver, 0.9f);
                Assert.Null(driver.Screen<ScreenSize>());
                Assert.Equal(0.9f, g.settings.ScreenScale);
            }
        }

        [Fact]
        public void FirstStartAsksTheScreenSizeAndSavesIt()
        {
            using (GameDriver driver = new GameDriver())
            {
                ToTitle(driver);
                driver.Press(Buttons.Start);
                Assert.True(driver.RunUntil(() => driver.Screen<ScreenSize>() != null, 100));
                Assert.Null(driver.Screen<MainMenuScreen>());

                driver.Press(Buttons.DPadLeft);
                driver.Press(Buttons.DPadLeft);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.A);
                Assert.True(driver.RunUntil(() => driver.Screen<MainMenuScreen>() != null, 100));
                // Read back from the file, as the next start would read it, to three decimal
                // places.
                Assert.Equal(0.98f, ReadSettings().ScreenScale, 3);
            }
        }
    }
}
