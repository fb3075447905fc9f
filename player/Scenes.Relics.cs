// The relic album (one page a zone, from the shipped relics) and the map's parts: a zone card's locked and open faces,
// the menus that the level-up and relic popups open.
using System.Linq;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void MapAndRelicParts(MapController _map, RelicsPager1 _relics)
		{
			foreach (MapZoneUI card in _map.zoneUIs)
			{
				Under(card.lockedUI, card.lockedName, card.relicsBar, card.relicsBarText, card.unlockButton.transform, card.unlockPrice);
				Under(card.unlockedUI, card.unlockedName, card.timer.transform, card.upgradeImage.transform);
				Under(card.timer, card.timerText, card.timerTimeBar);
			}
			popups.Select(p => p.prefab.GetComponent<LevelPopup>()).First(p => p != null).mapMenu = _map.gameObject;

			_relics.relicsCanvas = _relics.gameObject;
			_relics.metaPages = Enumerable.Range(0, world.allMetas.Length).Select(zone =>
			{
				MetaList page = ScriptableObject.CreateInstance<MetaList>();
				page.name = "relics_" + world.allMetas[zone].name;
				page.allMetas = relicList.allMetas.Where(r => (int)((RelicMeta)r).zone == zone).ToArray();
				return page;
			}).ToList();
			_relics.dynamicUIPrefabs = _relics.metaPages.Select(p => New<Transform>(p.name, _relics.dynamicUIContainer).gameObject).ToList();
			foreach (PageFillerRelic page in new[] { _relics.pageFillerRelicA, _relics.pageFillerRelicB })
				page.itemTransformList = Enumerable.Range(0, RelicSystem.relicsPerZone).Select(i => Part<ScrollerCell>(page, "Cell" + i)).ToList();
			popups.Select(p => p.prefab.GetComponent<RelicPopup>()).First(p => p != null).relicMenu = _relics.gameObject;
		}

		static void Under(GameObject _parent, params Component[] _parts)
		{
			foreach (Component part in _parts) part.transform.SetParent(_parent.transform, false);
		}
	}
}
