// Stand-in for Firebase Remote Config: FetchAsync reads <Engine.dataPath>/remoteconfig.json (its server: a flat JSON object key -> value), ActivateFetched makes those values current, GetValue gives the current value, else the static one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.RemoteConfig
{
	public enum ValueSource { StaticValue, RemoteValue }

	public struct ConfigValue
	{
		readonly string text;
		public ValueSource Source { get; }

		internal ConfigValue(string _text, ValueSource _source) { text = _text; Source = _source; }

		public string StringValue { get { return text ?? string.Empty; } }
		public double DoubleValue { get { return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0d; } }
		public long LongValue { get { return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l : (long)DoubleValue; } }
		public bool BooleanValue { get { return new[] { "1", "true", "t", "yes", "y", "on" }.Contains(StringValue.Trim().ToLowerInvariant()); } }
	}

	public static class FirebaseRemoteConfig
	{
		static Dictionary<string, string> active = new Dictionary<string, string>();
		static Dictionary<string, string> fetched;
		static DateTime fetchTime;

		static FirebaseRemoteConfig() { Engine.onReset += () => { active = new Dictionary<string, string>(); fetched = null; }; }

		// Values fetched less than _cacheExpiration ago are kept; otherwise the server's file is read again (no file: the server has no values).
		public static FirebaseTask FetchAsync(TimeSpan _cacheExpiration)
		{
			return new FirebaseTask(() => {
				if (fetched != null && DateTime.Now - fetchTime < _cacheExpiration) return;
				string file = Path.Combine(Engine.dataPath, "remoteconfig.json");
				JObject server = File.Exists(file) ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file)) : null;
				fetched = new Dictionary<string, string>();
				if (server != null) foreach (JProperty p in server.Properties()) fetched[p.Name] = Text(p.Value);
				fetchTime = DateTime.Now;
				Debug.Log("Firebase Remote Config: fetched " + fetched.Count + " values");
			});
		}

		public static bool ActivateFetched()
		{
			if (fetched == null || fetched == active) return false;
			active = fetched;
			return true;
		}

		public static ConfigValue GetValue(string _key)
		{
			if (active.TryGetValue(_key, out string value)) return new ConfigValue(value, ValueSource.RemoteValue);
			return new ConfigValue(null, ValueSource.StaticValue);
		}

		static string Text(JToken _value) { return _value.Type == JTokenType.String ? (string)_value : _value.ToString(Formatting.None); }
	}
}
