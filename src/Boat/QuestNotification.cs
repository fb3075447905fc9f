/*
 * Slides a quest banner in and out. Update counts down a timer and, when it drops below zero, runs
 * the pending onEnd callback once. Each frame it also eases the panel toward y = -260 while shown
 * or y = 150 while hidden. LaunchNotification shows the banner for 2.5 s and then chains
 * HideNotification, which resets the flags 0.5 s later through OnCompleteHideNotif. The fast,
 * tutorial and menu paths set time to -1, so no callback fires, and they reset the flags directly.
 */
using System;
using UnityEngine;
using UI = UnityEngine.UI;

public class QuestNotification : MonoBehaviour
{
    public static QuestNotification instance;

    public RectTransform rt;

    public GameObject questMenu;

    public UI.Text descriptionText;
    public UI.Text quantityText;

    public UI.Image stateIndicator;

    [HideInInspector]
    public bool isComplete;

    public Color completeColor, incompleteColor;

    public UI.Image completeIndicatorImage;
    public UI.Image incompleteIndicatorImage;

    [HideInInspector]
    public bool isReady;

    public GameObject notificationGO;
    public UI.Text tutorialText;

    private float time;

    private float maxTime = 0.5f;

    public int index = -1;

    Action onEnd;

    bool show, showing;

    public QuestNotification(string descriptionText, string quantityText, bool isComplete)
    {
        this.descriptionText.text = descriptionText;
        this.quantityText.text = quantityText;
        this.isComplete = isComplete;
    }
    private void Awake()
    {
        instance = this;
    }
    public void Update()
    {
        // A negative time means no countdown is running.
        if (time >= 0)
        {
            time -= Time.deltaTime;
            if (time < 0)
            {
                if (onEnd != null)
                {
                    // onEnd is cleared before it is invoked, so a callback can install the next
                    // step without having it wiped. HideNotification does this when it chains
                    // OnCompleteHideNotif.
                    Action t = onEnd;
                    onEnd = null;
                    t();
                }
            }
        }

        // The lerp factor is 2·dt/maxTime on unscaled time, so the banner moves even when
        // timeScale is zero. With maxTime 0.5 and dt 0.016 the factor is 0.064 per frame. With
        // maxTime 0.02 it is 1.6, which Mathf.Lerp clamps to 1, so the banner snaps immediately.
        rt.anchoredPosition = new Vector2(0, Mathf.Lerp(rt.anchoredPosition.y, show ? -260 : 150, 2 * Time.unscaledDeltaTime * (1f / maxTime)));
    }
    public void LaunchNotification()
    {
        isReady = false;

        if (isComplete)
        {
            completeIndicatorImage.gameObject.SetActive(true);
            incompleteIndicatorImage.gameObject.SetActive(false);

            stateIndicator.color = completeColor;
        }
        else
        {
            completeIndicatorImage.gameObject.SetActive(false);
            incompleteIndicatorImage.gameObject.SetActive(true);

            stateIndicator.color = incompleteColor;
        }

        show = true;
        maxTime = 0.5f;
        // The banner stays visible for 2.5 s before the hide starts.
        time = 2.5f;
        onEnd = delegate ()
        {
            HideNotification();
        };

        // The tutorial text and the notification content share the banner, and only one of them is
        // active at a time.
        if (tutorialText.gameObject.activeSelf)
            tutorialText.gameObject.SetActive(false);

        if (!notificationGO.activeSelf)
            notificationGO.SetActive(true);
    }

    public void HideNotification()
    {
        show = false;
        maxTime = 0.5f;
        time = 0.5f;
        onEnd = delegate ()
        {
            OnCompleteHideNotif();
        };
    }

    public void DoTutorialAnim()
    {
        show = true;
        maxTime = 0.5f;
        time = -1;
        OnCompleteHideNotif();
    }

    public void TutorialText(string text)
    {
        tutorialText.text = text;

        if (!tutorialText.gameObject.activeSelf)
            tutorialText.gameObject.SetActive(true);

        if (notificationGO.activeSelf)
            notificationGO.SetActive(false);
    }

    void OnCompleteHideNotif()
    {
        isReady = false;
        isComplete = false;
        UIController.instance.delayedNotifications = false;
    }

    public void FastHideNotification()
    {
        if (notificationGO.activeSelf)
        {
            show = false;
            maxTime = 0.02f;
            time = -1;
            OnCompleteHideNotif();
        }
    }


    public void OpenQuestMenu()
    {
        // The menu opens only while the notification content is visible. During fishing, the
        // reduce phase must not be Prev. The UI must also not be in either animation state.
        if (notificationGO.activeSelf)
            if (Fishing.ingame && Fishing.reducePhase != ReducePhase.Prev || !Fishing.ingame)
                if (UIController.uiState != UIState.AnimationStatic && UIController.uiState != UIState.Animation)
                {
                    show = false;
                    maxTime = 0.2f;
                    time = -1f;
                    OnCompleteHideNotif();
                    if (UIController.instance.focused && CatUIController.instance != null) CatUIController.instance.ExitFocus();
                    GameControl.instance.OpenStore(Market.MarketSource.QuestNotif);
                    // Fishing is shut down after the store opens, unless the reduce phase is Prev.
                    if (Fishing.instance != null && Fishing.reducePhase != ReducePhase.Prev) Fishing.instance.ShutDown();
                }
    }
}
