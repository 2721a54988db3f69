/*
 * Builds the static world of a tile-grid level. Each non-zero cell of hitboxArray gets one or two
 * overlay textures and may get a static 512 by 512 Farseer body and geometry, and CreatePlatforms
 * adds static rectangles sized from the platform hitbox textures. A subclass must set hitboxArray,
 * m_Rows, m_Columns, m_TileInfo, m_PlatformInfo, m_NumberOfPlatforms and Friction before
 * Initialize, which runs CreateTiles, then CreatePlatforms, then sets the camera start and right
 * lock. Every geometry is kept in m_Geoms so that Remove can take it out of the shared simulator
 * again. Tiles are split by layer: Draw draws those above 0.5 and DrawOverlay draws the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RalvaVel.Globals;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using RalvaVel.GameObjects.BaseObjects;

namespace RalvaVel.Levels
{
    /*
     * The Baselevel class is the class who loads and create the geometries for a map by using tiles and platforms (with hitboxes and overlays)
     * Tiles are loaded and visable by calling the method CreateTiles();
     * the method will generate geometry and overlay info. The overlay will be generated with CreateTileOverlay();
     * */

    public class BaseLevel
    {
        //the dimentions of a tile in pixels
        public const int TileWidth = 512;
        /// <summary>
        /// The same 512-pixel size sets the grid spacing, the tile body size and the half-tile
        /// offset used for drawing and for body centers.
        /// </summary>
        public const int TileHeight = 512;

        //file paths
        private const string hitbox = "Hitbox\\";
        /// <summary>
        /// Sub-folders joined after Folder to build content paths, for example Folder + Overlay\ +
        /// Backlayer\ + the tile number.
        /// </summary>
        private const string overlay = "Overlay\\";
        private const string platform = "Platform\\";

        //holds all the IDs for te different tiles in this map

        protected int[,] hitboxArray;

        //how big the map is
        protected int m_Rows;
        /// <summary>
        /// Sets the grid size. CreateTiles loops over m_Rows by m_Columns cells, so hitboxArray
        /// must be at least that large.
        /// </summary>
        protected int m_Columns;

        /// <summary>
        /// The number of entries CreatePlatforms reads from m_PlatformInfo. Each of its arrays
        /// needs at least this many items.
        /// </summary>
        protected int m_NumberOfPlatforms;
        protected int m_NumberOfObjects;

        protected Background m_Background;

        #region Properties
        // SpawnPoints
        private Vector2 TeamOne_SpawnPoint;
        private Vector2 TeamTwo_SpawnPoint; 

        //spawn points for tema blue and red
        public Vector2 TeamOneSpawnPoint { get { return TeamOne_SpawnPoint; } set { TeamOne_SpawnPoint = value; } }
        public Vector2 TeamTwoSpawnPoint { get { return TeamTwo_SpawnPoint; } set { TeamTwo_SpawnPoint = value; } }

        protected byte ObjectId;

        //the folder of the level map for the parent to edit if needed
        protected string Folder { get { return m_Folder; } set { m_Folder = value; } }

        //the infomation about the tiles in this map
        protected float Friction { get { return m_Friction; } set { m_Friction = value; } }

        private string m_Folder;
        private float m_Friction;

        public Vector2 CameraPosition { get { return m_CameraPosition; } set { m_CameraPosition = value; } }
        public Vector2 CameraRightLock { get { return m_CameraRightLock; } set { m_CameraRightLock = value; } }

        private Vector2 m_CameraPosition;
        private Vector2 m_CameraRightLock;
        #endregion
        /// <summary>
        /// Filled by CreateTileOverlay and drawn by Draw and DrawOverlay according to each tile's
        /// layer.
        /// </summary>
        protected List<Tile> m_Tiles = new List<Tile>();
        protected TileInfo m_TileInfo = new TileInfo();

        /// <summary>
        /// Every tile and platform geometry added to the simulator, kept so that Remove can take
        /// out each one and its body.
        /// </summary>
        private List<Geom> m_Geoms = new List<Geom>();

        /// <summary>
        /// The category given to every tile and platform geometry.
        /// </summary>
        private CollisionCategory CollisionCategory = CollisionCategory.Cat30;

        /// <summary>
        /// Filled only through CreatePlatformOverlay. CreatePlatforms adds geometry without adding
        /// to this list.
        /// </summary>
        protected List<Platform> m_Platforms = new List<Platform>();
        protected PlatformInfo m_PlatformInfo = new PlatformInfo();

        protected List<FarseerObject> m_Objects = new List<FarseerObject>();

        #region Methods

        #region Initialization
        public BaseLevel(string folder)
        {
            Folder = folder;
        }
        #endregion

        #region Virtual Methods

        #region Virtual Initialization Methods
        /// <summary>
        /// Example camera start: 8 columns by 4 rows gives startX = 512 * 8 * 0.5 = 2048 and startY
        /// = 512 * 4 * 0.25 = 512.
        /// </summary>
        public virtual void Initialize()
        {
            CreateTiles();
            CreatePlatforms();

            int startX = (int)(BaseLevel.TileWidth * m_Columns * 0.5f);
            int startY = (int)(BaseLevel.TileHeight * m_Rows * 0.25f);
            CameraPosition = new Vector2(startX, startY);

            // The single-argument Vector2 constructor sets both X and Y to this value. With 8
            // columns and a 1280-pixel view it is 4096 - 640 - 307.2 = 3148.8.
            CameraRightLock = new Vector2(m_Columns * BaseLevel.TileWidth - g.ScreenView.Width * 0.5f - 0.6f * BaseLevel.TileWidth); 
        }
        #endregion

        #region Virtual Remove Methods
        /// <summary>
        /// Takes each geometry and its body out of the shared simulator, then empties the geometry,
        /// tile and platform lists so that Initialize can build them again.
        /// </summary>
        public virtual void Remove()
        {
            //remove all the stuff from here other objects with no class
            foreach (Geom geom in m_Geoms)
            {
                g.PhysicSimulator.Remove(geom.Body);
                g.PhysicSimulator.Remove(geom);
            }
            m_Geoms.Clear();
            m_Tiles.Clear();
            m_Platforms.Clear();
        }
        #endregion

        #region Virtual Update Method
        /// <summary>
        /// m_Background must be set before the first Update.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            m_Background.Update(gameTime);
        }
        #endregion

        #region Virtual Draw Method
        /// <summary>
        /// Draws the tiles whose Layer is above 0.5, which in CreateTiles are the Backlayer
        /// overlays at 0.9, then every platform and object.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (Tile tile in m_Tiles)
            {
                if (tile.Layer > 0.5f)
                    tile.Draw(gameTime, spriteBatch);
            }
            foreach (Platform platform in m_Platforms)
            {
                platform.Draw(gameTime, spriteBatch);
            }
            foreach (FarseerObject obj in m_Objects)
            {
                obj.Draw(gameTime);
            }
        }

        public virtual void DrawOverlay(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (Tile tile in m_Tiles)
            {
                if (tile.Layer <= 0.5f)
                    tile.Draw(gameTime, spriteBatch);
            }
        }
        #endregion

        #region Virtual Draw Method
        public virtual void DrawBG(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (m_Background != null)
            {
                m_Background.Draw(gameTime);
            }
        }
        #endregion
        #endregion

        #region Virtual Create Methods
        #region Virtual Tile Methods
        /// <summary>
        /// Walks the grid row by row. A cell value of 0 stays empty. A single-digit value takes the
        /// next texture and material from m_TileInfo, indexed by counter in the order single-digit
        /// cells are met, and always gets geometry. A longer value serves as the overlay file name
        /// and may be mirrored.
        /// </summary>
        protected virtual void CreateTiles()
        {
            //Tile width is 512 by 512

            //used for textures for the sake of equality
            int number = 0;

            //used to create unique layer depths
            int layerID = 0;

            //used to read the information from the level array
            int counter = 0;

            // Tile drawing position on map (+256 is for fixing farseer/xna draw pos)
            Vector2 TilePosition = new Vector2(256, 256);

            for (int row = 0; row < m_Rows; row++)
            {
                for (int col = 0; col < m_Columns; col++)
                {
                    //check if the array is allowed to have stuff in this positon
                    if (hitboxArray[row, col] != 0)
                    {
                        // Multi-digit values get a Frontlayer and a Backlayer overlay named after
                        // the tile number, and get geometry only in the cases checked below.
                        if (hitboxArray[row, col].ToString().Length > 1)
                        {
                            #region Mirrored tile
                            bool isDirt = false;
                            SpriteEffects effect = SpriteEffects.None;
                            string tileNumber = hitboxArray[row, col].ToString();

                            // The mirroring rule depends on the concrete class name. Any other
                            // subclass uses the tile number unchanged and unflipped.
                            if (this.GetType().Name == "Level_00") //97 - 110
                            {
                                if (tileNumber.Contains("4") || tileNumber.Contains("5") || tileNumber.Contains("6") || tileNumber.Contains("7"))
                                {
                                    string testString = "4567";
                                    int index = -1;

                                    // A tile counts as mirrored when one of these digits appears
                                    // after the first position. For example, 14 gives IndexOfAny
                                    // 1, so it is mirrored. 44 gives IndexOfAny 0 and
                                    // LastIndexOfAny 1, so it is mirrored. 41 gives 0 for both, so
                                    // it is not.
                                    index = tileNumber.IndexOfAny(testString.ToCharArray());
                                    if (index == 0)
                                        index = tileNumber.LastIndexOfAny(testString.ToCharArray());

                                    if (index > 0)
                                    {
                                        //mirrors the right tile instead, using new tiles that are created after the maze has been created.
                                        switch (col)
                                        {
                                            // Column 4 takes its number from column 3, column 5
                                            // from 2, column 6 from 1 and column 7 from 0, so the
                                            // right columns reuse the left columns' art, flipped.
                                            // A mirrored tile in any other column keeps its own
                                            // number but is still flipped.
                                            case 4:
                                                tileNumber = hitboxArray[row, col - 1].ToString();
                                                break;
                                            case 5:
                                                tileNumber = hitboxArray[row, col - 3].ToString();
                                                break;
                                            case 6:
                                                tileNumber = hitboxArray[row, col - 5].ToString();
                                                break;
                                            case 7:
                                                tileNumber = hitboxArray[row, col - 7].ToString();
                                                break;
                                        }

                                        effect = SpriteEffects.FlipHorizontally;
                                    }
                                }
                            }
                            else if (this.GetType().Name == "Level_01") //17 - 34
                            {
                                // The same rule with digits 5 to 9, where columns 5 to 9 copy
                                // columns 4 down to 0.
                                if (tileNumber.Contains("5") || tileNumber.Contains("6") || tileNumber.Contains("7") || tileNumber.Contains("8") || tileNumber.Contains("9"))
                                {
                                    string testString = "56789";
                                    int index = -1;

                                    index = tileNumber.IndexOfAny(testString.ToCharArray());
                                    if (index == 0)
                                        index = tileNumber.LastIndexOfAny(testString.ToCharArray());

                                    if (index > 0)
                                    {
                                        switch (col)
                                        {
                                            case 5:
                                                tileNumber = hitboxArray[row, col - 1].ToString();
                                                break;
                                            case 6:
                                                tileNumber = hitboxArray[row, col - 3].ToString();
                                                break;
                                            case 7:
                                                tileNumber = hitboxArray[row, col - 5].ToString();
                                                break;
                                            case 8:
                                                tileNumber = hitboxArray[row, col - 7].ToString();
                                                break;
                                            case 9:
                                                tileNumber = hitboxArray[row, col - 9].ToString();
                                                break;
                                        }

                                        effect = SpriteEffects.FlipHorizontally;
                                    }

                                    //19 dirt border
                                    if (tileNumber.IndexOf("6") == 0)
                                    {
                                        // Set when the tile number, after any column swap, begins
                                        // with 6. This forces Dirt geometry below even when the
                                        // number has no 0 digit.
                                        isDirt = true;
                                    }
                                }
                            }
                            #endregion

                            //positions for the tiles on the map
                            float posX = BaseLevel.TileWidth * col;
                            float posY = BaseLevel.TileHeight * row;

                            // Geometry, always with material Dirt, is made only when the number
                            // has a 0 digit or isDirt is set. Other multi-digit tiles are drawn
                            // but are not solid.
                            if (tileNumber.Contains("0") || isDirt)
                            {
                                //Creates geometry in every 0
                                CreateTileGeometry(new Vector2(posX, posY), "Dirt");
                            }

                            // Each front overlay gets its own small layer, for example layerID 3
                            // gives 0.0013. All back overlays share 0.9, so Draw draws them and
                            // DrawOverlay draws the front ones.
                            CreateTileOverlay(number, row, col, TilePosition, 0.001f + layerID * 0.0001f, Folder + overlay + "Frontlayer\\" + tileNumber, effect);

                            CreateTileOverlay(number, row, col, TilePosition, 0.9f, Folder + overlay + "Backlayer\\" + tileNumber, effect);

                            //number of unique des layer geometries
                            layerID++;

                            //number of tile id's in the map
                            number++;
                        }
                        else
                        {
                            //use a different textures for this

                            string fileName = m_TileInfo.TileTexture[counter];

                            float posX = BaseLevel.TileWidth * col;
                            float posY = BaseLevel.TileHeight * row;

                            // TileTexture and TileMaterials must hold one entry per single-digit
                            // cell, in the order the grid is walked.
                            string material = m_TileInfo.TileMaterials[counter];
                            CreateTileGeometry(new Vector2(posX, posY), material);
                            // The layer counter * 0.0001 stays at or below 0.5 while counter is
                            // under 5001, so DrawOverlay draws these tiles.
                            CreateTileOverlay(number, row, col, TilePosition, counter * 0.0001f, Folder + overlay + fileName, SpriteEffects.None);

                            counter++;

                            number++;
                        }
                    }
                    // TilePosition moves one tile per column even for empty cells, so it always
                    // equals (col * 512 + 256, row * 512 + 256).
                    TilePosition.X += BaseLevel.TileWidth;
                }
                TilePosition.X = 256;
                TilePosition.Y += BaseLevel.TileHeight;
            }
        }

        /// <summary>
        /// pos is the tile's top-left corner, and half a tile is added to the body position to
        /// center the rectangle in its cell. For example, cell row 1, column 2 gives pos (1024,
        /// 512) and adds (1280, 768).
        /// </summary>
        protected virtual void CreateTileGeometry(Vector2 pos, string material)
        {
            PhysicsSimulator physicsSimulator = g.PhysicSimulator;
            Body body = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, BaseLevel.TileWidth, BaseLevel.TileHeight, 1);
            body.IsStatic = true;
            body.Position += pos + new Vector2(BaseLevel.TileWidth / 2, BaseLevel.TileHeight / 2);

            Geom geom = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, body, BaseLevel.TileWidth, BaseLevel.TileHeight, 0.0f);
            geom.CollisionCategories = CollisionCategory;
            // The geometry collides with every category except Cat3. The material string goes into
            // Tag.
            geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat3;
            geom.CollisionGroup = 100;
            geom.FrictionCoefficient = Friction;
            geom.Tag = material;
            m_Geoms.Add(geom);

            physicsSimulator.Add(body);
            physicsSimulator.Add(geom);
        }

        /// <summary>
        /// Passes id, y and x to Tile as the tile id, row and column, with the texture loaded
        /// through the game's content manager.
        /// </summary>
        protected virtual void CreateTileOverlay(int id, int y, int x, Vector2 pos, float layer, string filePath, SpriteEffects effect)
        {
            Texture2D texture = g.Game.Content.Load<Texture2D>(filePath);
            m_Tiles.Add(new Tile(id, y, x, pos, layer, texture, effect));
        }

        #endregion

        #region Platform Methods
        /// <summary>
        /// Platform i reads index i of each PlatformInfo array and a hitbox texture named by i
        /// padded to two digits: 3 gives Hitbox\03 and 12 gives Hitbox\12.
        /// </summary>
        protected virtual void CreatePlatforms()
        {
            for (int i = 0; i < m_NumberOfPlatforms; i++)
            {
                Vector2 platformPos = m_PlatformInfo.PlatformPositions[i];
                float platformRot = m_PlatformInfo.PlatformRotations[i];
                string material = m_PlatformInfo.PlatformMaterials[i];
                string zero = "";
                if (i < 10)
                {
                    zero = "0";
                }
                string path = Folder + platform + "Hitbox\\" + zero + i;

                CreatePlatformGeometry(platformPos, platformRot, material, path);
            }
        }

        /// <summary>
        /// The hitbox texture is used only for its width and height, which size the body and the
        /// geometry. Unlike tiles, pos is assigned directly as the body position and rot as its
        /// rotation.
        /// </summary>
        protected virtual void CreatePlatformGeometry(Vector2 pos, float rot, string material, string filepath)
        {
            PhysicsSimulator physicsSimulator = g.PhysicSimulator;

            Texture2D texture = g.Game.Content.Load<Texture2D>(filepath);

            Body body = BodyFactory.Instance.CreateRectangleBody(physicsSimulator,
                texture.Width, texture.Height, 1);
            body.IsStatic = true;
            body.Position = pos;
            body.Rotation = rot;

            Geom geom = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, body,
                texture.Width, texture.Height, 0.0f);
            geom.CollisionCategories = CollisionCategory;
            geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat3;
            geom.CollisionGroup = 100;
            geom.FrictionCoefficient = Friction;
            geom.Tag = material;
            m_Geoms.Add(geom);

            physicsSimulator.Add(body);
            physicsSimulator.Add(geom);
        }

        protected virtual void CreatePlatformOverlay(int id, Vector2 pos, float rot, string filePath)
        {
            Texture2D texture = g.Game.Content.Load<Texture2D>(filePath);
            // The layer grows by 0.001 per id, for example id 5 gives 0.105. Draw draws every
            // platform whatever this value is.
            float layer = 0.1f + id * 0.001f;

            m_Platforms.Add(new Platform(id, pos, rot, layer, texture));
        }
        #endregion

        #region Object Methods
        protected virtual void CreateObjects()
        {
            //create custom geom and overlay for the object classes.
        }
        #endregion

        #endregion
        #endregion
    }
}
