// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUISkin): keeps the color and styles; nothing is drawn, a button answers a click of the pointer inside it.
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
		public static void Label(Rect position, string text, GUIStyle style) { }

		// GUI rectangles count y from the top of the screen.
		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}
}
