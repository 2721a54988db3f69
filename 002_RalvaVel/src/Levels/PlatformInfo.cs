/*
 * Holds level platform data as three parallel lists, where index i in the material, position and
 * rotation lists describes the same platform. AddInfo appends to all three at once so their
 * lengths match; the setters each replace a single list, so a caller swapping lists must keep them
 * equal in length.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RalvaVel.Levels
{
    public class PlatformInfo
    {
        // lists of the material name, position and the rotation of the platform 
        private List<string> m_PlatformMaterials = new List<string>();
        private List<Vector2> m_PlatformPositions = new List<Vector2>();
        private List<float> m_PlatformRotations = new List<float>();

        public List<string> PlatformMaterials
        {
            get { return m_PlatformMaterials; }
            set { m_PlatformMaterials = value; }
        }

        public List<Vector2> PlatformPositions
        {
            get { return m_PlatformPositions; }
            set { m_PlatformPositions = value; }
        }

        public List<float> PlatformRotations
        {
            get { return m_PlatformRotations; }
            set { m_PlatformRotations = value; }
        }

        public PlatformInfo()
        {
        }

        // add info to the lists
        public void AddInfo(string material, Vector2 position, float rotation)
        {
            // All three appends run together, so each index still refers to one platform across
            // the lists.
            PlatformMaterials.Add(material);
            PlatformPositions.Add(position);
            PlatformRotations.Add(rotation);
        }
    }
}
