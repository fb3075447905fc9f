// The scene "main" and the prefabs that its code loads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public static partial class Scenes
	{
		// the shipped data set (Resources/Data, JSON assets)
		static MetaList relicList, catList, skinList, world;

		// prefabs that the scene points at
		static Market market;
		static GameObject intro, boxCat;
		static MenuController mainMenu;
		static GameObject editCatsMenu, editSkinsMenu, upgradeMenu, mapMenu, questMenu;
		static List<PopupPool.Pool> popups;

		public static void RegisterMainAssets()
		{
			relicList = Resources.Load<MetaList>("Data/relics");
			catList = Resources.Load<MetaList>("Data/cats");
			skinList = Resources.Load<MetaList>("Data/skins");
			world = Resources.Load<MetaList>("Data/world");

			foreach (CatMeta cat in catList.allMetas) Fill(Prefab<Cat>("Cats/" + cat.name));
			foreach (SkinMeta skin in skinList.allMetas) Fill(Prefab<Skin>("Skins/" + skin.name));
			foreach (ZoneMeta zone in world.allMetas)
			{
				Zone z = Fill(Prefab<Zone>("Zones/" + zone.name));
				z.shareCat = Fill(New<BoatSlot>("shareCat", z.transform));
				for (int level = 0; level < 4; level++) BoatPrefab(zone.boat, level);
			}
			Fill(Prefab<BubblePool>("Proto/BubblePool")).bubblePrefab = Fill(Asset<Bubble>("Bubble")).gameObject;
			boxCat = Fill(Asset<BoxFX>("BoxCat")).gameObject;
			intro = Fill(Asset<IntroFX>("Intro")).gameObject;
			market = MarketPrefab();

			popups = new List<PopupPool.Pool>();
			Popup<CatPopup>(); Popup<SkinPopup>(); Popup<SocialCatPopup>(); Popup<RelicPopup>(); Popup<FishingPopup>();
			Popup<ResourcesPopup>(); Popup<BoxPopup>(); Popup<RatePopup>(); Popup<QuitPopUp>(); Popup<MapPopup>();
			Popup<LevelPopup>(); Popup<SeasonPopup>(); Popup<SpecialEventPopup>();

			editCatsMenu = Fill(Asset<CatEditorController>("EditCatsMenu")).gameObject;
			editSkinsMenu = Fill(Asset<SkinEditorController>("EditSkinsMenu")).gameObject;
			upgradeMenu = Fill(Asset<UpgradeController>("UpgradeMenu")).gameObject;
			mapMenu = Fill(Asset<MapController>("MapMenu")).gameObject;
			questMenu = Fill(Asset<QuestsBoard>("QuestMenu")).gameObject;
			mainMenu = Asset<MenuController>("MainMenu");
			mainMenu.mapMenu = mapMenu;
			mainMenu.questMenu = questMenu;
			mainMenu.storeMenu = market.gameObject;
			mainMenu.closetMenu = Fill(Asset<ClosetPager>("ClosetMenu")).gameObject;
			mainMenu.relicMenu = Fill(Asset<RelicsPager1>("RelicMenu")).gameObject;
			OptionsBoard options = Fill(Asset<OptionsBoard>("OptionsMenu"));
			Fill(options.gameObject.AddComponent<Options>()).board = options;
			mainMenu.optionsMenu = options.gameObject;
			mainMenu.giftsMenu = Fill(Asset<GiftsBoard>("GiftsMenu")).gameObject;
			mainMenu.catsClosetMenu = editCatsMenu;
			Fill(mainMenu);
		}

		// A boat at an upgrade level: one slot more each level, the dirt spots of its data
		static void BoatPrefab(BoatMeta _meta, int _level)
		{
			Boat boat = Fill(Prefab<Boat>("Boats/" + _meta.BoatFileName(_level)));
			boat.slots = new BoatSlot[_level + 1];
			for (int i = 0; i <= _level; i++)
			{
				boat.slots[i] = Fill(New<BoatSlot>("Slot" + i, boat.transform));
				boat.slots[i].main = i == 0;
				boat.slots[i].renderOrder = 20 * i;
			}
			BoatMeta.Categories[] dirt = _level < _meta.boatLevels.Length ? _meta.boatLevels[_level].categories : new BoatMeta.Categories[0];
			boat.categories = dirt.Select((c, i) => new Boat.Categories { img = Blanks<Sprite>(3), position = Widgets<SpriteRenderer>("Dirt" + i, c.slots, boat.transform) }).ToArray();
		}

		// The market: the shells and bait products always in place, the daily ones, one pack a zone
		static Market MarketPrefab()
		{
			Market m = Asset<Market>("Market");
			Transform t = m.transform;
			m.prePlacedProducts = Enumerable.Range(0, 6).Select(i => Product<StoreProduct>(t, Purchases.shellsPrefix + i))
				.Concat(Enumerable.Range(0, 3).Select(i => Product<StoreProduct>(t, "sailorcats.baits" + i))).ToArray();
			// in the order of Market.ChangingProducts
			m.changingProducts = new StoreProduct[] { Product<StoreProduct_DailyBaits>(t, "sailorcats.daily0"), Product<StoreProduct_Video>(t, "video"),
				Product<StoreProduct_Skin>(t, "skin"), Product<StoreProduct_DailyBaits>(t, "sailorcats.daily1"),
				Product<StoreProduct_DailyResources>(t, "sailorcats.daily2"), Product<StoreProduct_Free>(t, "free") };
			m.packProducts = Enumerable.Range(1, 7).Select(i => { StoreProduct_Pack p = Product<StoreProduct_Pack>(t, "sailorcats.pack" + i); p.sku = p.productID; return p; }).ToArray();
			return Fill(m);
		}

		static T Product<T>(Transform _market, string _id) where T : StoreProduct
		{
			T product = New<T>(_id, _market);
			product.productID = _id;
			return Fill(product);
		}

		static void Popup<T>() where T : Popup
		{
			popups.Add(new PopupPool.Pool { tag = typeof(T) + "Pool", prefab = Fill(Asset<T>(typeof(T).Name)).gameObject, size = 1 });
		}

		// Scene "main": Director first (Start runs in creation order), then the other core objects
		public static void BuildMain()
		{
			Director director = Fill(New<Director>("Director"));
			director.relicList = relicList;
			director.catList = catList;
			director.skinList = skinList;
			director.world = world;
			director.dailySystem = Resources.Load<DailySystem>("Data/daily");
			director.market = market;
			director.anim = intro;
			director.eventSystem = New<EventSystem>("EventSystem").gameObject;
			director.eventSystem.SetActive(false);

			Camera camera = New<Camera>("Main Camera");
			camera.gameObject.tag = "MainCamera";
			CameraController cameraController = camera.gameObject.AddComponent<CameraController>();
			cameraController.main = true;
			cameraController.cam = camera;
			Fill(cameraController);

			Fishing fishing = Fill(New<Fishing>("Fishing"));
			fishing.baitButtons = Enumerable.Range(0, 3).Select(i => New<Transform>("Bait" + i, fishing.transform))
				.Select((t, i) => Filled(new Fishing.BaitButton { baitType = (Fishing.BaitButton.BaitType)i, transform = t }, t)).ToArray();

			GameControl control = New<GameControl>("GameControl");
			control.fishing = fishing;
			control.storeMenu = market.gameObject;
			control.seasonalSkins = Resources.Load<MetaList>("Data/seasonal").allMetas.Cast<SkinMeta>().ToArray();
			control.maniquiPrefab = Fill(Asset<Cat>("Maniqui")).gameObject;
			Fill(control);

			CoinsController coins = New<CoinsController>("CoinsController");
			coins.storeMenu = market.gameObject;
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
			Fill(ui);

			PopupPool pool = New<PopupPool>("PopupPool");
			pool.pools = popups;

			Fill(New<BottleSlots>("BottleSlots"));
			Fill(New<BottleSystem>("BottleSystem"));
			Fill(New<CatUIController>("CatUIController"));
			Fill(New<CatExpressionsCentral>("CatExpressionsCentral"));
			Fill(New<Tutorial>("Tutorial"));
			Fill(New<NewTutorial>("NewTutorial"));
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
			New<Purchases>("Purchases");
			New<Analytics>("Analytics");
		}
	}
}
