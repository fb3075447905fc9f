/*
 * Connects the game to Google Play Games: sign-in, leaderboard scores, achievement progress, and a
 * small web read at start-up. Enter fetches an override flag into a local pref. Whether or not
 * that read succeeds, Enter then initializes Play Games and signs in when asked, when the player
 * was connected before, or when the flag is "1". A successful sign-in sets logged, runs and clears
 * logAction, and pushes achievement progress. ReportScore and CalcPercents do nothing until logged
 * is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using Belnoren;

public static class GCenter
{
    /// <summary>
    /// logged is set by a successful sign-in and cleared by Toggle; ready turns true after any
    /// authentication callback, whether it succeeded or failed.
    /// </summary>
    public static bool logged, ready = false;
    /// <summary>
    /// Actions to run once after the next successful sign-in.
    /// </summary>
    public static System.Action logAction;

    private static int delayedCharacterLeaderborad = 0;

    public static string id {
		get { return UnityEngine.Social.localUser.id; }
	}

    /// <summary>
    /// The cast requires Social.Active to be a PlayGamesPlatform.
    /// </summary>
    public static void Toggle()
    {
        if (logged)
        {
            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SignOut();
            logged = false;
        }
        else
            Initialize(true);
    }

    private static PrefString auto1;

    public const string checkOverride = "https://functions.example/GC_override";
    public static void OverrideInitialize()
    {
        if(auto1 == null)
            auto1 = new PrefString("gcoverride_auto", Pref.MergeType.Local, "0", true);
    }
    /// <summary>
    /// Dereferences auto1, so OverrideInitialize must have run first; this is true only when the
    /// stored text is exactly "1".
    /// </summary>
    private static bool auto_ {
        get {
            return auto1.content == "1";
        }
    }

    public static void Enter()
    {
        RefreshOverride();
    }

    public static void RefreshOverride()
    {
        OverrideInitialize();
        
        // An error-free, non-empty response replaces the flag. Initialize sits in the end
        // callback, so it also runs after a timeout, without forcing login.
        ReadFirebaseWS(checkOverride, (string content) => {
            auto1.SetValue(content, false);
        }, (bool success) => {
            Initialize(false);
        });
    }

	public static void Initialize(bool _login = false) {
		if(GooglePlayGames.OurUtils.PlatformUtils.Supported) {
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config =
				new GooglePlayGames.BasicApi.PlayGamesClientConfiguration
					.Builder()
					.Build();
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate();

            // Without any of these conditions, the platform is only activated and no sign-in is
            // attempted.
            if (_login || Options.connected.content || auto_) {
                UnityEngine.Social.localUser.Authenticate((bool success, string msg) =>
                {
                    // On failure, a first-time attempt with the network reachable turns the
                    // connected option off, so later Initialize calls no longer sign in because of
                    // it.
                    if (success)
                    {
                        Octahedron.CheckIDs();
                        Octahedron.Connected();
                        RecheckScores();
                        // Must come before CalcPercents, which returns early while logged is
                        // false.
                        logged = true;
                        GCenter.CalcPercents();

                        // Cleared after running so that a later sign-in does not repeat the
                        // actions.
                        if (logAction != null)
                        {
                            logAction();
                            logAction = null;
                        }
                    }
                    else if (Options.firstTimeConnect.content && Application.internetReachability != NetworkReachability.NotReachable)
                        Options.connected.SetValue(false, false);

                    // Cleared only when the network is reachable, so an offline first attempt
                    // still counts as first next time.
                    if (Options.firstTimeConnect.content && Application.internetReachability != NetworkReachability.NotReachable)
                        Options.firstTimeConnect.SetValue(false, false);

                    ready = true;
                    if (Options.instance != null) Options.instance.RefreshOptions();
                });
            }
		} 
    }

    private static void ShowLeaderboard() {
        ShowLeaderboard(delayedCharacterLeaderborad);
    }

    /// <summary>
    /// When not logged in, this marks the player as connected, queues the parameterless overload on
    /// logAction and forces sign-in; the board opens only after sign-in succeeds.
    /// </summary>
    public static void ShowLeaderboard(int _characer) {
        if(!logged)
        {
            Options.connected.SetValue(true, false);
            delayedCharacterLeaderborad = _characer;
            logAction += ShowLeaderboard;
            Initialize(true);
            return;
        }

        UnityEngine.Social.ShowLeaderboardUI();
    }

    public static void RecheckScores() {
        if (!logged)
        {
            return;
        }

        string[] leaderboards = new string[]
        {
            "LEADERBOARD_ID_1",
            "LEADERBOARD_ID_2",
            "LEADERBOARD_ID_3",
            "LEADERBOARD_ID_4"
        };
    }

	/// <summary>
	/// Scores below 2 are ignored. The values 27, 17 and 77 each go to their own leaderboard and
	/// record key, and any other value goes to the fourth. The record is saved only when the report
	/// succeeds.
	/// </summary>
	public static void ReportScore(int _points, int _meemo) {

        if(!logged || _points < 2)
            return;

        string[] leaderboards = new string[]
        {
            "LEADERBOARD_ID_1",
            "LEADERBOARD_ID_2",
            "LEADERBOARD_ID_3",
            "LEADERBOARD_ID_4"
        };

        if (_meemo == 27) {
            UnityEngine.Social.ReportScore(_points, leaderboards[0], (bool success) => {
                if(success) SaveCentral.SetInt("sub_recordNova", _points, false);
            });
        } else if (_meemo == 17) {
            UnityEngine.Social.ReportScore(_points, leaderboards[1], (bool success) => {
                if(success) SaveCentral.SetInt("sub_recordRug", _points, false);
            });
        } else if (_meemo == 77) {
            UnityEngine.Social.ReportScore(_points, leaderboards[2], (bool success) => {
                if(success) SaveCentral.SetInt("sub_recordHypno", _points, false);
            });
        }
        else {
            UnityEngine.Social.ReportScore(_points, leaderboards[3], (bool success) => {
                if(success) SaveCentral.SetInt("sub_record", _points, false);
            });
        }

    }

    private static PrefInt m_totalMiimolands;
    private static PrefInt totalPinatas;
    private static PrefInt totalMiimolands
    {
        get
        {
            if (m_totalMiimolands == null)
                m_totalMiimolands = SaveCentral.GetPref("totalMiimolands") as PrefInt;
            return m_totalMiimolands;
        }
    }
    private static PrefInt sameSide;
    /// <summary>
    /// Keeps the best combo: only a strictly larger value overwrites it. For example, with 5
    /// stored, a combo of 7 stores 7 and a combo of 5 changes nothing.
    /// </summary>
    public static void ChainJumps(int _combo)
    {
        if (sameSide == null)
            sameSide = SaveCentral.GetPref("sameSide") as PrefInt;

        if (sameSide.content < _combo)
            sameSide.SetValue(_combo, false);
    }

    /// <summary>
    /// Last value sent per achievement; once an entry reaches 1, that achievement is never reported
    /// again.
    /// </summary>
    private static float[] prePercents;
    /// <summary>
    /// A negative _specific recomputes every entry; otherwise only the mapped entries are
    /// recomputed, so 1 recomputes entries 3 and 7. Entries left at 0 are skipped by
    /// SendAchievements.
    /// </summary>
    public static void CalcPercents(int _specific = -1)
    {
        if(!logged)
            return;

        if (prePercents == null)
            prePercents = new float[8];

        float[] percentages = new float[8];

        if (_specific == 0 || _specific < 0)
            percentages[0] = Mathf.Clamp01(GeneralStats.openedBottles.content);

        if (_specific == 3 || _specific < 0)
            percentages[1] = Mathf.Clamp01(RelicSystem.TotalRelics() > 0 ? 1f : 0f);

        if (_specific == 2 || _specific < 0)
            percentages[2] = Mathf.Clamp01(GeneralStats.firstFixDone.content ? 1f : 0f);

        if (_specific == 1 || _specific == 3 || _specific < 0)
            percentages[3] = Mathf.Clamp01(GeneralStats.GetZonesUnlocked() > 1 ? 1f : 0f);
            
        if (_specific == 6 || _specific < 0)
            percentages[4] = Mathf.Clamp01(GeneralStats.timesFished.content / 50f);
        
        if (_specific == 6 || _specific < 0)
            percentages[5] = Mathf.Clamp01(GeneralStats.timesFished.content / 500f);
        
        if (_specific == 6 || _specific < 0)
            percentages[6] = Mathf.Clamp01(GeneralStats.timesFished.content / 5000f);

        if (_specific == 1 || _specific == 3 || _specific < 0)
            percentages[7] = Mathf.Clamp01(GeneralStats.GetZonesUnlocked() / 8f);

        SendAchievements(percentages);
    }

    private static void SendAchievements(float[] _progress)
    {
        string[] achievements = new string[]
        {
            "ACHIEVEMENT_ID_1",
            "ACHIEVEMENT_ID_2",
            "ACHIEVEMENT_ID_3",
            "ACHIEVEMENT_ID_4",
            "ACHIEVEMENT_ID_5",
            "ACHIEVEMENT_ID_6",
            "ACHIEVEMENT_ID_7",
            "ACHIEVEMENT_ID_8"
        };

        for (int i = 0; i < _progress.Length; i++)
        {
            // A for loop shares one variable across iterations, so each callback needs its own
            // copy of the index.
            int i2 = i;
            float prog = _progress[i2];
            if (prog > 0 && prePercents[i2] < 1f)
            {
                UnityEngine.Social.ReportProgress(achievements[i2], prog * 100f, (success) => {
                    prePercents[i2] = prog;
                });
            }
        }
    }

    public static void ShowAchievements()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    /// <summary>
    /// Runs the read on the given MonoBehaviour, else on GameControl.instance, else on the object
    /// returned by CoroutineCaller.Create.
    /// </summary>
    public static void ReadFirebaseWS(string _url, System.Action<string> _onSuccess, System.Action<bool> _onEnd, float _timeOut = 3f, MonoBehaviour _go = null)
    {
        if (_go != null)
            _go.StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut));
        else if(GameControl.instance != null)
            GameControl.instance.StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut));
        else
            CoroutineCaller.Create().StartCoroutine(M_ReadFirebaseWS(_url, _onSuccess, _onEnd, _timeOut));
    }

    /// <summary>
    /// Polls once per frame until the request finishes or the elapsed deltaTime passes the timeout
    /// (3 s by default), and a timeout disposes the request. _onEnd gets false only on timeout, so
    /// an HTTP error still reports true.
    /// </summary>
    public static IEnumerator M_ReadFirebaseWS(string _url, System.Action<string> _onSuccess, System.Action<bool> _onEnd, float _timeOut)
    {
        WWW www = new WWW(_url);

        float timer = 0f;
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
        else
        {
            if (www.error == null && !string.IsNullOrEmpty(www.text) && _onSuccess != null)
                _onSuccess(www.text);
        }

        if (_onEnd != null)
            _onEnd(!failed);
    }
}
