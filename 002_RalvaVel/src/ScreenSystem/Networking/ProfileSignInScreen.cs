using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Makes sure a profile is signed in on the controlling pad before a session is hosted or
    /// looked for: it brings up the Guide's sign-in once, and goes when the Guide has closed.
    /// </summary>
    class ProfileSignInScreen : GameScreen
    {
        #region Fields

        NetworkSessionType sessionType;
        bool askedGuide;

        #endregion

        public ProfileSignInScreen(NetworkSessionType sessionType)
        {
            this.sessionType = sessionType;
            IsPopup = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsExiting || Guide.IsVisible)
                return;

            PlayerIndex playerIndex = ControllingPlayer ?? Globals.g.ControllingPlayer;

            if (!askedGuide && Gamer.SignedInGamers[playerIndex] == null)
            {
                // System link is played on a local profile; any other session type needs LIVE.
                Guide.ShowSignIn(1, sessionType != NetworkSessionType.SystemLink);
                askedGuide = true;
            }
            else
            {
                ExitScreen();
            }
        }
    }
}
