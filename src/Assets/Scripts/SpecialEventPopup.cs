using System;
using UnityEngine;
using UnityEngine.UI;
using Reward = GeneralStats.RewardType;

// The monthly special event. GameControl shows it once a day after enough opened bottles, while the
// month's seasonal skin is not complete: each day pays the next prize of the month's track, which ends
// with that skin; "collect all" (an in-app purchase) pays the rest at once. Two tunings: low-end devices
// (GraphicManager.ReducedFilters) and the original, each with its own seasonal skin.
public class SpecialEventPopup : Popup
{
	public static SpecialEventPopup instance;

	public static int minBottlesEvent_lowq = 10;
	public static int minBottlesEvent_original = 10;

	public static Reward[] prizesType_lowq = { Reward.Coins, Reward.Wood, Reward.Coins, Reward.Wood, Reward.Shell, Reward.Skin };
	public static int[] prizesQty_lowq = { 300, 300, 600, 600, 5, 1 };
	public static Reward[] prizesType_original = { Reward.Coins, Reward.Wood, Reward.Coins, Reward.Wood, Reward.Shell, Reward.Skin };
	public static int[] prizesQty_original = { 300, 300, 600, 600, 5, 1 };

	public Canvas canvas;
	public Text dayText;
	public Text prizeText;

	int initialSorting;

	static Reward[] prizesType { get { return GraphicManager.ReducedFilters ? prizesType_lowq : prizesType_original; } }
	static int[] prizesQty { get { return GraphicManager.ReducedFilters ? prizesQty_lowq : prizesQty_original; } }
	static SkinMeta seasonalSkin { get { return GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2 + (GraphicManager.ReducedFilters ? 0 : 1)]; } }

	void Awake()
	{
		instance = this;
		canvas.worldCamera = Camera.main;
		initialSorting = canvas.sortingOrder;
	}

	public override void OnPopupReuse()
	{
		canvas.sortingOrder = initialSorting;
		base.OnPopupReuse();
	}

	public override void Suscribe()
	{
		BackStackAndroid.Stack(this);
		base.Suscribe();
	}

	public override void Back()
	{
		MelvovexAudio.WEvent("button");
		UIController.instance.ClosedMenu();
		CoinPool.instance.RestartPool();
		gameObject.SetActive(false);
		active = false;
		base.Back();
	}

	// A new month starts the track over (GameControl, before it checks the track).
	public static void NewMonth()
	{
		int month = DateTime.Now.Year * 12 + DateTime.Now.Month;
		if (GeneralStats.lastMonthSpecialEvent.content != month)
		{
			GeneralStats.lastMonthSpecialEvent.SetValue(month);
			GeneralStats.specialEventProgression.SetValue(0);
		}
	}

	// Shows today's step.
	public void Initialize()
	{
		int step = GeneralStats.specialEventProgression.content;
		dayText.text = (step + 1) + "/" + prizesQty.Length;
		prizeText.text = prizesType[step] == Reward.Skin ? seasonalSkin.GetName() : prizesQty[step].ToString();
	}

	public void Collect()
	{
		int step = GeneralStats.specialEventProgression.content;
		GeneralStats.lastSessionDaySpecialEvent.SetValue(Belnoren.Tools.NowDays());
		GeneralStats.specialEventProgression.SetValue(step + 1);
		Back();
		Give(step, FishingPopup.RewardLocation.SpecialEvent);
	}

	public void CollectAll()
	{
		MelvovexAudio.WEvent("button");
		Purchases.instance.Buy("sailorcats.collectall");
	}

	// "Collect all" was paid: the rest of the track.
	public void CollectAllCallback()
	{
		for (int i = GeneralStats.specialEventProgression.content; i < prizesQty.Length; i++)
		{
			Give(i, FishingPopup.RewardLocation.SpecialEventCollectAll);
		}
		GeneralStats.specialEventProgression.SetValue(prizesQty.Length);
		GeneralStats.lastSessionDaySpecialEvent.SetValue(Belnoren.Tools.NowDays());
		if (active) Back();
	}

	static void Give(int _step, FishingPopup.RewardLocation _location)
	{
		int qty = prizesQty[_step];
		switch (prizesType[_step])
		{
			case Reward.Coins:
				GeneralStats.AddCoins(qty);
				Show(popup => popup.Money(qty, _location));
				break;
			case Reward.Wood:
				GeneralStats.AddWood(qty);
				Show(popup => popup.Wood(qty, _location));
				break;
			case Reward.Shell:
				GeneralStats.AddHard(qty);
				Show(popup => popup.HardMoney(qty));
				break;
			case Reward.Skin:
				SkinMeta skin = seasonalSkin;
				skin.AddOne();
				bool newSkin = skin.state.content == -1;
				UIController.instance.queue.Add(() => {
					MelvovexAudio.WEvent("popup");
					PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, newSkin, false, false);
				});
				break;
		}
	}

	static void Show(Action<FishingPopup> _prepare)
	{
		UIController.instance.queue.Add(() => {
			MelvovexAudio.WEvent("popup");
			_prepare(PopupPool.Instance.ReusePopup<FishingPopup>());
		});
	}
}
