/*
 * Records a text timeline of one player's match events, each stamped with the local clock time,
 * and counts that player's kills and deaths per class. Callers log events through the time_
 * methods, and time_End and time_Exit call Save after adding their entry. The class type is read
 * from the global game manager when a kill or death is recorded: Light maps to the squirrel
 * counters, Medium to bear and Heavy to tiger.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RalvaVel;
using RalvaVel.GameObjects.Players;

using Microsoft.Xna.Framework.GamerServices;


namespace RalvaVel.Debug
{
    /// <summary>
    /// Bare-bone statistics class.
    /// </summary>
    internal class DeathKillStats
    {
        // Time Line
        List<TimeLine> m_timeLine = new List<TimeLine>();

        // Map Number
        private int map = -1;
        /// <summary>
        /// Plain read and write with no range check, so the value stays -1 until a caller assigns a
        /// map.
        /// </summary>
        public int Map
        {
            get { return map; }
            set { map = value; }
        }

        // Death Kills
        private int bear_kills;
        /// <summary>
        /// time_Kill and time_Death choose which of these counters to raise from the local player's
        /// current class type.
        /// </summary>
        private int bear_deaths;
        private int tiger_kills;
        private int tiger_deaths;
        private int squirrel_kills;
        private int squirrel_deaths;




        public DeathKillStats()
        {

        }


        #region Time Functions

        /// <summary>
        /// Appends a start entry without clearing earlier ones, so a second start adds to the same
        /// timeline.
        /// </summary>
        public void time_Start()
        {

            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Match starts.";
            m_timeLine.Add(timeline);

        }

        /// <summary>
        /// Unlike time_Start, ending the match also calls Save, after the end entry has been added.
        /// </summary>
        public void time_End()
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Match Ends.";
            m_timeLine.Add(timeline);

            Save();
        }

        public void time_Exit()
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Player left the game";
            m_timeLine.Add(timeline);

            Save();
        }

        /// <summary>
        /// With a former class the entry reads as a change; the one-argument overload below logs a
        /// first choice instead.
        /// </summary>
        public void time_ChangeClass(string formerClass, string newClass)
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Changed Class: " + formerClass + " to " + newClass;
            m_timeLine.Add(timeline);
        }
        public void time_ChangeClass(string newClass)
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Choose Class: " + newClass;
            m_timeLine.Add(timeline);
        }

        public void time_SwitchTeam(string formerTeam, string newTeam)
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Switched team: " + formerTeam + " to " + newTeam;
            m_timeLine.Add(timeline);
        }



        /// <summary>
        /// Deaths count against the class the local player holds at the moment of the call. A class
        /// type other than Light, Medium or Heavy still adds the timeline entry but raises no
        /// counter.
        /// </summary>
        public void time_Death(string killer, string bulletType)
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Was killed by " + killer + " with a " + bulletType;
            m_timeLine.Add(timeline);

            if (Globals.g.GameManager.Player.CurrentClass.ClassType == ClassType.Light)
                squirrel_deaths++;

            else if (Globals.g.GameManager.Player.CurrentClass.ClassType == ClassType.Medium)
                bear_deaths++;

            else if (Globals.g.GameManager.Player.CurrentClass.ClassType == ClassType.Heavy)
                tiger_deaths++;
        }



        /// <summary>
        /// This mirrors time_Death. The victim only appears in the text, and the counter follows
        /// the killer's own class, so a kill made as Heavy raises tiger_kills.
        /// </summary>
        public void time_Kill(string victim, string bulletType)
        {
            TimeLine timeline = new TimeLine();
            timeline.text = DateTime.Now.ToLongTimeString() + " - Killed " + victim + " with a " + bulletType;
            m_timeLine.Add(timeline);

            if (Globals.g.GameManager.Player.CurrentClass.ClassType == ClassType.Light)
                squirrel_kills++;

            else if (Globals.g.GameManager.Player.CurrentClass.ClassType == ClassType.Medium)
                bear_kills++;

            else if (Globals.g.GameManager.Player.CurrentClass.ClassType == ClassType.Heavy)
                tiger_kills++;
        }

        #endregion


        private void Save()
        {

        
        }

        /// <summary>
        /// Puts the object back in the state a new instance starts in: counters at zero, map at -1
        /// and an empty timeline.
        /// </summary>
        private void Reset()
        {

            squirrel_deaths = 0;
            squirrel_kills = 0;

            bear_deaths = 0;
            bear_kills = 0;

            tiger_deaths = 0;
            tiger_kills = 0;


            map = -1;

            m_timeLine.Clear();
        }


    }
}
