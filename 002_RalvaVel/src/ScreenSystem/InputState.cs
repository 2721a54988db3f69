#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace RalvaVel.ScreenSystem
{
    /// <summary>
    /// Reads the keyboard and the four gamepads once per frame for the screens, keeping the
    /// previous frame's states so the menu queries answer a new press once. The keyboard stands
    /// in for every player who has no pad connected (a pad that follows the keyboard would
    /// otherwise report each key press twice).
    /// </summary>
    public class InputState
    {
        #region Fields

        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        // Latches true once a pad is seen, so unplugging it mid-game can pause the game.
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        static readonly Buttons[] AllButtons = (Buttons[])Enum.GetValues(typeof(Buttons));

        #endregion

        #region Update

        /// <summary>
        /// Reads the latest state of the keyboard and the gamepads.
        /// </summary>
        public void Update()
        {
            GamePadState[] pads = new GamePadState[MaxInputs];
            for (int i = 0; i < MaxInputs; i++)
            {
                pads[i] = GamePad.GetState((PlayerIndex)i);
            }
            Update(Keyboard.GetState(), pads);
        }

        /// <summary>
        /// Moves the current states to the last ones and takes the given ones as current.
        /// </summary>
        internal void Update(KeyboardState keyboard, GamePadState[] pads)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = pads[i].IsConnected ? new KeyboardState() : keyboard;
                CurrentGamePadStates[i] = pads[i];

                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        #endregion

        #region New presses

        /// <summary>
        /// True on the frame a key goes down. A null controlling player accepts input from
        /// any player and returns the one that pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }

            return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// True on the frame a gamepad button goes down, as IsNewKeyPress.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }

            return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// True when any key went down this frame (skips the logo screens).
        /// </summary>
        public bool IsAnyKeyPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                foreach (Keys key in CurrentKeyboardStates[i].GetPressedKeys())
                {
                    if (LastKeyboardStates[i].IsKeyUp(key))
                        return true;
                }
                return false;
            }

            return (IsAnyKeyPressed(PlayerIndex.One, out playerIndex) ||
                    IsAnyKeyPressed(PlayerIndex.Two, out playerIndex) ||
                    IsAnyKeyPressed(PlayerIndex.Three, out playerIndex) ||
                    IsAnyKeyPressed(PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// True when any gamepad button went down this frame (skips the logo screens).
        /// </summary>
        public bool IsAnyButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            foreach (Buttons button in AllButtons)
            {
                if (IsNewButtonPress(button, controllingPlayer, out playerIndex))
                    return true;
            }
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }

        #endregion

        #region Menu queries

        /// <summary>
        /// Enter, Space, A or Start.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, B or Back.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Moves a slider entry down (SoundOptions).
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Moves a slider entry up (SoundOptions).
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, Start or Back pauses the game.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        #endregion
    }
}
