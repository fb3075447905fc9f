// Stand-in for the GameAnalytics SDK: after Initialize, events are kept in `events` and logged (before it they are dropped, as the SDK does); remote configs are read at Initialize from <Engine.dataPath>/remoteconfig.json, the same file that stands for Firebase Remote Config's server.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static readonly List<string> events = new List<string>();
		static Dictionary<string, string> remoteConfigs;
		static bool initialized;

		static GameAnalytics() { Engine.onReset += () => { initialized = false; remoteConfigs = null; events.Clear(); }; }

		public static void Initialize()
		{
			initialized = true;
			string file = Path.Combine(Engine.dataPath, "remoteconfig.json");
			// Unlike the SDK, which fetches remote configs from its servers after initializing and
			// becomes ready later, this stub has them ready as soon as Initialize returns.
			JObject server = File.Exists(file) ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file)) : null;
			remoteConfigs = new Dictionary<string, string>();
			if (server != null)
				foreach (JProperty p in server.Properties())
					remoteConfigs[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
			Debug.Log("GameAnalytics: initialized, " + remoteConfigs.Count + " remote configs");
		}

		public static bool IsRemoteConfigsReady() { return remoteConfigs != null; }

		public static string GetRemoteConfigsValueAsString(string _key, string _defaultValue = null)
		{
			return remoteConfigs != null && remoteConfigs.TryGetValue(_key, out string value) ? value : _defaultValue;
		}

		public static void NewDesignEvent(string _eventName) { Send("design " + _eventName); }
		public static void NewDesignEvent(string _eventName, float _eventValue) { Send("design " + _eventName + " = " + _eventValue); }

		public static void NewBusinessEventGooglePlay(string _currency, int _amount, string _itemType, string _itemId, string _cartType, string _receipt, string _signature)
		{
			// The receipt and signature are ignored here; the SDK sends them along for validation.
			Send("business " + _itemType + ":" + _itemId + " " + _amount + " " + _currency + " (" + _cartType + ")");
		}

		static void Send(string _event)
		{
			if (!initialized) { Debug.LogWarning("GameAnalytics: not initialized, event dropped: " + _event); return; }
			events.Add(_event);
			Debug.Log("GameAnalytics: " + _event);
		}
	}
}
