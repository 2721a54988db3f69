using Microsoft.Xna.Framework;

namespace RalvaVel.Levels
{
    /// <summary>
    /// "Ruins": ten columns of tiles, the right half mirroring the left (BaseLevel's Level_01
    /// rule). Column 0 and its mirror, column 9, are solid side walls, and the row numbered 6x
    /// is a dirt floor across the whole level. Platforms climb from the floor in steps of 200
    /// pixels, which a jump reaches.
    /// </summary>
    public class Level_01 : BaseLevel
    {
        /// <summary>
        /// Rows and Columns give the dimensions of hitboxArray below and must agree with it.
        /// </summary>
        const int Rows = 7;
        const int Columns = 10;
        const int Platforms = 7;

        public Level_01(string folder)
            : base(folder)
        {
            m_Rows = Rows;
            m_Columns = Columns;
            m_NumberOfPlatforms = Platforms;
            // Each entry is (row + 1) * 10 + column. Columns 5-9 reuse the tiles of columns 4-0
            // flipped; a number containing 0 is a wall tile and one starting with 6 a dirt
            // tile, so the floor's top is at 5 * 512 = 2560.
            hitboxArray = new int[,]{
                {  10,  11,  12,  13,  14,  15,  16,  17,  18,  19  },
                {  20,  21,  22,  23,  24,  25,  26,  27,  28,  29  },
                {  30,  31,  32,  33,  34,  35,  36,  37,  38,  39  },
                {  40,  41,  42,  43,  44,  45,  46,  47,  48,  49  },
                {  50,  51,  52,  53,  54,  55,  56,  57,  58,  59  },
                {  60,  61,  62,  63,  64,  65,  66,  67,  68,  69  },
                {  70,  71,  72,  73,  74,  75,  76,  77,  78,  79  }
            };
            // Both teams start on the floor, one tile in from their wall.
            TeamOneSpawnPoint = new Vector2(1024f, 2400f);
            TeamTwoSpawnPoint = new Vector2(5120f - 1024f, 2400f);
        }

        public override void Initialize()
        {
            Friction = 0.0f;

            // Positions are platform centres; the Platform/Hitbox textures are 400x40. Each step's
            // top is 200 above the one below and at most 260 to the side, which a jump reaches,
            // and the right side mirrors the left about x 2560.
            m_PlatformInfo.AddInfo("Rock", new Vector2(1600f, 2380f), 0);
            m_PlatformInfo.AddInfo("Rock", new Vector2(3520f, 2380f), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(2100f, 2180f), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(3020f, 2180f), 0);
            m_PlatformInfo.AddInfo("Grass", new Vector2(2560f, 1980f), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(1900f, 1780f), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(3220f, 1780f), 0);

            m_Background = new Background(@"Levels\Level_01\", 1);

            base.Initialize();
        }
    }
}
