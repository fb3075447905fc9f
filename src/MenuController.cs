/*
 * Drives the main menu panel: on creation it builds a remote boolean flag once per process, then
 * shows a twelve-hour market progress bar and countdown that Update refreshes about once a second.
 * Start decides three things: whether the relic badge pulses, whether the quests button is dimmed
 * during early tutorial phases, and whether the gifts section shows. Each Show method acts only
 * while the static menuState is Hidden. It plays sounds, opens a submenu prefab or the store,
 * records the new state and sets fromMenu. Back resets menuState to Hidden and destroys menuPanel.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuController : Interface {

	public GameObject menuPanel;
	public GameObject mapMenu;
	public GameObject closetMenu;
	public GameObject relicMenu;
	public GameObject gachaMenu;
	public GameObject storeMenu;
	public GameObject questMenu;
	public GameObject optionsMenu;
	public GameObject giftsMenu;
	public GameObject catsClosetMenu;

	public GameObject giftsSection;

	public GameObject relicsNotification;
	public Transform relicsTransform;

	public Button questsButton;
	public CanvasGroup questCanvasGroup;

	/// <summary>
	/// Shared across instances. While any submenu state is set, a Show call opens nothing and only
	/// resets this to Hidden.
	/// </summary>
	public static MenuState menuState = MenuState.Hidden;

	/// <summary>
	/// Every Show method sets this to true when it opens a submenu; nothing in this class clears
	/// it.
	/// </summary>
	static public bool fromMenu = false;

	public static MenuController instance;

	public Text marketTimer;
	public Transform marketBar;

	/// <summary>
	/// Static, so it is built only once across menu instances; Start uses its content to decide
	/// whether giftsSection is visible.
	/// </summary>
	static ServerBool activeCode;

	/// <summary>
	/// Seconds accumulated since the last RefreshBar call from Update.
	/// </summary>
	private float timer;

	void Awake() {
		if (activeCode == null) {
			activeCode = new ServerBool("activeCode", true, ServerConfigs.ProviderType.Any);
		}
		instance = this;


		// Filling the bar here makes it correct on the first frame, instead of after the first
		// one-second tick in Update.
		RefreshBar();
	}

	public override void Suscribe() {

		BackStackAndroid.Stack(this);

		base.Suscribe();
	}

	public override void Back() {
		MelvovexAudio.WEvent("button", 0);
		// menuState is cleared before base.Back so the next menu starts in Hidden, and menuPanel
		// is destroyed only after the UI controller is told the menu closed.
		menuState = MenuState.Hidden;
		UIController.instance.ClosedMenu();
		base.Back();
		Destroy(menuPanel);
	}

	void RefreshBar() {
		// Fraction of the 43200-second window elapsed since startTime, clamped to 0..1: 21600
		// seconds after start gives an x scale of 0.5, and anything past 43200 stays at 1.
		marketBar.localScale = new Vector3(Mathf.Clamp01(((float)Belnoren.Tools.NowSeconds() - (float)DailySystem.startTime.content) / 43200f), 1, 1);//clamped
		// Remaining seconds are start + 43200 - now, rounded up: with start 1000 and now 40000,
		// 4200 seconds are shown.
		marketTimer.text = GeneralStats.TimeLeftToString( (long)Mathf.Ceil( DailySystem.startTime.content + 43200L - Belnoren.Tools.NowSeconds() ));

	}

	void Start() {
		Suscribe();
		menuState = MenuState.Hidden;

		bool notificationCheck = false;
		// Stops at the first relic meta whose state is 2; an empty list leaves the badge off.
		for (int i = 0; !notificationCheck && i < GeneralStats.relicMetaList.allMetas.Length; i++) {
			if (((RelicMeta)GeneralStats.relicMetaList.allMetas[i]).state.content == 2) {
				notificationCheck = true;
			}
		}

		if (relicsNotification.activeSelf != notificationCheck) {
			relicsNotification.SetActive(notificationCheck);
		}



		// Phases 0 through 13 inclusive lock the quests button and fade it to half opacity; other
		// phases leave it as set in the scene.
		if (GeneralStats.tutorialPhase.content >= 0 && GeneralStats.tutorialPhase.content <= 13) {
			questsButton.interactable = false;
			questCanvasGroup.alpha = 0.5f;
		}

		if (giftsSection.activeSelf != activeCode.content) {
			giftsSection.SetActive(activeCode.content);
		}
	}

	void Update() {
		// While the badge is active, the relic icon pulses between 0.9 and 1.1 scale, with
		// PingPong of time*2 over length 1 giving one full cycle per second.
		relicsTransform.localScale = Vector3.one * (relicsNotification.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1);

		timer += Time.deltaTime;
		// The timer resets to 0 rather than subtracting 1, so refreshes land slightly more than a
		// second apart.
		if (timer > 1) {
			RefreshBar();
			timer = 0;
		}
	}

	public void CloseMenu() {
		Back();
	}

	/// <summary>
	/// Relic, closet, map, options, gifts and cats closet switch to the full-screen UI state,
	/// quests switches to pop-up, and store goes through GameControl with no state change or
	/// prefab.
	/// </summary>
	public void ShowRelicMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState(UIState.MenuFullScreen);
			Instantiate(relicMenu);
			menuState = MenuState.RelicMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

	public void ShowClosetMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState(UIState.MenuFullScreen);
			Instantiate(closetMenu);
			menuState = MenuState.ClosetMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

	public void ShowStoreMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			MelvovexAudio.WEvent("popup", 0);
			GameControl.instance.OpenStore(Market.MarketSource.Menu);
			menuState = MenuState.StoreMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}

	}

	public void ShowQuestMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState(UIState.PopUp);
			MelvovexAudio.WEvent("popup", 0);
			Instantiate(questMenu);
			menuState = MenuState.QuestMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

	public void ShowCatsClosetMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState(UIState.MenuFullScreen);
			MelvovexAudio.WEvent("popup", 0);
			Instantiate(catsClosetMenu);
			menuState = MenuState.CatsClosetMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

	public void ShowMapMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState( UIState.MenuFullScreen);
			Instantiate(mapMenu);
			menuState = MenuState.MapMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

	public void ShowOptionsMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState(UIState.MenuFullScreen);
			MelvovexAudio.WEvent("popup", 0);
			Instantiate(optionsMenu);
			menuState = MenuState.OptionsMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

	public void ShowGiftsMenu() {
		if (menuState == MenuState.Hidden) {
			MelvovexAudio.WEvent("button", 0);
			UIController.instance.ChangeState(UIState.MenuFullScreen);
			MelvovexAudio.WEvent("popup", 0);
			Instantiate(giftsMenu);
			menuState = MenuState.GiftsMenu;
			UIController.instance.CloseMenu();
			fromMenu = true;
		} else {
			menuState = MenuState.Hidden;
		}
	}

}
