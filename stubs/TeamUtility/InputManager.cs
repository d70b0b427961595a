// Stand-in for TeamUtility's InputManager: named buttons and axes read from a table that the host sets; the mouse axes also follow the pointer's moves.
using System.Collections.Generic;
using UnityEngine;

namespace TeamUtility.IO
{
    public enum PlayerID { One }

    /// <summary>One named input of a configuration. The icon of its binding is a placeholder named after it.</summary>
    public class AxisConfiguration
    {
        public string name;
        public float sensitivity = 1f;
        Sprite icon;

        public AxisConfiguration(string name) { this.name = name; }

        public Sprite GetBindIcon() { return icon ?? (icon = new Sprite { name = name }); }
        public string TMP_GetBindIcon() { return name; }
    }

    /// <summary>A named set of inputs; every input name the game uses or the host feeds is in it.</summary>
    public class InputConfiguration
    {
        public string name;
        public List<AxisConfiguration> axes = new List<AxisConfiguration>();

        public InputConfiguration(string name) { this.name = name; }

        internal AxisConfiguration Get(string axisName)
        {
            AxisConfiguration axis = axes.Find(a => a.name == axisName);
            if (axis == null) axes.Add(axis = new AxisConfiguration(axisName));
            return axis;
        }
    }

    /// <summary>
    /// Buttons and axes by name. The host feeds them with SetButton and SetAxis; a change counts during
    /// the next frame that runs (as UnityEngine.Input does), and a press and release between two frames
    /// still gives one down. Nothing fed means nothing pressed and every axis at 0. Keys and the mouse
    /// come from UnityEngine.Input. GetAxis scales the fed value by the axis sensitivity of player
    /// One's configuration ("KeyboardAndMouse"); GetAxisRaw does not. "Mouse X" and "Mouse Y" add the
    /// pointer's move of this frame (UnityEngine.Input), as player One's mouse axes.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        sealed class ButtonState { public bool held; public int downFrame = int.MinValue, upFrame = int.MinValue; }

        const string PlayerOneConfiguration = "KeyboardAndMouse";
        static readonly object sync = new object();
        static readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();
        static readonly Dictionary<string, float> axisValues = new Dictionary<string, float>();
        static readonly Dictionary<string, InputConfiguration> configurations = new Dictionary<string, InputConfiguration>();

        public static InputManager Instance { get; private set; }

        void Awake() { Instance = this; }
        void OnDestroy() { if (Instance == this) Instance = null; }

        public static Vector2 mousePosition { get { return Input.mousePosition; } }

        public static bool GetKeyDown(KeyCode key) { return Input.GetKeyDown(key); }

        public static bool GetButton(string name) { return GetButton(name, PlayerID.One); }
        public static bool GetButton(string name, PlayerID playerID)
        {
            ButtonState b = Button(name);
            lock (sync) return b.held || b.downFrame == Time.frameCount;
        }

        public static bool GetButtonDown(string name) { return GetButtonDown(name, PlayerID.One); }
        public static bool GetButtonDown(string name, PlayerID playerID)
        {
            ButtonState b = Button(name);
            lock (sync) return b.downFrame == Time.frameCount;
        }

        public static bool GetButtonUp(string name, PlayerID playerID)
        {
            ButtonState b = Button(name);
            lock (sync) return b.upFrame == Time.frameCount;
        }

        public static float GetAxis(string name) { return GetAxis(name, PlayerID.One); }
        public static float GetAxis(string name, PlayerID playerID)
        {
            return GetAxisRaw(name) * GetAxisConfiguration(PlayerOneConfiguration, name).sensitivity;
        }

        public static float GetAxisRaw(string name)
        {
            float value;
            lock (sync)
            {
                Configuration(PlayerOneConfiguration).Get(name);
                if (!axisValues.TryGetValue(name, out value)) value = 0f;
                if (name == "Mouse X") value += Input.MouseDelta.x;
                else if (name == "Mouse Y") value += Input.MouseDelta.y;
                return value;
            }
        }

        public static InputConfiguration GetInputConfiguration(PlayerID playerID) { return Configuration(PlayerOneConfiguration); }

        public static AxisConfiguration GetAxisConfiguration(string inputConfigName, string axisName)
        {
            lock (sync) return Configuration(inputConfigName).Get(axisName);
        }

        // Feed from the host.
        public static void SetButton(string name, bool pressed)
        {
            ButtonState b = Button(name);
            lock (sync)
            {
                if (pressed && !b.held) { b.held = true; b.downFrame = Time.frameCount + 1; }
                else if (!pressed && b.held)
                {
                    b.held = false;
                    b.upFrame = b.downFrame == Time.frameCount + 1 ? Time.frameCount + 2 : Time.frameCount + 1;
                }
            }
        }

        public static void SetAxis(string name, float value)
        {
            lock (sync)
            {
                Configuration(PlayerOneConfiguration).Get(name);
                axisValues[name] = value;
            }
        }

        static InputConfiguration Configuration(string name)
        {
            lock (sync)
            {
                InputConfiguration c;
                if (!configurations.TryGetValue(name, out c)) configurations[name] = c = new InputConfiguration(name);
                return c;
            }
        }

        static ButtonState Button(string name)
        {
            lock (sync)
            {
                Configuration(PlayerOneConfiguration).Get(name);
                ButtonState b;
                if (!buttons.TryGetValue(name, out b)) buttons[name] = b = new ButtonState();
                return b;
            }
        }
    }
}
