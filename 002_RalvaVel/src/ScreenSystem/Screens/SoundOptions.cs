/*
 * Presents an audio options menu with sliders for sound effect, music and ambient volume, a voice
 * chat toggle and a reset entry. Each slider event moves a stored volume one step within 0 to 100
 * and resizes that entry's bar to the new value. It then passes the value as a 0–1 fraction to the
 * audio caller and updates the audio engine. Handlers raise a changed flag, and the settings are
 * written out only when the menu is cancelled with that flag set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;


namespace RalvaVel.ScreenSystem.Screens
{
    class SoundOptions : MenuScreen
    {
        /// <summary>
        /// Upper bound for all three volumes; the lower bound of 0 is written directly into the
        /// Down handlers.
        /// </summary>
        const int VolumeMax = 100;
        /// <summary>
        /// Set by any handler that alters a setting; OnCancel checks it so unchanged settings are
        /// not written.
        /// </summary>
        bool changed = false;

        MenuEntry SoundMenuEntry;
        MenuEntry MusicMenuEntry;
        MenuEntry AmbientMenuEntry;
        MenuEntry VoiceEnableMenuEntry;
        MenuEntry DefaultMenuEntry;
        MenuEntry ScreenSize;

        public SoundOptions()
            : base("")
        {
            // Flag that there is no need for an OptionsScreen to transition off.
            TransitionOnTime = TimeSpan.FromSeconds(0.0f);
            TransitionOffTime = TimeSpan.FromSeconds(0.0f);
            SoundMenuEntry = new MenuEntry("SFX Volume");
            MusicMenuEntry = new MenuEntry("Music Volume");
            AmbientMenuEntry = new MenuEntry("Ambient Volume");
            // The label depends on the current setting, so it is filled in just below and
            // rewritten each time the entry is toggled.
            VoiceEnableMenuEntry = new MenuEntry("");
            if (Globals.g.settings.VoiceEnabled)
                VoiceEnableMenuEntry.Text = "Voice Chat: Enabled";
            else
                VoiceEnableMenuEntry.Text = "Voice Chat: Disabled";

            DefaultMenuEntry = new MenuEntry("Default");
            // hook up menu event handlers
            SoundMenuEntry.SliderUp += SoundSliderUp;
            SoundMenuEntry.SliderDown += SoundSliderDown;


            MusicMenuEntry.SliderUp += MusicSliderUp;
            MusicMenuEntry.SliderDown += MusicSliderDown;

            AmbientMenuEntry.SliderUp += AmbientSliderUp;
            AmbientMenuEntry.SliderDown += AmbientSliderDown;
            DefaultMenuEntry.Selected += DefaultMenuSelected;
            VoiceEnableMenuEntry.Selected += VoiceEnableMenuSelected;
            // add entries to the menu
            MenuEntries.Add(SoundMenuEntry);
            MenuEntries.Add(MusicMenuEntry);
            MenuEntries.Add(AmbientMenuEntry);
            MenuEntries.Add(VoiceEnableMenuEntry);
            MenuEntries.Add(DefaultMenuEntry);
            SoundMenuEntry.SliderUse = true;
            SoundMenuEntry.SliderCustomPosition = true;
            // Bars sit at x 380 in rows 30 pixels apart (y 175, 205, 235), each 14 high and as
            // wide as the stored volume, so a volume of 100 draws a 100-pixel bar.
            SoundMenuEntry.Slider = new Rectangle(380, 175, Globals.g.settings.SoundVolume, 14);

            MusicMenuEntry.SliderUse = true;
            MusicMenuEntry.SliderCustomPosition = true;
            MusicMenuEntry.Slider = new Rectangle(380, 205, Globals.g.settings.MusicVolume, 14);

            AmbientMenuEntry.SliderUse = true;
            AmbientMenuEntry.SliderCustomPosition = true;
            AmbientMenuEntry.Slider = new Rectangle(380, 235, Globals.g.settings.AmbientVolume, 14);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Runs after base.LoadContent; the three slider entries use the inherited blank
            // texture to draw their bars.
            SoundMenuEntry.Texture = blank;
            MusicMenuEntry.Texture = blank;
            AmbientMenuEntry.Texture = blank;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Globals.g.SpriteBatch;
            Viewport view = ScreenManager.Game.GraphicsDevice.Viewport;
            SpriteFont font = Globals.g.MenuFont;

            DrawInterface(gameTime, sb, font, view);

            base.Draw(gameTime);

        }

        /// <summary>
        /// Flips voice chat and rewrites the label to match; the new value is saved only when the
        /// menu is later cancelled.
        /// </summary>
        void VoiceEnableMenuSelected(object sender, PlayerIndexEventArgs e)
        {
            changed = true;
            Globals.g.settings.VoiceEnabled = !Globals.g.settings.VoiceEnabled;
            if (Globals.g.settings.VoiceEnabled)
                VoiceEnableMenuEntry.Text = "Voice Chat: Enabled";
            else
                VoiceEnableMenuEntry.Text = "Voice Chat: Disabled";
        }

        /// <summary>
        /// Resets all three volumes to 100 and voice chat to off, then brings the bars and audio
        /// levels back in line. changed is set even when every value already matched, so the
        /// settings are written on cancel.
        /// </summary>
        void DefaultMenuSelected(object sender, PlayerIndexEventArgs e)
        {
            changed = true;
            Globals.g.settings.AmbientVolume = 100;
            Globals.g.settings.MusicVolume = 100;
            Globals.g.settings.SoundVolume = 100;
            Globals.g.settings.VoiceEnabled = false;
            VoiceEnableMenuEntry.Text = "Voice Chat: Disabled";
            SoundMenuEntry.slider.Width = Globals.g.settings.SoundVolume;
            MusicMenuEntry.slider.Width = Globals.g.settings.MusicVolume;
            AmbientMenuEntry.slider.Width = Globals.g.settings.AmbientVolume;
            // 100 * 0.01 gives 1.0, the top of the clamped 0–1 range.
            Globals.g.Game.AudioCaller.SetAmbienceVolume(MathHelper.Clamp(Globals.g.settings.AmbientVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioCaller.SetMusicVolume(MathHelper.Clamp(Globals.g.settings.MusicVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioCaller.SetSoundEffectsVolume(MathHelper.Clamp(Globals.g.settings.SoundVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioManager.audioEngine.Update();
        }

        /// <summary>
        /// WriteData runs before base.OnCancel, and only if some handler set changed.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (changed)
                Globals.g.settings.WriteData();
            base.OnCancel(playerIndex);
        }
        /// <summary>
        /// Example: at 37 the volume becomes 38 and the audio caller gets 0.38. At 100 it becomes
        /// 101 and is clamped back to 100, so old equals the new value and changed stays as it was.
        /// The Music and Ambient handlers repeat these steps for their own setting and channel.
        /// </summary>
        void SoundSliderUp(object sender, PlayerIndexEventArgs e)
        {
            float old = Globals.g.settings.SoundVolume;
            Globals.g.settings.SoundVolume++;
            if (Globals.g.settings.SoundVolume > VolumeMax)
                Globals.g.settings.SoundVolume = VolumeMax;
            SoundMenuEntry.slider.Width = Globals.g.settings.SoundVolume;
            Globals.g.Game.AudioCaller.SetSoundEffectsVolume(MathHelper.Clamp(Globals.g.settings.SoundVolume * .01f, 0f, 1f));
            // Updating the engine right away lets the new level be heard while the menu is still
            // open.
            Globals.g.Game.AudioManager.audioEngine.Update();
            if (old != Globals.g.settings.SoundVolume)
                changed = true;
        }

        /// <summary>
        /// Mirror of SoundSliderUp: at 0 the decrement gives -1, which is clamped back to 0, and no
        /// change is recorded.
        /// </summary>
        void SoundSliderDown(object sender, PlayerIndexEventArgs e)
        {
            float old = Globals.g.settings.SoundVolume;
            Globals.g.settings.SoundVolume--;
            if (Globals.g.settings.SoundVolume < 0)
                Globals.g.settings.SoundVolume = 0;
            SoundMenuEntry.slider.Width = Globals.g.settings.SoundVolume;
            Globals.g.Game.AudioCaller.SetSoundEffectsVolume(MathHelper.Clamp(Globals.g.settings.SoundVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioManager.audioEngine.Update();
            if (old != Globals.g.settings.SoundVolume)
                changed = true;
        }


        /// <summary>
        /// Same steps as SoundSliderUp, applied to the music volume and the music channel.
        /// </summary>
        void MusicSliderUp(object sender, PlayerIndexEventArgs e)
        {
            float old = Globals.g.settings.MusicVolume;
            Globals.g.settings.MusicVolume++;
            if (Globals.g.settings.MusicVolume > VolumeMax)
                Globals.g.settings.MusicVolume = VolumeMax;
            MusicMenuEntry.slider.Width = Globals.g.settings.MusicVolume;
            Globals.g.Game.AudioCaller.SetMusicVolume(MathHelper.Clamp(Globals.g.settings.MusicVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioManager.audioEngine.Update();
            if (old != Globals.g.settings.MusicVolume)
                changed = true;
        }

        /// <summary>
        /// Same steps as SoundSliderDown for the music volume: 0 stays 0 and leaves changed
        /// untouched.
        /// </summary>
        void MusicSliderDown(object sender, PlayerIndexEventArgs e)
        {
            float old = Globals.g.settings.MusicVolume;
            Globals.g.settings.MusicVolume--;
            if (Globals.g.settings.MusicVolume < 0)
                Globals.g.settings.MusicVolume = 0;
            MusicMenuEntry.slider.Width = Globals.g.settings.MusicVolume;
            Globals.g.Game.AudioCaller.SetMusicVolume(MathHelper.Clamp(Globals.g.settings.MusicVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioManager.audioEngine.Update();
            if (old != Globals.g.settings.MusicVolume)
                changed = true;
        }

        /// <summary>
        /// Same steps as SoundSliderUp, applied to the ambient volume and the ambience channel.
        /// </summary>
        void AmbientSliderUp(object sender, PlayerIndexEventArgs e)
        {
            float old = Globals.g.settings.AmbientVolume;
            Globals.g.settings.AmbientVolume++;
            if (Globals.g.settings.AmbientVolume > VolumeMax)
                Globals.g.settings.AmbientVolume = VolumeMax;
            AmbientMenuEntry.slider.Width = Globals.g.settings.AmbientVolume;
            Globals.g.Game.AudioCaller.SetAmbienceVolume(MathHelper.Clamp(Globals.g.settings.AmbientVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioManager.audioEngine.Update();
            if (old != Globals.g.settings.AmbientVolume)
                changed = true;
        }

        /// <summary>
        /// Same steps as SoundSliderDown for the ambient volume, ending with the bar width and
        /// ambience level matching the stored value.
        /// </summary>
        void AmbientSliderDown(object sender, PlayerIndexEventArgs e)
        {
            float old = Globals.g.settings.AmbientVolume;
            Globals.g.settings.AmbientVolume--;
            if (Globals.g.settings.AmbientVolume < 0)
                Globals.g.settings.AmbientVolume = 0;
            AmbientMenuEntry.slider.Width = Globals.g.settings.AmbientVolume;
            Globals.g.Game.AudioCaller.SetAmbienceVolume(MathHelper.Clamp(Globals.g.settings.AmbientVolume * .01f, 0f, 1f));
            Globals.g.Game.AudioManager.audioEngine.Update();
            if (old != Globals.g.settings.AmbientVolume)
                changed = true;
        }
    }

}
