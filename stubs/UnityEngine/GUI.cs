/*
 * Stand-in for the Unity engine (not Unity itself): immediate-mode GUI. Nothing is drawn; each
 * OnGUI pass keeps the texts it drew in GUI.Drawn, and GUI.Press lets the host press a button or
 * flip a toggle, found by a part of its text, in the next pass.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : Object
    {
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        private static readonly List<string> _pending = new List<string>();
        private static readonly List<string> _pressing = new List<string>();

        /// <summary>The texts drawn in the last OnGUI pass, in drawing order.</summary>
        public static List<string> Drawn { get; private set; } = new List<string>();

        public static GUISkin skin { get; set; }

        public static void Press(string text) => _pending.Add(text);

        internal static void BeginPass()
        {
            Drawn = new List<string>();
            _pressing.Clear();
            _pressing.AddRange(_pending);
            _pending.Clear();
        }

        internal static void EndPass() => _pressing.Clear();

        internal static void Draw(string text) => Drawn.Add(text);

        private static bool Pressed(string text)
        {
            Draw(text);
            int i = _pressing.FindIndex(t => text.Contains(t));
            if (i >= 0)
                _pressing.RemoveAt(i);
            return i >= 0;
        }

        public static void Box(Rect position, string text) => Draw(text);
        public static void Label(Rect position, string text) => Draw(text);
        public static bool Button(Rect position, string text) => Pressed(text);
        public static bool Toggle(Rect position, bool value, string text) => Pressed(text) ? !value : value;
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void Label(string text) => GUI.Draw(text);
        public static void Label(string text, GUIStyle style) => GUI.Draw(text);
    }
}
