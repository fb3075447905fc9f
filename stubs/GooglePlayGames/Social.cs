// Stand-in for UnityEngine.Social (the social platform facade): calls go to Social.Active, which GooglePlayGames' Activate sets; until then no platform, so no sign-in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		void Authenticate(Action<bool, string> _callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long _score, string _board, Action<bool> _callback);
		void ReportProgress(string _achievement, double _progress, Action<bool> _callback);
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;

		static Social() { Engine.onReset += () => active = null; }

		public static ISocialPlatform Active { get { return active ?? (active = new NoPlatform()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long _score, string _board, Action<bool> _callback) { Active.ReportScore(_score, _board, _callback); }
		public static void ReportProgress(string _achievement, double _progress, Action<bool> _callback) { Active.ReportProgress(_achievement, _progress, _callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

		/// <summary>
		/// Every call fails or does nothing: sign-in gives false with a message, reports give
		/// false, the id is empty; Unity's default is instead its local platform, which signs in.
		/// </summary>
		class NoPlatform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public string id { get { return string.Empty; } }
			public void Authenticate(Action<bool, string> _callback) { _callback(false, "No social platform is active"); }
			public void ReportScore(long _score, string _board, Action<bool> _callback) { _callback?.Invoke(false); }
			public void ReportProgress(string _achievement, double _progress, Action<bool> _callback) { _callback?.Invoke(false); }
			public void ShowLeaderboardUI() { Debug.Log("Social: no platform is active, no leaderboards"); }
		}
	}
}
