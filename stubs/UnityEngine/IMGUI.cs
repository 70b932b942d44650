// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): nothing is drawn.
// The frame loop calls OnGUI; each control returns its input: a button is pressed when
// GUI.Press(its text) was called before, text fields, toggles and sliders give back their value.
// The texts of the last OnGUI pass are kept in GUI.drawnTexts. TextAnchor (UnityEngine) stands here.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public partial class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public partial class GUIStyle
    {
        public int fontSize;
        public bool wordWrap;
        public TextAnchor alignment;
        public RectOffset border = new RectOffset();
        public RectOffset overflow = new RectOffset();
        public RectOffset padding = new RectOffset();
        public ImagePosition imagePosition;
    }

    public partial class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle textArea = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle window = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static partial class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>Button texts pressed since the last time each button was drawn.</summary>
        private static readonly List<string> _pressed = new List<string>();

        private static float _frame = -1f;

        /// <summary>The texts drawn by the current (or last) OnGUI pass of the frame.</summary>
        public static readonly List<string> drawnTexts = new List<string>();

        /// <summary>Presses the button showing this text the next time it is drawn.</summary>
        public static void Press(string text) { _pressed.Add(text); }

        internal static void Draw(string text)
        {
            if (_frame != Time.time)
            {
                _frame = Time.time;
                drawnTexts.Clear();
            }
            drawnTexts.Add(text);
        }

        internal static bool Pressed(string text)
        {
            Draw(text);
            return _pressed.Remove(text);
        }
    }

    public static partial class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Draw(text); return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Pressed(text) ? !value : value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
    }
}
