/*
 * Boots the game once when the scene starts. Start first subscribes a handler to
 * SaveCentral.onMerge that refreshes purchases, bottle slots, stats, tutorial, options and zone
 * after saved data is merged, then initializes the subsystems in a fixed order. It also requests a
 * popup-state number over HTTP through a coroutine that polls each frame with a timeout. Once
 * Octahedron has checked unlocks, it queues cross-promotion popups on UIController. On first run
 * it plays an intro with gameplay objects hidden; otherwise it starts the main game when no
 * curtain exists and the UI is still in PreGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Firebase.RemoteConfig;

using UIE = UIController.UIEvent;

/// <summary>
/// Reached statically through instance, which is assigned at the top of Start, so other code can
/// use it only after Start has begun.
/// </summary>
public class Director : MonoBehaviour {

	public MetaList relicList, catList, skinList, world;
	public DailySystem dailySystem;

	public GameObject eventSystem;
	public Market market;

	/// <summary>
	/// Set true after GameControl and audio are initialized, but before notifications, tutorial and
	/// unlock checks run.
	/// </summary>
	public static bool initialized = false;

	/// <summary>
	/// Scripts that SetupAnim disables during the first-run intro and re-enables when it is called
	/// with true.
	/// </summary>
	public MonoBehaviour[] disableAnim;
	public GameObject[] disableAnimObjects;

	/// <summary>
	/// Stays false until the intro has been played once; while false, Start plays the intro instead
	/// of starting the game.
	/// </summary>
	private PrefBool firstInit;

	/// <summary>
	/// Intro prefab, instantiated only on first run and cleared at the end of Start.
	/// </summary>
	public GameObject anim;

	void Awake ( ) {
		Input.multiTouchEnabled = false;
		if ( Curtain.instance == null ) {
		}
	}
	// Use this for initialization
	void Start ()
	{
		instance = this;
        Belnoren.Legal.RefreshConsent( null, null, null );

        // Every singleton is null-checked because a merge can fire while those objects do not
        // exist.
        SaveCentral.onMerge += ( SaveCentral.SyncState _syncState ) => {
            if ( Purchases.instance != null ) {
                Purchases.instance.Recheck();
            }
            if ( BottleSlots.instance != null ) {
                BottleSlots.instance.Initialize();
            }
            GeneralStats.RefreshSkinUsage();
            GeneralStats.RefreshSlots();
            if ( Tutorial.lastPhase != GeneralStats.tutorialPhase.content ) {
                if ( Tutorial.instance != null ) {
                    Tutorial.instance.PhaseChanged();
                }
            }
            Options.RefreshOptionsStatic();
            // Only a server sync clamps the zone. For example, with GetZonesUnlocked returning 3
            // and currentZone at 5, the zone becomes 2, the last valid index. Outside the Main UI
            // the same work is deferred through the UI queue.
            if (_syncState == SaveCentral.SyncState.Server) {
                if (UIController.uiState == UIState.Main) {
                    if (GeneralStats.currentZone.content >= GeneralStats.GetZonesUnlocked()) {
                        GeneralStats.currentZone.SetValue(GeneralStats.GetZonesUnlocked() - 1, false);
                    }
                    GameControl.instance.RefreshZone(GeneralStats.currentZone.content, true);
                } else {
                    UIController.instance.queue.Add(new Action(() => {
                        if (GeneralStats.currentZone.content >= GeneralStats.GetZonesUnlocked()) {
                            GeneralStats.currentZone.SetValue(GeneralStats.GetZonesUnlocked() - 1, false);
                        }
                        GameControl.instance.RefreshZone(GeneralStats.currentZone.content, true);
                    }));
                }
            }
            if ( BottleSystem.instance != null ) {
                BottleSystem.instance.RefreshState();
            }
            if ( GameControl.instance != null ) {
                GameControl.instance.CheckMohinos();
            }
        };
        GeneralStats.Initialize( relicList, catList, skinList, world, dailySystem );
        SaveCentral.Initialize();
		
		firstInit = new PrefBool( "firstInit", Pref.MergeType.Greater, false, true );
        SaveCentral.AddPref(firstInit);

        ServerConfigs.Initialize();
        GCenter.Enter();
        Octahedron.Initialize();
        var networks = new Belnoren.PubliNetwork[] {
                Belnoren.Publi_IronSource.instance
            };
        Belnoren.Publi.Initialize(networks);
        ShoalSystem.Initialize();
        RelicSystem.Initialize();
        Localization.Initialize();

        // A non-numeric or failed response leaves kawaiiKitchenPopupState unchanged.
        ReadFirebaseWS( "https://functions.example/kitchenPopup", ( string res ) => {
                int value = 0;
                if ( Int32.TryParse( res, out value ) ) {
                    GeneralStats.kawaiiKitchenPopupState.SetValue( value, false );
                }
            }, null );
        StaticAnalytics.Initialize();
		GameControl.instance.Initialize();
		
		MelvovexAudio.musicVolume = Options.music.content ? 1f : 0f;
		MelvovexAudio.WEvent( "app_start", 0f, 1f, 1f );
		
		initialized = true; 
        NotificationsManager.Initialize();

        // Read after ServerConfigs.Initialize, because they are server-driven flags.
        blockHopInstallCheck = ServerConfigs.GetVar( "blockHopInstallCheck", false );
        blockKawaiiInstallCheck = ServerConfigs.GetVar( "blockKawaiiInstallCheck", false );
        Tutorial.instance.Initialize();
        Octahedron.CheckUnlocks( () => {
            GameControl.instance.CheckUnlocks();
            // Requires at least two sessions, no install, no "don't show again", and no server
            // block.
            if ( !GeneralStats.wasHopInstalled.content && !GeneralStats.dontShowAgainHop.content && GeneralStats.sessionCount.content >= 2 && !blockHopInstallCheck.content ) {
                UIController.instance.queue.Add( () => {
                        PopupPool.Instance.ReusePopup<SocialCatPopup>().PrepareForHappyHop();
                    } );
            }
            if ( !GeneralStats.wasKawaiiInstalled.content && !GeneralStats.dontShowAgainKawaii.content && GeneralStats.sessionCount.content >= 2 && !blockKawaiiInstallCheck.content && GeneralStats.kawaiiKitchenPopupState.content > 0 ) {
                UIController.instance.queue.Add( () => {
                        var panel = 0;
                        // With state 1, a panel of 0 or 1 is drawn once (the integer Range
                        // excludes its upper bound) and stored, so later sessions reuse it. State
                        // 2 forces 0 and state 3 forces 1. Any other state keeps 0.
                        switch ( GeneralStats.kawaiiKitchenPopupState.content ) {
                            // Control ABTest decide
                            case 1:
                                if ( GeneralStats.kawaiiKitchenPopupPanel.content < 0 ) {
                                    GeneralStats.kawaiiKitchenPopupPanel.SetValue( UnityEngine.Random.Range( 0, 2 ), false );
                                }
                                panel = GeneralStats.kawaiiKitchenPopupPanel.content;
                                break;
                            // Control normal
                            case 2:
                                panel = 0;
                                break;
                            // Test 
                            case 3:
                                panel = 1;
                                break;
                        }
                        PopupPool.Instance.ReusePopup<SocialCatPopup>().PrepareForKawaii( panel );
                        // The count is incremented before the check, so the analytics event fires
                        // only on the first showing, only for state 1, and is tagged A for panel 0
                        // and B otherwise.
                        GeneralStats.kawaiiKitchenPopupShowed.SetValue( GeneralStats.kawaiiKitchenPopupShowed.content + 1, false );
                        if ( GeneralStats.kawaiiKitchenPopupShowed.content <= 1 ) {
                            if ( GeneralStats.kawaiiKitchenPopupState.content == 1 ) {
                                StaticAnalytics_GameAnalytics.SendGameAnalytics( "SCPopup:Visto" + ( GeneralStats.kawaiiKitchenPopupPanel.content == 0 ? "A" : "B" ), GeneralStats.kawaiiKitchenPopupShowed.content );
                            }
                        }
                    } );
            }
        } );
        if ( !firstInit.content ) {
            UIController.uiState = UIState.IntroFX;
            SetupAnim( false );
            GameObject.Instantiate( anim );
            firstInit.SetValue( true, false );
        }
        if ( BottleSlots.instance != null ) {
            BottleSlots.instance.Initialize();
            BottleSlots.instance.CheckOldBottles();
        }
        if ( GameControl.instance != null ) {
            GameControl.instance.CheckMohinos();
        }
        anim = null;
        // On first run uiState was set to IntroFX above, so the game is not started here.
        if ( Curtain.instance == null && UIController.uiState == UIState.PreGame ) {
            StartGame();
        }
    }

    public static ServerBool blockHopInstallCheck;
    public static ServerBool blockKawaiiInstallCheck;

    /// <summary>
    /// Hosts the coroutine on CameraController.instance so it can be launched from static code;
    /// that instance must exist.
    /// </summary>
    public static void ReadFirebaseWS( string _url, Action<string> _onSuccess, Action<bool> _onEnd, float _timeOut = 3f ) {
        CameraController.instance.StartCoroutine( M_ReadFirebaseWS( _url, _onSuccess, _onEnd, _timeOut ) );
    }

    /// <summary>
    /// The timer adds Time.deltaTime each frame, so the default 3 s is about 180 frames at 60 fps.
    /// _onSuccess runs only for a finished request with no error and non-empty text. _onEnd gets
    /// false only on timeout, and true even when the response had an error.
    /// </summary>
    public static IEnumerator M_ReadFirebaseWS( string _url, Action<string> _onSuccess, Action<bool> _onEnd, float _timeOut ) {
        WWW www = new WWW( _url );
        float timer = 0f;
        bool failed = false;
        while ( !www.isDone ) {
            if ( timer > _timeOut ) {
                failed = true;
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        if ( failed ) {
            www.Dispose();
        } else if ( www.error != null || String.IsNullOrEmpty( www.text ) ) {
        } else {
            if ( _onSuccess != null ) {
                _onSuccess( www.text );
            }
        }
        if ( _onEnd != null ) {
            _onEnd( !failed );
        }
        yield break;
    }

    /// <summary>
    /// Enabling the event system lets input reach the UI once the game moves to Main.
    /// </summary>
    public void StartGame ( ) {
		eventSystem.SetActive( true );
		UIController.uiState = UIState.Main;
		GameControl.instance.CheckUnlocks();
	}
	
	/// <summary>
	/// With false, hides the listed scripts, objects, current zone and boat during the intro; with
	/// true, restores them.
	/// </summary>
	public void SetupAnim ( bool _mode  ) {
		foreach ( MonoBehaviour script in disableAnim ) {
			script.enabled = _mode;
		}
		foreach ( GameObject script in disableAnimObjects ) {
			script.SetActive( _mode );
		}
		GameControl.instance.currentZone.gameObject.SetActive( _mode );
		GameControl.instance.boat.gameObject.SetActive( _mode );
	}
	
	/// <summary>
	/// Runs every frame, so relic state is rechecked continuously and the frame-rate target is
	/// reapplied.
	/// </summary>
	private void Update ( ) {
		Application.targetFrameRate = 60;
		RelicSystem.Recheck();
	}

	/// <summary>
	/// Only losing focus sets leftApp; regaining focus does not clear it here.
	/// </summary>
	void OnApplicationFocus ( bool status ) {
		if ( !status) {
			SocialManager.leftApp = true;
		}
	}

	public static Director instance;
}
