/*
 * Keeps the player's legal answers in locally merged prefs (minor, consent, asked-before) plus a
 * remotely fetched consent text, all created lazily by Initialize. The Hit methods record a
 * choice. When the effective consent value flips, they notify registered listeners such as
 * SceneCore. They then report a stat by requesting a URL through SceneCore.ReadFirebaseWS: a
 * one-time base stat on the first answer, a transition stat afterwards. RefreshConsent fetches the
 * consent text once per run.
 */
using UnityEngine;

namespace Belnoren
{
	public static class Legal
	{
	    // STATIC //
	    private enum LegalState : int { yes, no, min }
	    /// <summary>
	    /// Minor takes precedence over consent. This reads the prefs without initializing them, so
	    /// Initialize must have run first.
	    /// </summary>
	    private static LegalState state     { get { return minor.content ? LegalState.min : (consent.content ? LegalState.yes : LegalState.no); } }

	    /// <summary>
	    /// A remote text of exactly "N" counts as consent regardless of the stored answers;
	    /// otherwise consent needs consent set and minor unset.
	    /// </summary>
	    public static bool consented        { get { Initialize(); return (consentText.content == "N" || (!minor.content && consent.content)); } }
	    public static bool hideConsent      { get { return consentText.content == "N"; } }
	    public static PrefString consentText = null;
	    
	    private static PrefBool minor, consent, askedFirst;

	    /// <summary>
	    /// The return value says whether the player has already answered once, which InitEntry uses
	    /// to decide whether to show the consent prefab.
	    /// </summary>
	    public static bool Initialize()
	    {
	        if (minor == null)
	        {
	            minor       = new PrefBool("legal_minor", Pref.MergeType.Local, false);
	            consent     = new PrefBool("legal_consent", Pref.MergeType.Local, false);
	            askedFirst  = new PrefBool("legal_asked", Pref.MergeType.Local, false, true);
	            consentText = new PrefString("legal_text", Pref.MergeType.Local, defaultConsentText, true, string.Empty);
	        }
	        return askedFirst.content;
	    }
	    
	    // EVENT //
	    private static System.Action onChangedConsent = null;
	    
	    public static void Register(System.Action _onChangedConsent)
	    {
	        onChangedConsent += _onChangedConsent;
	    }
	    
	    public static void Forget(System.Action _onChangedConsent)
	    {
	        onChangedConsent -= _onChangedConsent;
	    }
	    
	    public static void HitMinor()
	    {
	        LegalState old      = state;
	        bool       oldState = consented;
	        minor.SetValue(true);
	        // Both the old and new values are computed, so listeners run only on an actual change,
	        // not on every tap.
	        if (onChangedConsent != null && consented != oldState) onChangedConsent();
	        
	        // The first answer sends the base stat and marks the player as asked; every later
	        // answer sends only a transition, which SendChange drops if the state is unchanged.
	        if (!askedFirst.content)
	        {
	            SendBase(state);
	            askedFirst.SetValue(true);
	        }
	        else SendChange(old, state);
	    }
	    
	    public static void HitNoConsent()
	    {
	        LegalState old      = state;
	        bool       oldState = consented;
	        minor.SetValue(false);
	        consent.SetValue(false);
	        if (onChangedConsent != null && consented != oldState) onChangedConsent();
	        
	        if (!askedFirst.content)
	        {
	            SendBase(state);
	            askedFirst.SetValue(true);
	        }
	        else SendChange(old, state);
	    }
	    
	    public static void HitConsent()
	    {
	        LegalState old      = state;
	        bool       oldState = consented;
	        minor.SetValue(false);
	        consent.SetValue(true);
	        if (onChangedConsent != null && consented != oldState) onChangedConsent();
	        
	        if (!askedFirst.content)
	        {
	            SendBase(state);
	            askedFirst.SetValue(true);
	        }
	        else SendChange(old, state);
	    }
	    
	    // CHECK CONSENT //
	    public const string defaultConsentText  = "n";
	    private const float timeOut             = 3;
	    
	    public const string checkConsent        = "https://consent-functions.example/activeG_ANDROID";
		
		public static bool read                 = false;
		private static bool reading1            = false;
		
		/// <summary>
		/// Only one fetch runs at a time, and after a successful read no more are started. In those
		/// skipped cases _callback is not invoked at all.
		/// </summary>
		public static void RefreshConsent(System.Action _callback, GameObject _caller, MonoBehaviour _go = null)
		{
		    Initialize();
		    if (!read && !reading1)
		    {
		        reading1 = true;
		        SceneCore.ReadFirebaseWS(checkConsent, delegate (string text)
	            {
	                // Reached only when the request finished without error and with non-empty
	                // text, so read stays false after a timeout or failure and a later call
	                // retries.
	                read = true;
	                consentText.SetValue(text);
	            }, delegate (bool success)
	            {
	                reading1 = false;
	                // The Unity null check on _caller also skips the callback when the caller has
	                // been destroyed during the request.
	                if (_caller != null && _callback != null) _callback();
	            },
	            timeOut, _go);
		    }
		}
		
		private const string stats_base = "https://consent-functions.example/g_android_";
		
		/// <summary>
		/// Appends the state name to the stats base, for example "yes". Once that request ends, it
		/// requests the total counter regardless of the result.
		/// </summary>
		private static void SendBase(LegalState _state)
		{
		    Initialize();
		    string start = stats_base;
		    start += LegalStateToString(_state);
		    SceneCore.ReadFirebaseWS(start, delegate (string text) {}, delegate (bool success) 
	            {
	                string total = "https://consent-functions.example/g_android_total";
	                SceneCore.ReadFirebaseWS(total, delegate (string text2) {}, delegate (bool success2) {}, timeOut);
	            }, timeOut);
		}
		
		private static void SendChange(LegalState _state, LegalState _state2)
		{
		    // A transition URL joins both names, for example no then yes gives the suffix
		    // "no_yes".
		    if (_state2 == _state) return;
		    
		    Initialize();
		    string start = stats_base;
		    start += LegalStateToString(_state);
		    start += "_" + LegalStateToString(_state2);
	        SceneCore.ReadFirebaseWS(start, delegate (string text) {}, delegate (bool success) {}, timeOut);
		}
	    
	    private static string LegalStateToString(LegalState _state)
	    {
	        string result = string.Empty;
	        if (_state == LegalState.no) result = "no";
	        else if (_state == LegalState.yes) result = "yes";
	        else if (_state == LegalState.min) result = "min";
	        return result;
	    }
	}
}
