using System;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

using XMLreader;

namespace RalvaVel.Core
{
    /// <summary>
    /// The player's profile: heads, volumes, voice chat, screen scale and control preset. It is
    /// kept as an xmlSettings file in the game's container on the chosen storage device. Without
    /// a device, or before a file exists, the working values below are used and nothing is saved.
    /// </summary>
    public class Settings
    {
        #region Fields
        // Name of the game's container on the storage device, and of the file inside it.
        const string ContainerName = "RalvaVel";
        const string FileName = "Settings.xml";

        xmlSettings m_Data;
        #endregion

        #region Properties
        public int BearPlayerHead
        {
            get { return m_Data.BearPlayerHead; }
            set { m_Data.BearPlayerHead = value; }
        }

        public int TigerPlayerHead
        {
            get { return m_Data.TigerPlayerHead; }
            set { m_Data.TigerPlayerHead = value; }
        }

        public int SquirrelPlayerHead
        {
            get { return m_Data.SquirrelPlayerHead; }
            set { m_Data.SquirrelPlayerHead = value; }
        }

        /// <summary>
        /// Volumes run from 0 to 100.
        /// </summary>
        public int SoundVolume
        {
            get { return m_Data.SoundVolume; }
            set { m_Data.SoundVolume = value; }
        }

        public int MusicVolume
        {
            get { return m_Data.MusicVolume; }
            set { m_Data.MusicVolume = value; }
        }

        public int AmbientVolume
        {
            get { return m_Data.AmbientVolume; }
            set { m_Data.AmbientVolume = value; }
        }

        public bool VoiceEnabled
        {
            get { return m_Data.voiceEnable; }
            set { m_Data.voiceEnable = value; }
        }

        /// <summary>
        /// Scale of the whole picture when it is drawn to the screen; 1 fills it.
        /// </summary>
        public float ScreenScale
        {
            get { return m_Data.ScreenScale; }
            set { m_Data.ScreenScale = value; }
        }

        /// <summary>
        /// Control preset: 1 is Simple, 2 is Advanced.
        /// </summary>
        public int Preset
        {
            get { return m_Data.Preset; }
            set { m_Data.Preset = value; }
        }
        #endregion

        public Settings()
        {
            m_Data = new xmlSettings();
            m_Data.SoundVolume = 100;
            m_Data.MusicVolume = 100;
            m_Data.AmbientVolume = 100;
            m_Data.voiceEnable = false;
            m_Data.ScreenScale = 1.0f;
            m_Data.Preset = 1;
        }

        #region Storage
        /// <summary>
        /// Reads the profile from the storage device. Returns false, keeping the current values,
        /// when there is no device or no saved file. The read volumes go to the audio categories.
        /// </summary>
        public bool ReadData()
        {
            StorageDevice device = Globals.g.StorageDevice;
            if (device == null || !device.IsConnected)
                return false;

            using (StorageContainer container = device.OpenContainer(ContainerName))
            {
                string path = Path.Combine(container.Path, FileName);
                if (!File.Exists(path))
                    return false;

                try
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        m_Data = (xmlSettings)new XmlSerializer(typeof(xmlSettings)).Deserialize(stream);
                    }
                }
                catch (InvalidOperationException)
                {
                    // A damaged file counts as no file.
                    return false;
                }
            }

            ApplyVolumes();
            return true;
        }

        /// <summary>
        /// Saves the profile to the storage device; without one the settings are not saved.
        /// </summary>
        public void WriteData()
        {
            StorageDevice device = Globals.g.StorageDevice;
            if (device == null || !device.IsConnected)
                return;

            using (StorageContainer container = device.OpenContainer(ContainerName))
            {
                string path = Path.Combine(container.Path, FileName);
                using (FileStream stream = File.Create(path))
                {
                    new XmlSerializer(typeof(xmlSettings)).Serialize(stream, m_Data);
                }
            }
        }

        /// <summary>
        /// Sets the audio categories from the volumes, once the audio engine exists.
        /// </summary>
        void ApplyVolumes()
        {
            GameCore game = Globals.g.Game;
            if (game == null || game.AudioCaller == null || game.AudioManager.audioEngine == null)
                return;

            game.AudioCaller.SetAmbienceVolume(MathHelper.Clamp(AmbientVolume * .01f, 0f, 1f));
            game.AudioCaller.SetMusicVolume(MathHelper.Clamp(MusicVolume * .01f, 0f, 1f));
            game.AudioCaller.SetSoundEffectsVolume(MathHelper.Clamp(SoundVolume * .01f, 0f, 1f));
        }
        #endregion
    }
}
