/*
 * Runs one networked two-team match round and restarts it on a new level when its clock runs out.
 * The constructor stores the session settings, and Initialize must run before Update or Draw
 * because it builds the server and client, level, camera, particles and players. Each player
 * object is attached to its NetworkGamer through Tag, and that tag is how the update, draw,
 * scoring and voice code find players. Update counts the round timer down; while no level change
 * is running, it advances bullets, feedback, particles, physics, the network exchange and voice
 * routing. When the timer reaches zero, ChangeLevel shows the scoreboard for five seconds, loads
 * the next level and calls Reset.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.Core;
using RalvaVel.Core.Network;
using RalvaVel.Core.ScreenSystem.Screens;
using RalvaVel.GameObjects;
using RalvaVel.GameObjects.Bullets;
using RalvaVel.GameObjects.Players;
using RalvaVel.Levels;

namespace RalvaVel
{
    public class GameManager
    {
        /// <summary>
        /// None as StartTeam means the team balancer in Initialize picks Red or Blue.
        /// </summary>
        public enum Team
        {
            None,
            Red,
            Blue
        }

        private Radar m_radar;

        private NetworkSession m_Session;
        public NetworkSession Session
        {
            get { return m_Session; }
            set { m_Session = value; }
        }

        private Server m_Server;
        public Server Server
        {
            get { return m_Server; }
        }

        private Client m_Client;
        public Client Client
        {
            get { return m_Client; }
        }

        private ScoreBoard m_ScoreBoard;
        public ScoreBoard ScoreBoard
        {
            get { return m_ScoreBoard; }
        }

        /*------- Utility ------------------ */
        private Texture2D m_TimeBackground;

        /// <summary>
        /// Round length in seconds; the constructor overwrites the default 300, and Reset restores
        /// the running timer from it.
        /// </summary>
        private float m_GameTimerMax = 300;
        /// <summary>
        /// Seconds left in the round, decremented by Update; once it is zero or less, ChangeLevel
        /// is called every frame until Reset refills it.
        /// </summary>
        private float m_GameTimer;
        public float GameTimer
        {
            get { return m_GameTimer; }
            set { m_GameTimer = value; }
        }

        /// <summary>
        /// Clock parts derived from m_GameTimer by CalculateTime and read by DrawTimer.
        /// </summary>
        private float m_Seconds;
        private int m_Minutes;
        private int m_Hours;

        private int m_BlueScore;
        public int BlueScore
        {
            get { return m_BlueScore; }
            set { m_BlueScore = value; }
        }
        private int m_RedScore;
        public int RedScore
        {
            get { return m_RedScore; }
            set { m_RedScore = value; }
        }

        private Camera m_Camera;
        public Camera Camera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        private bool m_ChangingLevel;
        /// <summary>
        /// Scoreboard countdown in seconds. The exact value 5 also tells ChangeLevel that it is on
        /// its first call, so Reset must restore exactly 5.
        /// </summary>
        private float levelchangetime = 5;

        private LevelManager m_LevelManager;
        public bool ChangingLevel
        {
            get { return m_ChangingLevel; }
        }
        public LevelManager LevelManager
        {
            get { return m_LevelManager; }
        }

        /*-------------------------------- */
        /*--------- Core ------------------ */
        private ParticleManager pManager;
        public ParticleManager PManager
        {
            get { return pManager; }
            set { pManager = value; }
        }
 
        protected LocalPlayer m_Player;
        public LocalPlayer Player
        {
            get { return m_Player; }
            set { m_Player = value; }
        }

        private int m_CurrentBulletID = 1;
        public int CurrentBulletID
        {
            get { return m_CurrentBulletID; }
            set { m_CurrentBulletID = value; }
        }

        protected List<Bullet> m_Bullets = new List<Bullet>();
        public List<Bullet> Bullets
        {
            get { return m_Bullets; }
            set { m_Bullets = value; }
        }

        /*-------------------------------- */

        public List<Feedback> FeedBackList = new List<Feedback>();

        /*-------------------------------- */
        /*--------- Game Mode ------------- */
        bool m_GamePaused = false;

        public bool GamePaused
        {
            get { return m_GamePaused; }
            set { m_GamePaused = value; }
        }
        /*-------------------------------- */
        /*--------- Debug ----------------- */

        private float fps;
        
        /// <summary>
        /// Reciprocal of the last frame's elapsed seconds, set in Update; a zero-length frame gives
        /// positive infinity, not an exception.
        /// </summary>
        public float FPS
        {
            get { return fps; }
        }

        /*-------------------------------- */

        bool ChoosenClass = false;

        int m_StartLevel;
        public int StartLevel
        {
            get { return m_StartLevel; }
            set { m_StartLevel = value; }
        }

        private Team m_StartTeam;
        public Team StartTeam
        {
            get { return m_StartTeam; }
            set { m_StartTeam = value; }
        }

        /// <summary>
        /// timer sets both the round length and the current countdown, so the first round and later
        /// rounds last equally long.
        /// </summary>
        public GameManager(NetworkSession session, int startlevel, Team startteam,float timer)
        {
            Session = session;
            StartLevel = startlevel;
            StartTeam = startteam;
            m_GameTimerMax = timer;
            m_GameTimer = timer;
            // Statlogger code
            Globals.g.StatsLogger.time_Start();
            Globals.g.StatsLogger.Map = startlevel;

            /* -----------------------------------------------------------AUDIO STATE_CONTROLLER-------------------- */
            Globals.g.Game.AudioCaller.music_menu(Core.SoundEngine.StateController.stop);
            Globals.g.Game.AudioCaller.ambience_jungle(Core.SoundEngine.StateController.start);
            /* ----------------------------------------------------------------------------- */
        }

        /*-------- General -----------*/
        public void Initialize()
        {
            // Fills the clock fields so they are valid before the first Draw.
            CalculateTime(m_GameTimer);
            m_TimeBackground = Globals.g.Game.Content.Load<Texture2D>("TimeBG");
          
            Globals.g.Debug = false;

            m_ScoreBoard = new ScoreBoard(Session);

            // Depending on whether we are hosting or not we want to initialize the server or the client.
            if (Session.IsHost)
            {
                // Initialize Server
                m_Server = new RalvaVel.Core.Network.Server(Session);
            }

            // Initialize Client
            m_Client = new RalvaVel.Core.Network.Client(Session);

            m_radar = new Radar();

            //Create level
            m_LevelManager = new LevelManager(StartLevel);
            //Create Camera
            m_Camera = new Camera(Globals.g.Game);  
            //Initialize Camera
            m_Camera.Initialize();
           //Update Camera
            m_Camera.Update(0);

            // The particle manager is also published through Globals.g so other objects can reach
            // the same instance.
            pManager = new ParticleManager();
            Globals.g.ParticleManager = pManager;

            // Setup Initial positions for remote player
            if (InitializeRemotePlayer() == false)
            {
                throw new Exception("Couldn't Initialize RemotePlayers");
            }
            // m_Player is overwritten for each local gamer, so after the loop it refers to the
            // last one in Session.LocalGamers.
            foreach (LocalNetworkGamer gamer in Session.LocalGamers)
            {
                m_Player = new LocalPlayer(gamer.Id, gamer.Gamertag);
                gamer.Tag = m_Player;

                if (StartTeam == Team.None)
                {
                    // Player Teambalancer
                    // Red is the default
                    // if you are the host you dont have to check yourself
                    m_Player.Team = Team.Red;
                    // The host keeps the default Red without counting; other gamers read the
                    // session state first so remote tags carry their teams.
                    if (!gamer.IsHost)
                    {
                        // First we need to get the number of blue and red players
                        Client.ReadGameStateFromSession(gamer);
                        // Example: 2 remote reds and 1 remote blue switch this player to Blue; on
                        // a tie such as 1 and 1, the player stays Red.
                        int bluePlayers = 0;
                        int redPlayers = 0;
                        foreach (NetworkGamer otherGamer in Session.AllGamers)
                        {
                            BasePlayer player = otherGamer.Tag as BasePlayer;

                            // Only remote players are counted, so the local players, not yet placed
                            // on a team or not yet tagged, do not tip the balance.
                            if (player != null && !player.isLocal)
                            {
                                if (player.Team == Team.Red)
                                {
                                    redPlayers++;
                                }
                                else if (player.Team == Team.Blue)
                                {
                                    bluePlayers++;
                                }

                            }
                        }
                        // if the number of blue is lower then switch to blue
                        if (bluePlayers < redPlayers)
                        {
                            m_Player.Team = Team.Blue;
                        }
                    }
                }
                else
                {
                    m_Player.Team = StartTeam;
                }
                // Only Red and Blue have spawn points; any other team leaves StartPosition
                // untouched.
                switch (m_Player.Team)
                {
                    case Team.Red:
                        m_Player.StartPosition = LevelManager.TeamSpawn_Red;
                        break;
                    case Team.Blue:
                        m_Player.StartPosition = LevelManager.TeamSpawn_Blue;
                        break;
                }
            }
        }
        public void LoadContent()
        {
            
        }

        /// <summary>
        /// Starts a new round on the current level: the stats timing restarts, the clock, countdown
        /// and both scores are restored, kills and deaths are cleared for every tagged gamer, and
        /// the local player respawns at its team's spawn.
        /// </summary>
        public void Reset()
        {
            Globals.g.StatsLogger.time_End();
            Globals.g.StatsLogger.time_Start();

            m_ChangingLevel = false;
            m_GameTimer = m_GameTimerMax;
            levelchangetime = 5;
            RedScore = 0;
            BlueScore = 0;

            // Reset all stats
            foreach (NetworkGamer gamer in Session.AllGamers)
            {
                BasePlayer player = gamer.Tag as BasePlayer;
                player.Kills = 0;
                player.Deaths = 0;
            }

            // Every team other than Red, including None, uses the blue spawn.
            if (m_Player.Team == Team.Red)
            {
                m_Player.StartPosition = LevelManager.TeamSpawn_Red;
            }
            else
            {
                m_Player.StartPosition = LevelManager.TeamSpawn_Blue;
            }
            
            // When theRespawn is set (the same flag that hides a player in DrawPlayers), a new
            // body is built before Respawn is called.
            if (m_Player.theRespawn)
            {
                m_Player.CreateBody(m_Player.StartPosition);
            }

            m_Player.Respawn(m_Player.StartPosition);

        }

        /// <summary>
        /// Builds the local body at the team start position with the chosen class, then links the
        /// class back to its owning player.
        /// </summary>
        public void CreateLocalGamer(BaseClass theClass)
        {
            Player.CreateBody(Player.StartPosition, theClass);
            Player.CurrentClass.Owner = Player;
        }
        public void Update(GameTime gameTime)
        {
            // dt is measured from the real frame time, while physics below advances by
            // Globals.g.DeltaTime.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            fps = 1 / dt;

            // Calculate Time In Different Formats
            CalculateTime(m_GameTimer);

            // Once the timer is zero or below, it is no longer decremented; ChangeLevel runs its
            // own countdown instead.
            if (m_GameTimer <= 0)
            {
                ChangeLevel(dt);
            }
            else
            {
                m_GameTimer -= dt;
            }

            // Gameplay, physics and network exchange freeze during a level change, while the level
            // and camera below keep updating.
            if (!ChangingLevel)
            {
                // ChoosenClass keeps the class selection screen from being pushed again every
                // frame while CurrentClass is still null.
                if (m_Player.CurrentClass == null && !ChoosenClass)
                {

                        Globals.g.ScreenManager.AddScreen(new ClassSelection(false), Globals.g.ControllingPlayer);
                        ChoosenClass = true;
                    
                }

                // Update Bullets
                for (int i = Bullets.Count - 1; i >= 0; i--)
                {
                    // The loop runs from the end so that removing the bullet at index i does not
                    // shift the bullets that are still to be visited.
                    Bullets[i].Update(gameTime);
                    if (Bullets[i].Dead)
                    {
                        // The bullet's own Remove runs before it leaves the list.
                        Bullets[i].Remove();
                        Bullets.Remove(Bullets[i]);
                    }
                }

                //Update feedback
                for (int i = FeedBackList.Count - 1; i >= 0; i--)
                {
                    FeedBackList[i].Update(gameTime);
                }

                
                // Update Particles
                pManager.Update(gameTime);                

                // Update Physics
                Globals.g.PhysicSimulator.Update(Globals.g.DeltaTime);

                // The network exchange runs after the physics step, so the state it sends reflects
                // this frame's simulation.
                UpdateNetworkSession();

                // Voice is sent to a remote gamer only when voice is enabled in settings, that
                // gamer is on the local player's team and its VoiceEnable flag is set; all other
                // cases turn sending off. Only the first local gamer's voice is routed.
                foreach (var item in Session.RemoteGamers)
                {
                    if (item != null && item.Tag != null && !item.HasLeftSession && !Session.LocalGamers[0].HasLeftSession)
                    {
                        if (Globals.g.settings.VoiceEnabled)
                        {
                            if (((BasePlayer)(item.Tag)).Team == Player.Team)
                            {
                               Session.LocalGamers[0].EnableSendVoice(item, ((BasePlayer)(item.Tag)).VoiceEnable);
                            }
                            else
                            {
                                Session.LocalGamers[0].EnableSendVoice(item, false);
                            }
                        }
                        else
                        {
                            Session.LocalGamers[0].EnableSendVoice(item, false);
                        }
                    }
                }

            }
            
            //Update Level
            LevelManager.Update(gameTime);

            //Update Camera
            m_Camera.Update(Globals.g.DeltaTime);

            // ChangedLevel is cleared only after the level and camera updates, so it stays true
            // for at most one frame.
            LevelManager.ChangedLevel = false;
        }

        /// <summary>
        /// Sends state for every local gamer before reading incoming state, and does nothing until
        /// a local player exists.
        /// </summary>
        private void UpdateNetworkSession()
        {
            // Send all local gamer's data over the network
            // Check if local player exist
            if (m_Player != null)
            {
                foreach (LocalNetworkGamer gamer in Session.LocalGamers)
                {
                    Client.Update(gamer);
                }

                // Read all remote gamer's data over the network
                foreach (LocalNetworkGamer gamer in Session.LocalGamers)
                {
                    Client.ReadGameStateFromSession(gamer);
                }
            }
        }

        /// <summary>
        /// Draws in separate sprite batches to layer the scene: background, particles behind, then
        /// players, bullets and level, particles in front, then overlay, team health, cooldown and
        /// the debug view. After that come the fade, water, the screen-space HUD and the debug
        /// panel. Within each BackToFront batch, smaller layer depths appear in front.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, m_Camera.Matrix);
                // Draw Background
                m_LevelManager.DrawBG(gameTime, Globals.g.SpriteBatch);
            spriteBatch.End();

            // Draw Particle behind
            pManager.Draw(false, m_Camera.Matrix);

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, m_Camera.Matrix);
            // Draw player and bullets

                
                DrawPlayers(gameTime);
                DrawBullets(gameTime);
                DrawLevel(gameTime);
          
            spriteBatch.End();

            // Draw Particle infront
            pManager.Draw(true, m_Camera.Matrix);


            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, m_Camera.Matrix);
             
                    // Draw overlay front of player
                m_LevelManager.DrawOverlay(gameTime, spriteBatch);

                DrawTeamMembersHealth(gameTime);

                if (m_Player != null)
                {
                    m_Player.DrawCoolDown(gameTime);
                }

                if (Globals.g.Debug)
                {
                    Globals.g.PhysicSimulatorView.Draw(spriteBatch);
                }


            spriteBatch.End();
            // While the level changes, the world drawn so far is dimmed before the water and HUD.
            if (m_ChangingLevel)
                Globals.g.ScreenManager.FadeBackBufferToBlack(70);

            m_LevelManager.DrawWater(gameTime, Globals.g.SpriteBatch, this.Camera.Matrix);

            // No camera matrix here, so the HUD is placed in screen coordinates.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            DrawFeedBack(gameTime);

            // The clock, scores and radar are hidden while the scoreboard countdown runs.
            if (!ChangingLevel)
            {
                DrawTimer(gameTime);
                DrawScore(gameTime);

                DrawRadar(gameTime);
            }

              
            spriteBatch.End();

            if (Globals.g.Debug)
            {
                    spriteBatch.Begin();
                    Globals.g.PhysicSimulatorView.DrawPanel(spriteBatch);
                    spriteBatch.End();
            }

        }

        /// <summary>
        /// Draws the character
        /// </summary>
        /// <param name="gameTime">GameTime using Microsoft's Gametime class</param>
        private void DrawPlayers(GameTime gameTime)
        {
            // AllGamers includes the local gamer, so the local player is drawn here too; any
            // player whose theRespawn is set is skipped.
            foreach (var item in Session.AllGamers)
            {
                // get player
                BasePlayer remotePlayer = item.Tag as BasePlayer;

                if (remotePlayer != null && !remotePlayer.theRespawn)
                {
                    remotePlayer.Draw(gameTime);
                }
            }
        }

        private void DrawTeamMembersHealth(GameTime gameTime)
        {
            // Health bars are drawn only for players on the local player's team, including the
            // local player.
            foreach (var item in Session.AllGamers)
            {
                // get player
                BasePlayer remotePlayer = item.Tag as BasePlayer;

                if (remotePlayer != null && !remotePlayer.theRespawn && remotePlayer.Team == Player.Team)
                {
                    remotePlayer.DrawHealth(gameTime);
                }
            }
        }

        private void DrawBullets(GameTime gameTime)
        {
            foreach (var item in Bullets)
            {
                item.Draw(gameTime);
            }
        }
        
        private void DrawLevel(GameTime gameTime)
        {
            m_LevelManager.Draw(gameTime, Globals.g.SpriteBatch);
        }

        private void DrawRadar(GameTime gameTime)
        {
            m_radar.Draw(Globals.g.SpriteBatch);
        }

        /// <summary>
        /// Builds "MM:SS" from the fields set by CalculateTime. Example: 4 minutes and 7.35 seconds
        /// give "04:" and "07.35", and the seconds are cut at the current culture's decimal
        /// separator to make "04:07". Minutes are not capped, so 75 minutes show as "75:".
        /// </summary>
        private void DrawTimer(GameTime gameTime)
        {

            string curS = "";
            string curM = "";
           
            curM = m_Minutes.ToString() + ":";
              

            curS = m_Seconds.ToString();
            if (m_Minutes < 10)
            {
                curM = "0" + m_Minutes.ToString() + ":";
            }
            if (m_Seconds < 10)
            { 
                curS = "0" + m_Seconds.ToString(); 
            }
            
            // float.ToString uses the current culture, so the separator is looked up from that
            // culture rather than assumed to be a dot.
            if (curS.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                curS = curS.Substring(0,
                    curS.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, 0));
            }
           

            string clockTime = curM+curS;
            Vector2 textPosition;
            Vector2 textOrigin;

            textOrigin = Globals.g.GameFont.MeasureString(clockTime) * 0.5f;
            // The text is centred horizontally, and its top edge sits half a text height below
            // ScreenView.Y.
            textPosition = new Vector2(Globals.g.ScreenView.Width * 0.5f, Globals.g.ScreenView.Y + textOrigin.Y * 2);

            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, clockTime, textPosition,new Color(Color.White,200),
                0, textOrigin, 1, SpriteEffects.None, 0f);
            // The black copy, one pixel down and right at depth 0.1, sorts behind the white text
            // at depth 0 and works as a shadow.
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, clockTime, textPosition + Vector2.One,
                new Color(Color.Black, 200), 0, textOrigin, 1, SpriteEffects.None, 0.1f);
            // The background is centred on the top middle of the screen at depth 0.2, behind both
            // text layers.
            Vector2 timebackgroundOrigin = new Vector2((float)m_TimeBackground.Width * .5f, 0);
            Vector2 timebackgroundPosition = new Vector2(Globals.g.ScreenView.Width * 0.5f, 0);


            Globals.g.SpriteBatch.Draw(m_TimeBackground, timebackgroundPosition, null, 
                new Color(Color.White, (byte)200), 0, timebackgroundOrigin, 1, SpriteEffects.None, 0.2f);

        }

        private void DrawScore(GameTime gameTime)
        {
            string curScore;
            Vector2 textPosition;
            Vector2 textOrigin;

            curScore = RedScore.ToString();
            textOrigin = Globals.g.GameFont.MeasureString(curScore) * 0.5f;
            // Red is centred at two fifths of the screen width and blue at three fifths; on a
            // 1280-wide view that is 512 and 768.
            textPosition = new Vector2(Globals.g.ScreenView.Width / 5 * 2, Globals.g.ScreenView.Y + textOrigin.Y * 2);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, curScore, textPosition, new Color(Color.Red, 140), 0, textOrigin, 1, SpriteEffects.None, 0f);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, curScore, textPosition + Vector2.One,
                new Color(Color.Black, 140), 0, textOrigin, 1, SpriteEffects.None, 0.01f);

            curScore = BlueScore.ToString();
            textOrigin = Globals.g.GameFont.MeasureString(curScore) * 0.5f;
            textPosition = new Vector2(Globals.g.ScreenView.Width / 5 * 3, Globals.g.ScreenView.Y + textOrigin.Y * 2);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, curScore, textPosition, new Color(Color.CornflowerBlue, 140), 0, textOrigin, 1, SpriteEffects.None, 0f);
            Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, curScore, textPosition + Vector2.One,
                new Color(Color.Black, 140), 0, textOrigin, 1, SpriteEffects.None, 0.01f);
        }

        /// <summary>
        /// The last entry in FeedBackList is passed layer 0, the one before it 1, and so on.
        /// </summary>
        private void DrawFeedBack(GameTime gameTime)
        {
            int layer=0;
            for (int i = FeedBackList.Count - 1; i >= 0; i--)
            {
                FeedBackList[i].Draw(gameTime, Globals.g.SpriteBatch, layer);
                layer++;
            }
        }

        /// <summary>
        /// Removes the player's joint, body and geometry from the physics simulator; the gamer's
        /// Tag is left set.
        /// </summary>
        public void RemoveRemotePlayer(NetworkGamer gamer)
        {
            BasePlayer player = gamer.Tag as BasePlayer;
            Globals.g.PhysicSimulator.Remove(player.CurrentClass.angleJoint);
            Globals.g.PhysicSimulator.Remove(player.CurrentClass.theBody);
            Globals.g.PhysicSimulator.Remove(player.CurrentClass.theGeom);
        }

        /// <summary>
        /// Tags each remote gamer with a RemotePlayer whose body starts at the fixed point (1500,
        /// -5000), and turns voice off towards that gamer until Update routes voice by team.
        /// </summary>
        private bool InitializeRemotePlayer()
        {
            foreach (NetworkGamer gamer in Session.RemoteGamers)
            {
                RemotePlayer player = new RemotePlayer(gamer.Id, gamer.Gamertag);
                gamer.Tag = player;
                player.CreateBody(new Vector2(1500,-5000));
                player.Layer = CalculateLayer(player);
                Session.LocalGamers[0].EnableSendVoice(gamer, false);
            }
            return true;
        }

        /// <summary>
        /// Local players get 0.30. A remote player gets 0.30 plus 0.001 for each tagged gamer in
        /// AllGamers up to and including itself. During InitializeRemotePlayer only earlier remotes
        /// are tagged, so the first gets 0.301 and the second 0.302. An untagged player gets 0.30
        /// plus 0.001 per tagged gamer.
        /// </summary>
        public float CalculateLayer(BasePlayer player)
        {
            if (player.isLocal)
                return 0.30f;
            float layer = 0.30f;
            foreach (NetworkGamer gamer in Session.AllGamers)
            {
                var p = gamer.Tag as BasePlayer;
                if (p!=null)
                {
                    layer += 0.001f;
                    if (player == p)
                        return layer;
                }
            }
            return layer;
        }

        /// <summary>
        /// Example: 125.4 gives 5.4 seconds, 2 minutes and 0 hours. A negative time such as -0.3
        /// leaves -0.3 from the remainder, which is clamped to 0 seconds, while the minutes
        /// truncate to 0.
        /// </summary>
        protected void CalculateTime(float time)
        {
            // time calculations
            m_GameTimer = time;
            m_Seconds = m_GameTimer % 60;
            m_Minutes = (int)(m_GameTimer / 60);
            m_Hours = (int)(m_GameTimer / 60 / 60);

            if (m_Seconds <= 0)
            {
                m_Seconds = 0;
            }
        }

        /// <summary>
        /// Only the host counts points; on other machines, and for Team.None, this does nothing.
        /// </summary>
        public void AddScore(Team team)
        {
            if (Session.IsHost)
            {
                switch (team)
                {
                    case Team.Red:
                        RedScore += 1;
                        break;
                    case Team.Blue:
                        BlueScore += 1;
                        break;



                }
            }
        }

        /// <summary>
        /// Called every frame once the timer runs out. On the first call, the local player is reset
        /// and the scoreboard is removed and added again, so it is shown only once. After
        /// levelchangetime falls to zero, about 5 seconds later, the next level is loaded, the
        /// scoreboard closes and Reset starts a new round.
        /// </summary>
        public void ChangeLevel(float DeltaTime)
        {
            if (levelchangetime == 5)
            {
                m_Player.Reset();

                Globals.g.ScreenManager.RemoveScreen(ScoreBoard);
                Globals.g.ScreenManager.AddScreen(ScoreBoard,m_Player.ControllingPlayer);


            }
            m_ChangingLevel = true;
            levelchangetime -= DeltaTime;

            if (levelchangetime <= 0)
            {
                LevelManager.ChangeLevel();
                ScoreBoard.ExitScreen();
                Reset();
                if (Session.IsHost)
                {
                    // The host writes the new level into session property 0 so that it is shared
                    // with the session.
                    Session.SessionProperties[0] = LevelManager.ActiveLevel;
                }
            }
        }
    }
}
