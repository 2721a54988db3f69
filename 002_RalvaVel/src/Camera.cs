using Microsoft.Xna.Framework;
using RalvaVel.GameObjects.Players;

namespace RalvaVel
{
    // The Camera follows the player and provides the view matrix for drawing.
    public class Camera
    {
        // Set the maximum and minimum camera
        private const float m_MinScale = 0.5f;
        /// <summary>
        /// Scale 0.5 is the farthest zoom out and 1.0 the closest; ZoomOut clamps at m_MinScale and
        /// ZoomIn at m_MaxScale, so scale stays within 0.5 to 1.0 only when it is changed through
        /// those two methods.
        /// </summary>
        private const float m_MaxScale = 1.00f;
        private const float m_ScaleSpeed = 0.0003f;

        // Game
        private GameCore m_GameCore;

        //controller timer
        float snapTimer;
        #region Variables

        #region Private Variables
        // The matrix used to update our camera's view
        private Matrix m_Matrix;

        // Cameras position, this is the top left of the camera's visible region
        private Vector2 m_Position;
        // The previous frame's position
        private Vector2 m_PrevPosition;

        // How much you want to zoom in  / out of the camera view the camera
        private float m_Scale = 1.00f;

        // Offset allows us to work from a center of the screen
        private Vector2 m_Offset;
        #endregion

        #region Properties
        // Our camera's position
        public Vector2 Position
        {
            get { return m_Position; }
        }
        // Our camera's previous frame's position
        public Vector2 PrevPosition
        {
            get { return m_PrevPosition; }
        }
        // Our camera's velocity
        public Vector2 Velocity
        {
            get
            {
                // m_Position holds the negated player position, so it is negated again to give
                // motion in world terms. If the player moves 10 units right, m_Position.X drops by
                // 10 and Velocity.X is +10.
                return -(m_Position - m_PrevPosition);
            }
        }
        #endregion
        #endregion
        public Camera(GameCore game)
        {
            m_GameCore = game;
        }

        /// <summary>
        /// Sets the starting position, the screen center offset and the initial matrix.
        /// </summary>
        public void Initialize()
        {
            // Midscreen for now
            m_Position = new Vector2(-768f, -512);
            // This offset is applied last in the matrix, so the point the camera follows lands in
            // the middle of the screen.
            m_Offset = new Vector2(Globals.g.ScreenView.Width/2, Globals.g.ScreenView.Height/2);

            // Order matters: translate by the negated follow point, scale about the origin, then
            // shift to screen center. With the player at (1000,500), scale 0.5 and a 1280x720
            // view, the player draws at (640,360).
            m_Matrix = Matrix.CreateTranslation(m_Position.X, m_Position.Y, 0) *
                       Matrix.CreateRotationZ(0) *
                       Matrix.CreateScale(m_Scale) *
                       Matrix.CreateTranslation(m_Offset.X, m_Offset.Y, 0);
        }

        /// <summary>
        /// Updates the camera's zoom, position and matrix.
        /// </summary>
        /// <param name="dt">Elapsed time of the frame.</param>
        public void Update(float dt)
        {
            //call update only if our player is not null
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                // With no player the method returns before rebuilding the matrix, so the previous
                // frame's matrix stays in use.
                if (Globals.g.GameManager.Player == null)
                {
                    return;
                }
            }
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                if (Globals.g.spManager.Player == null)
                {
                    return;
                }
            }



