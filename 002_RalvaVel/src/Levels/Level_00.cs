/*
 * Sets up one playable level on top of BaseLevel. The constructor fixes a 7-by-8 hitbox grid, the
 * platform count and both team spawn points. Initialize then queues 34 platform placements, each
 * with a type, an offset position and a rotation, and creates the background before handing off to
 * the base. Water is not drawn by Draw. DrawWater runs its own sprite batch with the caller's
 * transform and the wave shader, drawing the water texture twice, the second copy flipped.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using RalvaVel.Globals;
using RalvaVel.Levels;


namespace RalvaVel.Levels
{
    public class Level_00 : BaseLevel
    {
        const int Rows = 7;
        const int Columns = 8;
        const int Platforms = 34;
        /// <summary>
        /// C# runs instance field initializers before the base constructor, so both content loads
        /// happen before base(folder) executes.
        /// </summary>
        Texture2D m_Water = g.Game.Content.Load<Texture2D>(@"Levels/Level_00/water");

        Effect waterShader = g.Game.Content.Load<Effect>(@"Shader/Wave");

        public Level_00(string folder)
            : base(folder)
        {
            // Only these two shader parameters are set once; Timer is refreshed on every DrawWater
            // call.
            waterShader.Parameters["xValue"].SetValue(100);
            waterShader.Parameters["yValue"].SetValue(500);

            m_Rows = Rows;
            m_Columns = Columns;
            // This equals the number of AddInfo calls in Initialize (34).
            m_NumberOfPlatforms = Platforms;
            // Each entry is (row + 1) * 10 + column.
            hitboxArray = new int[,]{
                {  10,  11,  12,  13,  14,  15,  16,  17  },
                {  20,  21,  22,  23,  24,  25,  26,  27  },
                {  30,  31,  32,  33,  34,  35,  36,  37  },
                {  40,  41,  42,  43,  44,  45,  46,  47  },
                {  50,  51,  52,  53,  54,  55,  56,  57  },
                {  60,  61,  62,  63,  64,  65,  66,  67  },
                {  70,  71,  72,  73,  74,  75,  76,  77  }
            };
            TeamOneSpawnPoint = new Vector2(972f, 760f);
            // This works out to x = 3124, at the same height as team one.
            TeamTwoSpawnPoint = new Vector2(3999f - 875f, 760f);
        }

        public override void Initialize()
        {
            // Set level wide Friction
            Friction = 0.0f;

            // Every placement is shifted by this offset. For example, the first rock at (1536,
            // 464) lands at (2048, 1488), and a Y of -410 becomes 614.
            float X_Diff = 512f;
            float Y_Diff = 1024f;

            // The three rocks at x 1536 sit on the layout's axis. Every other entry has a partner
            // whose unshifted X values sum to 3072, as with 1256 and 1816, mirroring the layout
            // around x 1536 (2048 after the offset).
            m_PlatformInfo.AddInfo("Rock", new Vector2(1536f + X_Diff, 464 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Rock", new Vector2(1536f + X_Diff, 544 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Rock", new Vector2(1536f + X_Diff, 816 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Rock", new Vector2(1536f + X_Diff, 1362 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Rock", new Vector2(1256f + X_Diff, 1281 + Y_Diff), 0); 

            m_PlatformInfo.AddInfo("Wood", new Vector2(200f + X_Diff, -410 + Y_Diff), MathHelper.ToRadians(-25));
            m_PlatformInfo.AddInfo("Wood", new Vector2(390f + X_Diff, 17 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(13f + X_Diff, -187 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(125f + X_Diff, 467 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(803f + X_Diff, 859 + Y_Diff), MathHelper.ToRadians(-9.4f));
            m_PlatformInfo.AddInfo("Wood", new Vector2(779f + X_Diff, 1517 + Y_Diff), MathHelper.ToRadians(-9.4f));

            m_PlatformInfo.AddInfo("Grass", new Vector2(160f + X_Diff, 1735 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(720f + X_Diff, 1809 + Y_Diff), MathHelper.ToRadians(5.5f));
            m_PlatformInfo.AddInfo("Wood", new Vector2(1323f + X_Diff, 1847 + Y_Diff), 0);
            
            m_PlatformInfo.AddInfo("Rock", new Vector2(1816f + X_Diff, 1281 + Y_Diff), 0);

            // Mirrored partners carry negated angles. This one uses +25 degrees against -25 for
            // the x 200 board; the pairs at 9.4, 5.5, 15 and 25 degrees follow the same rule.
            m_PlatformInfo.AddInfo("Wood", new Vector2(2872f + X_Diff, -410 + Y_Diff), MathHelper.ToRadians(25));
            m_PlatformInfo.AddInfo("Wood", new Vector2(2682f + X_Diff, 17 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(3059f + X_Diff, -187 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(2947f + X_Diff, 467 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(2269f + X_Diff, 859 + Y_Diff), MathHelper.ToRadians(9.4f));
            m_PlatformInfo.AddInfo("Wood", new Vector2(2293f + X_Diff, 1517 + Y_Diff), MathHelper.ToRadians(9.4f));
            
            m_PlatformInfo.AddInfo("Grass", new Vector2(2912f + X_Diff, 1735 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(2352f + X_Diff, 1809 + Y_Diff), MathHelper.ToRadians(-5.5f));
            m_PlatformInfo.AddInfo("Wood", new Vector2(1749f + X_Diff, 1847 + Y_Diff), 0);

            m_PlatformInfo.AddInfo("Grass", new Vector2(111f + X_Diff, 1353 + Y_Diff), MathHelper.ToRadians(15f));
            m_PlatformInfo.AddInfo("Wood", new Vector2(250f + X_Diff, 1068 + Y_Diff), MathHelper.ToRadians(-0));
            m_PlatformInfo.AddInfo("Grass", new Vector2(2961f + X_Diff, 1353 + Y_Diff), MathHelper.ToRadians(-15));
            m_PlatformInfo.AddInfo("Wood", new Vector2(2822f + X_Diff, 1068 + Y_Diff), MathHelper.ToRadians(0));

            m_PlatformInfo.AddInfo("Wood", new Vector2(583f + X_Diff, -126 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(2489f + X_Diff, -126 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(454f + X_Diff, -464 + Y_Diff), MathHelper.ToRadians(25));
            m_PlatformInfo.AddInfo("Wood", new Vector2(2618f + X_Diff, -464 + Y_Diff), MathHelper.ToRadians(-25));
            m_PlatformInfo.AddInfo("Wood", new Vector2(505f + X_Diff, -550 + Y_Diff), 0);
            m_PlatformInfo.AddInfo("Wood", new Vector2(2567f + X_Diff, -550 + Y_Diff), 0);

            m_Background = new Background(@"Levels\Level_00\", (int)ZIndex.ParallaxBackground);

            // The base is called last, so every platform entry and the background already exist
            // when it runs.
            base.Initialize();
        }

        /// <summary>
        /// Only delegates. Water is drawn solely through DrawWater, which the caller must invoke
        /// with its own matrix.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {   
            base.Draw(gameTime, spriteBatch);
        }

        public void DrawWater(GameTime gameTime, SpriteBatch spriteBatch, Matrix matrix)
        {
            // Timer grows with total game time at five units per second, so at 2 seconds it is 10.
            waterShader.Parameters["Timer"].SetValue((float)gameTime.TotalGameTime.TotalSeconds*5);

            // Immediate sort mode draws each sprite at its Draw call, so the shader pass applied
            // after Begin draws them.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, matrix);
            waterShader.CurrentTechnique.Passes[0].Apply();

            // The first copy's top-left corner is at (0, 2555).
            spriteBatch.Draw(m_Water, new Vector2(0, 2555f), Color.White);
            // The second copy is flipped horizontally and placed at x 4096 with an origin of
            // (Width, 0), at the same height as the first.
            spriteBatch.Draw(m_Water, new Vector2(4096f, 2555f), null, Color.White, 0, new Vector2(m_Water.Width, 0), 1f, SpriteEffects.FlipHorizontally, 0);

            spriteBatch.End();
        }

        protected override void CreatePlatforms()
        {
            base.CreatePlatforms();
        }
 
        /// <summary>
        /// The body is empty, so this level creates no objects at this step.
        /// </summary>
        protected override void CreateObjects()
        {
        }
    }
}
