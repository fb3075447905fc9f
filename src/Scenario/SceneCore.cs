/*
 * Persistent singleton: the first instance survives scene loads and later copies destroy
 * themselves. The survivor spawns the analytics object when Legal reports consent and removes it
 * otherwise, and re-checks on every consent change it is registered for. A static helper fetches a
 * URL as a coroutine with a timeout, hosted on a given behaviour, the singleton, or a new
 * CoroutineCaller. Tools adds cached clock reads, time formatting and outlined debug labels.
 */
using UnityEngine;

namespace Belnoren
{
	public class SceneCore : MonoBehaviour
	{
		// STATIC //
		public static SceneCore instance = null;
	
		// UTIL //
		public GameObject gameAnalyticsPrefab;
		public GameObject consentPrefab;
		
		[System.NonSerialized] public GameObject gameAnalytics;
		
		// INSTANCE //
		private bool initialized = false;

		private void Awake()
		{
			Initialize();
		}

		/// <summary>
		/// Calling Initialize every frame costs only a flag check once it has succeeded.
		/// </summary>
		private void Update()
		{
			Initialize();
		}

		private void Initialize(bool _force = false)
		{
			if (!initialized || _force)
			{
				// A duplicate leaves initialized false, so its OnDestroy does not unregister the
				// survivor's listener.
				if (instance != null) Destroy(gameObject);
				else
				{
					DontDestroyOnLoad(gameObject);
					
					instance = this;
					
					ConsiderGameAnalytics();
					Legal.Register(ConsiderGameAnalytics);
					
					initialized = true;
				}
			}
		}
		
		private void OnDestroy()
		{
		    if (initialized)
		    {
		        Legal.Forget(ConsiderGameAnalytics);
		    }
		}
		
		/// <summary>
		/// Runs at startup and on every consent flip, creating the analytics object when consent
		/// holds and destroying any existing one when it does not.
		/// </summary>
		private void ConsiderGameAnalytics()
		{
		    if (gameAnalyticsPrefab != null && Legal.consented)
		    {
		        gameAnalytics = GameObject.Instantiate(gameAnalyticsPrefab) as GameObject;
				GameAnalyticsSDK.GameAnalytics.Initialize();
		    }
		    
		    if (!Legal.consented && gameAnalytics != null) Destroy(gameAnalytics);
		}
		
		public void ShowConsent()
		{
		    GameObject.Instantiate(consentPrefab);
		}

		// FIREBASE //

		public static void ReadFirebaseWS(string _url, System.Action<string> _onSuccess, System.Action<bool> _onEnd, float _timeOut = 3, MonoBehaviour _go = null)
		{
		    // Coroutine host in order of preference: the caller's behaviour, then the singleton,
		    // then a throwaway caller, so requests work before the singleton exists.
		    if (_go != null) { _go.StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut)); }
		    else if (instance != null) { instance.StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut)); }
		    else { CoroutineCaller.Create().StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut)); }
		}
		
		/// <summary>
		/// The timer adds each frame's deltaTime, so with the default 3 the request is abandoned on
		/// the first frame after 3 seconds of waiting. _onSuccess runs only with no error and
		/// non-empty text. _onEnd always runs, and its true means only that there was no timeout,
		/// even after an HTTP error.
		/// </summary>
		public static System.Collections.IEnumerator M_ReadFirebaseWS(string _url, System.Action<string> _onSuccess, System.Action<bool> _onEnd, float _timeOut)
		{
		    WWW www = new WWW(_url);
			float timer = 0;
			bool failed = false;
			while (!www.isDone)
			{
				if (timer > _timeOut)
				{
					failed = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}
			
			if (failed)
			{
			    www.Dispose();
			}
			else if (www.error == null && !string.IsNullOrEmpty(www.text))
			{
				if (_onSuccess != null) _onSuccess(www.text);
			}
			if (_onEnd != null) _onEnd(!failed);
		}
	}

	public static class Tools 
	{
		/// <summary>
		/// Cached per frame, so every call within a frame returns the same value. It uses
		/// DateTime.Now, so the count follows the local clock rather than UTC.
		/// </summary>
		public static long NowSeconds()
		{
		    int frame = Time.frameCount;
		    if (frame != nowSeconds_tick)
		    {
					var epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
					nowSeconds_cache = (long)(System.DateTime.Now - epochStart).TotalSeconds;
					nowSeconds_tick = frame;
			}
            
            return nowSeconds_cache;
		}
		
		private static long nowSeconds_cache = 0;
		private static int nowSeconds_tick = -1;
		
		/// <summary>
		/// Not cached; whole local days since the same epoch, truncated.
		/// </summary>
		public static long NowDays()
        {
            var epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                  
            System.TimeSpan delta = System.DateTime.Now - epochStart;
            
            long days = (long)delta.TotalDays;
            
            return days;
        }

        /// <summary>
        /// For example, 3725 gives 1 hour, 125 seconds left, 2 minutes, 5 seconds: "01:02:05". The
        /// hour or minute part is dropped only when it is zero and its flag is false.
        /// </summary>
        public static string SecondsToText(int _seconds, bool _hours=true, bool _minutes=true)
        {
            string result = string.Empty;
            int hours = (int)(_seconds / 3600);
            _seconds -= (hours * 60 * 60);
            int minutes = (int)(_seconds / 60);
            _seconds -= (minutes * 60);

            if (hours > 0 || _hours) result += hours.ToString("00") + ":";
			if (minutes > 0 || _minutes) result += minutes.ToString("00") + ":";

			result += _seconds.ToString("00");

            return result;
        }
        
        /// <summary>
        /// The shift count is taken modulo 32 for int, so Power2(32) returns 1 and Power2(31) is
        /// negative.
        /// </summary>
        public static int Power2(int _power)
        {
            return (1 << _power);
        }
        
        private static GUIStyle debugTextStyle;

        public static void DebugText(string _text, int _x, int _y, int _size=20)
	    {   
	        DebugText(_text, _x, _y, Color.white, _size);
	    }
	    
	    /// <summary>
	    /// Uses GUI calls, so it must run from OnGUI. Four black copies offset by one pixel draw an
	    /// outline under the coloured label, and the font scales with screen height against 800.
	    /// </summary>
	    public static void DebugText(string _text, int _x, int _y, Color _color, int _size=20)
	    {   
	        if (debugTextStyle == null) debugTextStyle = new GUIStyle(GUI.skin.label);
	        debugTextStyle.fontSize = Mathf.CeilToInt(_size * (Screen.height / 800f));
	        GUI.color = Color.black;
	        
	        GUI.Label(new Rect(_x - 1, _y, Screen.width, Screen.height), _text, debugTextStyle);
	        GUI.Label(new Rect(_x + 1, _y, Screen.width, Screen.height), _text, debugTextStyle);
	        GUI.Label(new Rect(_x, _y - 1, Screen.width, Screen.height), _text, debugTextStyle);
	        GUI.Label(new Rect(_x, _y + 1, Screen.width, Screen.height), _text, debugTextStyle);
	        
	        GUI.color = _color;
	        
	        GUI.Label(new Rect(_x, _y, Screen.width, Screen.height), _text, debugTextStyle);
	        
	        GUI.color = Color.white;
	    }
	}
}
