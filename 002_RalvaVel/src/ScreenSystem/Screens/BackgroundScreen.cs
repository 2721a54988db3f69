/*
 * Draws the title screen texture stretched over the whole viewport. It fades in and out over half
 * a second using the screen's transition alpha. A ContentManager owned by the screen loads the
 * texture, so UnloadContent releases only this screen's content.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RalvaVel.Globals;

namespace RalvaVel.ScreenSystem.Screens
{
    class BackgroundScreen : GameScreen
    {

        ContentManager content;
        Texture2D backgroundTexture;
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (content == null)
            {
                // Created only on the first load, so reloading reuses the same manager.
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            backgroundTexture = content.Load<Texture2D>(@"Screen\titleScreen");
             
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the base update from treating this
            // screen as covered, so it stays visible beneath other screens.
            base.Update(gameTime, otherScreenHasFocus, false);
            
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            byte fade = TransitionAlpha;

            // Opaque blending ignores alpha, so the fade darkens the colour toward black instead
            // of making the texture transparent.
            g.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            g.SpriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));
            g.SpriteBatch.End();
        }
    }
}
