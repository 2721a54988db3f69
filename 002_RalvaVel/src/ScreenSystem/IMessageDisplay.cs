using Microsoft.Xna.Framework;

namespace RalvaVel.ScreenSystem
{
    /// <summary>
    /// A service that shows short messages over the screens; LoadingScreen keeps it updated and
    /// drawn while its loader thread blocks the game loop.
    /// </summary>
    interface IMessageDisplay
    {
        void ShowMessage(string message, params object[] parameters);
        void Update(GameTime gameTime);
        void Draw(GameTime gameTime);
    }
}
