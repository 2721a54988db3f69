/*
 * Runs a single-player timed target course. Initialize builds the camera, particle manager, level
 * manager, radar and grade screen, and registers this instance in Globals.g. Update first queues a
 * class-selection screen; once CreatePlayer has built the player and the targets for the chosen
 * class, each frame advances the player, camera, bullets, targets, level, particles and physics
 * while the clock runs. When no targets have been left for half a second, the course is complete:
 * a grade of 1 to 3 is picked from the time for the player's class, and A or B then loads the main
 * menu. Reset rebuilds the same layout and zeroes the clock. Initialize must run before Update or
 * Draw, and CreatePlayer before anything that touches m_Player.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.GameObjects.Players;
using RalvaVel.GameObjects;
using RalvaVel.GameObjects.Bullets;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;
using ProjectMercury;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core;
using RalvaVel.Globals;
using System.Diagnostics;
using RalvaVel.Levels;
using RalvaVel.Particles;
using RalvaVel.Core.ScreenSystem.Screens;
using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Screens;


namespace RalvaVel.Core
{
    /// <summary>
    /// This is the main-managing class. It will take care of the flow.
    /// </summary>
    class SinglePlayerManager
    {
        #region Variables ///////////////////////////////////////////

        /// <summary>
        /// Set only in Update, once every target has been gone for 0.5 s. It moves Update from the
        /// play branch to the grading branch and hides the HUD in Draw. Nothing in this class sets
        /// it back to false.
        /// </summary>
        bool m_courseComplete = false;

        /// <summary>
        /// Gets or sets the Camera object. Takes care of the motion.
        /// </summary>
        Camera m_Camera;
        /// <summary>
        /// Draw passes this camera's Matrix to every world-space sprite batch, and to the particle
        /// and water draws.
        /// </summary>
        public Camera Camera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        /// <summary>
        /// Update steps these bullets each frame and takes out any that report Dead. The setter
        /// swaps in a whole new list.
        /// </summary>
        protected List<Bullet> m_Bullets = new List<Bullet>();
        public List<Bullet> Bullets
        {
            get { return m_Bullets; }
            set { m_Bullets = value; }
        }

        /// <summary>
        /// Filled by CreatePlayer and refilled by Reset. Its count decides whether the clock runs,
        /// what the HUD shows and when the course ends.
        /// </summary>
        protected List<Target> m_Targets = new List<Target>();
        public List<Target> Targets
        {
            get { return m_Targets; }
        }

        bool m_changingLevel;
        public bool ChangingLevel
        {
            get { return m_changingLevel; }
            set { m_changingLevel = value; }
        }

        /// <summary>
        /// Created in Initialize. It supplies the red team spawn used by CreatePlayer and Reset,
        /// and draws the background, main, overlay and water layers.
        /// </summary>
        LevelManager m_LevelManager;
        public LevelManager LevelManager
        {
            get { return m_LevelManager; }
        }

        /// <summary>
        /// Makes sure the class-selection screen is added only once, on the first Update.
        /// </summary>
        bool showedClass;

        /// <summary>
        /// Set by CreatePlayer. While it is false, Update skips the play branch and Draw skips the
        /// HUD.
        /// </summary>
        bool choosenClass;

        public bool ChoosenClass
        {
            get { return choosenClass; }
            set { choosenClass = value; }
        }

        /// <summary>
        /// The player managed by the local user.
        /// </summary>
        LocalPlayer m_Player;
        public LocalPlayer Player
        {
            get { return m_Player; }
            set { m_Player = value; }
        }

        /// <summary>
        /// Also published as Globals.g.ParticleManager in Initialize. Draw renders it twice per
        /// frame, once with false and once with true, around the world sprites.
        /// </summary>
        ParticleManager pManager;
        public ParticleManager PManager
        {
            get { return pManager; }
            set { pManager = value; }
        }

        /// <summary>
        /// Built with true in Initialize. Update closes it through ExitScreen when the course is
        /// complete and the player has shown the controls.
        /// </summary>
        protected ScreenSystem.Screens.Controls m_Controls;
        public ScreenSystem.Screens.Controls Controls
        {
            get { return m_Controls; }
        }

        /// <summary>
        /// Elapsed course time in seconds. It grows by DeltaTime only while targets remain, and
        /// CalculateTime splits it into the three fields below.
        /// </summary>
        float m_GameTimer = 0.0f;
        public float GameTimer
        {
            get { return m_GameTimer; }
            set { m_GameTimer = value; }
        }

        /// <summary>
        /// Seconds is the remainder after whole minutes, in [0, 60). Minutes and hours are each a
        /// truncated division of the total, so minutes do not wrap at 60. For example, 3725 s gives
        /// hours 1, minutes 62 and seconds 5.
        /// </summary>
        public float m_Seconds = 0;
        public int m_Minutes = 0;
        public int m_Hours;

        /// <summary>
        /// Loaded from content in Initialize. DrawTimer draws it centred at the top of the screen,
        /// behind the clock text.
        /// </summary>
        Texture2D m_TimeBackground;

        /// <summary>
        /// Counts up once the target list is empty. When it reaches 0.5 s the course is marked
        /// complete. Reset sets it back to zero.
        /// </summary>
        float m_beforeScreenTimer = 0f;

        Radar m_Radar;

        /// <summary>
        /// Created once in Initialize. Update sets its Score and adds it to the screen manager when
        /// the course ends.
        /// </summary>
        GradeScreen m_gradeScreen;

        /// <summary>
        /// Makes sure the grade screen is scored and added only once. After that, Update only waits
        /// for A or B.
        /// </summary>
        bool showedGradeScreen = false;

        #endregion

        /// <summary>
        /// Initialize the SinglePlayerManager.
        /// </summary>
        public void Initialize()
        {

            // Publishes this instance through Globals.g, and does so before the other objects
            // below are built.
            Globals.g.spManager = this;
            // With Debug false, Draw skips the physics simulator debug view.
            Globals.g.Debug = false;

            m_Controls = new ScreenSystem.Screens.Controls(true);

            //Create a new camera.
            m_Camera = new Camera(Globals.g.Game);
            m_Camera.Initialize();
            // Steps the camera once with zero elapsed time, so it has been updated before the
            // first Update or Draw reads its Matrix.
            m_Camera.Update(0);
            pManager = new ParticleManager();
            Globals.g.ParticleManager = pManager;

            //Create a new levelMananger, all levels need this.
            m_LevelManager = new LevelManager(0,true);

            m_Radar = new Radar();

            m_gradeScreen = new GradeScreen();

            // The clock backdrop drawn by DrawTimer.
            m_TimeBackground = Globals.g.Game.Content.Load<Texture2D>("TimeBG");
        }

        /// <summary>
        /// Update, this will do the real work.
        /// This function will simulate the game.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {

            // The class-selection screen is queued here for the controlling player. Play does not
            // begin until CreatePlayer sets choosenClass.
            if (showedClass == false)
            {
                Globals.g.ScreenManager.AddScreen(new ClassSelection(false), Globals.g.ControllingPlayer);
                showedClass = true;
            }

            // The play branch needs a chosen class and an unfinished course. The grading branch
            // below is reached only once m_courseComplete is set, which happens inside the play
            // branch.
            if (choosenClass == true && m_courseComplete == false)
            {

                // While the game is paused, returning early freezes the clock, the physics and all
                // object updates.
                if (Globals.g.GamePaused == true) // Pause dat spel!
                {
                    return; // Exit the function.
                }

                if (m_courseComplete == false)
                {
                    PlayerIndex playerOne;
                    // A fresh press of B rebuilds the targets and zeroes the clock. The rest of
                    // this frame then runs against the new target list.
                    if (Input.IsNewButtonPressed(Buttons.B, Globals.g.ControllingPlayer, out playerOne) == true)
                    {
                        Reset();
                    }
                    // The clock runs only while targets remain. CalculateTime splits the value
                    // from before this frame's DeltaTime is added. For example, with the timer at
                    // 59.98 and DeltaTime 0.033, the split shows 0 min 59.98 s, and the timer
                    // moves on to 60.013.
                    if (m_Targets.Count != 0)
                    {
                        CalculateTime(m_GameTimer);
                        m_GameTimer += Globals.g.DeltaTime;
                    }

                    // The player is updated before the camera, so the camera works from this
                    // frame's player state.
                    m_Player.Update(gameTime);

                    //Update the camera
                    m_Camera.Update(Globals.g.DeltaTime);

                    // Goes through all bullets.
                    for (int i = Bullets.Count - 1; i >= 0; --i)
                    {
                        // The loop walks the list backwards, so removing index i does not shift
                        // any entry that has not been visited yet. Each dead bullet's Remove is
                        // called before it leaves the list.
                        Bullets[i].Update(gameTime);
                        if (Bullets[i].Dead == true)
                        {
                            // Remove the bullet and CKILL IT!!!
                            Bullets[i].Remove();
                            Bullets.Remove(Bullets[i]);
                        }
                    }

                    // Targets are handled the same way as bullets. Each target removed here brings
                    // the list closer to the empty state that ends the course.
                    for (int i = Targets.Count - 1; i >= 0; --i)
                    {
                        Targets[i].Update(gameTime);
                        if (Targets[i].Dead == true)
                        {
                            Targets[i].Remove();
                            Targets.Remove(Targets[i]);
                        }
                    }

                    // Update the leveManager. With guess what!?
                    // This will update the levelManager!
                    LevelManager.Update(gameTime);

                    // Particles are advanced after the level, and before the physics step below.
                    pManager.Update(gameTime);


                    // Update the physicSimulator, this is what will make everything move. 
                    // You don't want to move dude?
                    Globals.g.PhysicSimulator.Update(Globals.g.DeltaTime);

                    // The course ends only after the list has stayed empty long enough to build up
                    // 0.5 s. At 60 frames per second that is about 30 frames. Returning here
                    // leaves grading to the next Update.
                    if (m_Targets.Count == 0)
                    {
                        m_beforeScreenTimer += Globals.g.DeltaTime;
                        if (m_beforeScreenTimer >= 0.5f)
                        {
                            m_courseComplete = true;
                            return;
                        }
                    }
                }
            }
            else if (m_courseComplete == true)
            {
                // Closes the controls screen if the player had it open when the course ended.
                if (m_Player.showedControls == true)
                {
                    Controls.ExitScreen();
                }
                if (showedGradeScreen == false)
                {
                    // Grades use whole minutes and the remaining seconds. For Light, 0 min 28 s
                    // gives 3, 0 min 42 s gives 2 and 0 min 55 s gives 1. The Medium and Heavy
                    // branches use the bounds 30 and 45 seconds instead of 35 and 50.
                    if (Player.CurrentClass.ClassType == ClassType.Light)
                    {
                        if (m_Minutes < 1 && m_Seconds < 35f)
                        {
                            m_gradeScreen.Score = 3;
                        }
                        else if (m_Minutes < 1 && m_Seconds > 35f && m_Seconds < 50f)
                        {
                            m_gradeScreen.Score = 2;
                        }
                        else if (m_Minutes >= 0 && m_Seconds >= 50f)
                        {
                            m_gradeScreen.Score = 1;
                        }
                    }
                    else if (Player.CurrentClass.ClassType == ClassType.Medium)
                    {
                        if (m_Minutes < 1 && m_Seconds < 30f)
                        {
                            m_gradeScreen.Score = 3;
                        }
                        else if (m_Minutes < 1 && m_Seconds > 30f && m_Seconds < 45f)
                        {
                            m_gradeScreen.Score = 2;
                        }
                        else if (m_Minutes >= 0 && m_Seconds >= 45f)
                        {
                            m_gradeScreen.Score = 1;
                        }
                    }
                    else if (Player.CurrentClass.ClassType == ClassType.Heavy)
                    {
                        if (m_Minutes < 1 && m_Seconds < 30f)
                        {
                            m_gradeScreen.Score = 3;
                        }
                        else if (m_Minutes < 1 && m_Seconds > 30f && m_Seconds < 45f)
                        {
                            m_gradeScreen.Score = 2;
                        }
                        else if (m_Minutes >= 0 && m_Seconds >= 45f)
                        {
                            m_gradeScreen.Score = 1;
                        }
                    }
                    // The grade screen is added for the player's own controller. Returning here
                    // means the button check in the else branch starts on the next frame.
                    Globals.g.ScreenManager.AddScreen(m_gradeScreen, Player.ControllingPlayer);
                    showedGradeScreen = true;
                    return;
                }
                else
                {
                    PlayerIndex thePlayer;

                    // A or B on the player's controller leaves the course. LoadingScreen loads a
                    // background screen and the main menu.
                    if (Input.IsNewButtonPressed(Buttons.A, Player.ControllingPlayer, out thePlayer) ||
                        Input.IsNewButtonPressed(Buttons.B, Player.ControllingPlayer, out thePlayer))
                    {
                        LoadingScreen.Load(Globals.g.ScreenManager, false, Globals.g.ControllingPlayer, new BackgroundScreen(), new MainMenuScreen());
                    }
                }
            }
        }

        /// <summary>
        /// Draw, well this will make sure the game is drawn to the screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            // Every batch below uses the shared global SpriteBatch. Each Begin is paired with an
            // End before the particle and water draws, which render outside the batch.
            SpriteBatch batch = Globals.g.SpriteBatch;

            // Begin the drawing of Bgs that should be transformed to the screen
            // These will now be transformed using the Camera matrix.
            batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, m_Camera.Matrix);

            // Level backgrounds go in their own camera-space batch, so they land beneath the first
            // particle pass.
            m_LevelManager.DrawBG(gameTime, Globals.g.SpriteBatch);

            batch.End();

            // The first particle pass, with false, sits between the level background and the world
            // sprites.
            pManager.Draw(false, m_Camera.Matrix);

            batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, m_Camera.Matrix);

            // Player is null until CreatePlayer runs, so the player is drawn only once it exists.
            if (Player != null) { Player.Draw(gameTime); }


            // Draw registered bullets
            DrawBullets(gameTime);

            // Draw levelManager
            m_LevelManager.Draw(gameTime, Globals.g.SpriteBatch);

            // Targets share this batch with the player, bullets and level. BackToFront sorting
            // orders them by the layer depth each one uses.
            foreach (Target target in m_Targets)
            {
                target.Draw(gameTime);
            }

            // Let the batch draw its items.
            batch.End();
            // The second particle pass, with true, is drawn over the world sprites and below the
            // overlay batch.
            pManager.Draw(true, m_Camera.Matrix);
            // Begin the spritebatch again
            batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, m_Camera.Matrix);

            // Level overlay, the player's health and cooldown bars, and the optional physics debug
            // view share the third camera-space batch.
            m_LevelManager.DrawOverlay(gameTime, batch);

            if(Player != null)
            {
                Player.DrawHealth(gameTime);
                Player.DrawCoolDown(gameTime);
            }

            if (Globals.g.Debug)
            {
                // Drawn only when Globals.g.Debug is true, which Initialize turns off.
                Globals.g.PhysicSimulatorView.Draw(batch);
            }

            batch.End();

            // Water is drawn after the third batch ends, and gets the camera matrix directly.
            m_LevelManager.DrawWater(gameTime, Globals.g.SpriteBatch, Camera.Matrix);

            #region Draw Control Overlay ////////////////////////////////
            // The HUD appears only during play. This batch has no matrix, so the timer, the target
            // count and the radar are placed in screen space.
            if (m_courseComplete == false && choosenClass == true)
            {
                batch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                DrawTimer(gameTime);
                DrawTargetsLeft();
                m_Radar.Draw(Globals.g.SpriteBatch);
                batch.End();
                // DrawButtons opens and closes its own batch, so it has to be called after the HUD
                // batch ends.
                DrawButtons(gameTime);
            }

            #endregion
        }

        #region Extra Drawing //////////////////////////

        private void DrawTimer(GameTime gameTime)
        {
            // Each part is padded to two digits below 10. The string that is drawn is minutes,
            // seconds and hundredths.
            string hours = m_Hours.ToString() + ":";
            string minutes = m_Minutes.ToString() + ":";
            string seconds = m_Seconds.ToString();
            // Hundredths are the first two digits after the current culture's decimal separator.
            // For example, 83.4567 gives "45", 83.4 gives "40", and a whole number like 83 gives
            // "00". The float's ToString uses the same culture, so the separator search matches.
            string fMilliseconds = GameTimer.ToString();
            int index;
            if (fMilliseconds.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {

                index = fMilliseconds.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                if (fMilliseconds.Length > index + 1 + 1)
                {
                    fMilliseconds = fMilliseconds.Substring(index + 1, 2);
                }
                else if (fMilliseconds.Length > index + 1)
                {
                    fMilliseconds = fMilliseconds.Substring(index + 1, 1) + "0";
                }
            }
            else
            {
                fMilliseconds = "00";
            }

            if (m_Hours < 10)
            {
                hours = "0" + m_Hours.ToString() + ":";
            }
            if (m_Minutes < 10)
            {
                minutes = "0" + m_Minutes.ToString() + ":";
            }

            // Seconds below 10 get a leading zero and then lose their fraction. For example, 7.5
            // becomes "07.5" and then "07", and 23.46 becomes "23". With 1 minute, the text is
            // "01:23:45".
            if (m_Seconds < 10f)
            {
                seconds = "0" + m_Seconds.ToString();
            }

            if (seconds.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                seconds = seconds.Substring(0, seconds.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, 0));
            }

            string tmp = minutes + seconds + ":" + fMilliseconds;
            // The origin is half the text size with X zeroed. The text is therefore anchored at
            // its left edge and centred on its height, 64 px left of the screen centre and one
            // text height below the top of the view.
            Vector2 stringLength = Globals.g.GameFont.MeasureString(tmp) * 0.5f;
            stringLength.X = 0f;
            Vector2 pos = new Vector2(Globals.g.ScreenView.Width * 0.5f, Globals.g.ScreenView.Y + (stringLength.Y * 2f));
            pos.X -= 64f;

            // The white text is at depth 0 and its black shadow, one pixel down and right, is at
            // 0.1. Under BackToFront sorting the shadow is drawn first and the white text over it,
            // both at alpha 200.
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, tmp, pos, new Color(Color.White, 200), 0f, stringLength, 1.0f, SpriteEffects.None, 0f);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, tmp, pos + Vector2.One, new Color(Color.Black, 200), 0f, stringLength, 1.0f, SpriteEffects.None, 0.1f);

            // The origin is half the texture width, so the backdrop is centred horizontally at the
            // top of the screen. Its depth of 0.2 places it behind both text layers.
            Vector2 imageLenght = new Vector2(m_TimeBackground.Width * 0.5f, 0f);
            Vector2 imagePos = new Vector2(Globals.g.ScreenView.Width * 0.5f, 0f);
            Globals.g.SpriteBatch.Draw(m_TimeBackground, imagePos, null, new Color(Color.White, 200), 0f, imageLenght, 1f, SpriteEffects.None, 0.2f);
        }

        private void DrawTargetsLeft()
        {
            double time = Globals.g.GameTime.TotalGameTime.TotalSeconds;
            // The sine is shifted to [0, 2], so the scale swings between 1 and 1.2. It completes a
            // cycle about every 1.05 s, which is 2π divided by 6.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.1f;
            string targetsLeft = "Targets left: ";
            string targetsLeftAmount = Targets.Count.ToString();
            Vector2 stringLength = Globals.g.GameFont.MeasureString(targetsLeft) * 0.5f;
            // The label is centred on the screen's midline, three text heights below the top of
            // the view (half-height times 6), with the same shadow and depth scheme as the timer.
            Vector2 pos = new Vector2(Globals.g.ScreenView.Width * 0.5f, Globals.g.ScreenView.Y + (stringLength.Y * 6f));

            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, targetsLeft, pos, new Color(Color.White, 200), 0f, stringLength, 1.0f, SpriteEffects.None, 0f);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, targetsLeft, pos + Vector2.One, new Color(Color.Black, 200), 0f, stringLength, 1.0f, SpriteEffects.None, 0.1f);

            // The count starts half the label width plus 10 px right of centre, which is 10 px
            // past the label's right edge. Its origin is its own centre, so the pulsing scale
            // grows it about that point.
            pos.X += (Globals.g.GameFont.MeasureString(targetsLeft).X * 0.5f) + 10f;
            stringLength = Globals.g.GameFont.MeasureString(targetsLeftAmount) * 0.5f;

            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, targetsLeftAmount, pos, new Color(Color.White, 200), 0f, stringLength, scale, SpriteEffects.None, 0f);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, targetsLeftAmount, pos + Vector2.One, new Color(Color.Black, 200), 0f, stringLength, scale, SpriteEffects.None, 0.1f);
        }

        /// <summary>
        /// Bullets are drawn inside the caller's camera-space batch. No Begin or End happens here.
        /// </summary>
        private void DrawBullets(GameTime gameTime)
        {
            foreach (Bullet bullet in Bullets)
            {
                bullet.Draw(gameTime);
            }
        }

        private void DrawButtons(GameTime gameTime)
        {
            SpriteBatch batch = Globals.g.SpriteBatch;
            Viewport viewport = Globals.g.Graphics.GraphicsDevice.Viewport;

            // Zeroing X makes the labels left-anchored and vertically centred. The hints sit 50 px
            // from the left, one text height above the bottom of the screen.
            Vector2 stringLength = Globals.g.GameFont.MeasureString("Reset") * 0.5f;
            stringLength.X = 0f;
            // Half the unscaled size of the XboxFont glyph is used as its origin. The glyphs are
            // drawn at scale 0.5.
            Vector2 buttonLength = (Globals.g.XboxFont.MeasureString(")") * 0.5f);
            Vector2 pos = new Vector2(50f, Globals.g.ScreenView.Height - (stringLength.Y * 2f));

            batch.Begin();
            batch.DrawString(Globals.g.XboxFont, ")", pos, Color.White, 0f, buttonLength, 0.5f, SpriteEffects.None, 0f);
            // After each glyph, the pen moves by half the glyph width minus 12 px to reach its
            // label.
            pos.X += (buttonLength.X - (12));
            // This batch uses the default Begin, so sprites overlap in call order. The black
            // shadow is therefore drawn before the white label.
            batch.DrawString(Globals.g.GameFont, "Reset", pos + Vector2.One, Color.Black, 0f, stringLength, 1f, SpriteEffects.None, 0f);
            batch.DrawString(Globals.g.GameFont, "Reset", pos, Color.White, 0f, stringLength, 1f, SpriteEffects.None, 0f);
            // The second glyph starts at the full width of "Reset" plus 50 px past the first
            // label's position.
            pos.X += (Globals.g.GameFont.MeasureString("Reset").X + (50f));
            batch.DrawString(Globals.g.XboxFont, "(", pos, Color.White, 0f, buttonLength, 0.5f, SpriteEffects.None, 0f);
            pos.X += (buttonLength.X - (12));
            batch.DrawString(Globals.g.GameFont, "Controls", pos + Vector2.One, Color.Black, 0f, stringLength, 1f, SpriteEffects.None, 0f);
            batch.DrawString(Globals.g.GameFont, "Controls", pos, Color.White, 0f, stringLength, 1f, SpriteEffects.None, 0f);
            batch.End();
        }
        #endregion

        /// <summary>
        /// Called with the chosen class. It flags the class as chosen, builds the local player at
        /// the red spawn, and fills Targets with that class's layout. Update's play branch depends
        /// on all three.
        /// </summary>
        public void CreatePlayer(BaseClass theClass)
        {
            choosenClass = true;
            // The gamer tag of the signed-in gamer on the controlling player's index. It stays an
            // empty string if no gamer matches.
            string gamerTag = "";
            // find name
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == Globals.g.ControllingPlayer)
                {
                    gamerTag = gamer.Gamertag;
                }
            }

            m_Player = new LocalPlayer( 0, gamerTag);

            // TEAM Red yourself to glory
            Player.Team = GameManager.Team.Red;
            // Reset respawns the player at this same red team spawn.
            Player.StartPosition = m_LevelManager.TeamSpawn_Red;

            m_Player.CreateBody(Player.StartPosition, theClass);

            // Links the class back to the new player as its owner, right after CreateBody.
            m_Player.CurrentClass.Owner = m_Player;
            #region Level Creation //////////////////
            // Light builds 12 targets, Medium 10 and Heavy 12. Positions come in pairs mirrored
            // about x = 2048; for example, Light 1700 and 2396 are 2048 ± 348. Reset repeats these
            // exact layouts, so a change here has to be made there as well.
            if (theClass.ClassType == ClassType.Light)
            {
                for (int i = 0; i < 12; i++)
                {
                    Target temp;
                    switch (i)
                    {
                        case 0:
                            temp = new Target(false, 350, 100);
                            temp.Position = new Vector2(2048f, 1300f);
                            break;
                        case 1:
                            temp = new Target(true, 200, 25);
                            temp.Position = new Vector2(1700f, 1676f);
                            break;
                        case 2:
                            temp = new Target(true, 25, 10);
                            temp.Position = new Vector2(1225f, 1600f);
                            break;
                        case 3:
                            temp = new Target(true, 100, 50);
                            temp.Position = new Vector2(1325f, 1540f);
                            break;
                        case 4:
                            temp = new Target(false, 800, 250);
                            temp.Position = new Vector2(1100f, 2256f);
                            break;
                        case 5:
                            temp = new Target(true, 100, 75);
                            temp.Position = new Vector2(1700f, 2781f);
                            break;
                        case 6:
                            temp = new Target(false, 350, 100);
                            temp.Position = new Vector2(2048f, 2130f);
                            break;
                        case 7:
                            temp = new Target(true, 200, 25);
                            temp.Position = new Vector2(2396f, 1676f);
                            break;
                        case 8:
                            temp = new Target(true, 25, 10);
                            temp.Position = new Vector2(2871f, 1600f);
                            break;
                        case 9:
                            temp = new Target(true, 100, 50);
                            temp.Position = new Vector2(2771f, 1540f);
                            break;
                        case 10:
                            temp = new Target(false, 800, 250);
                            temp.Position = new Vector2(2996f, 2256f);
                            break;
                        case 11:
                            temp = new Target(true, 100, 75);
                            temp.Position = new Vector2(2396f, 2781f);
                            break;
                        default:
                            temp = new Target();
                            temp.Position = Vector2.Zero;
                            break;
                    }
                    // Each target is loaded with ID i + 1, so IDs run from 1 to the target count.
                    // FindTargetByID looks them up by that ID.
                    temp.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator, (byte)(i + 1));
                    Targets.Add(temp);
                }
            }
            else if (theClass.ClassType == ClassType.Medium)
            {
                // Medium's mirrored pairs include 1300 and 2796, which are 2048 ± 748. Cases 0 and
                // 1 lie on the centre line itself.
                for (int i = 0; i < 10; i++)
                {
                    Target temp;
                    switch (i)
                    {
                        case 0:
                            temp = new Target(false, 1000, 1000);
                            temp.Position = new Vector2(2048f, 2800f);
                            break;
                        case 1:
                            temp = new Target(true, 200, 100);
                            temp.Position = new Vector2(2048f, 1300f);
                            break;
                        case 2:
                            temp = new Target(false, 600, 400);
                            temp.Position = new Vector2(1300f, 1400f);
                            break;
                        case 3:
                            temp = new Target(true, 40, 70);
                            temp.Position = new Vector2(755f, 2000f);
                            break;
                        case 4:
                            temp = new Target(false, 100, 100);
                            temp.Position = new Vector2(1720f, 2200f);
                            break;
                        case 5:
                            temp = new Target(true, 50, 100);
                            temp.Position = new Vector2(900f, 2680f);
                            break;
                        case 6:
                            temp = new Target(false, 600, 400);
                            temp.Position = new Vector2(2796f, 1400f);
                            break;
                        case 7:
                            temp = new Target(true, 40, 70);
                            temp.Position = new Vector2(3341f, 2000f);
                            break;
                        case 8:
                            temp = new Target(false, 100, 100);
                            temp.Position = new Vector2(2376f, 2200f);
                            break;
                        case 9:
                            temp = new Target(true, 50, 100);
                            temp.Position = new Vector2(3196f, 2680f);
                            break;
                        default:
                            temp = new Target();
                            temp.Position = Vector2.Zero;
                            break;
                    }
                    temp.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator, (byte)(i + 1));
                    Targets.Add(temp);
                }
            }
            else if (theClass.ClassType == ClassType.Heavy)
            {
                // In Heavy, cases 3 and 9 share the point (2048, 2204). Cases 0 and 6, at 1000 and
                // 3096, are 2048 ± 1048.
                for (int i = 0; i < 12; i++)
                {
                    Target temp;
                    switch (i)
                    {
                        case 0:
                            temp = new Target(false, 250, 120);
                            temp.Position = new Vector2(1000f, 1150f);
                            break;
                        case 1:
                            temp = new Target(true, 350, 200);
                            temp.Position = new Vector2(1925f, 1476f);
                            break;
                        case 2:
                            temp = new Target(true, 300, 50);
                            temp.Position = new Vector2(575f, 1580f);
                            break;
                        case 3:
                            temp = new Target(true, 200, 100);
                            temp.Position = new Vector2(2048f, 2204f);
                            break;
                        case 4:
                            temp = new Target(false, 300, 100);
                            temp.Position = new Vector2(600f, 2256f);
                            break;
                        case 5:
                            temp = new Target(false, 400, 100);
                            temp.Position = new Vector2(1700f, 2781f);
                            break;
                        case 6:
                            temp = new Target(false, 250, 120);
                            temp.Position = new Vector2(3096f, 1150f);
                            break;
                        case 7:
                            temp = new Target(true, 350, 200);
                            temp.Position = new Vector2(2171f, 1476f);
                            break;
                        case 8:
                            temp = new Target(true, 300, 50);
                            temp.Position = new Vector2(3521f, 1580f);
                            break;
                        case 9:
                            temp = new Target(false, 600, 100);
                            temp.Position = new Vector2(2048f, 2204f);
                            break;
                        case 10:
                            temp = new Target(false, 400, 100);
                            temp.Position = new Vector2(3496f, 2256f);
                            break;
                        case 11:
                            temp = new Target(false, 400, 100);
                            temp.Position = new Vector2(2396f, 2781f);
                            break;
                        default:
                            temp = new Target();
                            temp.Position = Vector2.Zero;
                            break;
                    }
                    temp.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator, (byte)(i + 1));
                    Targets.Add(temp);
                }
            }
            #endregion
        }

        /// <summary>
        /// A linear scan that returns the first target with the given ID. It returns null when no
        /// target matches, including targets already removed from the list as dead.
        /// </summary>
        public Target FindTargetByID(byte id)
        {
            foreach (Target target in m_Targets)
            {
                if (target.ID == id)
                {
                    return target;
                }
            }
            return null;
        }
        
        protected void CalculateTime(float time)
        {
            // Stores the given time back into m_GameTimer. Update passes m_GameTimer itself, so
            // the value is unchanged.
            m_GameTimer = time;

            // For example, 125.5 s gives 5.5 seconds, 2 minutes and 0 hours.
            m_Seconds = m_GameTimer % 60;
            m_Minutes = (int)(m_GameTimer / 60);
            m_Hours = (int)(m_GameTimer / 3600);
            // A negative timer would give a negative remainder, which is clamped to 0.
            if (m_Seconds <= 0f)
            {
                m_Seconds = 0f;
            }
        }

        /// <summary>
        /// Restarts the course for the current class. It clears and rebuilds the targets, zeroes
        /// the clock and respawns the player. Update calls it when B is pressed during play.
        /// </summary>
        private void Reset()
        {
            // reset targets

            foreach (Target target in m_Targets)
            {
                // Each target's JustRemove is called before the list is cleared.
                target.JustRemove();
            }
            m_Targets.Clear();

            #region Level Creation //////////////////
            // The layout is chosen from the player's current class, so a reset rebuilds the same
            // course that CreatePlayer built.
            if (Player.CurrentClass.ClassType == ClassType.Light)
            {
                for (int i = 0; i < 12; i++)
                {
                    Target temp;
                    switch (i)
                    {
                        case 0:
                            temp = new Target(false, 350, 100);
                            temp.Position = new Vector2(2048f, 1300f);
                            break;
                        case 1:
                            temp = new Target(true, 200, 25);
                            temp.Position = new Vector2(1700f, 1676f);
                            break;
                        case 2:
                            temp = new Target(true, 25, 10);
                            temp.Position = new Vector2(1225f, 1600f);
                            break;
                        case 3:
                            temp = new Target(true, 100, 50);
                            temp.Position = new Vector2(1325f, 1540f);
                            break;
                        case 4:
                            temp = new Target(false, 800, 250);
                            temp.Position = new Vector2(1100f, 2256f);
                            break;
                        case 5:
                            temp = new Target(true, 100, 75);
                            temp.Position = new Vector2(1700f, 2781f);
                            break;
                        case 6:
                            temp = new Target(false, 350, 100);
                            temp.Position = new Vector2(2048f, 2130f);
                            break;
                        case 7:
                            temp = new Target(true, 200, 25);
                            temp.Position = new Vector2(2396f, 1676f);
                            break;
                        case 8:
                            temp = new Target(true, 25, 10);
                            temp.Position = new Vector2(2871f, 1600f);
                            break;
                        case 9:
                            temp = new Target(true, 100, 50);
                            temp.Position = new Vector2(2771f, 1540f);
                            break;
                        case 10:
                            temp = new Target(false, 800, 250);
                            temp.Position = new Vector2(2996f, 2256f);
                            break;
                        case 11:
                            temp = new Target(true, 100, 75);
                            temp.Position = new Vector2(2396f, 2781f);
                            break;
                        default:
                            temp = new Target();
                            temp.Position = Vector2.Zero;
                            break;
                    }
                    temp.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator, (byte)(i + 1));
                    Targets.Add(temp);
                }
            }
            else if (Player.CurrentClass.ClassType == ClassType.Medium)
            {
                for (int i = 0; i < 10; i++)
                {
                    Target temp;
                    switch (i)
                    {
                        case 0:
                            temp = new Target(false, 1000, 1000);
                            temp.Position = new Vector2(2048f, 2800f);
                            break;
                        case 1:
                            temp = new Target(true, 200, 100);
                            temp.Position = new Vector2(2048f, 1300f);
                            break;
                        case 2:
                            temp = new Target(false, 600, 400);
                            temp.Position = new Vector2(1300f, 1400f);
                            break;
                        case 3:
                            temp = new Target(true, 40, 70);
                            temp.Position = new Vector2(755f, 2000f);
                            break;
                        case 4:
                            temp = new Target(false, 100, 100);
                            temp.Position = new Vector2(1720f, 2200f);
                            break;
                        case 5:
                            temp = new Target(true, 50, 100);
                            temp.Position = new Vector2(900f, 2680f);
                            break;
                        case 6:
                            temp = new Target(false, 600, 400);
                            temp.Position = new Vector2(2796f, 1400f);
                            break;
                        case 7:
                            temp = new Target(true, 40, 70);
                            temp.Position = new Vector2(3341f, 2000f);
                            break;
                        case 8:
                            temp = new Target(false, 100, 100);
                            temp.Position = new Vector2(2376f, 2200f);
                            break;
                        case 9:
                            temp = new Target(true, 50, 100);
                            temp.Position = new Vector2(3196f, 2680f);
                            break;
                        default:
                            temp = new Target();
                            temp.Position = Vector2.Zero;
                            break;
                    }
                    temp.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator, (byte)(i + 1));
                    Targets.Add(temp);
                }
            }
            else if (Player.CurrentClass.ClassType == ClassType.Heavy)
            {
                for (int i = 0; i < 12; i++)
                {
                    Target temp;
                    switch (i)
                    {
                        case 0:
                            temp = new Target(false, 250, 120);
                            temp.Position = new Vector2(1000f, 1150f);
                            break;
                        case 1:
                            temp = new Target(true, 350, 200);
                            temp.Position = new Vector2(1925f, 1476f);
                            break;
                        case 2:
                            temp = new Target(true, 300, 50);
                            temp.Position = new Vector2(575f, 1580f);
                            break;
                        case 3:
                            temp = new Target(true, 200, 100);
                            temp.Position = new Vector2(2048f, 2204f);
                            break;
                        case 4:
                            temp = new Target(false, 300, 100);
                            temp.Position = new Vector2(600f, 2256f);
                            break;
                        case 5:
                            temp = new Target(false, 400, 100);
                            temp.Position = new Vector2(1700f, 2781f);
                            break;
                        case 6:
                            temp = new Target(false, 250, 120);
                            temp.Position = new Vector2(3096f, 1150f);
                            break;
                        case 7:
                            temp = new Target(true, 350, 200);
                            temp.Position = new Vector2(2171f, 1476f);
                            break;
                        case 8:
                            temp = new Target(true, 300, 50);
                            temp.Position = new Vector2(3521f, 1580f);
                            break;
                        case 9:
                            temp = new Target(false, 600, 100);
                            temp.Position = new Vector2(2048f, 2204f);
                            break;
                        case 10:
                            temp = new Target(false, 400, 100);
                            temp.Position = new Vector2(3496f, 2256f);
                            break;
                        case 11:
                            temp = new Target(false, 400, 100);
                            temp.Position = new Vector2(2396f, 2781f);
                            break;
                        default:
                            temp = new Target();
                            temp.Position = Vector2.Zero;
                            break;
                    }
                    temp.Load(Globals.g.Graphics.GraphicsDevice, Globals.g.PhysicSimulator, (byte)(i + 1));
                    Targets.Add(temp);
                }
            }
            #endregion
            // Zeroing the completion delay as well means the 0.5 s countdown starts fresh.
            m_Hours = 0;
            m_Minutes = 0;
            m_Seconds = 0f;
            m_GameTimer = 0f;
            m_beforeScreenTimer = 0f;
            // Respawns at the red team spawn, clears theRespawn, and turns gravity back on for the
            // feet, segway and main bodies of the current class.
            Player.Respawn(m_LevelManager.TeamSpawn_Red);
            Player.theRespawn = false;
            Player.CurrentClass.feetBody.IgnoreGravity = false;
            Player.CurrentClass.segwayBody.IgnoreGravity = false;
            Player.CurrentClass.theBody.IgnoreGravity = false;
        }
    }
}
