// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUISkin): keeps the color, the styles and the texts drawn in the last frame; a button answers the release of the pointer inside it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; }
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		// The texts drawn by OnGUI in the last frame, for the start's screen
		public static readonly List<string> drawn = new List<string>();
		public static void Label(Rect position, string text, GUIStyle style) { drawn.Add(text); }

		// GUI rectangles count y from the top of the screen.
		public static bool Button(Rect position, string text)
		{
			drawn.Add(text);
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}
}
