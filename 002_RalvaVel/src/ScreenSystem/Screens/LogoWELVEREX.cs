/*
 * Shows a splash logo centred on screen, fading with the screen transition, and starts the menu
 * music on the first Update. After four seconds, or on any key or button from the controlling
 * player, it exits and queues the LogoSG screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using RalvaVel.ScreenSystem;
using RalvaVel.Globals;

namespace RalvaVel.ScreenSystem.Screens
{
    internal class LogoWELVEREX : GameScreen
    {
        /// <summary>
        /// Seconds the logo stays before it advances on its own.
        /// </summary>
        const float MaxWait = 4.0f;

        ContentManager content;
        Texture2D Logo;

        float waitTimer = 0.0f;
        
        bool playedMusic = false;

        public LogoWELVEREX()
        {
            // The logo fades in over 2 s and out over 0.5 s.
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // The content manager is created once, and UnloadContent releases everything loaded
            // through it.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content/Screen");
            }
            Logo = content.Load<Texture2D>("WELVEREX");
        }
        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The flag makes the music start request happen only once, on the first Update.
            if (playedMusic == false)
            {
                RalvaVel.Globals.g.Game.AudioCaller.music_menu(RalvaVel.Core.SoundEngine.StateController.start);

                playedMusic = true;
            }

            waitTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (waitTimer >= MaxWait)
            {
                Exit();
            }

            PlayerIndex player;
            // Input also calls Exit, so the timeout and a key or button press can both fire, even
            // on the same frame.
            if (ScreenManager.input.IsAnyKeyPressed(ControllingPlayer, out player) || 
                ScreenManager.input.IsAnyButtonPressed(ControllingPlayer, out player))
            {
                Exit();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Integer division centres the logo. For example, a 1280x720 viewport with a 400x200
            // logo gives (640-200, 360-100) = (440, 260).
            Vector2 position = new Vector2(
                viewport.Width / 2 - Logo.Width / 2,
                viewport.Height / 2 - Logo.Height / 2
            );

            // The same alpha goes into all three colour channels, so the logo fades from black
            // rather than through transparency.
            byte Alpha = TransitionAlpha;
            spriteBatch.Begin();
            spriteBatch.Draw(Logo, position, new Color(Alpha, Alpha, Alpha));
            spriteBatch.End();

           
        }

        void Exit()
        {
            // IsExiting stops repeated Exit calls during the fade-out from adding more than one
            // LogoSG screen.
            if (!IsExiting)
            {
                this.ExitScreen();

                this.ScreenManager.AddScreen(new LogoSG(), null);
            }
        }

    }
}
