// Stand-in for the Unity engine (UnityEngine), which cannot be had here: the immediate-mode GUI.
// It draws nothing; each frame's textures, labels and buttons are kept for the host to print, and
// a queued click makes the first button under it return true.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleToFit }

    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft, MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
    }

    public struct Drawn
    {
        public string kind, text;
        public Rect rect;
        public override string ToString() => kind + " " + (text == "" ? "\"\"" : text) + " " + rect;
    }

    public static class GUI
    {
        public static int depth;
        public static Color color = Color.white;
        static Stack<Rect> groups = new Stack<Rect>();
        internal static List<Drawn> drawn = new List<Drawn>();
        internal static Vector2? click;

        static Rect Absolute(Rect r)
        {
            if (groups.Count == 0) return r;
            Rect g = groups.Peek();
            return new Rect(r.x + g.x, r.y + g.y, r.width, r.height);
        }

        static void Record(string kind, string text, Rect r)
        {
            drawn.Add(new Drawn { kind = kind, text = text, rect = Absolute(r) });
        }

        public static void DrawTexture(Rect position, Texture image) => Record("texture", image ? image.name : "(none)", position);
        /// <summary>
        /// Scale mode, alpha blending and aspect are ignored in this stub, whereas Unity uses them
        /// to fit and blend the image.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) => DrawTexture(position, image);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) => DrawTexture(position, image);

        public static void Label(Rect position, string text, GUIStyle style) => Record("label", text, position);

        public static bool Button(Rect position, string text) => Button(position, text, null);

        /// <summary>
        /// Gives true for the first button drawn under the queued click; Unity reports a button
        /// click when the mouse is released over it.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Rect r = Absolute(position);
            Record("button", text, position);
            if (click == null || !r.Contains(click.Value)) return false;
            foreach (Rect g in groups) if (!g.Contains(click.Value)) return false;
            click = null;
            return true;
        }

        public static void BeginGroup(Rect position)
        {
            groups.Push(Absolute(position));
        }

        public static void EndGroup()
        {
            groups.Pop();
        }

        internal static void Reset()
        {
            groups.Clear();
            depth = 0;
            color = Color.white;
        }
    }
}
