using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.IO;
using RalvaVel.Globals;

namespace RalvaVel.Debug
{
    public struct kill
    {
        public int level;
        public int x;
        public int y;
        public string weapon;
        public string victim;
        public string killer;
    }

    public class xmlStats
    {
        List<kill> m_killList = new List<kill>();

        /// <summary>
        /// The logged kills, written by Save.
        /// </summary>
        public List<kill> KillList
        {
            get { return m_killList; }
        }

        public xmlStats()
        {
            
        }
        /// <summary>
        /// Positions are cut to whole numbers; level comes from the active level when the kill is
        /// logged.
        /// </summary>
        public void AddKill(Vector2 pos, string weapon, string victim, string killer)
        {
            kill temp;
            temp.level =  g.GameManager.LevelManager.ActiveLevel;// this should be the current level
            temp.x = (int) pos.X;
            temp.y = (int) pos.Y;
            temp.weapon = weapon;
            temp.victim = victim;
            temp.killer = killer;
            m_killList.Add(temp);
        }

        public void Save()
        {
            // FileMode.Create replaces any earlier Stats file on every save.
            using (FileStream save = new FileStream("Stats", FileMode.Create))
            {
                // The serializer writes the whole object, and only its public members are
                // included, so the kills go out through KillList.
                XmlSerializer xmlser = new XmlSerializer(this.GetType());
                xmlser.Serialize(save, this);
            }
        }
    }
}
