using System;
using Microsoft.Xna.Framework;

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// Custom event args so we can pass the player information along
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so the value is fixed for the life of the event.
        /// </summary>
        private PlayerIndex playerIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerIndexEventArgs"/> class
        /// </summary>
        /// <param name="playerIndex">Which player we are interested in</param>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the PlayerIndex, which tells you what player
        /// this event is related to
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
