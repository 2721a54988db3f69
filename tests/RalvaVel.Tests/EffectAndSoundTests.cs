/*
 * Checks two content paths through MonoGame. A wave effect is loaded, its parameters are set, and
 * it is drawn through a sprite batch, then compared pixel by pixel with a plain draw of the same
 * texture. The XACT engine, wave bank and sound bank are opened, and a cue from them is played,
 * given variables and stopped through its category. Both tests read files relative to the working
 * directory's Content folder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace RalvaVel.Tests
{
    /// <summary>
    /// The placeholder effect and XACT files written by Content/tools/generate_placeholders.py,
    /// as the game's content build copies them next to the program.
    /// </summary>
    public class EffectAndSoundTests
    {
        [Fact]
        public void WaveEffectHasLevel00sParametersAndDrawsTheTextureUnchanged()
        {
            // The Game is never run; it only hosts the graphics device, so CreateDevice is called
            // by hand.
            using (var game = new Game())
            {
                var graphics = new GraphicsDeviceManager(game);
                ((IGraphicsDeviceManager)graphics).CreateDevice();
                var content = new ContentManager(game.Services, "Content");
                Effect wave = content.Load<Effect>("Shader/Wave");

                wave.Parameters["xValue"].SetValue(100);
                wave.Parameters["yValue"].SetValue(500);
                wave.Parameters["Timer"].SetValue(2.5f);
                // The int set on yValue reads back as the float 500.
                Assert.Equal(500f, wave.Parameters["yValue"].GetValueSingle());

                var texture = new Texture2D(game.GraphicsDevice, 2, 2);
                texture.SetData(new[] { Color.Red, Color.Lime, Color.Blue, Color.Yellow });
                // Both draws must give the same 64 pixels, so the effect, at these parameter
                // values, passes the texture through unchanged.
                Assert.Equal(Draw(game.GraphicsDevice, texture, null), Draw(game.GraphicsDevice, texture, wave));
            }
        }

        static Color[] Draw(GraphicsDevice device, Texture2D texture, Effect effect)
        {
            // The texture is drawn at (1,1) under a scale of 2, so it covers pixels 2 to 5 on each
            // axis. That is 16 pixels, 4 of each colour, inside a black border.
            var target = new RenderTarget2D(device, 8, 8);
            var spriteBatch = new SpriteBatch(device);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            // Immediate mode draws at each Draw call, so a pass applied between Begin and Draw is
            // the one in use. PointClamp keeps each texel's colour exact.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, Matrix.CreateScale(2f));
            if (effect != null)
                effect.CurrentTechnique.Passes[0].Apply();
            spriteBatch.Draw(texture, new Vector2(1, 1), Color.White);
            spriteBatch.End();
            device.SetRenderTarget(null);
            var pixels = new Color[64];
            target.GetData(pixels);
            // This keeps two empty, all-black images from comparing equal.
            Assert.Contains(Color.Lime, pixels);
            return pixels;
        }

        [Fact]
        public void SoundBankGivesAPlayableCueWithTheVariablesTheGameSets()
        {
            // A game that another test disposed may have shut the sound down.
            GameDriver.ResetSound();
            // The engine settings load first, and both banks are bound to that engine.
            using (var engine = new AudioEngine("Content/Sound.xgs"))
            using (var waves = new WaveBank(engine, "Content/wavebank.xwb"))
            using (var sounds = new SoundBank(engine, "Content/soundbank.xsb"))
            {
                engine.SetGlobalVariable("Health", 50);
                foreach (var category in new[] { "Music", "Sfx", "Ambience" })
                    engine.GetCategory(category).SetVolume(0.5f);

                Cue cue = sounds.GetCue("sfx_weapon_small_shootAlt_flying");
                cue.SetVariable("DistanceVolume", 5);
                cue.Apply3D(new AudioListener(), new AudioEmitter());
                // Variables and 3D settings are set both before and after Play, as a game sets
                // them on a live cue.
                cue.Play();
                cue.SetVariable("LoopVolume", 5);
                cue.Apply3D(new AudioListener(), new AudioEmitter());
                engine.Update();
                // Stopping the whole Sfx category must stop this cue within the same update.
                engine.GetCategory("Sfx").Stop(AudioStopOptions.AsAuthored);
                Assert.True(cue.IsStopped);
            }
        }
    }
}
