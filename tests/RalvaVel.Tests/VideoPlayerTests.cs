using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Stubs.Media;
using Xunit;

namespace RalvaVel.Tests
{
    public class VideoPlayerTests
    {
        [Fact]
        public void TrailerLoadsAndPlaysBlankFrames()
        {
            using (Game game = new Game())
            {
                new GraphicsDeviceManager(game);
                game.RunOneFrame();
                ContentManager content = new ContentManager(game.Services, "Content");

                Video trailer = content.Load<Video>("Video/trailer");
                using (VideoPlayer player = new VideoPlayer(game.GraphicsDevice))
                {
                    player.IsLooped = true;
                    player.Play(trailer);
                    Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, player.State);

                    Texture2D frame = player.GetTexture();
                    Assert.Equal(new Point(trailer.Width, trailer.Height), new Point(frame.Width, frame.Height));
                }
                content.Unload();
            }
        }
    }
}
