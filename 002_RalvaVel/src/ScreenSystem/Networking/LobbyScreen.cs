using System;
using System.Linq;

using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using RalvaVel.ScreenSystem.Screens;
using RalvaVel.Core.Network;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Lobby for one network session. The host edits round length and arena and starts the match;
    /// every gamer picks a team, and both sides read the choices from session properties and gamer
    /// tags.
    /// </summary>
    class LobbyScreen : MenuScreen
    {
        /// <summary>
        /// Round lengths in seconds, filled in SetVaribles; selectedTime indexes this array, so it
        /// must stay in 0..2.
        /// </summary>
        float[] time = new float[3];

        /// <summary>
        /// Arena names; selectedLevel indexes both this and levelTex, so the two arrays must stay
        /// the same length.
        /// </summary>
        string[] level = new string[2];

        NetworkSession networkSession;


        /// <summary>
        /// Base slot in the session properties. The level is stored at this slot and the time at
        /// the next one; the session list reads them back at 0 and 1, so this must stay 0.
        /// </summary>
        int properties;

        int selectedTime;

        int selectedLevel;

        GameManager.Team selectedTeam;

        float Seconds;
        int Minutes;
        int Hours;

        bool isHost;

        Texture2D[] levelTex = new Texture2D[2];

        LocalNetworkGamer localGamer;

        bool teamSelected = false;


        public LobbyScreen(NetworkSession networkSession)
        : base("")
        {
            this.TransitionOffTime = TimeSpan.FromSeconds(0.01f);
            this.TransitionOnTime = TimeSpan.FromSeconds(0.01f);

            this.networkSession = networkSession;

            // Must be set before SetNetworkProperties runs below, because it picks the property
            // slots.
            properties = 0;

            // if youare the host
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                // Only the host writes the level and time into the session. Other gamers read them
                // back in SetVaribles and Update.
                if (gamer.IsHost)
                {
                    // set that you are the host
                    isHost = true;

                    // set the level and time for the lobby
                    // from the session properties which are updated once per second
                    SetNetworkProperties(networkSession.SessionProperties);
                }

                // set the local gamer
                this.localGamer = gamer;
            }


            // Set all the gamers tag to red and set up for talking
            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
            {
                // Remote gamers start on Red until their own lobby data is read. DrawTeams and
                // SetTeam cast Tag to Team, so Tag must never be left unset here.
                gamer.Tag = GameManager.Team.Red;

                // Needs localGamer, so the local loop above has to run first.
                localGamer.EnableSendVoice(gamer, false);
            }


            // Create the corresponding GUI
            MenuEntry startGameMenuEntry;

            // The menu order decides the index checks in DrawMenuEntries. Host: Start, Swap, Time,
            // Level. Others: Swap, Time, Level.
            if (isHost)
            {
                startGameMenuEntry = new MenuEntry("Start Game");
                startGameMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(startMenuEntrySelected);
                MenuEntries.Add(startGameMenuEntry);
            }


            MenuEntry swapTeamMenuEntry = new MenuEntry("Swap Team");
            swapTeamMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(swapTeamMenuEntrySelected);
            MenuEntries.Add(swapTeamMenuEntry);

            MenuEntry changeTimeMenuEntry;
            MenuEntry changeLevelMenuEntry;

            if (isHost)
            {
                changeTimeMenuEntry = new MenuEntry("Time: ");
                changeTimeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(changeTimeMenuEntrySelected);
                MenuEntries.Add(changeTimeMenuEntry);

                changeLevelMenuEntry = new MenuEntry("Level: ");
                changeLevelMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(changeLevelMenuEntrySelected);
                MenuEntries.Add(changeLevelMenuEntry);
            }
            else
            {
                // Non-host entries show the host's choices but cannot be selected.
                changeTimeMenuEntry = new MenuEntry("Time: ");
                changeTimeMenuEntry.isSelectAble = false;
                MenuEntries.Add(changeTimeMenuEntry);

                changeLevelMenuEntry = new MenuEntry("Level: ");
                changeLevelMenuEntry.isSelectAble = false;
                MenuEntries.Add(changeLevelMenuEntry);
            }
        }



        /// <summary>
        /// Internal helper method contain the times and the level the game loads
        /// </summary>
        protected void SetVaribles()
        {
            time[0] = 5 * 60; // 5 min
            time[1] = 10 * 60; // 10 min
            time[2] = 15 * 60; // 15 min

            level[0] = "Swamp";
            level[1] = "Ruins";


            // set all the level thumbnails


            levelTex[0] = ScreenManager.Game.Content.Load<Texture2D>("Levels/Thumbnails/0");
            levelTex[1] = ScreenManager.Game.Content.Load<Texture2D>("Levels/Thumbnails/1");

            // With selectedTime 0 this gives 300 s, which is 5 minutes and 0 seconds.
            CalculateTime((time[selectedTime]));

            // if the gamer is not the host 
            //update the the selected time and level
            if (!isHost)
            {
                // Uses the session properties so a joining gamer sees the host's level and time at
                // once.
                UpdateNetworkProperties(networkSession.SessionProperties);
            }
        }

        /// <summary>
        /// Picks the starting team. The host is always Red. Others join Blue only when remote Blue
        /// players are strictly fewer than remote Red ones, so ties go to Red.
        /// </summary>
        protected void SetTeam()
        {
            // set tha selected team for the gamer
            selectedTeam = GameManager.Team.Red;


            // if you are not the host set the team to the team the player is not on most
            if (!isHost)
            {
                // Reads the lobby first, so the remote tags hold real teams before they are
                // counted.
                LobbyClient.ReadLobby(networkSession, localGamer);

                int numblue = 0;
                int numred = 0;

                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {

                    if (!gamer.IsLocal)
                    {
                        if ((GameManager.Team)gamer.Tag == GameManager.Team.Red)
                        {
                            numred++;
                        }
                        if ((GameManager.Team)gamer.Tag == GameManager.Team.Blue)
                        {
                            numblue++;
                        }
                    }

                }

                if (numblue < numred)
                {
                    selectedTeam = GameManager.Team.Blue;
                }
            }


            // set the team on the gamers tag
            localGamer.Tag = selectedTeam;
        }

        public override void LoadContent()
        {
            // set up all the variables
            SetVaribles();

            // set the correct team for the gamer
            SetTeam();

            // load all the content from parent
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //Update graphics and readying.

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // if exiting discard all the data sent to you
            if (IsExiting)
            {
                // On exit, every pending packet is read and its bytes thrown away, so stale lobby
                // data is not left for the next screen.
                PacketReader packetReader = new PacketReader();
                // read all the data sent to you
                while (localGamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    // Read a single network packet.
                    localGamer.ReceiveData(packetReader, out sender);

                    while (packetReader.Position < packetReader.Length)
                    {
                        packetReader.ReadByte();
                    }
                }
            }


            // check if the game will start soon
            // if so activate the loading screen
            if (!IsExiting)
            {
                if (networkSession.SessionState == NetworkSessionState.Lobby)
                {
                    // if not host set up selected time and level from the host
                    if (!isHost)
                    {
                        // Repeated every frame, so the host's later changes to level and time show
                        // up on clients.
                        UpdateNetworkProperties(networkSession.SessionProperties);
                    }


                    // write the selected team of the player to let all the other players know 
                    LobbyClient.WriteLobby(localGamer, selectedTeam);

                    // read all the lobby info sent from other players
                    LobbyClient.ReadLobby(networkSession, localGamer);

                    // calculate the time
                    CalculateTime((time[selectedTime]));

                    // Marks that the lobby phase has been seen. If the session is already Playing
                    // when this screen first updates, the gamer goes in with team None.
                    teamSelected = true;
                }
                // start the game
                if (networkSession.SessionState == NetworkSessionState.Playing)
                {
                    if (!teamSelected)
                    {
                        selectedTeam = GameManager.Team.None;
                    }
                    // Passes the round length in seconds taken from the time table.
                    LoadingScreen.Load(ScreenManager, true, null, new GameplayScreen(networkSession, selectedLevel, selectedTeam, time[selectedTime]));
                }
            }
        }

        void HandleMenuSelect(LocalNetworkGamer gamer)
        {
            // Empties the incoming queue before starting, so old lobby packets are not read as
            // game data.
            PacketReader packetReader = new PacketReader();
            // read all the data sent to you
            while (localGamer.IsDataAvailable)
            {
                NetworkGamer sender;

                // Read a single network packet.
                localGamer.ReceiveData(packetReader, out sender);

                while (packetReader.Position < packetReader.Length)
                {
                    packetReader.ReadByte();
                }
            }



            if (gamer.IsHost)
            {
                // start the game
                networkSession.StartGame();
                return;
            }


        }

        /// <summary>
        /// Asks whether to leave; leaving ends the lobby for this gamer. The lobby stays up until
        /// the player has answered.
        /// </summary>
        void HandleMenuCancel(LocalNetworkGamer gamer)
        {
            // playerIndex is the index of the signed in gamer
            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

            // make the gamer leave the game
            NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
        }


        /// <summary>
        /// Event handler for when the time menu entry is selected.
        /// </summary>
        void changeTimeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles 0 to 1 to 2 and back to 0. It must wrap at time.Length - 1.
            selectedTime++;
            if (selectedTime > 2)
            {
                selectedTime = 0;
            }

            // Writes the new choice into the session so clients pick it up on their next Update.
            SetNetworkProperties(networkSession.SessionProperties);
        }



        /// <summary>
        /// Event handler for when the level menu entry is selected.
        /// </summary>
        void changeLevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            selectedLevel++;
            // Wraps at level.Length - 1, so it stays a valid index into level and levelTex.
            if (selectedLevel > 1)
            {
                selectedLevel = 0;
            }
            SetNetworkProperties(networkSession.SessionProperties);
        }

        /// <summary>
        /// None and Blue both go to Red, and Red goes to Blue. The tag is updated right away so
        /// DrawTeams moves the name on this frame.
        /// </summary>
        void swapTeamMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (selectedTeam == GameManager.Team.None)
            {
                selectedTeam = GameManager.Team.Red;
            }
            else if (selectedTeam == GameManager.Team.Red)
            {
                selectedTeam = GameManager.Team.Blue;
            }
            else
            {
                selectedTeam = GameManager.Team.Red;
            }

            localGamer.Tag = selectedTeam;
        }

        /// <summary>
        /// Event handler for when the startGame menu entry is selected.
        /// </summary>
        void startMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Always acts for the first local gamer.
            HandleMenuSelect(networkSession.LocalGamers[0]);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            HandleMenuCancel(networkSession.LocalGamers[0]);
        }

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // variables
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            Viewport view = ScreenManager.Game.GraphicsDevice.Viewport;

            SpriteFont font = Globals.g.MenuFont;

            // draw the gui and menu
            DrawInterface(gameTime, spriteBatch, font, view);

            // beginning the sprite batch
            spriteBatch.Begin();

            DrawMenuEntries(gameTime, spriteBatch, font, view);
            DrawTeams(gameTime, spriteBatch, font, view);


            // end the spritebacth
            spriteBatch.End();
        }

        /// <summary>
        /// return all menuentries and active entry if menu is active
        /// </summary>
        /// <param name="gameTime">gameTime for execution</param>
        /// <param name="spriteBatch">spritebatch for drawing sprites</param>
        /// <param name="font">font for drawing the menu</param>
        /// <param name="view">view for drawing the screen</param>
        void DrawMenuEntries(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Viewport view)
        {
            // make a start position for the entry point
            Vector2 position = new Vector2(100f, 180);

            // if host print extra lines of text
            if (isHost)
            {
                // Draw each menu entry in turn.
                for (int i = 0; i < menuEntries.Count; i++)
                {
                    // set up varibles for printing to screen
                    MenuEntry menuEntry = menuEntries[i];

                    // The time and level rows are picked by index: 2 and 3 for the host, 1 and 2
                    // for others. Reordering MenuEntries means changing these checks too.
                    bool isSelected = IsActive && (i == selectedEntry);
                    position += PositionOffset;

                    menuEntry.Draw(this, position, false, isSelected, gameTime);

                    // Adds a gap after Swap Team before the settings rows.
                    if (i == 1)
                    {
                        // set new position
                        position.Y += 50;
                    }
                    else if (i == 2)
                    {
                        // set new position
                        Vector2 newposition = new Vector2(font.MeasureString(menuEntry.Text).X, 0);

                        // draw the time text
                        DrawTime(position + newposition);
                    }
                    else if (i == 3)
                    {
                        // set new position
                        Vector2 origo = new Vector2(0, font.LineSpacing / 2);
                        Vector2 newposition = new Vector2(font.MeasureString(menuEntry.Text).X, 0);

                        // print the coresponding leveltext
                        spriteBatch.DrawString(font, level[selectedLevel], position + newposition + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(font, level[selectedLevel], position + newposition, new Color(Color.White, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);

                        // set new position
                        newposition = new Vector2(0, levelTex[selectedLevel].Height * 0.5f + 25);
                        // Centres the thumbnail on its row. The half-height plus 25 step above
                        // moves the row down first, so the image sits below the level name.
                        origo = new Vector2(0, levelTex[selectedLevel].Height / 2);
                        position += newposition;

                        // draw the leveltexture
                        spriteBatch.Draw(levelTex[selectedLevel], position, null, new Color(Color.White, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);

                    }
                    // move down to node next position
                    position.Y += menuEntry.GetHeight(this);
                }
            }
            // wouldnt be host
            else
            {
                // dont print the extra lines 
                for (int i = 0; i < menuEntries.Count; i++)
                {
                    // set up varibles for printing to screen
                    MenuEntry menuEntry = menuEntries[i];

                    bool isSelected = IsActive && (i == selectedEntry);
                    position += PositionOffset;

                    menuEntry.Draw(this, position, false, isSelected, gameTime);

                    // skip the done of the hosts entry`s

                    if (i == 0)
                    {
                        position.Y += 50;
                    }
                    else if (i == 1)
                    {
                        // set new position
                        Vector2 newposition = new Vector2(font.MeasureString(menuEntry.Text).X, 0);
                        DrawTime(position + newposition);
                    }
                    else if (i == 2)
                    {
                        // set new position
                        Vector2 origo = new Vector2(0, font.LineSpacing / 2);
                        Vector2 newposition = new Vector2(font.MeasureString(menuEntry.Text).X, 0);

                        // print the coresponding leveltext

                        spriteBatch.DrawString(font, level[selectedLevel], position + newposition + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(font, level[selectedLevel], position + newposition, new Color(Color.White, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);

                        // set new position
                        newposition = new Vector2(0, levelTex[selectedLevel].Height * 0.5f + 25);
                        origo = new Vector2(0, levelTex[selectedLevel].Height / 2);
                        position += newposition;

                        // draw thumbnail
                        spriteBatch.Draw(levelTex[selectedLevel], position, null, new Color(Color.White, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);
                    }

                    // move down to node next position
                    position.Y += menuEntry.GetHeight(this);
                }
            }
        }

        /// <summary>
        /// Draw both teams on we who is on the server
        /// </summary>
        /// <param name="gameTime">gameTime for execution</param>
        /// <param name="spriteBatch">spritebatch for drawing sprites</param>
        /// <param name="font">font for drawing the menu</param>
        /// <param name="view">view for drawing the screen</param>
        void DrawTeams(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Viewport view)
        {

            // set up position and origo for drawing id for red team
            Vector2 position = new Vector2(500 + (view.Width - 500) / 4, 180);
            // Columns sit at a quarter and three quarters of the width to the right of x=500. With
            // a width of 1280, that is 695 and 1085.
            Vector2 origo = font.MeasureString("Red") * 0.5f;

            // draw Red over red team
            spriteBatch.DrawString(font, "Red", position + Vector2.One, FadeAlphaDuringTransition(Color.Black), 0, origo, 1f, SpriteEffects.None, 1);
            spriteBatch.DrawString(font, "Red", position, FadeAlphaDuringTransition(Color.Red), 0, origo, 1f, SpriteEffects.None, 0f);

            // set up position and origo for drawing id for blue team
            position.X += (view.Width - 500) / 4 * 2;
            origo = font.MeasureString("Blue") * 0.5f;

            // draw Blue over blue team
            spriteBatch.DrawString(font, "Blue", position + Vector2.One, FadeAlphaDuringTransition(Color.Black), 0, origo, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, "Blue", position, FadeAlphaDuringTransition(Color.CornflowerBlue), 0, origo, 1f, SpriteEffects.None, 1f);


            // set counters the keep the names directly underneith its team name
            int numRed = 0;
            int numBlue = 0;

            // loop through all the player on the server
            foreach (NetworkGamer player in networkSession.AllGamers)
            {

                // set up position
                position = new Vector2(500 + (view.Width - 500) / 4, 210);

                // add the tag to the place to position the name correctly
                switch ((GameManager.Team)player.Tag)
                {
                    case GameManager.Team.Red:
                        // Each team has its own counter, so names stack in 30-pixel steps under
                        // their own heading. A tag other than Red or Blue stays at the Red
                        // column's top row.
                        position.Y += numRed * 30;
                        numRed += 1;

                        break;
                    case GameManager.Team.Blue:
                        position.Y += numBlue * 30;
                        numBlue += 1;
                        position.X += (view.Width - 500) / 4 * 2;
                        break;
                }

                // draw the players name on the given location
                DrawGamer(player, position);

                // change position to the next position 
                position.Y += font.LineSpacing;
            }

        }

        void DrawGamer(NetworkGamer gamer, Vector2 position)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont;

            string gamerTag = gamer.Gamertag;
            Vector2 origo = font.MeasureString(gamerTag) * 0.5f;

            // Draw a local gamer in a different color to everyone else.
            Color colour = gamer.IsLocal ? Color.Yellow : Color.White;

            spriteBatch.DrawString(font, gamerTag, position + Vector2.One, FadeAlphaDuringTransition(Color.Black), 0, origo, 1f, SpriteEffects.None, 1);
            spriteBatch.DrawString(font, gamerTag, position, FadeAlphaDuringTransition(colour), 0, origo, 1f, SpriteEffects.None, 0f);
        }

        void DrawTime(Vector2 position)
        {
            // create text variables
            string Minutesstring = Minutes.ToString() + ":";
            // The seconds are a float, and any fraction is cut off at the culture's decimal
            // separator below, so this works with comma cultures too.
            string Secondsstring = Seconds.ToString();

            //  makes sure the strings are formated correctly
            if (Minutes < 10)
            {
                Minutesstring = "0" + Minutes.ToString() + ":";
            }
            if (Seconds < 10)
            {
                Secondsstring = "0" + Seconds.ToString();
            }
            if (Secondsstring.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                Secondsstring = Secondsstring.Substring(0, Secondsstring.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }

            // make made string
            string TimeString = Minutesstring + Secondsstring;

            // draw the string
            Vector2 origo = new Vector2(0, Globals.g.MenuFont.LineSpacing / 2);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, TimeString, position + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 1f);
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont, TimeString, position, new Color(Color.White, TransitionAlpha), 0, origo, 1f, SpriteEffects.None, 0f);
        }

        Color FadeAlphaDuringTransition(Color color)
        {
            return new Color(color.R, color.G, color.B, TransitionAlpha);
        }

        #endregion

        #region Network Session Properties

        /// <summary>
        /// Updates the local gamer from the selected time and level.
        /// </summary>
        void UpdateNetworkProperties(NetworkSessionProperties networkSessionProperties)
        {
            // Reads the two slots that SetNetworkProperties writes: level at properties, time at
            // properties+1. Missing or out-of-range values keep the current choice.
            int localProperties = properties;

            int? levelValue = networkSessionProperties[localProperties];
            if (levelValue.HasValue && levelValue.Value >= 0 && levelValue.Value < level.Length && levelValue.Value < levelTex.Length)
            {
                selectedLevel = levelValue.Value;
            }
            localProperties++;

            int? timeValue = networkSessionProperties[localProperties];
            if (timeValue.HasValue && timeValue.Value >= 0 && timeValue.Value < time.Length)
            {
                selectedTime = timeValue.Value;
            }
        }


        /// <summary>
        /// update all gamers selected time and level
        /// </summary>
        /// <param name="networkSessionProperties">network properties that can be updated</param>
        void SetNetworkProperties(NetworkSessionProperties networkSessionProperties)
        {
            int localProperties = properties;

            networkSessionProperties[localProperties] = selectedLevel;
            localProperties++;

            networkSessionProperties[localProperties] = selectedTime;
        }

        #endregion

        /// <summary>
        /// Calculate the time into seconds, miniutes and hours.
        /// </summary>
        protected void CalculateTime(float time)
        {
            // For 600 s this gives Seconds 0 and Minutes 10. Minutes is not reduced modulo 60, so
            // 3600 s shows as 60:00.
            Seconds = time % 60;
            Minutes = (int)(time / 60);
            Hours = (int)(time / 3600);

            // Clamps negative remainders from negative input to 0.
            if (Seconds <= 0)
            {
                Seconds = 0;
            }
        }
    }
}
