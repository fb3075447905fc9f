// The market prefab: the products always in place, the daily ones and the packs (prefabs of their own that it instantiates).
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Products given the market transform become its children; those built with a null parent
		/// become prefab assets of their own and are only referenced.
		/// </summary>
		static Market MarketPrefab()
		{
			Market m = Asset<Market>("Market");
			Transform t = m.transform;
			m.topCat = CatParts(New<Cat>("TopCat", t));
			// in place: shells packs [0..5] and baits [6..8] (Purchases confirms them by index), the three exchanges, the free gift
			StoreProduct_Free free = Product<StoreProduct_Free>(t, "free");
			// Resulting indices: shells 0..5, baits 6..8, exchanges 9..11 and the free gift at 12,
			// so inserting anything earlier shifts every index after it.
			m.prePlacedProducts = Enumerable.Range(0, 6).Select<int, StoreProduct>(i => Daily<StoreProduct_Daily>(t, "shells" + i, Purchases.shellsPrefix + i))
				.Concat(Enumerable.Range(0, 3).Select(i => Daily<StoreProduct_Daily>(t, "baits" + i, "sailorcats.baits" + i)))
				.Concat(Enumerable.Range(0, 3).Select(i => { Resources_StoreProduct r = Product<Resources_StoreProduct>(t, "exchange" + i); r.index = i; return r; }))
				.Concat(new StoreProduct[] { free }).ToArray();
			// in the order of Market.ChangingProducts
			StoreProduct_Skin skin = Product<StoreProduct_Skin>(null, "skin");
			skin.maniqui = CatParts(New<Cat>("Maniqui", skin.transform));
			// The free gift here is the same instance as the one in prePlacedProducts, last in
			// both arrays.
			m.changingProducts = new StoreProduct[] { Daily<StoreProduct_Daily>(null, "daily7", "sailorcats.daily7"), Product<StoreProduct_Video>(null, "video"), skin,
				Daily<StoreProduct_DailyBaits>(null, "daily1", "sailorcats.daily1"), Daily<StoreProduct_DailyResources>(null, "daily6", "sailorcats.daily6"), free };
			// Packs are numbered from 1, so the skus run pack1..pack7.
			m.packProducts = Enumerable.Range(1, 7).Select(i => { StoreProduct_Pack p = Product<StoreProduct_Pack>(null, "pack" + i); p.sku = "sailorcats.pack" + i; return p; }).ToArray();
			m.popup = New<Transform>("popup", t).gameObject;
			// The popup starts hidden.
			m.popup.SetActive(false);
			// the exchange popup's widgets (popupDescription, popupFromQty...) inside it
			foreach (FieldInfo f in typeof(Market).GetFields().Where(f => f.Name.StartsWith("popup") && f.Name != "popup"))
				f.SetValue(m, New<Transform>(f.Name, m.popup.transform).gameObject.AddComponent(f.FieldType));
			// one of each for the daily quests and the three daily products
			return Fill(m, 3, "dailySlots", "questDescriptions", "questProgressionText", "questProgressionBar", "questCheck", "questButtonBackground",
				"questChestIcon", "questOpenChestIcon", "questButtonText", "questButton", "questBar", "questIcons");
		}

		// The "get more" video of the reward popups: x2, x3 or x4, as likely each
		static void VideoRewards()
		{
			// A prefab with a FishingPopup uses it over a ResourcesPopup; prefabs with neither are
			// skipped.
			foreach (Component popup in popups.Select(p => p.prefab.GetComponent<FishingPopup>() ? (Component)p.prefab.GetComponent<FishingPopup>() : p.prefab.GetComponent<ResourcesPopup>()).Where(p => p != null))
			{
				// The fields are looked up by name, private ones included; if a popup type lacks
				// one, GetField returns null and SetValue throws.
				popup.GetType().GetField("rewardFactors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(popup, new[] { 2, 3, 4 });
				popup.GetType().GetField("rewardProbs", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(popup, new[] { 1f, 1f, 1f });
			}
		}

		// A product in the market (_market) or a prefab of its own (null)
		static T Product<T>(Transform _market, string _id) where T : StoreProduct
		{
			// productID is always the object's name.
			T product = _market != null ? New<T>(_id, _market) : Asset<T>(_id);
			product.productID = _id;
			return Fill(product);
		}

		static T Daily<T>(Transform _market, string _id, string _sku) where T : StoreProduct_Daily
		{
			T product = Product<T>(_market, _id);
			product.sku = _sku;
			return product;
		}
	}
}
