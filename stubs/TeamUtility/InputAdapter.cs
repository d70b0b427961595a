// Stand-in for TeamUtility's InputAdapter and InputDevice: which kind of device the player uses, set by the host.
using System;

namespace TeamUtility.IO
{
    /// <summary>Keyboard with mouse, or a gamepad. The game's scripts name each kind in several ways.</summary>
    public enum InputDevice
    {
        KeyboardAndMouse = 0,
        MouseKeyboard = KeyboardAndMouse,
        keyboardMouse = KeyboardAndMouse,
        Keyboard = KeyboardAndMouse,
        Joystick = 1,
        XInput = Joystick,
        XBOX360 = Joystick,
    }

    public class InputAdapter
    {
        public static readonly InputAdapter Instance = new InputAdapter();

        static InputDevice device = InputDevice.KeyboardAndMouse;

        /// <summary>1, or -1 to invert the vertical look axis.</summary>
        public static int reversedY = 1;

        public event Action<InputDevice> InputDeviceChanged;

        /// <summary>The device in use (keyboard and mouse at start); the host sets it, which raises InputDeviceChanged.</summary>
        public static InputDevice inputDevice
        {
            get { return device; }
            set
            {
                if (value == device) return;
                device = value;
                Action<InputDevice> handler = Instance.InputDeviceChanged;
                if (handler != null) handler(value);
            }
        }
    }
}
