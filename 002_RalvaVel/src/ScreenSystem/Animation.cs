#region File Description
//-----------------------------------------------------------------------------
// Animation.cs
//
// Animation class.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
#endregion

namespace RalvaVel.ScreenSystem
{
	/// <summary>
	/// Plays a sprite-sheet animation as an XNA DrawableGameComponent: Update advances a frame
	/// index by elapsed milliseconds, and Draw copies that frame's grid cell from the texture.
	/// Frames are numbered row by row across the sheet's columns and rows. Stepping stays inside a
	/// window from m_StartFrame up to, but not including, m_EndFrame. Flags choose direction,
	/// wrap-around or ping-pong, and whether play ends; a finished animation hides, disables and
	/// disposes itself, and later Updates return at once. Draw calls the shared SpriteBatch's Draw
	/// without Begin or End, so the caller must already have begun that batch.
	/// </summary>
	public class Animation : DrawableGameComponent
	{
		protected Texture2D m_Texture;
		protected string m_RootDir;

		protected Vector2 m_Position;
		protected Vector2 m_Scale;
		protected float m_Rotation;

		protected float m_FPS;
		protected int m_TotalFrames;
		protected int m_StartFrame;
		protected int m_EndFrame;
		protected int m_Columns;
		protected int m_Rows;
		protected int m_CurrentFrame;

		protected float m_Timer;
		/// <summary>
		/// Milliseconds per frame, 1000 / FPS: 20 FPS gives 50 ms. An FPS of zero makes this
		/// infinite in float arithmetic, so the frame never advances.
		/// </summary>
		protected float m_TimerMax;

		protected bool m_PlayOnce;
		protected bool m_Finished;
		protected bool m_IsPlaying;
		protected bool m_PlayForward;
		protected bool m_PingPong;
		protected bool m_Loop;
		/// <summary>
		/// Set when a non-looping ping-pong turns around, so the next edge it reaches ends play
		/// instead of turning again.
		/// </summary>
		protected bool m_Pivot;


		//--------------------------------------------------------------
		/// Animation Constructor
		//--------------------------------------------------------------
		public Animation(string pathToFile, float FPS, int frames, int columns, int rows, bool playOnce)
            : base(Globals.g.Game)
		{
			m_RootDir = pathToFile;
			m_Position = new Vector2(0.0f, 0.0f);
			m_Scale = new Vector2( 1.0f, 1.0f );

			m_PlayOnce = playOnce;
			m_TotalFrames = frames;
			m_StartFrame = 0;
			// Exclusive upper bound of the window; by default it covers every frame.
			m_EndFrame = m_TotalFrames;
			m_FPS = FPS;
			m_Columns = columns;
			m_Rows = rows;
			m_CurrentFrame = 0;
			m_Timer = 0f;
			m_TimerMax = (1.0f / m_FPS) * 1000f;
			m_Finished = false;
			m_Pivot = false;

			m_IsPlaying = true;
			m_PlayForward = true;
			m_PingPong = false;
			m_Loop = true;

			// Loads the texture through the game's content manager right away, so FrameWidth and
			// Draw have a texture as soon as construction returns.
			LoadContent();
		}
		//--------------------------------------------------------------
		/// Animation Constructor
		//--------------------------------------------------------------
		public Animation(Texture2D texture, float FPS, int frames, int columns, int rows, bool playOnce)
            : base(Globals.g.Game)
		{
			// This constructor does not call LoadContent, and m_RootDir stays null, so a later
			// LoadContent keeps this texture.
			m_Texture = texture;
			m_Position = new Vector2(0.0f, 0.0f);
			m_Scale = new Vector2( 1.0f, 1.0f );

			m_PlayOnce = playOnce;
			m_TotalFrames = frames;
			m_StartFrame = 0;
			m_EndFrame = m_TotalFrames;
			m_FPS = FPS;
			m_Columns = columns;
			m_Rows = rows;
			m_CurrentFrame = 0;
			m_Timer = 0f;
			m_TimerMax = (1.0f / m_FPS) * 1000f;
			m_Finished = false;
			m_Pivot = false;

			m_IsPlaying = true;
			m_PlayForward = true;
			m_PingPong = false;
			m_Loop = true;
		}



		public override void Initialize()
		{
			base.Initialize();
		}


		protected override void LoadContent()
		{
			// The texture-based constructor has no path: its texture is kept.
			if (m_RootDir != null)
				m_Texture = Globals.g.Game.Content.Load<Texture2D>(m_RootDir);

			base.LoadContent();
		}

		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

		public int FrameWidth
		{
			// Integer division: a 256-pixel sheet with 3 columns gives 85, and the leftover pixel
			// is never drawn.
			get { return m_Texture.Width / m_Columns; }
		}
		public int FrameHeight
		{
			get { return m_Texture.Height / m_Rows; }
		}


