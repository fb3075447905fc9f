/*
 * Base for pooled popups. Each time the pool reuses one, OnPopupReuse caches the original values
 * once and sets the container height and background for the chest-prize state. It then subscribes
 * and starts a short close cooldown that Update counts down. Back clears the flag that hides
 * bubble notifications.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup : Interface
{
    public bool active;
    public Image popupBackground;
    public Transform popupContainer;

    float containerOriginalPos;
    Color backgroundColorOrig;
    bool inited;

	protected float closeCooldown = 1f;

    public virtual void OnPopupReuse()
    {
        // Bubbles stay hidden until Back clears this flag.
        BubbleNotificationManager.dontShowBubbles = true;

        if (!inited)
        {
            inited = true;

            if (popupContainer != null)
            {
                containerOriginalPos = transform.position.y;
            }
            if (popupBackground != null)
            {
                backgroundColorOrig = popupBackground.color;
            }
        }

        if (popupContainer != null)
        {
            // The container's local y is one of two fixed positions, chosen by
            // UIController.chestPrize.
            popupContainer.transform.localPosition = new Vector3(popupContainer.transform.localPosition.x, UIController.chestPrize ? 103.8222f : -20.47999f, popupContainer.transform.localPosition.z);
        }

        if (popupBackground != null)
        {
            // The background turns transparent during a chest prize when there is no ClosetPager.
            // It does so too when a ClosetPager exists, the UI is in the PopUp state and
            // MenuFullScreen is not on the state stack. Otherwise the cached colour is restored.
            popupBackground.color = ((UIController.chestPrize && ClosetPager.instance == null) || (UIController.chestPrize && ClosetPager.instance != null && UIController.uiState == UIState.PopUp && !UIController.instance.stateStack.Contains (UIState.MenuFullScreen))) ? Color.clear : backgroundColorOrig;
        }

        Suscribe();
        // Reuse sets the cooldown to 0.5 seconds, half the initial 1 second.
        closeCooldown = 0.5f;
    }

    public virtual void Update()
    {
        if (closeCooldown > 0.0f) closeCooldown -= Time.deltaTime;
    }

    /// <summary>
    /// Deactivates instead of destroying, so the pool can hand the object out again.
    /// </summary>
    protected void Destroy()
    {
        gameObject.SetActive(false);
    }

    public override void Back()
    {
        BubbleNotificationManager.dontShowBubbles = false;
        base.Back();
    }
}
