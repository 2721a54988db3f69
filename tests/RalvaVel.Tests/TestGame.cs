using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Globals;

namespace RalvaVel.Tests
{
    /// <summary>
    /// A game kept from one test to the next, driven by a GameDriver and started by its first frame:
    /// each test takes it on from where the last one left it. A game made since (another test's
    /// GameDriver, or a bare Game whose disposal shut the sound down) holds the globals or
    /// MonoGame's current game, so then a new one is made.
    /// </summary>
    static class TestGame
    {
        static GameDriver s_Driver;

        // MonoGame's last made game, null once it is disposed.
        static readonly FieldInfo s_CurrentGame = typeof(Game).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);

        public static GameCore Game
        {
            get
            {
                if (s_Driver == null || g.Game != s_Driver.Game || s_CurrentGame.GetValue(null) != s_Driver.Game)
                {
                    s_Driver = new GameDriver();
                    s_Driver.Frames(1);

                    // SDL tells the game of the pad a few frames later; presses before are lost.
                    s_Driver.RunUntil(() => GamePad.GetState(PlayerIndex.One).IsConnected);
                    s_Driver.Frames(3);
                }
                return s_Driver.Game;
            }
        }

        /// <summary>
        /// Presses and releases buttons of the pad one after another.
        /// </summary>
        public static void Press(params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
                s_Driver.Press(button);
        }

        public static void Frames(int count)
        {
            s_Driver.Frames(count);
        }
    }
}
