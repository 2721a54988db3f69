using Microsoft.Xna.Framework;
using RalvaVel.Core;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Shows the session's messages ("'{0}' joined the game.") as rows of the game's own feed,
    /// GameCore.FeedBackList, which the game updates and draws over every screen. Update and Draw
    /// do the same for LoadingScreen while a load holds the game loop up.
    /// </summary>
    class MessageDisplay : IMessageDisplay
    {
        /// <summary>
        /// A row of the game's feed, which takes itself out of that list when it has faded.
        /// </summary>
        class SystemFeedback : SessionFeedback
        {
            public SystemFeedback(string message)
                : base(message, "", Color.LightYellow)
            {
                systemFeedback = true;
            }
        }

        public void ShowMessage(string message, params object[] parameters)
        {
            Globals.g.Game.FeedBackList.Add(new SystemFeedback(string.Format(message, parameters)));
        }

        public void Update(GameTime gameTime)
        {
            Globals.g.Game.UpdateFeedBack(gameTime);
        }

        public void Draw(GameTime gameTime)
        {
            Globals.g.SpriteBatch.Begin();
            Globals.g.Game.DrawFeedBack(gameTime);
            Globals.g.SpriteBatch.End();
        }
    }
}
