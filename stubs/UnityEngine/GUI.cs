// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn; the frame's labels are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter = 4 }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in this frame's OnGUI, for the host to show.</summary>
        public static readonly List<string> labels = new List<string>();
        public static GUISkin skin;
        public static int depth;
        public static Color color = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) => labels.Add(text);
    }
}