            #region Debug Camera Zoom
            //if debug, allow player to zoom into the level
            if (Globals.g.Debug)
            {
                PlayerIndex p;
                if (Input.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.DPadDown, Globals.g.ControllingPlayer, out p))
                {
                    // With speed 500 the scale changes by 0.0003*500 = 0.15 per unit of dt,
                    // clamped to the 0.5–1.0 range.
                    ZoomOut(dt, 500);
                }
                if (Input.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.DPadUp, Globals.g.ControllingPlayer, out p))
                {
                    ZoomIn(dt, 500);
                }
            }
                //if not in debug make sure we are at the correct zoom for all times
            else if (Globals.g.GameType == GameType.MultiPlayer)
            {
                // Outside debug the scale is overwritten every frame from the class, so ZoomIn and
                // ZoomOut only have a lasting effect in debug mode. CameraZoom is used as given,
                // without clamping.
                if (Globals.g.GameManager.Player.CurrentClass == null || Globals.g.GameManager.ChangingLevel)
                {
                    // While there is no class or the level is changing, the view is held at the
                    // widest zoom.
                    m_Scale = m_MinScale;
                }
                else
                {
                    m_Scale = Globals.g.GameManager.Player.CurrentClass.CameraZoom;
                }
            }
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                if (Globals.g.spManager.Player.CurrentClass == null || Globals.g.spManager.ChangingLevel)
                {
                    m_Scale = m_MinScale;
                }
                else
                {
                    m_Scale = Globals.g.spManager.Player.CurrentClass.CameraZoom;
                }
            }
            #endregion

            //  set old variables
            m_PrevPosition = m_Position;
            #region Update Position lol
            //update our camera's position
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                if (Globals.g.GameManager.Player.theRespawn)
                {
                    // During a networked respawn the camera stays put for 0.5 of DeltaTime's units
                    // and then follows again. The timer is cleared only once respawn ends, so it
                    // keeps following for the rest of the respawn.
                    snapTimer += Globals.g.DeltaTime;

                    if (snapTimer >= 0.5f)
                    {
                        UpdatePosition(Globals.g.GameManager.Player);
                    }

                }
                else
                {
                    UpdatePosition(Globals.g.GameManager.Player);
                    snapTimer = 0f;
                }

                // Matching the previous position to the new one makes Velocity zero for this
                // frame, so a level change or respawn teleport does not register as camera motion.
                if (Globals.g.GameManager.LevelManager.ChangedLevel || Globals.g.GameManager.Player.Respawned)
                {
                    m_PrevPosition = m_Position;
                }
            }
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                // In single player the camera does not follow at all while the player is
                // respawning.
                if (!Globals.g.spManager.Player.theRespawn)
                {
                    UpdatePosition(Globals.g.spManager.Player);
                }
                if (Globals.g.spManager.LevelManager.ChangedLevel || Globals.g.spManager.Player.Respawned)
                {
                    m_PrevPosition = m_Position;
                }
            }
            #endregion

            // Create the camera matrix
            m_Matrix = Matrix.CreateTranslation(m_Position.X, m_Position.Y, 0) *
                       Matrix.CreateRotationZ(0) *
                       Matrix.CreateScale(m_Scale) *
                       Matrix.CreateTranslation(m_Offset.X, m_Offset.Y, 0);

        }

        #region Update Position
        // This is the side scroller camera: it follows the player
        // between the left lock and the level's right lock.
        #region Side Scroller
        protected void UpdatePosition(BasePlayer player)
        {
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                //if the player is null or we are changing the level
                if (player.CurrentClass == null || Globals.g.GameManager.ChangingLevel)
                {
                    // While there is no class or the level is changing, the camera snaps to the
                    // level's stored camera position rather than the player.
                    m_Position = -Globals.g.GameManager.LevelManager.GetActiveLevel.CameraPosition;
                    return;
                }

                //update our position
                m_Position = -player.Position; // camera moves with player

                //Do not allow the camera to go left pass our lock

                if (m_Position.X > -Globals.g.ScreenView.Width * 0.5f - 307.2f)
                {
                    // Left lock: with a 1280-wide view, m_Position.X is capped at -640-307.2 =
                    // -947.2, so the view does not scroll left of that point.
                    m_Position.X = -Globals.g.ScreenView.Width * 0.5f - 307.2f;
                }

                //make sure we are not moving to the far right of our level
                if (m_Position.X < -Globals.g.GameManager.LevelManager.GetActiveLevel.CameraRightLock.X)
                {
                    // Right lock: m_Position.X may not fall below the negated CameraRightLock.X,
                    // which stops scrolling at the level's right edge.
                    m_Position.X = -Globals.g.GameManager.LevelManager.GetActiveLevel.CameraRightLock.X;
                    return;
                }

            }
            else
            {
                //if the player is null or we are changing the level
                if (player.CurrentClass == null || Globals.g.spManager.ChangingLevel)
                {
                    m_Position = -Globals.g.spManager.LevelManager.GetActiveLevel.CameraPosition;
                    return;
                }

                //update our position
                m_Position = -player.Position; // camera moves with player

                //Do not allow the camera to go left pass our lock

                if (m_Position.X > -Globals.g.ScreenView.Width * 0.5f - 307.2f)
                {
                    m_Position.X = -Globals.g.ScreenView.Width * 0.5f - 307.2f;
                }

                //make sure we are not moving to the far right of our level
                if (m_Position.X < -Globals.g.spManager.LevelManager.GetActiveLevel.CameraRightLock.X)
                {
                    m_Position.X = -Globals.g.spManager.LevelManager.GetActiveLevel.CameraRightLock.X;
                }

            }




        }
        #endregion

        #endregion

        #region Zoom Increment
        protected void ZoomOut(float dt, float speed)
        {
            //decrement scale
            m_Scale -= m_ScaleSpeed * dt * speed;
            //clamp scale
            if (m_Scale < m_MinScale)
            {
                m_Scale = m_MinScale;
            }
        }
        protected void ZoomIn(float dt, float speed)
        {
            //increment scale
            m_Scale += m_ScaleSpeed * dt* speed;
            //clamp scale
            if (m_Scale > m_MaxScale)
            {
                m_Scale = m_MaxScale;
            }
        }
        #endregion

        #region Property
        // Return the current camera.
        public Matrix Matrix
        {
            get { return m_Matrix; }
        }
        #endregion
    }
}
