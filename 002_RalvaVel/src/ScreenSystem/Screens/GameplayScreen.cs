#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// The multiplayer match: the twin of SinglePlayerScreen, played through the GameManager. A
    /// network game can't stop, so the pause menu opens over a match that runs on.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        NetworkSession networkSession;
        int level;
        GameManager.Team team;
        float time;

        #endregion

        #region Initialization

        /// <summary>
        /// The level and round length the lobby chose, in seconds, and the team picked there (None
        /// for a gamer who never saw the lobby; GameManager then balances the teams).
        /// </summary>
        public GameplayScreen(NetworkSession networkSession, int level, GameManager.Team team, float time)
        {
            this.networkSession = networkSession;
            this.level = level;
            this.team = team;
            this.time = time;

            // The game type is set in the constructor, before LoadContent runs InitializeGame.
            Globals.g.GameType = GameType.MultiPlayer;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            Globals.g.Game.InitializeGame(networkSession, level, team, time, GameType.MultiPlayer);
            networkSession.GamerLeft += GamerLeft;

            // The load takes a while; the first Update must not see it as one long step.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            networkSession.GamerLeft -= GamerLeft;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// A gamer who left is taken out of the match.
        /// </summary>
        void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (e.Gamer.Tag is RalvaVel.GameObjects.Players.BasePlayer)
                Globals.g.GameManager.RemoveRemotePlayer(e.Gamer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Shared so that game code can tell when a popup such as the pause menu has focus.
            Globals.g.OtherScreenHasFocus = otherScreenHasFocus;

            // An exiting match has left its session, so it sends and reads nothing more.
            if (!IsExiting)
                Globals.g.GameManager.Update(gameTime);
        }

        /// <summary>
        /// Back or Start, or unplugging the pad that played, opens the pause menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // The loading screen hands the match no controlling player; the pad that pressed Start
            // plays it.
            PlayerIndex playerIndex = ControllingPlayer ?? Globals.g.ControllingPlayer;

            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession), playerIndex);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Globals.g.Game.GraphicsDevice.Clear(Color.CornflowerBlue);

            Globals.g.GameManager.Draw(gameTime);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
