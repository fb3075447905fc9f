/*
 * Supplies server values from Firebase Remote Config. Initialize runs only once: it makes the
 * refetch interval a server value and fetches. TryConnect fetches again once that many minutes
 * have passed since the last attempt. A fetch that succeeds activates the values, sets getFirst
 * and reports to ServerConfigs. Each getter returns the default unless the key's value came from
 * the remote source.
 */
using System;
using UnityEngine;
using Firebase.RemoteConfig;

// Remote values from Firebase Remote Config: fetched at start, fetched again every minutesInterval minutes
public class ServerProvider_Firebase : ServerProvider
{
	public ServerProvider_Firebase()
	{
		provider = ServerConfigs.ProviderType.Firebase;
	}

	public override void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		minutesInterval = new ServerInt("minutesInterval_firebase", minutesIntervalOriginal, ServerConfigs.ProviderType.Firebase);
		Fetch();
	}

	public override void TryConnect()
	{
		if (initialized && Time.realtimeSinceStartup - lastTime >= minutesInterval.content * 60f)
		{
			Fetch();
		}
	}

	void Fetch()
	{
		// The time is stamped before the result arrives, so a failed fetch also waits a full
		// interval; an interval of 30 means 1800 seconds.
		lastTime = Time.realtimeSinceStartup;
		// TimeSpan.Zero asks for fresh values whatever their cache age.
		FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(_task =>
		{
			if (_task.IsFaulted)
			{
				Debug.LogWarning("BELNOREN: Firebase remote config fetch failed");
				return;
			}
			FirebaseRemoteConfig.ActivateFetched();
			getFirst = true;
			ServerConfigs.OnProcessed(provider);
		});
	}

	public override bool HasValue(string _key)
	{
		// Values that come from defaults or static sources fail this check, so the getters return
		// the caller's default.
		return FirebaseRemoteConfig.GetValue(_key).Source == ValueSource.RemoteValue;
	}

	public override int GetInt(string _key, int _default)
	{
		return HasValue(_key) ? (int)FirebaseRemoteConfig.GetValue(_key).LongValue : _default;
	}

	public override string GetString(string _key, string _default)
	{
		return HasValue(_key) ? FirebaseRemoteConfig.GetValue(_key).StringValue : _default;
	}

	public override float GetFloat(string _key, float _default)
	{
		return HasValue(_key) ? (float)FirebaseRemoteConfig.GetValue(_key).DoubleValue : _default;
	}

	public override bool GetBool(string _key, bool _default)
	{
		return HasValue(_key) ? FirebaseRemoteConfig.GetValue(_key).BooleanValue : _default;
	}
}
