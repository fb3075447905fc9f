// Stand-in for UnityEngine.EventSystems: the event system, pointer event data, raycast results and the handler interfaces that the game implements.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler { void OnScroll(PointerEventData eventData); }

	// Base of the UI components (MonoBehaviours).
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Start() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	// A pointer's state as the handlers get it: which pointer (touch id), where and how far it moved.
	public class PointerEventData
	{
		public int pointerId;
		public Vector2 position, delta, scrollDelta;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	// The scene's event system: the last one enabled is `current`.
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }

		// The UI under a screen position: every active graphic on an enabled canvas whose
		// rectangle holds the point; front first (what comes later in the hierarchy is drawn on top).
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			// Any canvas and graphic is hit here; Unity needs a GraphicRaycaster on the canvas and
			// raycastTarget on the graphic.
			foreach (UnityEngine.UI.Graphic g in FindObjectsOfType<UnityEngine.UI.Graphic>())
				if (g.isActiveAndEnabled && g.Contains(eventData.position))
					raycastResults.Insert(0, new RaycastResult { gameObject = g.gameObject });
		}
	}
}
