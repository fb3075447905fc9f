// The bottle slots' widgets as the scene nests them: each slot's timer, its prices on their buttons, its "Open!" button,
// the popup's texts inside the popup, so the screen shows only what is open; the floating bottle's course over the visible sea.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void BottleParts()
		{
			BottleSlots s = Object.FindObjectOfType<BottleSlots>();
			for (int i = 0; i < 3; i++)
			{
				s.timeText[i].transform.SetParent(s.timeGO[i].transform, false);
				s.buyNowButtonsText[i].transform.SetParent(s.buyNowButtons[i].transform, false);
				s.unlockNowButtonsText[i].transform.SetParent(s.unlockNowButtons[i].transform, false);
				LocalizedText open = New<Text>("openLabel" + i, s.openButtons[i].transform).gameObject.AddComponent<LocalizedText>();
				open.index = "interface";
				open.id = 12;
			}
			s.popupTimeText.transform.SetParent(s.popupTimeGO.transform, false);
			s.popupBuyText.transform.SetParent(s.popupBuyNowButton.transform, false);
			s.popupUnlockPrice.transform.SetParent(s.popupUnlockNowButton.transform, false);
			foreach (Component c in new Component[] { s.popupTitle, s.popupText, s.popupTimeGO.transform, s.popupBuyNowButton.transform, s.popupUnlockNowButton.transform,
				s.popupSpeedUpVideoButton.transform, s.throwButton.transform, s.popupCloseButton.transform })
				c.transform.SetParent(s.popup.transform, false);
			BottleSystem bottle = Object.FindObjectOfType<BottleSystem>();
			bottle.worldLimit = 2.8f;
			bottle.xSpeed = 0.07f;
			bottle.ySpeed = 2f;
			bottle.yAmplitude = 0.05f;
		}
	}
}
