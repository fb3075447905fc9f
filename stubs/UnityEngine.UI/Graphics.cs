// Stand-in for UnityEngine.UI graphics: Text keeps its text and look, Image its sprite, color and fill; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// Whether a screen point falls in the rectangle, seen through the canvas's camera (an overlay canvas: world units are pixels).
		internal bool Contains(Vector2 _screen)
		{
			Canvas canvas = GetComponentInParent<Canvas>();
			if (canvas == null || !canvas.isActiveAndEnabled || rectTransform == null) return false;
			Vector3 p = canvas.worldCamera != null ? canvas.worldCamera.ScreenToWorldPoint(_screen) : (Vector3)_screen;
			return rectTransform.rect.Contains(rectTransform.InverseTransformPoint(p));
		}
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		[SerializeField] float m_FillAmount = 1f;
	}
}
