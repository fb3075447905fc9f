// Stand-in for UnityEngine's UI roots (Canvas, CanvasGroup, RectOffset): plain holders of their sorting, camera, alpha and flags.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public int sortingOrder, sortingLayerID;
		public bool overrideSorting;
		public string sortingLayerName { get { return SortingLayers.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayers.NameToID(value); } }
		// Order of the sorting layer among the layers (the later a layer was first named, the higher).
		public int cachedSortingLayerValue { get { return sortingLayerID; } }
		// A screen-space canvas covers the screen.
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}

	public class RectOffset
	{
		public int left;
	}
}
