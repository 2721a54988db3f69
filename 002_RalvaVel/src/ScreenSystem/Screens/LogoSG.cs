using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core.SoundEngine;

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// The logo screen shown at the start of the game. Shows the RalvaVel logo.
    /// </summary>
    class LogoSG : GameScreen
    {
        /// <summary>
        /// Seconds the logo stays up before it moves on by itself.
        /// </summary>
        const float MaxWait = 4.0f;

        ContentManager content;
        Texture2D Logo;
        AudioCaller m_audioCaller;

        // Bool to play sound
        bool playerSong = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LogoSG()
        {
            //screen transition on time
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            //screen Transition off time
            TransitionOffTime = TimeSpan.FromSeconds(0.500);

            // This caller is replaced on the first Update before any sound plays.
            m_audioCaller = new AudioCaller(Globals.g.Game.AudioManager);

        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MainMenuScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created only once, so calling LoadContent again reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content/Screen");

            // The texture is loaded through this screen's own ContentManager, which is emptied in
            // UnloadContent.
            Logo = content.Load<Texture2D>("Shaaark");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        float waitTimer = 0.0f;
        /// <summary>
        /// Custom Update for this Game State
        /// </summary>
        /// <param name="gameTime">Time passed since last called.</param>
        /// <param name="otherScreenHasFocus">Does this Game State have the Focus.</param>
        /// <param name="coveredByOtherScreen">Covered By another Game State.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The logo sound starts only once, on the first Update, not in the constructor.
            if (!playerSong)
            {
                m_audioCaller = new AudioCaller(Globals.g.Game.AudioManager);
                m_audioCaller.SFX_LogoSound(StateController.start);
                playerSong = true;
            }
            waitTimer += (float)(gameTime.ElapsedGameTime.TotalSeconds);
            if(waitTimer >= MaxWait)
            {
                // Exit can be reached by both the timer and a key press in the same frame. The
                // IsExiting check keeps the follow-up screens from being added twice.
                Exit();
            }
            PlayerIndex playerIndex;
            if (
                this.ScreenManager.input.IsAnyKeyPressed(ControllingPlayer, out playerIndex) ||
                this.ScreenManager.input.IsAnyButtonPressed(ControllingPlayer, out playerIndex))
            {
                Exit();
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        // Exit method
        void Exit()
        {
             if (!IsExiting)
            {
              
                 // The sound is stopped only if it was started, so an exit before the first Update
                 // does not stop a cue that never played.
                 if (playerSong)
                 {
                     m_audioCaller.SFX_LogoSound(StateController.stop);
                 }
                
                ExitScreen();

                // The background is added before the start screen so that it sits beneath it.
                ScreenManager.AddScreen(new BackgroundScreen(), null);
                ScreenManager.AddScreen(new Core.ScreenSystem.Screens.StartUpScreen(), null);
            }
        }

        /// <summary>
        /// Draw method
        /// </summary>
        /// <param name="gameTime">Time passed since last called.</param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
           
            // This centres the logo. Integer division can place it half a pixel off on odd sizes.
            Vector2 Place = new Vector2
            (
                viewport.Width / 2  - Logo.Width / 2,viewport.Height / 2 - Logo.Height / 2);
               
            // TransitionAlpha fades the logo in over two seconds and out over half a second.
            byte fade = TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            spriteBatch.Draw(Logo, Place, new Color(fade, fade, fade));

            spriteBatch.End();
        }
    }
}
