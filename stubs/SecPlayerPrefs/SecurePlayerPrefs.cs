// Stand-in for Secure PlayerPrefs (the studio's extended copy): typed get/set with defaults kept in UnityEngine.PlayerPrefs, unencrypted; longs as text.
using System.Globalization;
using UnityEngine;

namespace SecPlayerPrefs
{
	public static class SecurePlayerPrefs
	{
		// The asset prepares its cipher here; without encryption there is nothing to prepare.
		public static void Initialize() { }

		public static bool HasKey(string _key) { return PlayerPrefs.HasKey(_key); }

		public static int GetInt(string _key, int _default) { return PlayerPrefs.GetInt(_key, _default); }
		public static void SetInt(string _key, int _value) { PlayerPrefs.SetInt(_key, _value); }

		public static float GetFloat(string _key, float _default) { return PlayerPrefs.GetFloat(_key, _default); }
		public static void SetFloat(string _key, float _value) { PlayerPrefs.SetFloat(_key, _value); }

		public static string GetString(string _key, string _default) { return PlayerPrefs.GetString(_key, _default); }
		public static void SetString(string _key, string _value) { PlayerPrefs.SetString(_key, _value); }

		public static long GetLong(string _key, long _default)
		{
			return long.TryParse(PlayerPrefs.GetString(_key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : _default;
		}

		public static void SetLong(string _key, long _value) { PlayerPrefs.SetString(_key, _value.ToString(CultureInfo.InvariantCulture)); }
	}
}