		/// <summary>
		/// Position Property
		/// </summary>
		public Vector2 Position
		{
			get { return m_Position; }
			set { m_Position = value; }
		}


		/// <summary>
		/// Scale Property
		/// </summary>
		public Vector2 Scale
		{
			get { return m_Scale; }
			set { m_Scale = value; }
		}


		public float Rotation
		{
			get { return m_Rotation; }
			set { m_Rotation = value; }
		}


		/// <summary>
		/// FPS Property
		/// </summary>
		public float FPS
		{
			get { return m_FPS; }
			set
			{
				m_FPS = value;
				m_TimerMax = (1.0f / m_FPS) * 1000f;
			}
		}


		/// <summary>
		/// CurrentFrame Property
		/// </summary>
		public int CurrentFrame
		{
			get { return m_CurrentFrame; }
			set { m_CurrentFrame = value; }
		}


		/// <summary>
		/// Loop Property
		/// </summary>
		public bool Loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}


		/// <summary>
		/// PingPong Property
		/// </summary>
		public bool PingPong
		{
			get { return m_PingPong; }
			set { m_PingPong = value; }
		}


		/// <summary>
		/// Reverse Property
		/// </summary>
		public bool Reverse
		{
			get { return !m_PlayForward; }
			set { m_PlayForward = !value; }
		}


		/// <summary>
		/// Readonly IsPlaying Property
		/// </summary>
		public bool IsPlaying
		{
			get { return m_IsPlaying; }
		}


		/// <summary>
		/// Readonly IsFinished Property
		/// </summary>
		public bool IsFinished
		{
			get { return m_Finished; }
		}

		/// <summary>
		/// PlayOnce Poroperty
		/// </summary>
		public bool PlayOnce
		{
			get { return m_PlayOnce; }
			set { m_PlayOnce = value; }
		}


		/// <summary>
		/// Play() method
		/// </summary>
		public void Play()
		{
			// Resets the window to the whole sheet and rewinds to frame 0. m_Finished is left
			// unchanged, so a finished animation stays finished.
			m_CurrentFrame =
				m_StartFrame = 0;

			m_EndFrame = m_TotalFrames;

			m_IsPlaying = true;
		}


		/// <summary>
		/// Play(fromFrame, toFrame) method
		/// </summary>
		public void Play(int fromFrame, int toFrame)
		{
			// An invalid range is ignored without a message. toFrame is exclusive, so it may equal
			// m_TotalFrames.
			if (fromFrame >= 0 &&
				toFrame <= m_TotalFrames &&
				fromFrame <= toFrame)
			{
				m_StartFrame = fromFrame;
				m_EndFrame = toFrame;
				m_IsPlaying = true;

				// A frame already inside the new window is kept. With window 4..8, frame 6 stays
				// at 6 but frame 9 snaps to 4.
				if (m_CurrentFrame < m_StartFrame
					|| m_CurrentFrame >= m_EndFrame)
				{
					m_CurrentFrame = m_StartFrame;
				}
			}
		}


		/// <summary>
		/// Stop() method
		/// </summary>
		public void Stop()
		{
			m_IsPlaying = false;
		}


		/// <summary>
		/// Stop(frame) method
		/// </summary>
		public void Stop(int frame)
		{
			// A frame outside the window widens the window to reach it. With window 2..6, Stop(8)
			// sets both m_EndFrame and the current frame to 8.
			if (frame >= 0 && frame <= m_TotalFrames)
			{
				if (frame >= m_StartFrame && frame <= m_EndFrame)
				{
					m_CurrentFrame = frame;
					m_IsPlaying = false;
				}
				else if (frame < m_StartFrame)
				{
					m_CurrentFrame =
						m_StartFrame = frame;

					m_IsPlaying = false;
				}
				else
				{
					m_CurrentFrame =
						m_EndFrame = frame;

					m_IsPlaying = false;
				}
			}
		}


		/// <summary>
		/// Resume() method
		/// </summary>
		public void Resume()
		{
			// Unlike Play, this keeps the current frame and the window.
			if (!m_IsPlaying)
			{
				m_IsPlaying = true;
			}
		}


		/// <summary>
		/// Checks for CurrentFrame Forward Increment
		/// </summary>
		private void checkIncreaseFrame()
		{
			// Moves at most one frame per call and keeps the leftover time: with m_TimerMax at 50
			// and m_Timer at 70, the frame advances and m_Timer drops to 20. After a long gap, the
			// frames catch up one per Update.
			if (m_Timer > m_TimerMax)
			{
				m_CurrentFrame++;
				m_Timer -= m_TimerMax;
			}
		}


		/// <summary>
		/// Checks for CurrentFrame Backward Decrement
		/// </summary>
		private void checkDecreaseFrame()
		{
			if (m_Timer > m_TimerMax)
			{
				m_CurrentFrame--;
				m_Timer -= m_TimerMax;
			}
		}


