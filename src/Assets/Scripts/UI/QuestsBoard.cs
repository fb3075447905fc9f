/*
 * Menu for the three daily quests, backed by DailySystem. Awake sets the timers, builds an icon
 * table indexed by quest level and quest type, and refreshes every quest. Start then subscribes
 * the menu to the back stack. OnQuestProgressUpdated is the refresh entry point: for each quest it
 * writes the title, description, progress and icon, and moves the claim button through three
 * states: in progress, claimable and collected. Closing goes through Back, which the CloseQuests
 * tutorial phase blocks and which otherwise destroys the quest canvas.
 */
using Belnoren;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuestsBoard : Interface
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened board.
    /// </summary>
    public static QuestsBoard instance;

    public Button[] currentQuestsButtons;
    public Quest[] currentQuests;

    public Image timerFillBackgroundImage;
    public Image inactiveTimerFillBackgroundImage;
    public Text timerTimeLeftText;
    public Text inactiveTimerTimeLeftText;
    public Canvas questCanvas;

    public GameObject activeChestTimerGO;
    public GameObject inactiveChestTimerGO;

    [Header("Reset texts")]
    public Text instructionText;
    public GameObject openMeTextGO;

    [Header("Reset Buttons")]
    public GameObject resetQuestsButtonGO;
    public Text resetNowText;
    public Text resetQuestText;
    public GameObject resetQuestsHardButtonGO;
    public Text resetNowHardText;
    public Text resetQuestHardText;
    public Text resetHardQuantityText;


    [Header("Icons")]
    public GameObject[] quest1Icons = new GameObject[2];
    public GameObject[] quest2Icons = new GameObject[3];
    public GameObject[] quest3Icons = new GameObject[4];
    /// <summary>
    /// Jagged table indexed by [quest level][quest type value], built in Awake from the three
    /// Inspector arrays.
    /// </summary>
    private GameObject[][] questsIcons;
    public GameObject chest;

    public GameObject[] iconsIdlePartents;
    public GelatinaStartFX gelatina;

    float updateUITimer;

    public Image[] currentQuestsButtonsImage;
    public Material greyScaleMaterial;
    public Image[] currentQuestsIconBackground;

    public Color normalIconBackgroundColor;
    public Color finishedIconBackgroundColor;

    private float idleTime;
    /// <summary>
    /// CloseOutside acts only once this value is at or below zero; Suscribe sets it to 0.5.
    /// </summary>
    private float closeCooldown = 1f;

    /// <summary>
    /// Per-quest animation time, fed into and returned from GameControl.Idle.
    /// </summary>
    private float[] idleTime2 = new float[3];

    private void Awake()
    {
        instance = this;

        questCanvas.worldCamera = Camera.main;
        // Fill is the elapsed share of the 43200 second (12 hour) window, clamped to 0..1; 21600
        // seconds elapsed gives 0.5.
        timerFillBackgroundImage.fillAmount = Mathf.Clamp((Tools.NowSeconds() - (float)DailySystem.startTime.content) / 43200, 0, 1);
        inactiveTimerFillBackgroundImage.fillAmount = Mathf.Clamp((Tools.NowSeconds() - (float)DailySystem.startTime.content) / 43200, 0, 1);

        // Remaining seconds are rounded up before formatting.
        timerTimeLeftText.text = GeneralStats.TimeLeftToString((long)Mathf.Ceil(DailySystem.startTime.content + 43200 - Tools.NowSeconds()));
        inactiveTimerTimeLeftText.text = GeneralStats.TimeLeftToString((long)Mathf.Ceil(DailySystem.startTime.content + 43200 - Tools.NowSeconds()));


        updateUITimer = 1;
        // Must be built before any UpdateQuestIcon call, which indexes this table.
        questsIcons = new GameObject[][]
            {   new GameObject[]{quest1Icons[0], quest1Icons[1]},
                new GameObject[]{quest2Icons[0], quest2Icons[1], quest2Icons[2], quest2Icons[3] },
                new GameObject[]{quest3Icons[0], quest3Icons[1], quest3Icons[2], quest3Icons[3] }
            };
  
        UpdateQuestIcon(0);
        Update();
        OnQuestProgressUpdated();

        questCanvas.worldCamera = Camera.main;

        Tutorial.instance.OpenQuestMenu();
    }

    public override void Suscribe()
    {
        // Registers with the Android back stack, so the back key reaches Back.
        BackStackAndroid.Stack(this);
        base.Suscribe();
        closeCooldown = .5f;
    }

    public override void Back()
    {
        // While the tutorial waits for the player to close quests, Back does nothing.
        if (GeneralStats.tutorialPhase.content != (int)Tutorial.TutorialPhases.CloseQuests)
        {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            UIController.instance.ClosedMenu();

            Tutorial.instance.CloseQuests();
            base.Back();
            // The canvas is destroyed only after base.Back has run.
            Destroy(questCanvas.gameObject);
        }
    }

    void Start()
    {
        Suscribe();
    }

    void Update()
    {
    }

    public void OnQuestProgressUpdated()
    {
        for (int a = 0; a < 3; a++)
        {
            // if quest not null (is not reset time) or reset button not active (stop updating if button shown)
            if (DailySystem.quests[a].content != -1 || !resetQuestsButtonGO.activeSelf)
            {
                UpdateQuestTitle(a);

                UpdateQuestDescription(a);

                UpdateQuestProgress(a);

                UpdateQuestIcon(a);
            }
        }

        UpdateCoinsColor();
    }

    public void UpdateQuestTitle(int level)
    {
        currentQuests[level].titleText.text = DailySystem.CurrentQuest(level).GetTitle();
    }

    public void UpdateQuestDescription(int level)
    {
        currentQuests[level].descriptionText.text = DailySystem.CurrentQuest(level).GetDescription();
    }

    public void UpdateQuestProgress(int _level)
    {
        // Shows "amount/target", for example "3/5".
        currentQuests[_level].progressBarText.text = DailySystem.questAmount[_level].content + "/" + DailySystem.CurrentQuest(_level).targetQuantityFinal;

        currentQuests[_level].progressBarImage.fillAmount = DailySystem.QuestProgress(_level);
        
        // Finished and uncollected quests show a checkbox and an active reward button. Collected
        // quests turn greyscale. Unfinished quests show the progress bar with a disabled button.
        if (DailySystem.QuestFinished(_level))
        {
            currentQuests[_level].checkBox.SetActive(true);
            currentQuests[_level].progressBar.SetActive(false);

            if (DailySystem.QuestCollected(_level))
            {
                UpdateButtons(_level, false, 1, false);
                // Comparing materials first avoids reassigning them, and the icon background color
                // changes together with the material.
                if (currentQuestsButtonsImage[_level].material != greyScaleMaterial)
                {
                    currentQuestsButtonsImage[_level].material = greyScaleMaterial;
                    currentQuestsIconBackground[_level].color = finishedIconBackgroundColor;
                }
            }
            else
            {               
                UpdateButtons(_level, true, 1, true);

                if (currentQuestsButtonsImage[_level].material != null)
                {
                    currentQuestsButtonsImage[_level].material = null;
                    currentQuestsIconBackground[_level].color = normalIconBackgroundColor;
                }
            }

        }
        else
        {
            currentQuests[_level].checkBox.SetActive(false);
            currentQuests[_level].progressBar.SetActive(true);
            UpdateButtons(_level, false, 1, false);

            if (currentQuestsButtonsImage[_level].material != null)
            {
                currentQuestsButtonsImage[_level].material = null;
                currentQuestsIconBackground[_level].color = normalIconBackgroundColor;
            }
        }
    }

    void UpdateQuestIcon(int level)
    {
        // Hides every icon in the row, skipping null entries.
        for(int a = 0; a < questsIcons[level].GetLength(0); a++)
        {
            if(questsIcons[level][a] != null)
            {
                questsIcons[level][a].SetActive(false);
            }
        }
        
        // A NULL quest shows the OpenGoldenChests icon, so each row needs entries up to the
        // largest quest type value it can hold.
        questsIcons[level][(DailySystem.quests[level].content != (int) QuestType.NULL) ? DailySystem.quests[level].content : (int) QuestType.OpenGoldenChests].SetActive(true);
    }
    
    private void UpdateButtons(int index, bool interactable, float alphaTarget, bool rewardButtonActiveState)
    {
        currentQuestsButtons[index].interactable = interactable;

        // Only the disabled color's alpha changes; every other tint stays as it was.
        currentQuestsButtons[index].colors = SetColorBlockAlpha(currentQuestsButtons[index].colors, alphaTarget);

        currentQuests[index].rewardButton.gameObject.SetActive(rewardButtonActiveState);
    }

    void RewardButtonsBreather()
    {
        // Active reward buttons pulse between 0.92 and 1.08 scale, and inactive ones reset to 1.
        for(int a = 0; a < currentQuests.Length; a++)
        {
            currentQuests[a].rewardButton.transform.localScale = (currentQuests[a].rewardButton.IsActive()) ? 
                Vector3.one * Mathf.Lerp(.92f, 1.08f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : Vector3.one;
        }
    }

    ColorBlock SetColorBlockAlpha(ColorBlock colorBlock, float targetAlpha)
    {
        // ColorBlock is a struct, so a modified copy is returned and the caller must assign it
        // back.
        ColorBlock retColor = colorBlock;
        retColor.disabledColor = new Color(retColor.disabledColor.r, retColor.disabledColor.g, retColor.disabledColor.b, targetAlpha);
        return retColor;
    }

    void AnimateCompleteQuestsIcons()
    {
        for(int a = 0; a < 3; a++)
        {
            // Only finished, uncollected quests idle-animate their icon holder; the others reset
            // their icon scale to one.
            if(DailySystem.QuestFinished(a) && !DailySystem.QuestCollected(a))
            {
                idleTime2[a] = GameControl.instance.Idle(iconsIdlePartents[a], questsIcons[a][(DailySystem.quests[a].content != (int)QuestType.NULL) ? DailySystem.quests[a].content : (int)QuestType.OpenGoldenChests].gameObject.transform.localScale.z, idleTime2[a], .98f, 1.05f, 2.5f);
            }
            else
            {
                questsIcons[a][(DailySystem.quests[a].content != (int)QuestType.NULL) ? DailySystem.quests[a].content : (int)QuestType.OpenGoldenChests].gameObject.transform.localScale = Vector3.one;
            }
        }
    }

    void AnimateFinalRewardChest()
    {
    }

    public void GetRewardOnClick(int questIndex)
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        // The reward is applied first, and then the button is disabled and hidden at once, without
        // waiting for a full refresh.
        DailySystem.instance.ApplyRewardQuest(questIndex);

        currentQuestsButtons[questIndex].interactable = false;

        currentQuestsButtons[questIndex].colors = SetColorBlockAlpha(currentQuestsButtons[questIndex].colors, .8f);
        currentQuests[questIndex].rewardButton.gameObject.SetActive(false);
    }

    public void SetChestActiveTimer(bool activeChestTimer)
    {
        // Exactly one of the two timer objects is active.
        activeChestTimerGO.SetActive(activeChestTimer);
        inactiveChestTimerGO.SetActive(!activeChestTimer);
    }

    public void ResetQuests()
    {
    }

    public void UpdateCoinsColor()
    {
        // The cost text turns red when the balance is below the next reset price.
        if (GeneralStats.hardCoins.content >= ResetPrice(DailySystem.hardResetTimes.content))
        {
            resetHardQuantityText.color = Color.white;
        }
        else
        {
            resetHardQuantityText.color = Color.red;
        }
    }

    /// <summary>
    /// Starts at 10 and doubles per earlier reset: 0 gives 10, 3 gives 80. Int arithmetic wraps
    /// once hardResetTimes exceeds 27.
    /// </summary>
    int ResetPrice(int hardResetTimes)
    {
        int price = 10;
        for (int a = 0; a < hardResetTimes; a++)
        {
            price *= 2;
        }
        return price;
    }

    public void HardResetQuests()
    {
    }

    public void CloseButton()
    {
        Back();
    }

    public void CloseOutside()
    {
        // Outside clicks are ignored while the cooldown is above zero.
        if (closeCooldown <= 0)
        {
            Back();
        }
    }
}
