// Stand-in for the Xbox 360 controller, which these machines don't have. It attaches a virtual SDL
// game controller (through the SDL library MonoGame has loaded) that MonoGame's GamePad reads as
// PlayerIndex.One, and sets its buttons, triggers and sticks from keys of the keyboard (the key
// map is in the README) as SDL hands the keys to MonoGame. A test can hold its buttons directly
// with SetButton.

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Stubs.Input
{
    public class VirtualGamePad : GameComponent
    {
        #region SDL

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version;
            public ushort type;
            public ushort naxes;
            public ushort nbuttons;
            public ushort nhats;
            public ushort vendor_id;
            public ushort product_id;
            public ushort padding;
            public uint button_mask;
            public uint axis_mask;
            public IntPtr name;
            public IntPtr userdata;
            public IntPtr Update;
            public IntPtr SetPlayerIndex;
            public IntPtr Rumble;
            public IntPtr RumbleTriggers;
            public IntPtr SetLED;
            public IntPtr SendEffect;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct JoystickGuid
        {
            public ulong low;
            public ulong high;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int AttachVirtualEx(ref VirtualJoystickDesc desc);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate JoystickGuid GetDeviceGuid(int deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void GetGuidString(JoystickGuid guid, byte[] text, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int AddMapping([MarshalAs(UnmanagedType.LPUTF8Str)] string mapping);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr JoystickOpen(int deviceIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SetVirtualButton(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SetVirtualAxis(IntPtr joystick, int axis, short value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void JoystickUpdate();

        static T Function<T>(IntPtr library, string name)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        /// <summary>
        /// The SDL library MonoGame opened, so that the virtual device is one MonoGame sees.
        /// </summary>
        static IntPtr SdlLibrary()
        {
            Type sdl = typeof(Game).Assembly.GetType("Sdl");
            FieldInfo field = sdl == null ? null : sdl.GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null && (IntPtr)field.GetValue(null) != IntPtr.Zero)
                return (IntPtr)field.GetValue(null);
            return NativeLibrary.Load("libSDL2-2.0.so.0");
        }

        #endregion

        #region Fields

        // SDL's game controller button and axis order, which the mapping below names.
        static readonly Buttons[] m_buttonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        static readonly Dictionary<Keys, Buttons> m_keyMap = new Dictionary<Keys, Buttons>
        {
            { Keys.Left, Buttons.LeftThumbstickLeft }, { Keys.Right, Buttons.LeftThumbstickRight },
            { Keys.Up, Buttons.LeftThumbstickUp }, { Keys.Down, Buttons.LeftThumbstickDown },
            { Keys.J, Buttons.RightThumbstickLeft }, { Keys.L, Buttons.RightThumbstickRight },
            { Keys.I, Buttons.RightThumbstickUp }, { Keys.K, Buttons.RightThumbstickDown },
            { Keys.A, Buttons.DPadLeft }, { Keys.D, Buttons.DPadRight },
            { Keys.W, Buttons.DPadUp }, { Keys.S, Buttons.DPadDown },
            { Keys.Space, Buttons.A }, { Keys.Escape, Buttons.B }, { Keys.X, Buttons.X }, { Keys.Y, Buttons.Y },
            { Keys.Enter, Buttons.Start }, { Keys.Back, Buttons.Back },
            { Keys.Q, Buttons.LeftShoulder }, { Keys.E, Buttons.RightShoulder },
            { Keys.Z, Buttons.LeftTrigger }, { Keys.C, Buttons.RightTrigger },
            { Keys.F, Buttons.LeftStick }, { Keys.H, Buttons.RightStick }
        };

        readonly HashSet<Buttons> m_held = new HashSet<Buttons>();
        readonly SetVirtualButton m_setButton;
        readonly SetVirtualAxis m_setAxis;
        readonly JoystickUpdate m_update;
        readonly IntPtr m_joystick;

        #endregion

        public VirtualGamePad(Game game)
            : base(game)
        {
            IntPtr sdl = SdlLibrary();

            VirtualJoystickDesc desc = new VirtualJoystickDesc();
            desc.version = 1;
            desc.type = 1;      // SDL_JOYSTICK_TYPE_GAMECONTROLLER
            desc.naxes = 6;
            desc.nbuttons = 15;
            desc.vendor_id = 0x045e;
            desc.product_id = 0x028e;
            desc.name = Marshal.StringToHGlobalAnsi("Virtual Xbox 360 Controller");

            int device = Function<AttachVirtualEx>(sdl, "SDL_JoystickAttachVirtualEx")(ref desc);
            if (device < 0)
                throw new InvalidOperationException("SDL could not attach the virtual game pad.");

            byte[] guid = new byte[33];
            Function<GetGuidString>(sdl, "SDL_JoystickGetGUIDString")(Function<GetDeviceGuid>(sdl, "SDL_JoystickGetDeviceGUID")(device), guid, guid.Length);
            Function<AddMapping>(sdl, "SDL_GameControllerAddMapping")(System.Text.Encoding.ASCII.GetString(guid, 0, 32) +
                ",Virtual Xbox 360 Controller,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8," +
                "leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14," +
                "leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");

            m_joystick = Function<JoystickOpen>(sdl, "SDL_JoystickOpen")(device);
            m_setButton = Function<SetVirtualButton>(sdl, "SDL_JoystickSetVirtualButton");
            m_setAxis = Function<SetVirtualAxis>(sdl, "SDL_JoystickSetVirtualAxis");
            m_update = Function<JoystickUpdate>(sdl, "SDL_JoystickUpdate");
            Refresh();

            // A key moves the pad as it reaches MonoGame's keyboard, before the next update: the
            // game's own input readers (the static Input, InputState in the ScreenManager) then
            // see a key and its button change in the same update.
            game.Window.KeyDown += (sender, e) => Refresh();
            game.Window.KeyUp += (sender, e) => Refresh();
        }

        /// <summary>
        /// Holds or releases a button (sticks and triggers count as their directions) until changed.
        /// </summary>
        public void SetButton(Buttons button, bool down)
        {
            if (down)
                m_held.Add(button);
            else
                m_held.Remove(button);
            Refresh();
        }

        void Refresh()
        {
            HashSet<Buttons> down = new HashSet<Buttons>(m_held);
            KeyboardState keyboard = Keyboard.GetState();
            foreach (KeyValuePair<Keys, Buttons> pair in m_keyMap)
                if (keyboard.IsKeyDown(pair.Key))
                    down.Add(pair.Value);
            Apply(down);
            // SDL hands the values on at its next joystick update: do it now, so the pad reads
            // as the keys do in this frame (a screen that takes both would see a press twice).
            m_update();
        }

        void Apply(HashSet<Buttons> down)
        {
            for (int i = 0; i < m_buttonOrder.Length; i++)
                m_setButton(m_joystick, i, (byte)(down.Contains(m_buttonOrder[i]) ? 1 : 0));

            m_setAxis(m_joystick, 0, Axis(down, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight));
            m_setAxis(m_joystick, 1, Axis(down, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown));
            m_setAxis(m_joystick, 2, Axis(down, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight));
            m_setAxis(m_joystick, 3, Axis(down, Buttons.RightThumbstickUp, Buttons.RightThumbstickDown));
            // Triggers rest at the bottom of the axis.
            m_setAxis(m_joystick, 4, down.Contains(Buttons.LeftTrigger) ? short.MaxValue : short.MinValue);
            m_setAxis(m_joystick, 5, down.Contains(Buttons.RightTrigger) ? short.MaxValue : short.MinValue);
        }

        static short Axis(HashSet<Buttons> down, Buttons negative, Buttons positive)
        {
            int value = (down.Contains(positive) ? short.MaxValue : 0) - (down.Contains(negative) ? short.MaxValue : 0);
            return (short)value;
        }
    }
}
