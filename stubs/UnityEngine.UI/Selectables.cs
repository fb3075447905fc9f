// Stand-in for UnityEngine.UI controls: Button (onClick calls its listeners when clicked while interactable), InputField (text, character limit, onEndEdit), ScrollRect (drags move its content).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color disabledColor;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f) };
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// A tap on the button: its listeners run if it is active and interactable.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && interactable) onClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit = new SubmitEvent();
		public int characterLimit;
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; if (characterLimit > 0 && m_Text.Length > characterLimit) m_Text = m_Text.Substring(0, characterLimit); }
		}
	}

	// Drags move the content (across only when horizontal); there is no inertia.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public bool horizontal = true;
		public Vector2 velocity;
		public float verticalNormalizedPosition;

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null || !IsActive()) return;
			content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, eventData.delta.y);
		}
	}
}
