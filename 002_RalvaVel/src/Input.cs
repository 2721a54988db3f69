#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Runtime.InteropServices;
#endregion

namespace RalvaVel
{
    /// <summary>
    /// Polls all four gamepads once per frame and keeps the previous frame's state, so "new press"
    /// and "new release" checks compare two snapshots. State is static, so only one instance should
    /// run Update.
    /// </summary>
    public sealed class Input : Microsoft.Xna.Framework.GameComponent
    {


        public Input( Game game ) : base( game )
        {
            Initialize();
        }

        public sealed override void Initialize()
        {
            // Index 0-3 matches the PlayerIndex value cast to int, which every query below relies
            // on.
            m_CurrentPad = new GamePadState[4];
            m_LastPad = new GamePadState[4];
            m_GamePadWasConnected = new bool[4];
			rumbling = false;
			rumbleTime = 0.0f;
			rumbleTimeMax = 0.0f;
            base.Initialize();
        }

        public sealed override void Update( GameTime gameTime )
        {
			elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			// RumblePad sets the motors and the duration and resets rumbleTime, so a new rumble
			// started mid-rumble runs for its whole time.
			if (rumbling == true)
			{
				rumbleTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (rumbleTime >= rumbleTimeMax)
				{
					rumbleTime = 0.0f;
					rumbleTimeMax = 0.0f;
					rumbling = false;
					// Vibration is stopped on the pad that RumblePad was given.
					GamePad.SetVibration(rumblePlayer, 0, 0);
				}
			}


			for (int i = 0; i < 4; ++i)
			{
				// Copy before reading so m_LastPad holds exactly one frame earlier; reversing
				// these two lines would make every edge check false.
				m_LastPad[i] = m_CurrentPad[i];
				m_CurrentPad[i] = GamePad.GetState((PlayerIndex)i);

				if (m_CurrentPad[i].IsConnected == true)
				{
					// Latches true and is never cleared here, so a pad that disconnects still
					// reports as connected.
					m_GamePadWasConnected[i] = true;
				}
			}
        }

		//This is for abilities
		public static void RumblePad(PlayerIndex? controllingPlayer, float min, float max, float time)
		{
			// Casting a null PlayerIndex? throws, so callers must pass a player. The time is in
			// seconds, matching the TotalSeconds count in Update.
			PlayerIndex player = (PlayerIndex)controllingPlayer;
			GamePad.SetVibration(player, min, max);
			rumblePlayer = player;
			rumbleTimeMax = time;
			rumbleTime = 0.0f;
			rumbling = true;
		}

