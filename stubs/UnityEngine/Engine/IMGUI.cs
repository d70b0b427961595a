// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event) and Gizmos: nothing is drawn, controls return what they were given; the texts of this frame's labels and text areas are kept for the host's screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { KeyDown = 4, Layout = 8 }

    public class Event
    {
        public EventType type { get; set; } = EventType.Layout;
        public KeyCode keyCode { get; set; }

        // The event being handled by OnGUI; the host may set a key event before it sends OnGUI.
        public static Event current { get; set; } = new Event();
    }

    [Serializable]
    public class GUIStyle
    {
        public bool wordWrap { get; set; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly object value;
        internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        static string focusedControl = "";

        // Controls are not laid out, so naming one only matters for focus, which is kept by name.
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { focusedControl = name ?? ""; }
        public static string GetNameOfFocusedControl() { return focusedControl; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        // The texts shown by the last OnGUI pass (the player loop clears it before each pass).
        public static readonly List<string> shown = new List<string>();

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { shown.Add(text); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { shown.Add(text); return text; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