		/// <summary>
		/// Update() method - XNA Framework update <60 Hz>
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (m_Finished)
			{
				return;
			}

			if (m_IsPlaying)
			{
				// Milliseconds is only the millisecond part of the TimeSpan, as an int. A 16.67 ms
				// tick adds 16.
				m_Timer += gameTime.ElapsedGameTime.Milliseconds;

				if (m_PlayForward)
				{
					checkIncreaseFrame();

					// PlayOnce overrides Loop: wrapping happens only when Loop is true and
					// PlayOnce is false.
					if (m_Loop && !m_PlayOnce)
					{
						if (m_PingPong)
						{
							if (m_CurrentFrame > m_EndFrame - 1)
							{
								// The increment went one past the last frame, so stepping back two
								// avoids showing the last frame twice. In window 0..5, frame 5
								// becomes 3 and play reverses.
								m_CurrentFrame -= 2;
								m_PlayForward = false;
							}
						}
						else
						{
							if (m_CurrentFrame > m_EndFrame - 1)
							{
								m_CurrentFrame = m_StartFrame;
							}
						}
					}
					else
					{
						// Non-looping ping-pong: the first edge turns play around and sets
						// m_Pivot, and the second edge ends it.
						if (m_PingPong)
						{
							if (!m_Pivot)
							{
								if (m_CurrentFrame > m_EndFrame - 1)
								{
									m_CurrentFrame -= 2;
									m_PlayForward = false;
									m_Pivot = true;
								}
							}
							else
							{

								if (m_CurrentFrame > m_EndFrame - 1)
								{
									m_Finished = true;
									// The start frame is reached first on this path, so finishing
									// here rewinds to it.
									m_CurrentFrame = m_StartFrame;

									base.Visible = false;
									base.Enabled = false;
									// Dispose, together with m_Finished, stops further stepping
									// once the component has hidden itself.
									base.Dispose();
								}
							}


						}
						else if (m_CurrentFrame > m_EndFrame - 1)
						{
							// A single forward play finishes on its last frame.
							m_Finished = true;
							// Clamps to the window's last frame, which the increment just
							// overshot.
							m_CurrentFrame = m_EndFrame - 1;
							base.Visible = false;
							base.Enabled = false;
							base.Dispose();
						}
					}

				}
				else
				{
					checkDecreaseFrame();

					if (m_Loop && !m_PlayOnce)
					{

						if (m_PingPong)
						{
							if (m_CurrentFrame < m_StartFrame)
							{
								// Mirror of the forward turn: in window 0..5, frame -1 becomes 1
								// and play runs forward again.
								m_CurrentFrame += 2;
								m_PlayForward = true;
							}
						}
						else
						{
							if (m_CurrentFrame < m_StartFrame)
							{
								// Reverse looping wraps to the window's last frame, not to
								// m_EndFrame, which lies outside the window.
								m_CurrentFrame = m_EndFrame - 1;
							}
						}
					}
					else
					{
						if (m_PingPong)
						{
							if (!m_Pivot)
							{
								if (m_CurrentFrame < m_StartFrame)
								{
									m_CurrentFrame += 2;
									m_PlayForward = true;
									m_Pivot = true;
								}
							}
							else
							{


								if (m_CurrentFrame < m_StartFrame)
								{
									m_Finished = true;
									m_CurrentFrame = m_EndFrame;
									base.Visible = false;
									base.Enabled = false;
									base.Dispose();
								}
							}
						}
						else if (m_CurrentFrame < m_StartFrame)
						{
							// A single reversed play finishes on its first frame.
							m_Finished = true;
							m_CurrentFrame = m_StartFrame;
							base.Visible = false;
							base.Enabled = false;
							base.Dispose();
						}
					}


				}
			}

			base.Update(gameTime);
		}


		/// <summary>
		/// Draw Animation
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Maps the frame index to a grid cell: frame 7 with 3 columns is column 1, row 2.
			int Column = m_CurrentFrame % m_Columns;
			int Row = m_CurrentFrame / m_Columns;

			float u = 1f / m_Columns;
			float v = 1f / m_Rows;

			// Truncates the same way FrameWidth and FrameHeight do, so cells line up with those
			// properties.
			int width = (int)((float)m_Texture.Width * u);
			int height = (int)((float)m_Texture.Height * v);

			int posX = width * Column;
			int posY = height * Row;

			Rectangle sourceRect = new Rectangle(posX, posY, width, height);
			// Using the cell centre as the origin makes rotation and scale turn around the centre,
			// and places the sprite's centre at m_Position.
			Vector2 pivot = new Vector2((float)width * 0.5f, (float)height * 0.5f);

			Globals.g.SpriteBatch.Draw(m_Texture, m_Position, sourceRect, Color.White, m_Rotation, pivot, m_Scale, SpriteEffects.None, 0);

			base.Draw(gameTime);
		}



	}
}
