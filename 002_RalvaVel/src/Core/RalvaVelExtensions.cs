using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.GameObjects.Players;

using Microsoft.Xna.Framework.GamerServices;

namespace RalvaVel.Core
{
	#region Extenstions

	public static class PlayerIndexExtensions
	{
		/// <summary>
		/// Checks if this player is allowed to purchase this game.
		/// </summary>
		public static Boolean CanBuyGame(this PlayerIndex player)
		{
			// Each helper returns false, or an empty gamertag, when no gamer is signed in on this
			// pad, so callers never have to check for null.
			SignedInGamer gamer = Gamer.SignedInGamers[player];

			if (gamer == null)
				return false;

			return gamer.Privileges.AllowPurchaseContent;
		}


		/// <summary>
		/// Checks if this player is allowed to play online.
		/// </summary>
		public static Boolean CanPlayOnline(this PlayerIndex player)
		{
			SignedInGamer gamer = Gamer.SignedInGamers[player];

			if (gamer == null)
				return false;

			return gamer.Privileges.AllowOnlineSessions;
		}


		/// <summary>
		/// Checks if this player is signed-in as a guest account.
		/// </summary>
		public static Boolean IsGuest(this PlayerIndex player)
		{
			SignedInGamer gamer = Gamer.SignedInGamers[player];

			if (gamer == null)
				return false;

			return gamer.IsGuest;
		}


		/// <summary>
		/// Checks if this player is signed-in to Live.
		/// </summary>
		public static Boolean SignedInToLive(this PlayerIndex player)
		{
			SignedInGamer gamer = Gamer.SignedInGamers[player];

			if (gamer == null)
				return false;

			return gamer.IsSignedInToLive;
		}


		/// <summary>
		/// Gets this player's gamertag.
		/// </summary>
		public static String GetGamerTag(this PlayerIndex player)
		{
			SignedInGamer gamer = Gamer.SignedInGamers[player];

			if (gamer == null)
				return "";

			return gamer.Gamertag;
		}

		/// <summary>
		/// Unlike the helpers above, this returns null when nobody is signed in on the pad.
		/// </summary>
		public static SignedInGamer GetGamer(this PlayerIndex player)
		{
			return Gamer.SignedInGamers[player];
		}
	}
#endregion

    /// <summary>
    /// This is a base class that schoudnt be usede for anything except providing a Base for TextEntryBox and TextFeedBack
    /// </summary>
    public class Feedback
    {
        /// <summary>
        /// Picks which list the message is removed from when it expires: the game's list if true,
        /// the game manager's otherwise.
        /// </summary>
        protected bool systemFeedback;

        private float m_Timer;
        private float MaxTimer = 6.0f;
        /// <summary>
        /// Setting this also restarts the countdown from the new maximum.
        /// </summary>
        public float _MaxTimer { get { return MaxTimer; } set { MaxTimer = value; m_Timer = MaxTimer; } }
        public float Timer { get { return m_Timer; } }
        private float FadeTimer = 1.0f;
        protected float Alpha = 1.0f;

        public Feedback()
        {
            m_Timer = MaxTimer;
        }

        public void Update(GameTime gameTime)
        {
			
			m_Timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // In the last FadeTimer second, alpha equals the seconds left, so it fades linearly
            // from 1 to 0. This only holds while FadeTimer is 1.
            if (m_Timer < FadeTimer)
            {
                if (m_Timer <= 0.0f)
                {
                    // Removes itself from the list, so the list must not be walked with foreach
                    // while Update runs.
                    RemoveFeedback(systemFeedback);
                }

                // After removal, alpha can fall to zero or below on the last frame.
                Alpha = m_Timer;
            }


        }
		/// <summary>
		/// Must be overriden with derived class behaviour
		/// You should also specify what the y offset to item from the last. (when a list of them show up)
		/// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spritebatch, int yPos)
        {
        }
        private void RemoveFeedback(bool sysFeed)
        {
            //if the feedback is from the system. remove it from gramp as that is where we put them.
            if (sysFeed)
                RalvaVel.Globals.g.Game.FeedBackList.Remove(this);
            else
                RalvaVel.Globals.g.GameManager.FeedBackList.Remove(this);
        }
    }
}
