using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RalvaVel.ScreenSystem;
using Stubs.Input;

namespace RalvaVel.Tests
{
    /// <summary>
    /// Drives the real game a frame at a time, created as Program.Main creates it with
    /// --virtual-pad, over a storage folder of its own (needs DISPLAY and ALSOFT_DRIVERS=null).
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        public readonly GameCore Game;
        public readonly VirtualGamePad Pad;
        public readonly string StorageFolder;

        public GameDriver()
        {
            StorageFolder = Path.Combine(Path.GetTempPath(), "ralvavel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(StorageFolder);
            Environment.SetEnvironmentVariable("RALVAVEL_STORAGE", StorageFolder);
            // A game another test disposed may have shut the sound down as well.
            ResetSound();
            Game = new GameCore();
            Pad = new VirtualGamePad(Game);
            Game.Components.Add(Pad);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Runs frames until the condition holds; false if it never did.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Game.RunOneFrame();
            }
            return condition();
        }

        /// <summary>The topmost screen of the given type, or null.</summary>
        public T Screen<T>() where T : GameScreen
        {
            return Globals.g.ScreenManager == null ? null : Globals.g.ScreenManager.GetScreens().OfType<T>().LastOrDefault();
        }

        /// <summary>Presses and releases a button, a few frames each.</summary>
        public void Press(Buttons button)
        {
            Pad.SetButton(button, true);
            Frames(3);
            Pad.SetButton(button, false);
            Frames(3);
        }

        /// <summary>
        /// MonoGame shuts its OpenAL device down with a game but starts it only once a process:
        /// mark the sound system uninitialized so that the next game opens it again (an open
        /// device is kept).
        /// </summary>
        internal static void ResetSound()
        {
            typeof(Microsoft.Xna.Framework.Audio.SoundEffect)
                .GetField("_systemState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        }

        public void Dispose()
        {
            Game.Dispose();
            ResetSound();
            Environment.SetEnvironmentVariable("RALVAVEL_STORAGE", null);
            try { Directory.Delete(StorageFolder, true); } catch (IOException) { }
        }
    }
}
