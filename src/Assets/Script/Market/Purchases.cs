using System;
using System.Collections.Generic;
using Belnoren;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Purchasing.Extension;

public class Purchases : MonoBehaviour, IStoreListener
{
    public static Purchases instance;
    public static Dictionary<string, Product> products;

    private IStoreController m_Controller;                                 // The Unity Purchasing system.
    private IAppleExtensions m_AppleExtensions;                            // The Apple store-specific Purchasing subsystem.
    private bool m_PurchaseInProgress;                                     // Set when purchase negotiation is underway.
    private Selectable m_InteractableSelectable; 
    public const string shellsPrefix = "sailorcats.shells";
    public readonly int[] shellsQty = { 10, 20, 50, 110, 250, 600 };
    private PurchaseEventArgs lastPurchase;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        products = new Dictionary<string, Product>();

        foreach (var p in controller.products.all)
        {
            if (p.availableToPurchase)
                products.Add(p.definition.id, p);
        }

		Recheck();
    }

	public void Recheck()
	{
		if (products == null)
			return;

		if (!SaveCentral.initialized)
			return;
		
        foreach (KeyValuePair<string, Product> kp in products)
		{
			if (kp.Value.hasReceipt)
			{
				if (!Publi.noadsPref.content)
					Publi.noadsPref.SetValue(true, false);
			}
		}
	}

    private bool ProcessMoney(string _sku, PurchaseEventArgs e)
    {
        bool _any = false;

        for (int i = 0; i < 6; ++i)
        {
            if (_sku == (shellsPrefix + i))
            {
                StaticAnalytics.PurchaseHard(shellsQty[i], e);
                StaticAnalytics.PurchasedShells(_sku);
                GeneralStats.AddHard(shellsQty[i]);
                _any = true;
                UIController.instance.buyedPopup = true;
                UIController.instance.buyedPopupQty = shellsQty[i];
                ProcessPurchaseReceipt(lastPurchase, "Shells", "Store");
                Director.instance.market.prePlacedProducts[i].Confirm();
            }
        }

        int _coin = 0;
        int _wood = 0;
        int _heart = 0;
        int _baits = 0;

        SkinMeta sk;

        switch (_sku)
        {
            case "sailorcats.baits0":
                _baits = 5;
                Fishing.baitsQty.prefs[0].Add(_baits);
                _any = true;
                StaticAnalytics.PurchasedBaitsBigger(_baits, e);
                Director.instance.market.prePlacedProducts[6].Confirm();
                if (Market.instance == null)
                {
                    UIController.instance.queue.Add(delegate
                    {
                        MelvovexAudio.WEvent("popup", 0, 1, 1);
                        FishingPopup _p = PopupPool.Instance.ReusePopup<FishingPopup>();
                        _p.Bait(5, 0);
                    });
                }
                else
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _p = PopupPool.Instance.ReusePopup<FishingPopup>();                    
                    _p.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                    _p.Bait(5, 0);
                }
                ProcessPurchaseReceipt(lastPurchase, "Baits", "Store");
                break;
            case "sailorcats.baits1":
                _baits = 5;
                Fishing.baitsQty.prefs[1].Add(5);
                _any = true;
                StaticAnalytics.PurchasedBaitsSlower(_baits, e);
                Director.instance.market.prePlacedProducts[7].Confirm();
                if (Market.instance == null)
                {
                    UIController.instance.queue.Add(delegate
                    {
                        MelvovexAudio.WEvent("popup", 0, 1, 1);
                        FishingPopup _p = PopupPool.Instance.ReusePopup<FishingPopup>();
                        _p.Bait(_baits, 1);
                    });
                }
                else
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _p = PopupPool.Instance.ReusePopup<FishingPopup>();                    
                    _p.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                    _p.Bait(5, 1);
                }
                ProcessPurchaseReceipt(lastPurchase, "Baits", "Store");
                break;
            case "sailorcats.baits2":
                _baits = 5;
                Fishing.baitsQty.prefs[2].Add(5);
                _any = true;
                StaticAnalytics.PurchasedBaitsDouble(_baits, e);
                Director.instance.market.prePlacedProducts[8].Confirm();
                if (Market.instance == null)
                {
                    UIController.instance.queue.Add(delegate
                    {
                        MelvovexAudio.WEvent("popup", 0, 1, 1);
                        FishingPopup _p = PopupPool.Instance.ReusePopup<FishingPopup>();
                        _p.Bait(5, 2);
                    });
                }
                else
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _p = PopupPool.Instance.ReusePopup<FishingPopup>();                    
                    _p.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                    _p.Bait(5, 2);
                }
                ProcessPurchaseReceipt(lastPurchase, "Baits", "Store");
                break;
            case "sailorcats.daily0":
                _wood = 20000;
                _coin = 20000;
                _heart = 40;
                GeneralStats.AddWood(_wood);
                GeneralStats.AddCoins(_coin);
                GeneralStats.AddHard(_heart);
                _any = true;
                StaticAnalytics.PurchasedStarterPack(_coin, _wood, _heart, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Wood(20000, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Money(20000, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.HardMoney(40);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily1":
                int _l = 3;
                int _x = 3;
                int _c = 3;
                Fishing.baitsQty.prefs[1].Add(_l);
                Fishing.baitsQty.prefs[0].Add(_x);
                Fishing.baitsQty.prefs[2].Add(_c);
                _any = true;
                StaticAnalytics.PurchasedMultiBaitPack(_x, _l, _c, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Bait(3, 0);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Bait(3, 1);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Bait(3, 2);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                foreach (StoreProduct sp1 in Director.instance.market.changingProducts)
                {
                    if (sp1 is StoreProduct_DailyBaits)
                        sp1.Confirm();
                }
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily2":
                _wood = 1000000;
                _coin = 1000000;
                _heart = 500;
                GeneralStats.AddWood(_wood);
                GeneralStats.AddCoins(_coin);
                GeneralStats.AddHard(_heart);
                _any = true;
                StaticAnalytics.PurchasedMegaPack(_coin, _wood, _heart, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Wood(1000000, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Money(1000000, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.HardMoney(500);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily3":
                sk = GeneralStats.idSkins[StoreProduct_Skin.dailySkinID.content];
                sk.AddOne();
                _any = true;
                StaticAnalytics.PurchasedSkin(sk.id, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    SkinPopup _f = PopupPool.Instance.ReusePopup<SkinPopup>();
                    if (Market.instance != null)
                        _f.ForceSortingOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                    _f.PrepareFor(sk, (sk.state.content == -1), false, false, false, false);
                });
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily4":
                _coin = GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts[Market.lastBoat.content].content * 2;
                GeneralStats.AddCoins(_coin);
                _any = true;
                StaticAnalytics.PurchasedCoinPack(_coin, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Money(GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts[Market.lastBoat.content].content * 2, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily5":
                _wood = GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts[Market.lastBoat.content].content * 2;
                GeneralStats.AddWood(_wood);
                _any = true;
                StaticAnalytics.PurchasedWoodPack(_wood, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Wood(GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts[Market.lastBoat.content].content * 2, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily6":
                _coin = GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts[Market.lastBoat.content].content;
                _wood = GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts[Market.lastBoat.content].content;
                GeneralStats.AddCoins(_coin);
                GeneralStats.AddWood(_wood);
                _any = true;
                CoinsController.preRemoveCoins += _coin;
                CoinsController.preRemoveWood += _wood;
                StaticAnalytics.PurchasedMultiResourcesPack(_coin, _wood, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Money(GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts[Market.lastBoat.content].content, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Wood(GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts[Market.lastBoat.content].content, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                StaticAnalytics.PurchasedDaily(_sku);
                foreach (StoreProduct sp2 in Director.instance.market.changingProducts)
                {
                    if (sp2 is StoreProduct_DailyResources)
                        sp2.Confirm();
                }
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.daily7":
                int _n = 5;
                _heart = 50;
                GeneralStats.AddHard(_heart);
                Fishing.baitsQty.prefs[2].Add(_n);
                _any = true;
                StaticAnalytics.PurchasedGemBaitPack(_heart, _n, e);
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.HardMoney(50);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                UIController.instance.queue.Add(delegate
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
                    _f.Bait(5, 2);
                    if (Market.instance != null)
                        _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                });
                foreach (StoreProduct sp3 in Director.instance.market.changingProducts)
                {
                    if (sp3 is StoreProduct_Skin)
                        sp3.Confirm();
                }
                StaticAnalytics.PurchasedDaily(_sku);
                ProcessPurchaseReceipt(lastPurchase, "Daily", "Store");
                break;
            case "sailorcats.pack1":
                _any = true;
                GivePack(0, 20000, 20000, 30, 91, _sku);
                break;
            case "sailorcats.pack2":
                _any = true;
                GivePack(1, 20000, 20000, 20, 57, _sku);
                break;
            case "sailorcats.pack3":
                _any = true;
                GivePack(2, 40000, 40000, 100, 98, _sku);
                break;
            case "sailorcats.pack4":
                _any = true;
                GivePack(3, 60000, 60000, 40, 5, _sku);
                break;
            case "sailorcats.pack5":
                _any = true;
                GivePack(4, 80000, 80000, 60, 10, _sku);
                break;
            case "sailorcats.pack6":
                _any = true;
                GivePack(5, 100000, 100000, 30, 59, _sku);
                break;
            case "sailorcats.pack7":
                _any = true;
                GivePack(6, 120000, 120000, 40, 82, _sku);
                break;
            case "sailorcats.collectall":
                _any = true;
                SpecialEventPopup.instance.CollectAllCallback();
                ProcessPurchaseReceipt(lastPurchase, "CollectAll", "Store");
                break;
        }

        if (Market.instance != null)
        {
            Market.instance.Refresh();
        }
        return _any;
    }

    private void GivePack(int _index, int _coins, int _wood, int _shells, int _skin, string _sku)
    {
        StaticAnalytics.PurchasedPack(_sku);
        GeneralStats.AddWood(_wood);
        GeneralStats.AddCoins(_coins);
        GeneralStats.AddHard(_shells);
        CoinsController.preRemoveCoins += _coins;
        CoinsController.preRemoveWood += _wood;
        CoinsController.preRemoveShells += _shells;
        SkinMeta _s = GeneralStats.idSkins[_skin];
        _s.AddOne();
        UIController.instance.queue.Add(delegate
        {
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
            _f.Wood(_wood, FishingPopup.RewardLocation.Purchase);
            if (Market.instance != null)
                _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
        });
        UIController.instance.queue.Add(delegate
        {
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
            _f.Money(_coins, FishingPopup.RewardLocation.Purchase);
            if (Market.instance != null)
                _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
        });
        UIController.instance.queue.Add(delegate
        {
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            FishingPopup _f = PopupPool.Instance.ReusePopup<FishingPopup>();
            _f.HardMoney(_shells);
            if (Market.instance != null)
                _f.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
        });
        UIController.instance.queue.Add(delegate
        {
            MelvovexAudio.WEvent("popup", 0, 1, 1);
            SkinPopup _f = PopupPool.Instance.ReusePopup<SkinPopup>();
            if (Market.instance != null)
                _f.ForceSortingOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
            _f.PrepareFor(GeneralStats.idSkins[_skin], (GeneralStats.idSkins[_skin].state.content == -1), false, false, false, false);
        });
        Director.instance.market.packProducts[_index].Confirm();
        ProcessPurchaseReceipt(lastPurchase, "Pack", "Store");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        lastPurchase = e;
        m_PurchaseInProgress = false;
        bool _any = false;

        if (!_any)
            _any = _any || ProcessMoney(e.purchasedProduct.definition.id, e);

        if (!Publi.noadsPref.content)
            Publi.noadsPref.SetValue(true, false);
        
        return PurchaseProcessingResult.Complete;
    }
	public void ProcessPurchaseReceipt(PurchaseEventArgs args, string _type, string _location)
    {
        Product product = args.purchasedProduct;

        string receipt = product.receipt;
        string sale_alias = product.metadata.isoCurrencyCode;

        int sale_price = Decimal.ToInt32(product.metadata.localizedPrice * 100);

        Receipt _receipt = JsonUtility.FromJson<Receipt>(receipt);
        PayloadAndroid _pay = JsonUtility.FromJson<PayloadAndroid>(_receipt.Payload);
        
#if UNITY_ANDROID
        StaticAnalytics.Purchase(product.definition.id, _pay.json, sale_alias, _type, sale_price, _location, _pay.signature);
#endif
#if UNITY_IOS
            StaticAnalytics.Purchase(product.definition.id, _pay.json, sale_alias, _type, sale_price, _location);
#endif
    }

	[Serializable]
	public class Receipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;

		public Receipt()
		{
			this.Store         = this.TransactionID = this.Payload = string.Empty;
		}
		
		public Receipt(string store, string transactionID, string payload)
		{
			this.Store         = store;
			this.TransactionID = transactionID;
			this.Payload       = payload;
		}
	}

	[Serializable]
	public class PayloadAndroid
	{
		public string json;
		public string signature;

		public PayloadAndroid()
		{
			this.json      = this.signature     = string.Empty;
		}
		public PayloadAndroid(string _json, string _signature)
		{
			this.json       = _json;
			this.signature = _signature;
		}
	}
    
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        m_PurchaseInProgress = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                break;
            case InitializationFailureReason.NoProductsAvailable:
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                break;
        }
    }

    public void TryPurchase(string _s)
    {
        if (products != null)
            if (products.ContainsKey(_s))
            {
                m_Controller.InitiatePurchase(products[_s]);
            }
    }

    public void RestorePurchases()
    {
    }

    public void Start()
    {
        instance = this;

        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        var builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(string.Empty);

        for (int i = 0; i < shellsQty.Length; ++i)
            builder.AddProduct(shellsPrefix + i, ProductType.Consumable);

        builder.AddProduct("sailorcats.baits0", ProductType.Consumable);
        builder.AddProduct("sailorcats.baits1", ProductType.Consumable);
        builder.AddProduct("sailorcats.baits2", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily0", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily1", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily2", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily3", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily4", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily5", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily6", ProductType.Consumable);
        builder.AddProduct("sailorcats.daily7", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack1", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack2", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack3", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack4", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack5", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack6", ProductType.Consumable);
        builder.AddProduct("sailorcats.pack7", ProductType.Consumable);
        builder.AddProduct("sailorcats.collectall", ProductType.Consumable);
        
        UnityPurchasing.Initialize(this, builder);
    }

    public bool BuyStars(int _pack)
    {
        string _s = shellsPrefix + _pack;
        if (products != null)
            if (products.ContainsKey(_s))
            {
                TryPurchase(_s);
                return true;
            }
        return false;
    }

    public bool Buy(string _sku)
    {
        if (products != null)
            if (products.ContainsKey(_sku))
            {
                TryPurchase(_sku);
                return true;
            }
        return false;
    }

    public string GetShellPackPrice(int _pack)
    {
        string _label = Localization.GetText("market", 20);
        string _s = shellsPrefix + _pack;

        if (products != null)
            if (products.ContainsKey(_s))
                _label = products[_s].metadata.localizedPriceString;

        return _label;
    }

    public string GetPrice(string _sku)
    {
        string _label = Localization.GetText("market", 20);

        if (products != null)
            if (products.ContainsKey(_sku))
                _label = products[_sku].metadata.localizedPriceString;

        return _label;
    }

    void OnTransactionsRestored(bool success)
    {
    }

    private void OnDeferred(Product item)
    {
    }
}
