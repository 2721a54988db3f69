/*
 * Plays a sprite-sheet animation by stepping a zero-based frame index over time and turning that
 * index into a column and row on the sheet. The constructors check that the sheet has enough
 * cells, then place the starting frame. Update adds elapsed milliseconds to an accumulator and
 * moves the index forward or backward, depending on Reversed. When the index runs past either end,
 * it wraps or is held, depending on Looping. LockFrame freezes Update on a chosen frame until
 * Unlock is called. Draw cuts the current cell out of the texture using the shared index, frame
 * size and sheet size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace RalvaVel.Core.Graphics
{
    public class Animation
    {
        /// <summary>
        /// Frame duration used by the two constructors that take no timing argument.
        /// </summary>
        private const int m_DeafaultMillisecondsPerFrame = 16;

        private string m_Name;
        private Texture2D m_Texture;

        private Vector2 m_Origin;

        private Point m_FrameSize;
        /// <summary>
        /// Column (X) and row (Y) of the current cell, recomputed by SetCurrentFrame whenever
        /// m_FrameIndex changes.
        /// </summary>
        private Point m_CurrentFrame;
        private Point m_SheetSize;

        /// <summary>
        /// Milliseconds gathered since the last step. The leftover is kept after each step, so
        /// short and long updates even out over time.
        /// </summary>
        private float m_TimeSinceLastFrame = 0;
        
        private bool m_Locked = false;
        private bool m_Reversed = false;

        /// <summary>
        /// Zero-based internally, while the constructors and the FrameIndex property use one-based
        /// numbers.
        /// </summary>
        private int m_FrameIndex;
        private int m_TotalFrames;

        private int m_MillisecondsPerFrame;
        private bool m_Looping = true;

        /// <summary>
        /// Treats every cell of the sheet as a frame. For example, a 4x2 sheet gives 8 frames.
        /// </summary>
        public Animation(string name, Texture2D texture, Microsoft.Xna.Framework.Point framesize,
            Microsoft.Xna.Framework.Point sheetsize, int frameindex, bool looping)
            : this(name, texture, framesize, sheetsize, m_DeafaultMillisecondsPerFrame, frameindex, sheetsize.X * sheetsize.Y, looping)
        {

        }

        public Animation(string name, Texture2D texture, Microsoft.Xna.Framework.Point framesize,
            Microsoft.Xna.Framework.Point sheetsize, int frameindex, int totalframes, bool looping)
            : this(name, texture, framesize, sheetsize, m_DeafaultMillisecondsPerFrame, frameindex, totalframes, looping)
        {

        }

        /// <summary>
        /// frameindex is one-based, so passing 1 starts on the first cell. A totalframes value
        /// larger than the sheet's cell count throws. For example, a 4x2 sheet with 9 frames is
        /// rejected.
        /// </summary>
        public Animation(string name, Texture2D texture, Microsoft.Xna.Framework.Point framesize,
            Microsoft.Xna.Framework.Point sheetsize,
            int millisecondsperframe,
            int frameindex, 
            int totalframes,
            bool looping)
        {
            if (totalframes > sheetsize.X * sheetsize.Y)
            {
                throw new System.NotSupportedException("The Animation sheet is smaller than the total frames");
            }
            m_Name = name;
            m_Texture = texture;
            m_FrameSize = framesize;
            m_SheetSize = sheetsize;
            m_MillisecondsPerFrame = millisecondsperframe;
            m_FrameIndex = frameindex - 1;
            m_TotalFrames = totalframes;
            m_Looping = looping;
            // Integer division puts the origin at the frame centre, rounded down. A 33x20 frame
            // gives (16, 10).
            m_Origin = new Vector2(framesize.X / 2, framesize.Y / 2);
            SetCurrentFrame();
        }

        public void Update(GameTime gameTime)
        {
            if (!m_Locked)
            {
                m_TimeSinceLastFrame += gameTime.ElapsedGameTime.Milliseconds;
                if (!m_Reversed)
                {
                    if (m_FrameIndex < m_TotalFrames)
                    {
                        // The check is strictly greater than, and at most one frame is stepped per
                        // call. At 16 ms per frame, a 16 ms update does not step. The next 16 ms
                        // update brings the total to 32 and steps once, leaving 16 in the
                        // accumulator.
                        if (m_TimeSinceLastFrame > m_MillisecondsPerFrame)
                        {
                            m_TimeSinceLastFrame -= m_MillisecondsPerFrame;
                            m_FrameIndex++;
                            SetCurrentFrame();
                        }
                    }
                    else
                    {
                        if (!m_Looping)
                        {
                            m_FrameIndex = m_TotalFrames;
                        }
                        else
                        {
                            m_FrameIndex = 0;
                            SetCurrentFrame();
                        }
                        m_TimeSinceLastFrame = 0;
                    }
                }
                else
                {
                    // Reverse play counts down to -1, which is one step below the first frame, and
                    // the bounds check below then handles it.
                    if (m_FrameIndex > -1)
                    {
                        if (m_TimeSinceLastFrame > m_MillisecondsPerFrame)
                        {
                            m_TimeSinceLastFrame -= m_MillisecondsPerFrame;
                            m_FrameIndex--;
                            SetCurrentFrame();
                        }
                    }
                    else
                    {
                        if (!m_Looping)
                        {
                            m_FrameIndex = m_TotalFrames;
                        }
                        else
                        {
                            m_FrameIndex = m_TotalFrames - 1;
                            SetCurrentFrame();
                        }
                        m_TimeSinceLastFrame = 0;
                    }
                }
                // After a step, any index outside 0..TotalFrames-1 is reset by OutOfBounds. A
                // looping animation goes to the first frame when playing forward and the last frame
                // when reversed; one that does not loop stays on the frame it ended on.
                if ((m_FrameIndex < 0) || (m_FrameIndex >= m_TotalFrames))
                {
                    OutOfBounds();
                }
            }
        }

        /// <summary>
        /// Takes a zero-based frame, unlike the one-based FrameIndex property. The value is clamped
        /// to 0..TotalFrames-1, so -3 becomes 0. Setting m_Locked makes Update skip all stepping
        /// until Unlock is called.
        /// </summary>
        public void LockFrame(int frame)
        {
            m_Locked = true;
            if (frame < 0)
            {
                frame = 0;
            }
            if (frame > (m_TotalFrames - 1))
            {
                frame = m_TotalFrames - 1;
            }
            m_FrameIndex = frame;
            SetCurrentFrame();
        }

        /// <summary>
        /// Only clears the flag. The frame index and the time accumulator keep their values, so
        /// play resumes from the locked frame.
        /// </summary>
        public void Unlock()
        {
            m_Locked = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects effects, float layerdepth, Color color)
        {
            // Source rectangle of the current cell. With 32x32 frames at column 2, row 1, it is
            // (64, 32, 32, 32).
            Rectangle box = new Rectangle(
                m_CurrentFrame.X * m_FrameSize.X,
                m_CurrentFrame.Y * m_FrameSize.Y,
                m_FrameSize.X,
                m_FrameSize.Y);

            // Passing m_Origin makes position the frame's centre, and rotation and scale pivot
            // around that centre.
            spriteBatch.Draw(m_Texture, position, box, color, rotation, m_Origin, scale, effects, layerdepth);
        }

        protected void SetCurrentFrame()
        {
            // Converts the linear index to row-major sheet coordinates. On a sheet 4 wide, index 6
            // gives row 6/4=1 and column 6%4=2.
            m_CurrentFrame.Y = m_FrameIndex / m_SheetSize.X;
            m_CurrentFrame.X = m_FrameIndex % m_SheetSize.X;
        }

        protected void OutOfBounds()
        {
            if (!m_Reversed)
            {
                m_FrameIndex = m_Looping ? 0 : m_TotalFrames - 1;
            }
            else
            {
                m_FrameIndex = m_Looping ? m_TotalFrames - 1 : 0;
            }            
            SetCurrentFrame();
        }

        //Accessors
        #region accessors
        public bool Locked
        {
            get { return m_Locked; }
            set { m_Locked = value; }
        }

        public bool Reversed
        {
            get { return m_Reversed; }
            set { m_Reversed = value; }
        }

        public Texture2D Texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public int MillisecondsPerFrame
        {
            get { return m_MillisecondsPerFrame; }
            set { m_MillisecondsPerFrame = value; }
        }

        public float FrameWidth
        {
            get { return m_FrameSize.X; }
        }

        public float FrameHeight
        {
            get { return m_FrameSize.Y; }
        }

        /// <summary>
        /// The getter and setter are one-based. The setter does not clamp, and an out-of-range
        /// value is reset by Update's bounds check on the next unlocked update.
        /// </summary>
        public int FrameIndex
        {
            get
            {
                return m_FrameIndex + 1;
            }
            set
            {
                m_FrameIndex = value - 1;
                SetCurrentFrame();
            }
        }

        public int TotalFrames
        {
            get { return m_TotalFrames; }
        }

        public Point SheetSize
        {
            get { return m_SheetSize; }
        }

        public bool Looping
        {
            get { return m_Looping; }
        }

        /// <summary>
        /// Exposes the accumulator, so callers can read or preset how far the current frame has
        /// progressed.
        /// </summary>
        public float Time
        {
            set { m_TimeSinceLastFrame = value; }
            get { return m_TimeSinceLastFrame; }
        }

        public string Name
        {
            get { return m_Name; }
        }
        public Vector2 Origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }
        #endregion
    }
}
