using UnityEngine;

namespace Belnoren
{
	// Row layout for the debug menu's IMGUI: a button at the cursor, which then moves right,
	// and to the start of the next row at the screen's right edge.
	public static class DebugSection
	{
		public static bool Button(ref float _x, ref float _y, float _width, float _height, string _text)
		{
			bool pressed = GUI.Button(new Rect(_x, _y, _width, _height), _text);
			_x += _width;
			if (_x >= Screen.width - 1f)
			{
				_x = 0f;
				_y += _height;
			}
			return pressed;
		}
	}
}
