/*
 * Exercises front-end pieces without a running game. Settings are saved to and read from a storage
 * device that the Guide selector opens over a temporary folder named in RALVAVEL_STORAGE.
 * InputState's menu queries are fed made-up keyboard and pad states. Each test gets its own
 * folder, and Dispose clears the global device, restores the variable and deletes the folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem;
using Xunit;

namespace RalvaVel.Tests
{
    public class FrontEndTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's settings file apart.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ralvavel-settings-" + Guid.NewGuid());
        readonly string m_OldStorage = Environment.GetEnvironmentVariable("RALVAVEL_STORAGE");

        public void Dispose()
        {
            // g.StorageDevice is static, so it is cleared here for whichever test runs next.
            g.StorageDevice = null;
            Environment.SetEnvironmentVariable("RALVAVEL_STORAGE", m_OldStorage);
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        void ChooseDevice()
        {
            // The variable is set before the selector runs, so the device it returns is over this
            // test's folder.
            Environment.SetEnvironmentVariable("RALVAVEL_STORAGE", m_Folder);
            g.StorageDevice = Guide.EndShowStorageDeviceSelector(
                Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
        }

        [Fact]
        public void SettingsWrittenAndReadBackKeepEveryField()
        {
            ChooseDevice();
            Settings saved = new Settings();
            saved.BearPlayerHead = 1;
            saved.TigerPlayerHead = 2;
            saved.SquirrelPlayerHead = 3;
            saved.SoundVolume = 40;
            saved.MusicVolume = 50;
            saved.AmbientVolume = 60;
            saved.VoiceEnabled = true;
            saved.ScreenScale = 0.9f;
            saved.Preset = 2;
            saved.WriteData();

            Settings read = new Settings();
            Assert.True(read.ReadData());
            // The values are boxed and compared by type as well as value, so 0.9f must stay a
            // float.
            Assert.Equal(new object[] { 1, 2, 3, 40, 50, 60, true, 0.9f, 2 },
                new object[] { read.BearPlayerHead, read.TigerPlayerHead, read.SquirrelPlayerHead,
                    read.SoundVolume, read.MusicVolume, read.AmbientVolume, read.VoiceEnabled,
                    read.ScreenScale, read.Preset });
        }

        [Fact]
        public void ReadDataWithoutDeviceOrFileKeepsWorkingValues()
        {
            Settings settings = new Settings();
            // With no device chosen, ReadData fails.
            Assert.False(settings.ReadData());

            ChooseDevice();
            // With a device but no file yet, it also fails, and the defaults below stay unchanged.
            Assert.False(settings.ReadData());
            Assert.Equal(1f, settings.ScreenScale);
            Assert.Equal(100, settings.SoundVolume);
            Assert.Equal(1, settings.Preset);
        }

        [Fact]
        public void MenuQueriesAnswerANewPressOnceAndNotAHeldButton()
        {
            InputState input = new InputState();
            PlayerIndex player;
            GamePadState[] none = new GamePadState[4];
            GamePadState[] aOnTwo = new GamePadState[4];
            // Index 1 is PlayerIndex.Two; the other three states are defaults.
            aOnTwo[1] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A);

            input.Update(new KeyboardState(), aOnTwo);
            Assert.True(input.IsMenuSelect(null, out player));
            // A null player asks about every player, and the out value reports which one pressed.
            Assert.Equal(PlayerIndex.Two, player);
            Assert.False(input.IsMenuSelect(PlayerIndex.One, out player));

            input.Update(new KeyboardState(), aOnTwo);
            // The same state a second time counts as a held button, not a new press.
            Assert.False(input.IsMenuSelect(null, out player));

            // The keyboard serves every player who has no pad.
            input.Update(new KeyboardState(Keys.Down), aOnTwo);
            Assert.True(input.IsMenuDown(PlayerIndex.Three));
            // Two has a pad state of its own, so the keyboard does not count for it.
            Assert.False(input.IsMenuDown(PlayerIndex.Two));
            input.Update(new KeyboardState(Keys.Down), none);
            // Down was already held in the previous update, so for Three this is no new press.
            Assert.False(input.IsMenuDown(PlayerIndex.Three));
        }
    }
}
