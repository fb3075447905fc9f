/*
 * Serves GameAnalytics remote configs to ServerVar lookups. Initialize marks the provider as
 * started. TryConnect reports it to ServerConfigs.OnProcessed only once, the first time the SDK's
 * configs are ready; calls made before that do nothing and can be repeated. Every value is fetched
 * as a string and parsed with the invariant culture. An absent or unparsable value gives the
 * caller's default.
 */
using System.Globalization;
using GameAnalyticsSDK;

// Remote values from GameAnalytics' remote configs, available once the SDK has them (it is initialized with the player's consent)
public class ServerProvider_GameAnalytics : ServerProvider
{
	public ServerProvider_GameAnalytics()
	{
		provider = ServerConfigs.ProviderType.GameAnalytics;
	}

	public override void Initialize()
	{
		initialized = true;
		TryConnect();
	}

	public override void TryConnect()
	{
		// getFirst keeps OnProcessed from firing twice once the configs are ready.
		if (initialized && !getFirst && GameAnalytics.IsRemoteConfigsReady())
		{
			getFirst = true;
			ServerConfigs.OnProcessed(provider);
		}
	}

	public override bool Enabled()
	{
		// Does not check initialized, so the provider counts as enabled as soon as the SDK has
		// configs.
		return GameAnalytics.IsRemoteConfigsReady();
	}

	public override bool HasValue(string _key)
	{
		return GameAnalytics.GetRemoteConfigsValueAsString(_key, null) != null;
	}

	public override int GetInt(string _key, int _default)
	{
		int value;
		// The string "42" gives 42. "3.5" fails the integer parse and gives _default, as does a
		// missing key, because it fetches null.
		return int.TryParse(GameAnalytics.GetRemoteConfigsValueAsString(_key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _default;
	}

	public override string GetString(string _key, string _default)
	{
		return GameAnalytics.GetRemoteConfigsValueAsString(_key, _default);
	}

	public override float GetFloat(string _key, float _default)
	{
		float value;
		return float.TryParse(GameAnalytics.GetRemoteConfigsValueAsString(_key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : _default;
	}

	public override bool GetBool(string _key, bool _default)
	{
		bool value;
		// bool.TryParse accepts only "true" or "false", in any case, so a value of "1" gives
		// _default.
		return bool.TryParse(GameAnalytics.GetRemoteConfigsValueAsString(_key, null), out value) ? value : _default;
	}
}
