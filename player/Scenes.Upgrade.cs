// The boat upgrade menu's pager: four pages, one UpgradePanel for each boat level, with their tabs.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// upgradePanelParent is set to the menu's own object, not the pager.
		/// </summary>
		static void UpgradePagerParts(UpgradeController _menu)
		{
			UpgradePager pager = New<UpgradePager>("Pager", _menu.transform);
			pager.upgradePanelParent = _menu.gameObject;
			ScrollRect scroll = pager.GetComponent<ScrollRect>();
			scroll.content = New<RectTransform>("Content", pager.transform);
			Fill(pager);
			for (int i = 0; i < 4; i++)
			{
				// Each page is a RectTransform child that gets an UpgradePanel added.
				UpgradePanel panel = Fill(New<RectTransform>("Level" + i, scroll.content).gameObject.AddComponent<UpgradePanel>());
				pager.upgradePanelList.Add(panel);
				Transform tab = New<Transform>("Tab" + i, pager.transform);
				pager.pageButtonsGO.Add(New<Image>("Button", tab).gameObject);
				pager.levelTextList.Add(New<Text>("Level", tab));
				pager.locksList.Add(New<Transform>("Lock", tab).gameObject);
				pager.pageSelectionImages.Add(New<Image>("Selection", tab));
			}
		}
	}
}
