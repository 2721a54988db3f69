using System.Collections.Generic;

namespace RalvaVel.Levels
{
    /// <summary>
    /// Holds the single-digit tiles of a level as two parallel lists, in the order CreateTiles
    /// meets them: the overlay file under the level's Overlay folder and the ground material,
    /// which becomes the tile geom's Tag.
    /// </summary>
    public class TileInfo
    {
        private List<string> m_TileTexture = new List<string>();
        private List<string> m_TileMaterials = new List<string>();

        public List<string> TileTexture
        {
            get { return m_TileTexture; }
        }

        public List<string> TileMaterials
        {
            get { return m_TileMaterials; }
        }
    }
}
