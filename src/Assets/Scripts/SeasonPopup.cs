/*
 * Shows the monthly season popup with a localized title, the month's date range, and two
 * mannequins wearing that month's seasonal skins. PrepareForSeason borrows the skins and
 * mannequins from SailorPool, and Back returns them and clears the references, leaving the popup
 * ready to be prepared again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SeasonPopup : Popup
{
	public static SeasonPopup instance;

	public Text titleText;

	public Transform catContainer1, catContainer2;

	public Canvas canvas;

	public Text seasonDateText;
	void Awake()
	{
		instance = this;
		canvas.worldCamera = Camera.main;
		// Saved so OnPopupReuse can undo any ForceSortingOrder from a previous use.
		initialSorting = canvas.sortingOrder;
	}

	private Cat cat1, cat2;
	private Skin skin1, skin2;

	int initialSorting;

    public ParticleSystem confeti;

	public override void OnPopupReuse()
	{
		ForceSortingOrder(initialSorting);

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
		SailorPool.ReturnSailor(cat1, skin1);
		SailorPool.ReturnSailor(cat2, skin2);
		// Cleared so a later Back has nothing left to return; ReturnSailor skips null arguments.
		cat1 = null; skin1 = null; cat2 = null; skin2 = null;

		gameObject.SetActive(false);
		active = false;
		base.Back();
	}

	public void ForceSortingOrder(int order)
	{
		canvas.sortingOrder = order;
	}

	public void PrepareForSeason()
	{
		titleText.text = Localization.GetText("season_popup", DateTime.Now.Month +2);
		string seasonStartDay = string.Empty;
		string seasonEndDay = string.Empty;
		var seasonEndDayInt = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
		// Language 0 gets ordinal suffixes: a 31-day month gives 1st to 31st, while 28, 29 and 30
		// take th. Language 1 uses plain numbers, and other languages leave both strings empty.
		if (Options.language.content == 0)
		{
			if(seasonEndDayInt %10 == 1)
			{
				seasonEndDay = seasonEndDayInt + "st";
			} else
			{
				seasonEndDay = seasonEndDayInt + "th";
			}
			seasonStartDay = "1st";
		} else if (Options.language.content == 1)
		{
			seasonStartDay = "1";
			seasonEndDay = string.Empty + seasonEndDayInt;
		}
		// Month names are indexed from 0, so March reads entry 2.
		seasonDateText.text = Localization.GetText("season_popup", 2).Replace("{0}", seasonStartDay).Replace ("{1}",seasonEndDay).Replace("{2}", Localization.GetText("months", DateTime.Now.Month - 1));

		// There are two seasonal skins per month, at (month - 1) * 2 and the next index, so March
		// uses entries 4 and 5.
		skin1  = SailorPool.GetSkin(GameControl.instance.seasonalSkins[(DateTime.Now.Month - 1) * 2]);
		cat1 = SailorPool.GetManiqui();
		cat1.SetupSkin(skin1);
		cat1.transform.SetParent(catContainer1);
		// One above the canvas order so the mannequin draws over the popup.
		cat1.SetupOrder(canvas.sortingOrder + 1);
		cat1.SetupLayer(canvas.sortingLayerName);
		cat1.transform.localScale = Vector3.one;
		cat1.transform.localPosition = Vector3.zero;

		

		skin2 = SailorPool.GetSkin(GameControl.instance.seasonalSkins[(DateTime.Now.Month -1)* 2 + 1]);
		cat2 = SailorPool.GetManiqui();
		cat2.SetupSkin(skin2);
		cat2.transform.SetParent(catContainer2);
		cat2.SetupOrder(canvas.sortingOrder + 1);
		cat2.SetupLayer(canvas.sortingLayerName);
		cat2.transform.localScale = Vector3.one;
		cat2.transform.localPosition = Vector3.zero;
        confeti.gameObject.SetActive(true);

        MelvovexAudio.WEvent("open_gacha");
        MelvovexAudio.WEvent("open_gacha_wee");
        MelvovexAudio.WEvent("open_gacha_new");

    }

	public void Close()
	{
		Back();
	}

	public void CloseOutside()
	{
		// closeCooldown comes from Popup; a tap outside is ignored until it reaches zero, while
		// Close always closes.
		if(closeCooldown <= 0)
		{
			Back();
		}
	}
}
