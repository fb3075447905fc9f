/*
 * Opens the game's social, web and store pages from the UI, and reports whether online services
 * can be reached. LoadAllUrls lazily wraps each default address in a ServerString, and every page
 * routine that reads a .content value calls it first. UrlClick and UrlClickCredits pick a
 * coroutine by key or credits index and run it on Coroutiner.Instance, because a static class
 * cannot start coroutines itself. Social pages are tried first through an app URL scheme or an
 * Android intent. The web address is opened as a fallback when the shared leftApp flag is still
 * false.
 */
using System.Collections;
using UnityEngine;
using System;

public static class SocialManager
{
    static CloudState lastCloud;


    /// <summary>
    /// These are default addresses handed to LoadAllUrls. The page routines read the matching r_
    /// ServerString content, while the credits routines and LaunchInstagram use the template and
    /// app constants directly.
    /// </summary>
    public const string platonicWeb = "http://www.studio.example/support.html";
    public const string downloadWeb = "http://www.studio.example/sailorcats.html";
    public const string platonicStore = "https://play.google.com/store/apps/developer?id=Example+Studio";
    public const string gameUrl = "https://play.google.com/store/apps/details?id=com.examplestudio.sailorcats";
    public const string twitterWeb = "https://www.twitter.com/ExampleStudio/";
    public const string facebookWeb = "https://www.facebook.com/100000000000000/";
    public const string instagramWeb = "https://www.instagram.com/examplestudio_/";
    public const string youtubeWeb = "https://www.youtube.com/c/ExampleStudioChannel";


    //Credits share
    public const string twitterValeria = "credits_member1";
    public const string instagramCarolina = "credits_member2";
    public const string instagramNatalia = "credits_member3";
    public const string twitterAlvaro = "credits_member4";
    public const string twitterSandra = "credits_member5";
    public const string twitterGuille = "credits_member6";
    public const string twitterJesus = "credits_member7";
    public const string twitterJose = "credits_member8";
    public const string twitterAlex = "credits_member9";
    public const string twitterOscar = "credits_member10";

    /// <summary>
    /// The templates end just before a handle, and the credits routines append the handle that
    /// GetTag returns. For example, handle X gives the Twitter app template followed by X.
    /// </summary>
    public const string twitterApp = "twitter:///user?screen_name=ExampleStudio";
	public const string twitterAppTemplate = "twitter://user?screen_name=";
	public const string twitterWebTemplate = "https://www.twitter.com/";

	public const string instagramWebTemplate = "https://www.instagram.com/";


    public const string facebookApp = "fb://page/100000000000000";

    /// <summary>
    /// LaunchInstagram uses this as the intent data URI rather than passing it to OpenURL.
    /// </summary>
    public const string instagramApp = "http://instagram.com/_u/examplestudio_";
    public const string instagramAppTemplate = "http://instagram.com/_u/";

    public const string happyhopUrl = "https://play.google.com/store/apps/details?id=com.examplestudio.hop";
    public const string kawaiikitchenUrl = "https://play.google.com/store/apps/details?id=com.examplestudio.kawaiikitchen";

    //URL editable
    static ServerString r_facebookApp;
    /// <summary>
    /// LoadAllUrls creates all of these together on first use and they are null before that, so any
    /// read of their content must come after a LoadAllUrls call.
    /// </summary>
    static ServerString r_facebookWeb;
    static ServerString r_twitterApp;
    static ServerString r_twitterWeb;
    static ServerString r_instagramApp;
    static ServerString r_instagramWeb;
    static ServerString r_platonicWeb;
    static ServerString r_gameUrl;
    static ServerString r_youtubeWeb;
    static ServerString r_twitterValeria;
    static ServerString r_instagramCarolina;
    static ServerString r_instagramNatalia;
    static ServerString r_twitterAlvaro;
    static ServerString r_twitterSandra;
    static ServerString r_twitterGuille;
    static ServerString r_twitterJesus;
    static ServerString r_twitterJose;
    static ServerString r_twitterAlex;
    static ServerString r_twitterOscar;

	/// <summary>
	/// This field is public but stays null until LoadAllUrls has run once.
	/// </summary>
	public static ServerString r_downloadWeb;

