using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using System;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Globalization;
using RalvaVel.Core;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// One row in the session list, showing host, used/total slots, arena, round time and ping for
    /// a found session.
    /// </summary>
    class AvailableSessionMenuEntry : MenuEntry
    {
        /// <summary>
        /// This must match the time and level tables in LobbyScreen, since the indices stored in
        /// the session properties refer to those.
        /// </summary>
        float[] time = new float[3];

        string[] level = new string[2];


        #region Fields

        AvailableNetworkSession availableSession;
        bool gotQualityOfService;

        #endregion

        #region Properties


        public AvailableNetworkSession AvailableSession
        {
            get { return availableSession; }
        }


        #endregion


        // standard print that can change if needed
        string Host;
        string Slots;
        string Level;
        string Time;
        string Ping = "";

        /// <summary>
        /// Constructs a new AvailableSessionMenuEntry, using the specified 
        /// AvailableNetworkSession as its data source.
        /// </summary>
        public AvailableSessionMenuEntry(AvailableNetworkSession availableSession)
            : base("")
        {
            // get may debug variables
            GetMenuItemText(availableSession);

            // play server found sound
            Globals.g.Game.AudioCaller.SFX_Network_foundserver(Core.SoundEngine.StateController.start);

            this.availableSession = availableSession;
        }



        /// <summary>
        /// Updates the menu item text based on the current session state.
        /// </summary>
        void GetMenuItemText(AvailableNetworkSession session)
        {
            SetVaribles();

            // update slots if there is space
            int totalSlots = session.CurrentGamerCount + session.OpenPublicGamerSlots;

            // set all the debug text
            Host = session.HostGamertag;
            Slots = session.CurrentGamerCount.ToString() + "/" + totalSlots.ToString();
            // Slot 0 holds the level and slot 1 the time, the same layout LobbyScreen writes when
            // properties is 0.
            int? levelIndex = session.SessionProperties[0];
            int? timeIndex = session.SessionProperties[1];

            // Missing or out-of-range values show as empty text instead of throwing.
            Level = (levelIndex.HasValue && levelIndex.Value >= 0 && levelIndex.Value < level.Length)
                ? level[levelIndex.Value] : "";
            Time = (timeIndex.HasValue && timeIndex.Value >= 0 && timeIndex.Value < time.Length)
                ? CalculateTime(time[timeIndex.Value]) : "";
        }


        private void SetVaribles()
        {
            time[0] = 5 * 60; // 5 min
            time[1] = 10 * 60; // 10 min
            time[2] = 15 * 60; // 15 min

            level[0] = "Swamp";
            level[1] = "Ruins";
        }


        private string CalculateTime(float time)
        {
            // seconds only
            float Seconds = time % 60;
            // mins left
            int Minutes = (int)(time / 60);

            // hours
            int Hours = (int)(time / 3600);

            if (Seconds <= 0)
            {
                Seconds = 0;
            }

            // creates all the needed varibles
            string Minutesstring = Minutes.ToString() + ":";
            string Secondsstring = Seconds.ToString();

            // makes the clok 12:30 instead of 12:3 405274
            if (Minutes < 10)
            {
                Minutesstring = "0" + Minutes.ToString() + ":";
            }
            if (Seconds < 10)
            {
                Secondsstring = "0" + Seconds.ToString();
            }

            // removes redundant chars
            if (Secondsstring.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                Secondsstring = Secondsstring.Substring(0, Secondsstring.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }

            // added all the math into a time
            return Minutesstring + Secondsstring;
        }


        /// <summary>
        /// Updates the ping text once the quality of service
        /// data for this session is available.
        /// </summary>
        public override void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            base.Update(screen, isSelected, gameTime);

            // The QoS ping arrives some time after discovery, so this is polled each update until
            // it is available, and then never again.
            if (screen.IsActive && !gotQualityOfService)
            {
                QualityOfService qos = availableSession.QualityOfService;

                // Only bother doing this once.
                if (qos.IsAvailable)
                {
                    // Display the amount of lag during the ping test.
                    TimeSpan averageLag = qos.AverageRoundtripTime;

                    // Rounds to whole milliseconds, for example 47.6 becomes "48 ms".
                    Ping = string.Format("{0:0} ms", averageLag.TotalMilliseconds);

                    gotQualityOfService = true;
                }
            }
        }


        /// <summary>
        /// Draws this menu entry.
        /// </summary>
        public override void Draw(MenuScreen screen, Vector2 position, bool centered, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.Red : Color.White;

            color = new Color(color, screen.TransitionAlpha);
            Color shadowcolor = new Color(Color.Black, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont;
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);


            // print all the debug variables 

            spriteBatch.DrawString(font, Host, position + Vector2.One, shadowcolor, 0, origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, Host, position, color, 0, origin, 1f, SpriteEffects.None, 0f);

            // Fixed column offsets of 300, 200, 200 and 200 pixels. Long host tags can run into
            // the slots column.
            position.X += 300;

            spriteBatch.DrawString(font, Slots, position + Vector2.One, shadowcolor, 0, origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, Slots, position, color, 0, origin, 1f, SpriteEffects.None, 0f);

            position.X += 200;

            spriteBatch.DrawString(font, Level, position + Vector2.One, shadowcolor, 0, origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, Level, position, color, 0, origin, 1f, SpriteEffects.None, 0f);

            position.X += 200;

            spriteBatch.DrawString(font, Time, position + Vector2.One, shadowcolor, 0, origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, Time, position, color, 0, origin, 1f, SpriteEffects.None, 0f);

            position.X += 200;

            spriteBatch.DrawString(font, Ping, position + Vector2.One, shadowcolor, 0, origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, Ping, position, color, 0, origin, 1f, SpriteEffects.None, 0f);

        }

    }
}
