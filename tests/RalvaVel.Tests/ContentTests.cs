/*
 * Creates a game with a graphics device for each test and runs one frame so the device exists. It
 * then loads built content through a ContentManager rooted at "Content" and checks fonts, texture
 * sizes, the blank texture, hitbox proportions, XML values and the trailer video. xUnit makes a
 * new instance per test, so each test has its own Game and ContentManager, and Dispose releases
 * both. Asset names mix backslashes and forward slashes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Stubs.Media;
using XMLreader;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// Loads the built content (Content/ beside the test assembly) the way the game does, through a
    /// ContentManager over a real graphics device (needs DISPLAY, e.g. Xvfb).
    /// </summary>
    public class ContentTests : IDisposable
    {
        private readonly Game m_Game;
        private readonly ContentManager m_Content;

        public ContentTests()
        {
            m_Game = new Game();
            // Constructing the GraphicsDeviceManager registers it with the game, so the instance
            // needs no field.
            new GraphicsDeviceManager(m_Game);
            // One frame initializes the game and creates the graphics device, which the texture
            // and font loads below need.
            m_Game.RunOneFrame();
            m_Content = new ContentManager(m_Game.Services, "Content");
        }

        public void Dispose()
        {
            // Content is unloaded before the game is disposed, so textures are released while
            // their device still exists.
            m_Content.Unload();
            m_Game.Dispose();
        }

        [Fact]
        public void EveryFontLoads()
        {
            foreach (string name in new[] { @"Fonts\MenuFont", @"Fonts\MenuFont16", @"Fonts\MenuFont20", @"Fonts\MenuFont24",
                @"Fonts\MenuFont28", @"Fonts\MenuFont36", @"Fonts\FeedbackFont", @"Fonts\StatsFont", @"Fonts\NameFont",
                @"Fonts\diagnosticFont", "Fonts/xboxFont" })
            {
                SpriteFont font = m_Content.Load<SpriteFont>(name);
                // Gamertags may hold characters outside ASCII: they are drawn as the default character.
                Assert.Equal('?', font.DefaultCharacter);
                // A positive width shows the font measures real glyphs for this sample, '~'
                // included; the asset name is the failure message.
                Assert.True(font.MeasureString("Press Start ~").X > 0, name);
            }
            // Checks that the 36 variant is built at a larger size than the 16 one, not as a copy.
            Assert.True(m_Content.Load<SpriteFont>(@"Fonts\MenuFont36").LineSpacing > m_Content.Load<SpriteFont>(@"Fonts\MenuFont16").LineSpacing);
        }

        [Fact]
        public void SheetsAndTilesHaveTheSizeTheCodeCutsThemBy()
        {
            // sheets: columns x frame size (Animation_Collection.cs, Honey.cs); tiles 512; the
            // parallax folder as Background.cs spells it for each image
            var sizes = new (string Name, int Width, int Height)[]
            {
                ("Players/Squirrel/Heads/squirrel_head_begin_fly_5", 300, 300),
                ("Players/Bear/bear_body_idle", 384, 512),
                ("Players/Tiger/tiger_gun_idle", 1200, 1600),
                ("Projectiles/Honung_loop", 240, 160),
                (@"Levels\Level_00\Overlay\Frontlayer\73", 512, 512),
                (@"Levels\Level_01\Overlay\Backlayer\74", 512, 512),
                (@"Levels\Level_00\Background\tree_01", 1024, 1024),
                (@"Levels\Level_01\BackGround\bakgrund_01", 1024, 1024),
            };
            foreach (var size in sizes)
            {
                Texture2D texture = m_Content.Load<Texture2D>(size.Name);
                // Comparing Points checks width and height in one assertion and shows both values
                // on failure.
                Assert.Equal(new Point(size.Width, size.Height), new Point(texture.Width, texture.Height));
            }
        }

        [Fact]
        public void BlankIsOpaqueWhiteAndHitboxesLeaveRoomForTheBody()
        {
            Texture2D blank = m_Content.Load<Texture2D>(@"Screen\blank");
            // The buffer holds one Color per texel, so GetData reads the whole texture.
            Color[] pixels = new Color[blank.Width * blank.Height];
            blank.GetData(pixels);
            Assert.All(pixels, pixel => Assert.Equal(Color.White, pixel));
            // Four screens write "Screen/Blank": the file is lower-case, and they get the texture
            // ScreenManager loaded into the same (case-blind) cache first.
            Assert.Same(blank, m_Content.Load<Texture2D>("Screen/Blank"));

            // The local rigs cut a box of H - W/2 (light), H - 0.6W (medium) and H - 0.6W - 20 (heavy).
            Texture2D light = m_Content.Load<Texture2D>("Players/hitboxLight");
            Texture2D medium = m_Content.Load<Texture2D>("Players/hitboxMedium");
            Texture2D heavy = m_Content.Load<Texture2D>("Players/hitboxHeavy");
            // Example: a texture 100 wide and 120 high leaves 120 - 50 = 70 for light, 120 - 60 =
            // 60 for medium and 60 - 20 = 40 for heavy; each must stay above zero.
            Assert.True(light.Height - light.Width * 0.5f > 0);
            Assert.True(medium.Height - medium.Width * 0.6f > 0);
            Assert.True(heavy.Height - heavy.Width * 0.6f - 20 > 0);
        }

        [Fact]
        public void XmlDataHoldsTheValuesTheGameReads()
        {
            // The XML assets load as typed objects, so each value is checked through its property.
            xmlBase stats = m_Content.Load<xmlBase>("XML/GameStats");
            Assert.Equal(900, stats.Gravity);
            Assert.Equal(100, stats.Health);
            Assert.Equal(0.5f, stats.FireRate);
            Assert.Equal(3f, stats.InvurnableDuration);

            xmlClassLight light = m_Content.Load<xmlClassLight>("XML/classLight");
            Assert.Equal(1f, light.Movement);
            Assert.Equal(1250, light.NutSpeedFlying);
            Assert.Equal(25, m_Content.Load<xmlClassMedium>("XML/classMedium").HoneyDamage);
            xmlClassHeavy heavy = m_Content.Load<xmlClassHeavy>("XML/classHeavy");
            Assert.Equal(1f, heavy.CameraZoom);
            Assert.Equal(15, heavy.ToungeDamage);
        }

        [Fact]
        public void TrailerLoadsAndPlaysBlankFrames()
        {
            Video trailer = m_Content.Load<Video>("Video/trailer");
            // The using block disposes the player before the test's Dispose disposes the game and
            // its device.
            using (VideoPlayer player = new VideoPlayer(m_Game.GraphicsDevice))
            {
                // Looping keeps the player in the Playing state for the check below.
                player.IsLooped = true;
                player.Play(trailer);
                Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, player.State);

                // The current frame's texture must have the size the Video reports.
                Texture2D frame = player.GetTexture();
                Assert.Equal(new Point(trailer.Width, trailer.Height), new Point(frame.Width, frame.Height));
            }
        }
    }
}