    /// <summary>
    /// The checks run in priority order, so with no network the result is NoInternet even if
    /// Octahedron is in error. A gc_id content that is null or shorter than four characters gives
    /// NoGameCenter; for example, "abc" has length 3 and gives NoGameCenter.
    /// </summary>
    public static CloudState GetCloudState()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return CloudState.NoInternet;
        }

        if (Octahedron.isOnError)
        {
            return CloudState.Error;
        }

        if (Octahedron.gc_id.content == null || Octahedron.gc_id.content.Length < 4)
        {
            return CloudState.NoGameCenter;
        }
            
        
        return CloudState.AllOk;
    }

    /// <summary>
    /// The accepted keys are twitter, facebook, instagram, web, rate and youtube, compared
    /// case-sensitively. Any other string leaves tmp null, so only a warning is logged.
    /// </summary>
    public static void UrlClick(string socialApp)
    {
        IEnumerator tmp = null;

        if(socialApp == "twitter")
        {
            tmp = OpenTwitterPage();
        }
        else if(socialApp == "facebook")
        {
            tmp = OpenFacebookPage();
        }
        else if(socialApp == "instagram")
        {
            tmp = OpenInstagramPage();
        }
        else if(socialApp == "web")
        {
            tmp = OpenWebPage();
        }
        else if(socialApp == "rate")
        {
            tmp = OpenRatePage();
        }

		// This check is outside the else-if chain, but the keys are all distinct, so at most one
		// branch sets tmp.
		if(socialApp == "youtube")
		{
			tmp = OpenYoutubePage();
		}


        if(tmp != null)
        {
			// StartCoroutine runs the body up to its first yield inside this call, so the
			// Instagram, web and rate routines finish before UrlClick returns.
			Coroutiner.Instance.StartCoroutine(tmp);
        }
        else
        {
            Debug.LogWarning("No such social app found: "+socialApp);
        }
    }

	/// <summary>
	/// Indices 2 and 5 go to Instagram and every other index goes to Twitter. So an index outside 0
	/// to 8, such as 9, still opens Twitter, using the index-0 handle that GetTag returns by
	/// default.
	/// </summary>
	public static void UrlClickCredits(int index)
    {
        IEnumerator tmp = null;

		if(index == 2 || index == 5)
		{
			tmp = OpenInstagramPageCredits(GetTag(index));
		}
		else
		{
			tmp = OpenTwitterPageCredits(GetTag(index));
		}

        if(tmp != null)
        {
			Coroutiner.Instance.StartCoroutine(tmp);
        }
        else
        {
			Debug.LogWarning("No such social index found: "+index);
        }
    }

	/// <summary>
	/// 0: TWITTER
	/// 1: TWITTER
	/// 2: INSTAGRAM
	/// 3: TWITTER
	/// 4: TWITTER
	/// 5: INSTAGRAM
	/// 6: TWITTER
	/// 7: TWITTER
	/// 8: TWITTER
	/// </summary>
	public static string GetTag(int index)
	{
		// This makes sure the r_ fields exist before their content is read.
		LoadAllUrls();

		// The index order does not follow the numeric suffix of the keys; for example, index 1
		// returns the entry keyed twitterCredit8.
		switch(index)
		{
			case 0: return r_twitterValeria.content;
			case 1: return r_twitterJose.content;
			case 2: return r_instagramCarolina.content;
			case 3: return r_twitterAlvaro.content;
			case 4: return r_twitterOscar.content;
			case 5: return r_instagramNatalia.content;
			case 6: return r_twitterAlex.content;
			case 7: return r_twitterGuille.content;
			case 8: return r_twitterJesus.content;
			default: return r_twitterValeria.content;
		}
	}

	/// <summary>
	/// Every r_ field is assigned in this one block, so testing r_facebookApp alone tells whether
	/// the block has run. Each ServerString is given a key string and its default constant.
	/// </summary>
	static public void LoadAllUrls()
	{
		if(r_facebookApp == null)
		{
			r_facebookApp = new ServerString("facebookApp", facebookApp);
			r_facebookWeb = new ServerString("facebookWeb", facebookWeb);
			r_twitterApp = new ServerString("twitterApp", twitterApp);
			r_twitterWeb = new ServerString("twitterWeb", twitterWeb);
			r_instagramApp = new ServerString("instagramApp", instagramApp);
			r_instagramWeb = new ServerString("instagramWeb", instagramWeb);
			r_platonicWeb = new ServerString("platonicWeb", platonicWeb);
			r_gameUrl = new ServerString("gameUrl", gameUrl);
			r_youtubeWeb = new ServerString("youtubeWeb", youtubeWeb);
			r_twitterValeria = new ServerString("twitterCredit1", twitterValeria);
			r_instagramCarolina = new ServerString("instagramCredit2", instagramCarolina);
			r_instagramNatalia = new ServerString("instagramCredit3", instagramNatalia);
			r_twitterAlvaro = new ServerString("twitterCredit4", twitterAlvaro);
			r_twitterSandra = new ServerString("twitterCredit5", twitterSandra);
			r_twitterGuille = new ServerString("twitterCredit6", twitterGuille);
			r_twitterJesus = new ServerString("twitterCredit7", twitterJesus);
			r_twitterJose = new ServerString("twitterCredit8", twitterJose);
			r_twitterAlex = new ServerString("twitterCredit9", twitterAlex);
			r_twitterOscar = new ServerString("twitterCredit10", twitterOscar);

			r_downloadWeb = new ServerString("downloadWeb", downloadWeb);
		}
    }

    /// <summary>
    /// Sets wasFacebookLiked the first time, tries the app page, waits two seconds, and opens the
    /// web page only if leftApp is still false. leftApp is cleared at both the start and the end,
    /// so the next call starts from false.
    /// </summary>
    static IEnumerator OpenFacebookPage()
    {
        LoadAllUrls();

        if(!GeneralStats.wasFacebookLiked.content)
            GeneralStats.wasFacebookLiked.SetValue(true, false);
		
        leftApp = false;
        Application.OpenURL(r_facebookApp.content);

        yield return new WaitForSeconds(2f);

        if(!leftApp)
            Application.OpenURL(r_facebookWeb.content);
		
        leftApp = false;
    }

	/// <summary>
	/// Follows the same app-then-web timing as OpenTwitterPage, but builds both addresses from the
	/// templates plus the given handle and sets no GeneralStats flag.
	/// </summary>
	static IEnumerator OpenTwitterPageCredits(string twitter)
    {
		LoadAllUrls();

		leftApp = false;
		Application.OpenURL(twitterAppTemplate + twitter);

		yield return new WaitForSeconds(2f);

		if(!leftApp)
			Application.OpenURL(twitterWebTemplate + twitter);

		leftApp = false;
    }

    /// <summary>
    /// Follows the same sequence as OpenFacebookPage, using the Twitter addresses and the
    /// wasTwitterLiked flag.
    /// </summary>
    static IEnumerator OpenTwitterPage()
    {
        LoadAllUrls();

        if(!GeneralStats.wasTwitterLiked.content)
            GeneralStats.wasTwitterLiked.SetValue(true, false);

        leftApp = false;
        Application.OpenURL(r_twitterApp.content);

        yield return new WaitForSeconds(2f);
		
        if(!leftApp) 
            Application.OpenURL(r_twitterWeb.content);

        leftApp = false;
    }

	/// <summary>
	/// Uses the same timed pattern and flag handling as the other pages, but both the first call
	/// and the fallback call open r_youtubeWeb.
	/// </summary>
	static IEnumerator OpenYoutubePage()
	{
		LoadAllUrls();

		if(!GeneralStats.wasYoutubeLiked.content)
			GeneralStats.wasYoutubeLiked.SetValue(true, false);

		leftApp = false;

		Application.OpenURL(r_youtubeWeb.content);

		yield return new WaitForSeconds(2f);

		if(!leftApp)
			Application.OpenURL(r_youtubeWeb.content);

		leftApp = false;
	}

    /// <summary>
    /// There is no wait here. LaunchInstagram reports at once whether it started the app, and its
    /// result is stored in leftApp, so the web page opens only when the launch failed.
    /// </summary>
    static IEnumerator OpenInstagramPage()
    {
        LoadAllUrls();

        if(!GeneralStats.wasInstagramLiked.content)
            GeneralStats.wasInstagramLiked.SetValue(true, false);
        leftApp = false;

        leftApp = LaunchInstagram();
		
        if(!leftApp)
            Application.OpenURL(r_instagramWeb.content);

        leftApp = false;
        // yield break keeps this a coroutine for UrlClick, while the whole body runs in the first
        // step.
        yield break;
    }

	/// <summary>
	/// This is the credits version and uses the handle with the Instagram templates. It skips
	/// LoadAllUrls because it reads only constants.
	/// </summary>
	static IEnumerator OpenInstagramPageCredits(string instagram)
    {
		leftApp = false;

		leftApp = LaunchInstagramCredits(instagram);

		if(!leftApp)
			Application.OpenURL(instagramWebTemplate + instagram);

		leftApp = false;
		yield break;
    }

    /// <summary>
    /// Opens the support page directly, with no app attempt and no stats flag.
    /// </summary>
    static IEnumerator OpenWebPage()
    {
        LoadAllUrls();

        Application.OpenURL(r_platonicWeb.content);
        yield break;
    }

    /// <summary>
    /// Sets wasRateMade the first time, then opens r_gameUrl.
    /// </summary>
    static IEnumerator OpenRatePage()
    {
        LoadAllUrls();
        if(!GeneralStats.wasRateMade.content)
            GeneralStats.wasRateMade.SetValue(true, false);

        Application.OpenURL(r_gameUrl.content);

        yield break;
    }

    /// <summary>
    /// Every page routine shares this flag: it is cleared before an app attempt, read to decide on
    /// the web fallback, and cleared again at the end. The Instagram routines assign it from the
    /// launch result.
    /// </summary>
    public static bool leftApp = false;


    /// <summary>
    /// Returns true only when an intent for the Instagram package was built and startActivity was
    /// called. getLaunchIntentForPackage returns null when the package is not installed, so the
    /// setAction call that follows throws, the catch sets failed, and the caller falls back to the
    /// web page.
    /// </summary>
    public static bool LaunchInstagram()
    {
        var failed = false;
        var url = instagramApp;

        var package = "com.instagram.android";

        AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
        AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
        AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        // The current activity supplies the package manager and is also the object that starts the
        // intent.
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject> ("getPackageManager");
        AndroidJavaObject intent = null;

        try
        {
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url);                
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package);
            // Turns the package's launch intent into an ACTION_VIEW request that carries the
            // profile URI as its data.
            intent.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));
            intent.Call<AndroidJavaObject> ("setData", uriObject);
        }
        catch (Exception e)
        {
            failed = true;
        }
        if (failed == true)
        {
            Debug.Log("app not found");
        }
        else
        {
            currentActivity.Call ("startActivity", intent);
        }

        // These Dispose calls release the Java references held by the wrappers, whether the intent
        // was started or not.
        if (unity != null)
        {
            unity.Dispose();
        }

        if (currentActivity != null)
        {
            currentActivity.Dispose();
        }

        if (packageManager != null)
        {
            packageManager.Dispose();
        }

        if (intent != null)
        {
            intent.Dispose();
        }

        return !failed;
    }

	/// <summary>
	/// Takes the same steps as LaunchInstagram, but builds the data URI from instagramAppTemplate
	/// plus the given handle. It returns false when the package is missing.
	/// </summary>
	public static bool LaunchInstagramCredits(string instagram)
    {
        var failed = false;
		var url = instagramAppTemplate + instagram;

        var package = "com.instagram.android";

        AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
        AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
        AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject> ("getPackageManager");
        AndroidJavaObject intent = null;

        try
        {
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url);                
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package);
            intent.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));
            intent.Call<AndroidJavaObject> ("setData", uriObject);
        }
        catch (Exception e)
        {
            failed = true;
        }
        if (failed == true)
        {
            Debug.Log("app not found");
        }
        else
        {
            currentActivity.Call ("startActivity", intent);
        }

        if (unity != null)
        {
            unity.Dispose();
        }

        if (currentActivity != null)
        {
            currentActivity.Dispose();
        }

        if (packageManager != null)
        {
            packageManager.Dispose();
        }

        if (intent != null)
        {
            intent.Dispose();
        }

        return !failed;
    }
}
