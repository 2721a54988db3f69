/*
 * Drives the game's menus through a GameDriver, pressing virtual pad buttons or raising key
 * events, then checks which screen is on top, what the audio engine holds and what the settings
 * file contains. Each test starts from a fresh driver brought to the main menu and disposes it at
 * the end. Menu entries are reached by counting DPadDown presses from the first entry, so the
 * helpers assume the cursor starts there. Deleting the settings file before leaving a screen lets
 * a test tell whether leaving wrote it at all.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core.ScreenSystem.Screens;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Screens;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// The main menu and the options as a player goes through them with the pad.
    /// Main menu: Practice, Find Game, Host Game, Options, Credits, Exit Game.
    /// Options: Customize, Controls, Sound, Screen Size, Change Storage Device.
    /// </summary>
    public class MenuTests
    {
        static GameDriver ToMainMenu()
        {
            GameDriver driver = new GameDriver();
            StartTests.ToMainMenu(driver);
            return driver;
        }

        static void Down(GameDriver driver, int times)
        {
            for (int i = 0; i < times; i++)
                driver.Press(Buttons.DPadDown);
        }

        /// <summary>
        /// From the main menu to the options entry given, opened with A.
        /// </summary>
        static void OpenOption(GameDriver driver, int entry)
        {
            // Three steps down from the first entry land on Options. The type check fails here,
            // before the wrong entry is opened, if the main menu changes.
            Down(driver, 3);
            driver.Press(Buttons.A);
            Assert.IsType<OptionsMenuScreen>(Top());
            Down(driver, entry);
            driver.Press(Buttons.A);
        }

        static GameScreen Top()
        {
            // The last screen in the list is the one on top. Tests compare its type after each
            // press to see where input went.
            return g.ScreenManager.GetScreens().Last();
        }

        static string SettingsFile(GameDriver driver)
        {
            return Path.Combine(driver.StorageFolder, "RalvaVel", "Settings.xml");
        }

        static float CategoryVolume(string category)
        {
            AudioCategory audioCategory = g.Game.AudioManager.audioEngine.GetCategory(category);
            // Reads the first element of AudioCategory's private _volume array, so the test sees
            // the value the category itself holds rather than the game's setting.
            return ((float[])typeof(AudioCategory).GetField("_volume", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audioCategory))[0];
        }

        /// <summary>
        /// Holds a key as an SDL key event does between frames (MonoGame's keyboard list, then the
        /// window's key event), then lets it go.
        /// </summary>
        static void PressKey(GameDriver driver, Keys key)
        {
            // The key is added to Keyboard's private static list and also raised as a window
            // event, with three frames held and three released. That gives the menus a down state
            // and an up state to read as one press.
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            keys.Add(key);
            KeyEvent(driver, "OnKeyDown", key);
            driver.Frames(3);
            keys.Remove(key);
            KeyEvent(driver, "OnKeyUp", key);
            driver.Frames(3);
        }

        static void KeyEvent(GameDriver driver, string name, Keys key)
        {
            typeof(GameWindow).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(driver.Game.Window, new object[] { new InputKeyEventArgs(key) });
        }

        [Fact]
        public void AKeyThatThePadFollowsIsOnePressInTheMenus()
        {
            using (GameDriver driver = ToMainMenu())
            {
                // The head is read first so the test can show Space acted only once. A second A
                // inside PlayerCreation changes the head, as the next test's A, A, B shows.
                int head = g.settings.SquirrelPlayerHead;
                Down(driver, 3);
                PressKey(driver, Keys.Space);
                Assert.IsType<OptionsMenuScreen>(Top());
                PressKey(driver, Keys.Space);
                Assert.IsType<PlayerCreation>(Top());
                Assert.Equal(head, g.settings.SquirrelPlayerHead);
                PressKey(driver, Keys.Back);
                Assert.IsType<OptionsMenuScreen>(Top());
                PressKey(driver, Keys.Escape);
                Assert.IsType<MainMenuScreen>(Top());
            }
        }

        [Fact]
        public void SoundVolumeReachesItsCategoryAndIsSavedOnLeaving()
        {
            using (GameDriver driver = ToMainMenu())
            {
                OpenOption(driver, 2);
                Assert.IsType<SoundOptions>(Top());
                Down(driver, 1);
                driver.Press(Buttons.DPadLeft);
                driver.Press(Buttons.DPadLeft);
                // The asserts expect two left presses to take the music setting to 98. The
                // category then holds 0.98, compared to three decimal places.
                Assert.Equal(0.98f, CategoryVolume("Music"), 3);

                driver.Press(Buttons.B);
                Assert.IsType<OptionsMenuScreen>(Top());
                // Leaving with B is what saves: the file holds 98 once OptionsMenuScreen is back
                // on top.
                Assert.Equal(98, StartTests.ReadSettings().MusicVolume);
            }
        }

        [Fact]
        public void HeadAndPresetAreSavedOnlyWhenChanged()
        {
            using (GameDriver driver = ToMainMenu())
            {
                File.Delete(SettingsFile(driver));
                OpenOption(driver, 0);
                Assert.IsType<PlayerCreation>(Top());
                driver.Press(Buttons.B);
                Assert.False(File.Exists(SettingsFile(driver)));
                // The first A reopens Customize, since the cursor is still on it. The second A
                // changes the head, so leaving with B saves head 1.
                driver.Press(Buttons.A);
                driver.Press(Buttons.A);
                driver.Press(Buttons.B);
                Assert.Equal(1, StartTests.ReadSettings().SquirrelPlayerHead);

                File.Delete(SettingsFile(driver));
                Down(driver, 1);
                driver.Press(Buttons.A);
                Assert.IsType<Controls>(Top());
                // A on the entry the cursor starts on leaves the preset as it was, so B writes no
                // file. One step down and then A picks the preset that is saved as 2.
                driver.Press(Buttons.A);
                driver.Press(Buttons.B);
                Assert.False(File.Exists(SettingsFile(driver)));
                driver.Press(Buttons.A);
                Down(driver, 1);
                driver.Press(Buttons.A);
                driver.Press(Buttons.B);
                Assert.Equal(2, StartTests.ReadSettings().Preset);
            }
        }

        [Fact]
        public void InTrialHostGameDoesNothingAndExitLeadsToTheBuyScreen()
        {
            using (GameDriver driver = ToMainMenu())
            {
                bool exiting = false;
                // Cancelling the exit keeps the game running, so the test can go on and dispose
                // the driver. The flag records that an exit was asked for.
                driver.Game.Exiting += (sender, e) => { exiting = true; e.Cancel = true; };
                Down(driver, 2);
                driver.Press(Buttons.A);
                driver.Frames(20);
                Assert.IsType<MainMenuScreen>(Top());

                driver.Press(Buttons.B);
                Assert.IsType<MessageBoxScreen>(Top());
                driver.Press(Buttons.A);
                Assert.IsType<BuyScreen>(Top());
                Assert.Null(driver.Screen<BackgroundScreen>());
                // The Buy screen takes input after 0.1 s; A asks the marketplace, which buys nothing.
                driver.Frames(10);
                driver.Press(Buttons.A);
                Assert.False(exiting);
                driver.Press(Buttons.B);
                Assert.True(exiting);
            }
        }

        [Fact]
        public void WithTheLicenceExitQuitsAfterTheConfirm()
        {
            // The licence flag is set to false here and back to true in finally, so a failing
            // assert still leaves later tests the state they start from.
            Guide.SetLicenseForTests(false);
            try
            {
                using (GameDriver driver = ToMainMenu())
                {
                    bool exiting = false;
                    driver.Game.Exiting += (sender, e) => { exiting = true; e.Cancel = true; };
                    // With this setting, B then A quits straight after the confirm, with no Buy
                    // screen.
                    driver.Press(Buttons.B);
                    Assert.False(exiting);
                    driver.Press(Buttons.A);
                    Assert.True(exiting);
                    Assert.Null(driver.Screen<BuyScreen>());
                }
            }
            finally
            {
                Guide.SetLicenseForTests(true);
            }
        }
    }
}
