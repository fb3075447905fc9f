// The scene "main" and the prefabs that its code loads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		// the shipped data set (Resources/Data, JSON assets)
		static MetaList relicList, catList, skinList, world;

		// prefabs that the scene points at
		static Market market;
		/// <summary>
		/// Set in RegisterMainAssets and read by BuildMain (director.anim, boxes.prefab,
		/// control.maniquiPrefab), so RegisterMainAssets has to run first or these links stay null.
		/// </summary>
		static GameObject intro, boxCat, maniqui;
		static MenuController mainMenu;
		static GameObject editCatsMenu, editSkinsMenu, upgradeMenu, mapMenu, questMenu;
		/// <summary>
		/// Each Popup&lt;T&gt; call adds one entry. Later steps look entries up by component type
		/// with First, which throws if that popup type was never registered. BuildMain hands this
		/// same list to the PopupPool.
		/// </summary>
		static List<PopupPool.Pool> popups;

		/// <summary>
		/// The four data lists load first because every later step walks them. Steps that look up
		/// popups or mainMenu come after those are created, and OptionsParts runs last because it
		/// reads the options and gifts menus set just before it.
		/// </summary>
		public static void RegisterMainAssets()
		{
			relicList = Resources.Load<MetaList>("Data/relics");
			catList = Resources.Load<MetaList>("Data/cats");
			skinList = Resources.Load<MetaList>("Data/skins");
			world = Resources.Load<MetaList>("Data/world");

			// Each cat's asset name gives its prefab path, e.g. a meta named "x" gives "Cats/x".
			foreach (CatMeta cat in catList.allMetas) CatParts(Prefab<Cat>("Cats/" + cat.name));
			// Fill leaves fields of the game's own component types empty, so tailReplacer is
			// attached by hand after it.
			foreach (Skin skin in skinList.allMetas.Select(m => Fill(Prefab<Skin>("Skins/" + m.name)))) skin.tailReplacer = Part<TailReplacerFX>(skin);
			foreach (ZoneMeta zone in world.allMetas)
			{
				Zone z = Fill(Prefab<Zone>("Zones/" + zone.name));
				z.shareCat = Fill(New<BoatSlot>("shareCat", z.transform));
				// Levels 0 to 3 give four boat prefabs per zone, the same four that CrewAssets
				// later lays out.
				for (int level = 0; level < 4; level++) BoatPrefab(zone.boat, level);
			}
			Fill(Prefab<BubblePool>("Proto/BubblePool")).bubblePrefab = Fill(Asset<Bubble>("Bubble")).gameObject;
			boxCat = Fill(Asset<BoxFX>("BoxCat")).gameObject;
			// The dummy cat gets the same parts as the shipped cats; only the flag sets it apart.
			Cat dummy = CatParts(Asset<Cat>("Maniqui"));
			dummy.isManiqui = true;
			maniqui = dummy.gameObject;
			intro = Fill(Asset<IntroFX>("Intro")).gameObject;
			market = MarketPrefab();

			popups = new List<PopupPool.Pool>();
			Popup<CatPopup>(); Popup<SkinPopup>(); Popup<SocialCatPopup>(); Popup<RelicPopup>(); Popup<FishingPopup>();
			Popup<ResourcesPopup>(); Popup<BoxPopup>(); Popup<RatePopup>(); Popup<QuitPopUp>(); Popup<MapPopup>();
			Popup<LevelPopup>(); Popup<SeasonPopup>(); Popup<SpecialEventPopup>();
			VideoRewards();
			// BoxPopup was registered just above, so First finds it.
			BoxPopup box = popups.Select(p => p.prefab.GetComponent<BoxPopup>()).First(p => p != null);
			box.boxController = Part<BoxFX>(box);
			SocialCatPopup social = popups.Select(p => p.prefab.GetComponent<SocialCatPopup>()).First(p => p != null);
			// Meta matches by name prefix: 73 matches "73_..." but not "173_..." or "730_...".
			social.happyHopSkinMeta = Meta<SkinMeta>(skinList, 73);
			social.kawaiiSkinMeta = Meta<SkinMeta>(skinList, 183);
			social.kawaiiCatMeta = (CatMeta)catList.allMetas[0];

			// CrewAssets positions the slots and dirt spots that BoatPrefab created, so it must
			// follow the zone loop.
			CrewAssets();
			editSkinsMenu = SkinEditorPrefab();
			upgradeMenu = Fill(Asset<UpgradeController>("UpgradeMenu")).gameObject;
			UpgradePagerParts(upgradeMenu.GetComponent<UpgradeController>());
			// Each of the fields zone0 to zone7 gets 4 blank children, the four corners that
			// MapAndRelicParts places. Other arrays keep the default count.
			MapController map = Fill(Asset<MapController>("MapMenu"), 4, Enumerable.Range(0, 8).Select(i => "zone" + i).ToArray());
			// Fill left this array of game components empty, so the eight zones are added as named
			// parts.
			map.zones = Enumerable.Range(0, 8).Select(i => Part<MapZoneController>(map, "Zone" + i)).ToArray();
			foreach (MapZoneController zone in map.zones) zone.mapController = map;
			map.zoneUIs = Enumerable.Range(0, 8).Select(i => Part<MapZoneUI>(map, "ZoneUI" + i)).ToArray();
			mapMenu = map.gameObject;
			QuestsBoard quests = Asset<QuestsBoard>("QuestMenu");
			quests.questCanvas = quests.gameObject.AddComponent<Canvas>(); // closing destroys the canvas: the whole board
			// The two icon arrays get 4 blanks each instead of the default.
			Fill(quests, 4, "quest2Icons", "quest3Icons");
			quests.currentQuests = Enumerable.Range(0, 3).Select(i => Part<Quest>(quests, "Quest" + i)).ToArray();
			quests.gelatina = Part<GelatinaStartFX>(quests);
			questMenu = quests.gameObject;
			mainMenu = Asset<MenuController>("MainMenu");
			mainMenu.menuPanel = mainMenu.gameObject; // closing destroys the panel: the whole menu
			mainMenu.mapMenu = mapMenu;
			mainMenu.questMenu = questMenu;
			mainMenu.storeMenu = market.gameObject;
			// This sets the closet menus on mainMenu and on the cat and skin popups, so mainMenu
			// and the popups must already exist.
			ClosetAssets();
			RelicsPager1 relics = Fill(Asset<RelicsPager1>("RelicMenu"));
			mainMenu.relicMenu = relics.gameObject;
			// This sets the map and relic menus that LevelPopup and RelicPopup open, so it runs
			// once both menus and the popups exist.
			MapAndRelicParts(map, relics);
			CreditsBoard credits = Asset<CreditsBoard>("Credits");
			// Fill only fills empty fields, so assigning creditsCanvas before Fill(credits) stops
			// Fill from making a blank child for it.
			credits.creditsCanvas = credits.gameObject;
			OptionsBoard options = Asset<OptionsBoard>("OptionsMenu");
			options.creditsCanvas = Fill(credits).gameObject;
			// The slider buttons are game components that Fill leaves null, so they are added
			// afterwards.
			Fill(options);
			options.sfxSliderButton = Part<SliderButton>(options, "Sfx");
			options.musicSliderButton = Part<SliderButton>(options, "Music");
			options.notificationsSliderButton = Part<SliderButton>(options, "Notifications");
			options.GPASliderButton = Part<SliderButton>(options, "GPA");
			// OptionsParts later points this label at the language names.
			options.languageSelectedLocalizedText = Fill(New<Text>("Language", options.transform).gameObject.AddComponent<LocalizedText>());
			Fill(options.gameObject.AddComponent<Options>()).board = options;
			mainMenu.optionsMenu = options.gameObject;
			mainMenu.giftsMenu = Fill(Asset<GiftsBoard>("GiftsMenu")).gameObject;
			// Filled last so the links assigned above are kept and only the fields still empty get
			// blanks.
			Fill(mainMenu);
			OptionsParts();
		}

		// A part of a prefab or scene object: a child that carries the component T, its fields filled
		static T Part<T>(Component _owner, string _name = null) where T : Component
		{
			// With no name, the child is named after the component type.
			return Fill(New<T>(_name ?? typeof(T).Name, _owner.transform));
		}

		static Cat CatParts(Cat _cat)
		{
			Fill(_cat).tailReplacer = Part<TailReplacerFX>(_cat);
			return _cat;
		}

		// The asset of the data list whose name is "<id>_..."
		static T Meta<T>(MetaList _list, int _id) where T : Meta
		{
			return (T)_list.allMetas.First(m => m.name.StartsWith(_id + "_"));
		}

		// A boat at an upgrade level: one slot more each level, the dirt spots of its data
		static void BoatPrefab(BoatMeta _meta, int _level)
		{
			// Fill would give slots an empty array, so the slots are rebuilt. A level-3 boat gets
			// 4 slots with render orders 0, 20, 40 and 60, and only slot 0 is main.
			Boat boat = Fill(Prefab<Boat>("Boats/" + _meta.BoatFileName(_level)));
			boat.slots = new BoatSlot[_level + 1];
			for (int i = 0; i <= _level; i++)
			{
				boat.slots[i] = Fill(New<BoatSlot>("Slot" + i, boat.transform));
				boat.slots[i].main = i == 0;
				boat.slots[i].renderOrder = 20 * i;
			}
			// A level beyond the boat's data gets no dirt spots.
			BoatMeta.Categories[] dirt = _level < _meta.boatLevels.Length ? _meta.boatLevels[_level].categories : new BoatMeta.Categories[0];
			// Each dirt category gets 3 blank sprites and as many spot renderers as its data lists
			// slots, named "Dirt<i>0", "Dirt<i>1" and so on.
			boat.categories = dirt.Select((c, i) => new Boat.Categories { img = Blanks<Sprite>(3), position = Widgets<SpriteRenderer>("Dirt" + i, c.slots, boat.transform) }).ToArray();
		}

		static void Popup<T>() where T : Popup
		{
			// The tag uses the type's full name plus "Pool". Each pool holds one copy.
			popups.Add(new PopupPool.Pool { tag = typeof(T) + "Pool", prefab = Fill(Asset<T>(typeof(T).Name)).gameObject, size = 1 });
		}

		// Scene "main": Director first (Start runs in creation order), then the other core objects
		public static void BuildMain()
		{
			// Director's lists and links are assigned before Fill so they are not replaced by
			// blanks.
			Director director = New<Director>("Director");
			director.relicList = relicList;
			director.catList = catList;
			director.skinList = skinList;
			director.world = world;
			director.dailySystem = Resources.Load<DailySystem>("Data/daily");
			director.market = market;
			director.anim = intro;
			director.eventSystem = New<EventSystem>("EventSystem").gameObject;
			director.eventSystem.SetActive(false);
			Fill(director);

			Camera camera = New<Camera>("Main Camera");
			camera.transform.position = new Vector3(0f, 0f, -10f); // a 2D scene's camera: input points at depth 10 land on z 0
			// Camera.main finds a camera by this tag.
			camera.gameObject.tag = "MainCamera";
			CameraController cameraController = camera.gameObject.AddComponent<CameraController>();
			cameraController.main = true;
			cameraController.cam = camera;
			Fill(cameraController);

			Fishing fishing = Fill(New<Fishing>("Fishing"));
			fishing.shoalPatusa.enabled = fishing.shoalNormalPatusa.enabled = false; // the shoal pointers start hidden
			fishing.boyaFX = Part<BoyaFX>(fishing);
			// There are three bait buttons, with bait types 0, 1 and 2 taken from their index.
			// Each value is filled with blank children under its own transform.
			fishing.baitButtons = Enumerable.Range(0, 3).Select(i => New<Transform>("Bait" + i, fishing.baitPanel.transform))
				.Select((t, i) => Filled(new Fishing.BaitButton { baitType = (Fishing.BaitButton.BaitType)i, transform = t }, t)).ToArray();

			GameControl control = New<GameControl>("GameControl");
			control.fishing = fishing;
			control.storeMenu = market.gameObject;
			// Cast throws if the seasonal list holds anything other than skins.
			control.seasonalSkins = Resources.Load<MetaList>("Data/seasonal").allMetas.Cast<SkinMeta>().ToArray();
			control.maniquiPrefab = maniqui;
			control.craftSmoke = Part<CraftSmokeFX>(control);
			Fill(control);

			CoinsController coins = New<CoinsController>("CoinsController");
			coins.storeMenu = market.gameObject;
			// The coins canvas is created here because the UI controller also uses it, so coins
			// must be built before the UI.
			coins.canvas = coins.gameObject.AddComponent<Canvas>();
			Fill(coins);

			UIController ui = New<UIController>("UI");
			ui.mainMenu = mainMenu.gameObject;
			ui.editCatsMenu = editCatsMenu;
			ui.editSkinsMenu = editSkinsMenu;
			ui.upgradeMenu = upgradeMenu;
			ui.mapMenu = mapMenu;
			ui.questMenu = questMenu;
			ui.coinsController = coins;
			ui.coinsControllerCanvas = coins.canvas;
			ui.mainCamera = camera;
			ui.canvas = ui.gameObject.AddComponent<Canvas>();
			ui.flash = Part<FlashFX>(ui);
			ui.lockedVeil = Part<LockedVeil>(ui);
			ui.marker_p1 = Part<MarkerComponents>(ui, "Marker1");
			ui.marker_p2 = Part<MarkerComponents>(ui, "Marker2");
			ui.marker_p3 = Part<MarkerComponents>(ui, "Marker3");
			ui.marker_shoal_p1 = Part<MarkerComponents>(ui, "MarkerShoal1");
			ui.marker_shoal_p2 = Part<MarkerComponents>(ui, "MarkerShoal2");
			ui.marker_shoal_p3 = Part<MarkerComponents>(ui, "MarkerShoal3");
			Fill(ui);

			PopupPool pool = New<PopupPool>("PopupPool");
			// The pool uses the same list of popups that RegisterMainAssets built.
			pool.pools = popups;

			// Fill creates the popup as a blank child, then it starts hidden. BottleParts finds
			// both bottle objects by type, so it must follow them.
			Fill(New<BottleSlots>("BottleSlots")).popup.SetActive(false);
			Fill(New<BottleSystem>("BottleSystem"));
			BottleParts();
			// CatCareParts needs the name field that Fill created.
			CatCareParts(Fill(New<CatUIController>("CatUIController")));
			Fill(New<CatExpressionsCentral>("CatExpressionsCentral"));
			Fill(New<Tutorial>("Tutorial"));
			Fill(New<NewTutorial>("NewTutorial")).tutorialVeil.SetActive(false);
			New<BackStackAndroid>("BackStackAndroid");
			Fill(New<Veil>("Veil"));
			Fill(New<QuestNotification>("QuestNotification")).questMenu = questMenu;
			BubbleNotificationManager bubbles = Fill(New<BubbleNotificationManager>("BubbleNotificationManager"));
			New<BubbleNotification_shipUpgrade>("ShipUpgrade", bubbles.transform);
			New<BubbleNotification_relics>("Relics", bubbles.transform);
			New<BubbleNotification_shoals>("Shoals", bubbles.transform);
			BoxCatPool boxes = New<BoxCatPool>("BoxCatPool");
			boxes.prefab = boxCat;
			boxes.baseScale = 1f;
			Fill(New<BoxCatsHUD>("BoxCatsHUD"), 4, "buttons"); // a box's button over each of the four slots
			New<Purchases>("Purchases");
			New<Analytics>("Analytics");
			Fill(New<FishAnimsFX>("FishAnimsFX"));
			Fill(New<CoinPool>("CoinPool"));
			Fill(New<BackgroundPatusas>("BackgroundPatusas"));
			New<HShare>("HShare");
			New<HeightmapProcessorFX>("HeightmapProcessorFX");
			// Both steps find scene objects by type (Veil, NewTutorial, CatExpressionsCentral,
			// UIController), so they run after all of them exist.
			TutorialParts();
			FishingParts();
		}
	}
}
