// Stand-in for XNA's Video and VideoPlayer (Microsoft.Xna.Framework.Media), which MonoGame's
// DesktopGL can't play (its VideoPlayer throws). A Video is XML content giving the frame size and the
// length; the player keeps its state and time as a real one does and gives a blank (black) frame.

using System;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Stubs.Media
{
    public class Video
    {
        [ContentSerializer]
        public int Width { get; private set; }

        [ContentSerializer]
        public int Height { get; private set; }

        [ContentSerializer]
        public TimeSpan Duration { get; private set; }
    }

    public class VideoPlayer : IDisposable
    {
        #region Fields
        readonly GraphicsDevice m_Device;
        readonly Stopwatch m_Clock = new Stopwatch();
        Video m_Video;
        MediaState m_State = MediaState.Stopped;
        Texture2D m_Frame;
        #endregion

        /// <summary>
        /// The frames are textures of this device.
        /// </summary>
        public VideoPlayer(GraphicsDevice device)
        {
            m_Device = device;
        }

        public bool IsLooped { get; set; }

        /// <summary>
        /// A video that isn't looped stops at its end.
        /// </summary>
        public MediaState State
        {
            get
            {
                if (m_State == MediaState.Playing && !IsLooped && m_Clock.Elapsed >= m_Video.Duration)
                    Stop();
                return m_State;
            }
        }

        public void Play(Video video)
        {
            m_Video = video;
            m_State = MediaState.Playing;
            m_Clock.Restart();
        }

        public void Stop()
        {
            m_State = MediaState.Stopped;
            m_Clock.Reset();
        }

        /// <summary>
        /// The current frame, the size of the video: always black.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (m_Frame == null || m_Frame.Width != m_Video.Width || m_Frame.Height != m_Video.Height)
            {
                if (m_Frame != null)
                    m_Frame.Dispose();

                m_Frame = new Texture2D(m_Device, m_Video.Width, m_Video.Height);
                Color[] black = new Color[m_Video.Width * m_Video.Height];
                Array.Fill(black, Color.Black);
                m_Frame.SetData(black);
            }
            return m_Frame;
        }

        public void Dispose()
        {
            if (m_Frame != null)
                m_Frame.Dispose();
        }
    }
}