		// Return new button press - You can specify if you have one or across all gamepads.
		// It will check if the playerindex getting passed is null and if it is null it will
		// check all four. If selecting 0 - 3 (unified) then it will check for one.
		public static Boolean IsNewButtonPressed(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;

				// Only true on the single frame the button goes from up to down.
				int i = (int)playerIndex;

				return (m_CurrentPad[i].IsButtonDown(button) &&
					m_LastPad[i].IsButtonUp(button));
			}
			else
			{
				// Null checks pads One to Four in order and stops at the first hit. With no hit,
				// playerIndex is left as Four.
				return IsNewButtonPressed(button, PlayerIndex.One, out playerIndex)
				|| IsNewButtonPressed(button, PlayerIndex.Two, out playerIndex)
				|| IsNewButtonPressed(button, PlayerIndex.Three, out playerIndex)
				|| IsNewButtonPressed(button, PlayerIndex.Four, out playerIndex);
			}
		}
		//Same as above - Return a new button release - You can specify if you have one or across all gamepads.
		//See the above function for why this exists.
		public static Boolean IsNewButtonReleased(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;

				int i = (int)playerIndex;

				return (m_CurrentPad[i].IsButtonUp(button) &&
					m_LastPad[i].IsButtonDown(button));
			}
			else
			{
				return IsNewButtonReleased(button, PlayerIndex.One, out playerIndex)
				|| IsNewButtonReleased(button, PlayerIndex.Two, out playerIndex)
				|| IsNewButtonReleased(button, PlayerIndex.Three, out playerIndex)
				|| IsNewButtonReleased(button, PlayerIndex.Four, out playerIndex);
			}
		}
		// Check for all four.
		public static Boolean IsButtonDown(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_CurrentPad[i].IsButtonDown(button);
			}

			// Null behaves like IsNewButtonPressed: first pad holding the button wins, otherwise
			// playerIndex ends as Four.
			return IsButtonDown(button, PlayerIndex.One, out playerIndex)
				|| IsButtonDown(button, PlayerIndex.Two, out playerIndex)
				|| IsButtonDown(button, PlayerIndex.Three, out playerIndex)
				|| IsButtonDown(button, PlayerIndex.Four, out playerIndex);

		}
		// Check for all four.
		public static Boolean IsButtonUp(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_CurrentPad[i].IsButtonUp(button);
			}
			else
			{
				// Almost always true on One, because an unpressed or unplugged pad reports every
				// button up.
				return IsButtonUp(button, PlayerIndex.One, out playerIndex)
					|| IsButtonUp(button, PlayerIndex.Two, out playerIndex)
					|| IsButtonUp(button, PlayerIndex.Three, out playerIndex)
					|| IsButtonUp(button, PlayerIndex.Four, out playerIndex);
			}
		}

		public static Vector2 GetLeftThumbStickVector(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_CurrentPad[i].ThumbSticks.Left;
			}
			else
			{
				// Unlike the button checks, null falls back to the globally controlling player
				// instead of scanning all four. If that is also null this recurses forever.
				return GetLeftThumbStickVector(Globals.g.ControllingPlayer, out playerIndex);
			}
		}

		public static Vector2 GetRightThumbStickVector(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_CurrentPad[i].ThumbSticks.Right;
			}
			else
			{
				return GetRightThumbStickVector(Globals.g.ControllingPlayer, out playerIndex);
			}
		}

		public static float GetLeftTriggerValue(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_CurrentPad[i].Triggers.Left;
			}
			else
			{
				return GetLeftTriggerValue(Globals.g.ControllingPlayer, out playerIndex);
			}
		}

		public static float GetRightTriggerValue(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_CurrentPad[i].Triggers.Right;
			}
			else
			{
				return GetRightTriggerValue(Globals.g.ControllingPlayer, out playerIndex);
			}
		}

		/// <summary>
		/// Despite the name this returns an amount, not a bool. Triggers.Left is left and anything
		/// else is right. The result is the current pull only if the trigger was under half pulled last
		/// frame, otherwise 0. Example: last 0.3, now 0.9 gives 0.9; last 0.6, now 0.9 gives 0.
		/// </summary>
		public static float IsNewTriggerPressed(int trigger, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;

				float value = 0.0f;
				if (trigger == Triggers.Left)
				{
					if (m_LastPad[i].Triggers.Left < 0.5f)
					{
						value = m_CurrentPad[i].Triggers.Left;
					}
				}
				else
				{
					if (m_LastPad[i].Triggers.Right < 0.5)
					{
						value = m_CurrentPad[i].Triggers.Right;
					}
				}
				return value;
			}
			else
			{
				return IsNewTriggerPressed(trigger, Globals.g.ControllingPlayer, out playerIndex);
			}
		}

		public static Boolean IsGamepadConnected(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;
				return m_GamePadWasConnected[i];
			}

			// Null reports whether any pad has ever connected, with playerIndex set to the first
			// one found or Four.
			return IsGamepadConnected(PlayerIndex.One, out playerIndex)
				|| IsGamepadConnected(PlayerIndex.Two, out playerIndex)
				|| IsGamepadConnected(PlayerIndex.Three, out playerIndex)
				|| IsGamepadConnected(PlayerIndex.Four, out playerIndex);
		}

		// Gamepad variables.
        private static GamePadState[] m_CurrentPad;
        private static GamePadState[] m_LastPad;
		private static bool[] m_GamePadWasConnected;

		//Rumble Timer for abilities
		private static bool rumbling;
		private static float rumbleTime;
		private static float rumbleTimeMax;
		private static PlayerIndex rumblePlayer;
		private static float elapsedTime;

		[StructLayout(LayoutKind.Sequential)]
		internal struct XInputTimeStructure
		{
			internal float pressedElapsedTime;
			internal float releasedElapsedTime;
		}

		public enum LogicalPlayerIndex
		{
			One,
			Two,
			Three,
			Four,
		};

        // Mouse variables
	    public enum MouseButtons { None = -1, Left, Right, Middle, X1, X2};
    }
}
