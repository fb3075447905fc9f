// Stand-in for UnityEngine.UI layout and masking: CanvasScaler, HorizontalLayoutGroup, Mask and LayoutRebuilder keep their settings; no layout is computed.
namespace UnityEngine.UI
{
	public class CanvasScaler : EventSystems.UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	public class HorizontalLayoutGroup : EventSystems.UIBehaviour
	{
		public RectOffset padding = new RectOffset();
	}

	public class Mask : EventSystems.UIBehaviour { }

	public static class LayoutRebuilder
	{
		// Nothing is laid out here: the rectangles keep the sizes they were given.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
