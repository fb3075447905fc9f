// Stand-in for UnityEngine.Application and Screen: the device (an Android phone held upright, online) and its screen.
namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum ScreenOrientation { Portrait, LandscapeLeft }
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, ChineseSimplified, ChineseTraditional }

	public static class Application
	{
		public static bool isPlaying => true;
		public static int targetFrameRate = -1;
		public static string version = "1.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void Quit() { Engine.quitRequested = true; Engine.Quit(); }
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		/// <summary>
		/// Always the whole screen here; on a notched device Unity reports a smaller safe area.
		/// </summary>
		public static Rect safeArea => new Rect(0, 0, width, height);
	}
}
