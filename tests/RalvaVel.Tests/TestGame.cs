using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Networking;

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

        public static T Screen<T>() where T : GameScreen
        {
            return s_Driver.Screen<T>();
        }

        #region System link

        /// <summary>
        /// As StartUpScreen leaves the game for a session: a profile signed in on pad one and no
        /// screens, and a port range of the test's own, so no running game answers its searches.
        /// </summary>
        public static void SignInWithoutScreens()
        {
            Environment.SetEnvironmentVariable("RALVAVEL_NET_PORT", (40000 + Environment.ProcessId % 20000).ToString());
            Guide.ShowSignIn(1, false);
            g.ControllingPlayer = PlayerIndex.One;
            foreach (GameScreen screen in g.ScreenManager.GetScreens())
                g.ScreenManager.RemoveScreen(screen);
        }

        /// <summary>
        /// The session the game keeps as a service, or null.
        /// </summary>
        public static NetworkSession GameSession
        {
            get { return (NetworkSession)s_Driver.Game.Services.GetService(typeof(NetworkSession)); }
        }

        /// <summary>
        /// The gamer of the other machine, which the test's own session plays.
        /// </summary>
        public static SignedInGamer[] OtherGamer()
        {
            return new[] { new SignedInGamer("Other" + Environment.ProcessId, PlayerIndex.Two) };
        }

        /// <summary>
        /// Leaves the other machine's session and the game's, and locks the trial again.
        /// </summary>
        public static void EndSystemLink(NetworkSession other)
        {
            if (other != null)
                other.Dispose();
            GameCore game = s_Driver.Game;
            foreach (NetworkSessionComponent component in game.Components.OfType<NetworkSessionComponent>().ToArray())
                game.Components.Remove(component);
            NetworkSession session = GameSession;
            if (session != null)
            {
                game.Services.RemoveService(typeof(NetworkSession));
                session.Dispose();
            }
            Guide.SetLicenseForTests(true);
            Environment.SetEnvironmentVariable("RALVAVEL_NET_PORT", null);
        }

        #endregion
    }
}
