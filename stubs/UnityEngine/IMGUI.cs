// Stand-in for the engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, styles, skins, events). Nothing
// is drawn and nothing is clicked or typed: a button returns false, a field returns the text it was given, a
// toggle its value; window functions are called; styles, skins and the GUI state keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Lets immediate-mode GUI code compile and run with nothing on screen: controls hand back what
    /// they were given. Styles and skins are plain property holders, and the style copy constructor
    /// makes new state and offset objects. Text size is estimated from the font size alone.
    /// </summary>
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12 }

    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
    }

    public class GUIContent
    {
        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text; }

        public string text { get; set; }

        /// <summary>
        /// Unity's GUIContent.none is one shared instance, but here each read builds a new empty
        /// content, so a change made to it is not kept.
        /// </summary>
        public static GUIContent none { get { return new GUIContent(""); } }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
            border = Copy(other.border); padding = Copy(other.padding); margin = Copy(other.margin);
            alignment = other.alignment; fontStyle = other.fontStyle; fontSize = other.fontSize;
            wordWrap = other.wordWrap;
        }

        private static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }
        private static RectOffset Copy(RectOffset r) { return new RectOffset(r.left, r.right, r.top, r.bottom); }

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }

        /// <summary>
        /// Each read builds a fresh style here, whereas Unity hands back one cached GUIStyle.none.
        /// </summary>
        public static GUIStyle none { get { return new GUIStyle(); } }

        public static implicit operator GUIStyle(string str) { return GUI.skin.FindStyle(str) ?? new GUIStyle { name = str }; }

        // No font is loaded: text is measured as if each character were 0.6 of the font size wide and a line
        // 1.2 of it high (13 points when the size is 0, the default skin's).
        private float Size { get { return fontSize > 0 ? fontSize : 13f; } }
        private float LineHeight { get { return (float)Math.Ceiling(Size * 1.2f); } }
        private float CharWidth { get { return Size * 0.6f; } }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content != null ? content.text ?? "" : "").Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            float w = (float)Math.Ceiling(longest * CharWidth) + padding.horizontal;
            float h = lines.Length * LineHeight + padding.vertical;
            return new Vector2(w, h);
        }

        /// <summary>The height the text takes at that width, wrapping words when the style wraps.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            string text = content != null ? content.text ?? "" : "";
            int perLine = Math.Max(1, (int)((width - padding.horizontal) / CharWidth));
            int lines = 0;
            foreach (var para in text.Split('\n'))
            {
                if (!wordWrap) { lines++; continue; }
                int col = 0, n = 1;
                foreach (var word in para.Split(' '))
                {
                    int len = word.Length;
                    if (col > 0 && col + 1 + len > perLine) { n++; col = 0; }
                    col += (col > 0 ? 1 : 0) + len;
                    while (col > perLine) { n++; col -= perLine; }
                }
                lines += n;
            }
            return lines * LineHeight + padding.vertical;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };

        /// <summary>
        /// Only the four styles above are searched, and any other name gives null; a Unity skin
        /// also searches textField, window and its other built-in and custom styles.
        /// </summary>
        internal GUIStyle FindStyle(string styleName)
        {
            foreach (var s in new[] { box, label, button, toggle })
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
    }

    public class Event
    {
        private static Event s_Current;

        /// <summary>The event being handled: the one set, else (there is no input) a repaint.</summary>
        public static Event current
        {
            // With no event set, each read makes a new repaint event, so Use() on it is lost by
            // the next read; within one OnGUI call Unity keeps the same current event.
            get { return s_Current ?? new Event { type = EventType.Repaint }; }
            set { s_Current = value; }
        }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }

        public bool shift { get; set; }

        public void Use() { type = EventType.Used; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_Kind;
        internal readonly object m_Value;
        internal GUILayoutOption(string kind, object value) { m_Kind = kind; m_Value = value; }
    }

    public static class GUI
    {
        private static GUISkin s_Skin;
        private static string s_NextName;
        private static string s_Focused = "";

        public static GUISkin skin
        {
            get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
            set { s_Skin = value; }
        }

        public static bool enabled { get; set; } = true;
        /// <summary>
        /// No control in this stub ever sets this, while Unity sets it when input changes a
        /// control's value.
        /// </summary>
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static Color contentColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }

        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content) { }

        public static void DrawTexture(Rect position, Texture image) { }

        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static bool Button(Rect position, GUIContent content) { return false; }

        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }

        public static string TextField(Rect position, string text) { return Field(text); }
        public static string TextField(Rect position, string text, int maxLength) { return Field(text); }
        public static string TextField(Rect position, string text, GUIStyle style) { return Field(text); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Field(text); }
        public static string PasswordField(Rect position, string password, char maskChar) { return Field(password); }
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return Field(password); }
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Field(password); }

        // A field takes the name set before it; nothing is typed, so it returns its text.
        private static string Field(string text) { s_NextName = null; return text; }

        public static void SetNextControlName(string name) { s_NextName = name; }
        public static void FocusControl(string name) { s_Focused = name ?? ""; }
        /// <summary>
        /// Returns the name last passed to FocusControl, whether or not a field took that name;
        /// Unity reports the control that actually holds keyboard focus.
        /// </summary>
        public static string GetNameOfFocusedControl() { return s_Focused; }

        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }

        public delegate void WindowFunction(int id);

        /// <summary>Calls the window's function (it lays out nothing) and returns the window where it was.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            if (func != null) func(id);
            return clientRect;
        }

        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { }
        public static void BeginArea(Rect screenRect, Texture image) { }
        public static void BeginArea(Rect screenRect, GUIContent content) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, Texture image, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) { }
        public static void EndArea() { }

        /// <summary>
        /// The position comes back unchanged because nothing scrolls here; in Unity it follows the
        /// user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        /// <summary>Calls the window's function (it lays out nothing) and returns the window where it was.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return GUI.Window(id, screenRect, func, text);
        }
    }
}
