// Stand-in for Firebase Analytics: events and their parameters are written to the log while collection is enabled.
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		readonly string name;
		readonly object value;

		public Parameter(string _name, string _value) { name = _name; value = _value; }
		public Parameter(string _name, long _value) { name = _name; value = _value; }
		public Parameter(string _name, double _value) { name = _name; value = _value; }

		public override string ToString() { return name + "=" + value; }
	}

	public static class FirebaseAnalytics
	{
		public const string ParameterCharacter = "character";
		public const string ParameterItemName = "item_name";
		public const string ParameterLevel = "level";
		public const string ParameterLocation = "location";

		static bool collecting = true;

		static FirebaseAnalytics() { Engine.onReset += () => collecting = true; }

		public static void SetAnalyticsCollectionEnabled(bool _enabled) { collecting = _enabled; }

		public static void LogEvent(string _name, params Parameter[] _parameters)
		{
			// Unlike Firebase, which queues events and uploads them, this stub only writes them to
			// the Unity log.
			if (collecting) Debug.Log("Firebase Analytics: " + _name + " " + string.Join(", ", (object[])_parameters));
		}

		public static void LogEvent(string _name, string _parameter, string _value) { LogEvent(_name, new Parameter(_parameter, _value)); }
		public static void LogEvent(string _name, string _parameter, double _value) { LogEvent(_name, new Parameter(_parameter, _value)); }
	}
}
