using System.Collections.Generic;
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
            List<Feedback> feed = Globals.g.Game.FeedBackList;
            for (int i = feed.Count - 1; i >= 0; i--)
            {
                feed[i].Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime)
        {
            List<Feedback> feed = Globals.g.Game.FeedBackList;
            Globals.g.SpriteBatch.Begin();
            for (int i = feed.Count - 1; i >= 0; i--)
            {
                feed[i].Draw(gameTime, Globals.g.SpriteBatch, feed.Count - i - 1);
            }
            Globals.g.SpriteBatch.End();
        }
    }
}
