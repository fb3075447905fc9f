// Stand-in for Google Play Games (plugin 0.10): sign-in as a local player; the player id, achievements' progress and best scores are kept in <Engine.dataPath>/playgames.json (its server) and logged.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.OurUtils
{
	public static class PlatformUtils
	{
		// The start plays an Android device, where Play Games is supported.
		public static bool Supported { get { return true; } }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static bool DebugLogEnabled;
		static PlayGamesPlatform instance;

		static PlayGamesPlatform() { Engine.onReset += () => instance = null; }
		string player;

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		// As the plugin does, a second call keeps the instance there is.
		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration _configuration) { instance = Instance; }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }
		public string id { get { return player ?? string.Empty; } }

		// Answers on the next frame, as the sign-in dialog would; the first sign-in on this data folder makes the player.
		public void Authenticate(Action<bool, string> _callback)
		{
			JObject account = Load();
			if (account["player"] == null) account["player"] = "g" + DateTime.UtcNow.Ticks;
			Save(account);
			Action once = null;
			once = () => {
				Engine.onFrame -= once;
				if (instance != this) return;
				player = (string)account["player"];
				Log("signed in as " + player);
				// Sign-in always succeeds in this stub, while the plugin can report failure, for
				// example when the user cancels or there is no connection.
				try { _callback(true, string.Empty); } catch (Exception e) { Debug.LogException(e); }
			};
			Engine.onFrame += once;
		}

		public void SignOut()
		{
			Log("signed out " + player);
			player = null;
		}

		public void ReportScore(long _score, string _board, Action<bool> _callback)
		{
			if (player != null) {
				JObject account = Load();
				JObject scores = (JObject)(account["scores"] ?? (account["scores"] = new JObject()));
				if (scores[_board] == null || (long)scores[_board] < _score) scores[_board] = _score;
				Save(account);
				Log("score " + _score + " on " + _board + ", best " + scores[_board]);
			}
			_callback?.Invoke(player != null);
		}

		public void ReportProgress(string _achievement, double _progress, Action<bool> _callback)
		{
			if (player != null) {
				JObject account = Load();
				JObject achievements = (JObject)(account["achievements"] ?? (account["achievements"] = new JObject()));
				// The plugin unlocks a standard achievement for any positive progress and turns
				// the percent into steps for an incremental one. This stub only stores the highest
				// percent, capped at 100.
				if (achievements[_achievement] == null || (double)achievements[_achievement] < _progress) achievements[_achievement] = Math.Min(_progress, 100d);
				Save(account);
				Log("achievement " + _achievement + " at " + achievements[_achievement] + "%");
			}
			_callback?.Invoke(player != null);
		}

		public void ShowLeaderboardUI() { Log(player == null ? "not signed in, no leaderboards" : "leaderboards " + Load()["scores"]); }
		public void ShowAchievementsUI() { Log(player == null ? "not signed in, no achievements" : "achievements " + Load()["achievements"]); }

		static string file { get { return Path.Combine(Engine.dataPath, "playgames.json"); } }
		static JObject Load() { return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject(); }

		static void Save(JObject _account)
		{
			Directory.CreateDirectory(Engine.dataPath);
			File.WriteAllText(file, _account.ToString());
		}

		static void Log(string _message) { Debug.Log("Play Games: " + _message); }
	}
}
