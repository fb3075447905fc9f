// The relic album (one page a zone, from the shipped relics) and the map's parts: a zone card's locked and open faces,
// the menus that the level-up and relic popups open.
// World layout (camera centred on the origin, 192 px a unit): the map's zones in bands 1.25 high from the top (zone i at y 1800 - 240 i px);
// an album page's 24 cells in rows of 4 from the top left, cell i tapped at (136.8 + 268.8 (i % 4), 1632 - 230.4 (i / 4)) px.
using System.Linq;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void MapAndRelicParts(MapController _map, RelicsPager1 _relics)
		{
			// a zone's four corners, counter-clockwise
			for (int i = 0; i < 8; i++)
			{
				Transform[] corners = (Transform[])typeof(MapController).GetField("zone" + i).GetValue(_map);
				for (int j = 0; j < 4; j++) corners[j].localPosition = new Vector3(j == 1 || j == 2 ? 3f : -3f, 5f - 1.25f * (j < 2 ? i + 1 : i), 0f);
			}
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
			_relics.pageFillerRelicA = PageOfCells<PageFillerRelic>(_relics, "PageA", 3f, false, RelicSystem.relicsPerZone);
			_relics.pageFillerRelicB = PageOfCells<PageFillerRelic>(_relics, "PageB", 3f, false, RelicSystem.relicsPerZone);
			popups.Select(p => p.prefab.GetComponent<RelicPopup>()).First(p => p != null).relicMenu = _relics.gameObject;
		}

		static void Under(GameObject _parent, params Component[] _parts)
		{
			foreach (Component part in _parts) part.transform.SetParent(_parent.transform, false);
		}
	}
}
