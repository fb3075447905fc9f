// Stand-in for UnityEngine.Input: no pointer or key is touched unless the start sets one (SetMouseButton, SetKey, mousePosition).
using System.Collections.Generic;

namespace UnityEngine
{
	// Mouse button n is Mouse0 + n.
	public enum KeyCode { Escape, Mouse0 }

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		static readonly Dictionary<KeyCode, (bool down, int frame)> s_keys = new Dictionary<KeyCode, (bool, int)>();

		// For the start: press (true) or release (false) a key or mouse button; the change is seen by the next frame.
		public static void SetKey(KeyCode key, bool down) { if (GetKey(key) != down) s_keys[key] = (down, Time.frameCount + 1); }
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

		internal static void Reset() { s_keys.Clear(); mousePosition = default; }
		public static bool GetKey(KeyCode key) => s_keys.TryGetValue(key, out var k) && k.down;
		public static bool GetKeyDown(KeyCode key) => s_keys.TryGetValue(key, out var k) && k.down && k.frame == Time.frameCount;
		public static bool GetKeyUp(KeyCode key) => s_keys.TryGetValue(key, out var k) && !k.down && k.frame == Time.frameCount;
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
	}
}
