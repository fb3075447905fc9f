using UnityEngine;

public class Rate : MonoBehaviour {

	public static bool gameOver = false;

	public const string appUrl = "https://play.google.com/store/apps/details?id=com.example.sailorcats";
	public const string twWebNova = "https://twitter.com/example_dev_one";
	public const string twWebRugnor ="https://twitter.com/example_dev_two";
	public const string instWebCarolina = "https://www.instagram.com/example_artist_one/";
	public const string artStationWebNatalia = "https://www.artstation.com/example_artist_two";
	public static float lastButtonRate = -300f;
	public static ServerString r_rateUrl;

	static PrefBool m_rated = null;
	public static PrefBool rated
	{
		get
		{
			if (m_rated == null)
				m_rated = SaveCentral.GetPref("rated") as PrefBool;
			return m_rated;
		}
	}
	public static bool lastRate = false;
	static bool readDate = false;
	static long lastRateDate = 0;

	/// <summary>
	/// Returns if need shows rate popup forced or not.
	/// </summary>
	/// <returns><c>true</c>, if shows rate popup forced.</returns>
	public static bool ForcedRate(){
		return lastRate 
			   && !(rated.content) 
			   && RateDateEnabled();
	}

	/// <summary>
	/// Returns if is posible show rate popup in this moment
	/// </summary>
	/// <returns><c>true</c>rate popup enabled</returns>
	public static bool RateDateEnabled()
	{
		if (!readDate)
		{
			// The default of -24 lets a first run with no stored date pass the 24-hour check,
			// since now minus -24 is at least 24 for any non-negative hour count.
			lastRateDate = SecPlayerPrefs.SecurePlayerPrefs.GetLong("lastRateDate", -24);
			readDate = true;
		}

		// Check time from last show rate popup.
		return (Mathf.Abs(NowHoursLong() - lastRateDate) >= 24);
	}

	/// <summary>
	/// Returns the current hour.
	/// </summary>
	/// <returns>The current hour.</returns>
	public static long NowHoursLong(){
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

		System.TimeSpan timeSpan = (System.DateTime.Now - epochStart);
		// The cast truncates, so this is whole hours elapsed since 1970.
		long actualHour = (long)timeSpan.TotalHours;
		return actualHour;
	}

	/// <summary>
	/// Check if need shows rate forced and configure actions
	/// </summary>
	/// <param name="_endAction">Secondaty end action instead of the common action</param>
	public static bool Check(System.Action _endAction = null)
	{
		// Cleared first so an action from an earlier call never runs after a call that shows no
		// popup.
		endAction = null;
		bool rateShow = false;

		rateShow = Rate.ForcedRate();

		if (rateShow) {
			endAction = _endAction;
			// Showing the popup consumes lastRate and stamps the current hour, so the next forced
			// popup waits at least 24 hours.
			Rate.lastRate = false;
			lastRateDate = NowHoursLong();
			SecPlayerPrefs.SecurePlayerPrefs.SetLong("lastRateDate", lastRateDate);
		}
		return rateShow;
	}

	static System.Action endAction = null;
	public void Back()
	{
		if (endAction != null)
		{
			endAction();
			endAction = null;
		}
	}
		
	public void GoRate(){
		// Created on first press and kept for later presses.
		if (r_rateUrl == null)
			r_rateUrl = new ServerString("rateWeb", Rate.appUrl);
		
		// Play the button sound on button press
		MelvovexAudio.WEvent("button_positive");
		// Offline presses neither open the store nor set rated, so forced popups can still come
		// back.
		if (Application.internetReachability != NetworkReachability.NotReachable)
        {
			Application.OpenURL(r_rateUrl.content);
            rated.SetValue(true);
        }
	}
}
