/*
 * Runs a numbered tutorial whose step is saved in GeneralStats.tutorialPhase. Game code calls the
 * event methods, and most of them move the phase forward only from one expected step, so repeated
 * or out-of-order calls do nothing; OpenBoat is the exception and jumps to 19 from any step from 0
 * to 18. Initialize runs once on load and rewinds a step left half-done to one that can be
 * resumed. Update then polls the phase every frame to animate pointing hands, set veils and run
 * timed checks. Awake publishes the static instance that callers use.
 */
using System;
using UnityEngine;

public class Tutorial : MonoBehaviour {
    // Named values of GeneralStats.tutorialPhase (its steps are numbers 0-26; Done: not in the tutorial).
    public enum TutorialPhases { Done = -1, Start = 0, CloseQuests = 22 }
    /// <summary>
    /// Set only by Initialize when a phase of 0 or more is saved; until then Update does no
    /// per-phase work.
    /// </summary>
    private bool onProgress = false;
    public static int lastPhase = 0;
    private float upgradeCheckTimer = 0;
    public static Tutorial instance;
    /// <summary>
    /// Static. Phases 6, 12 and 16 set it true, and only the else branch of phase 16 sets it back
    /// to false.
    /// </summary>
    public static bool veilActive;
    public GameObject topMenu;
    public GameObject bottles;
    public GameObject bottomMenu;
    public GameObject allMenu;
    public GameObject menuButton;
    public GameObject mapQuestButton;
    public GameObject editBoatButton;
    public GameObject mapButton;
    public GameObject hand;
    public GameObject phase2Text;
    public GameObject phase3Text;
    public GameObject phase6Veil;
    public GameObject phase7Veil;
    public GameObject phase7Hand;
    public GameObject phase9Hand;
    public GameObject phase10Hand;
    public GameObject phase16Hand;
    public GameObject phase16Veil;
    public GameObject phase17Hand;
    public GameObject phase6hand;
    public GameObject phase21hand;
    public GameObject phase21Veil;
    public GameObject phase22hand;
    public GameObject phase22Veil;
    public GameObject popup;
    public Transform handPosStart;
    public Transform handPosEnd;

    /// <summary>
    /// Drives the phase 9 hand sweep and cycles from -1 up to 2.5.
    /// </summary>
    private float handAnimTime;
    private float readyCheckTimer;


    private bool showedKeepFishing;
    private bool phase12condition;
    private float notifTimer;

    void Awake() {
        instance = this;
    }

    public void Initialize() {
        // Resume mapping: 0-6 becomes 0 (then 2), 7 or 9 becomes 8, 10 or 11 becomes 11, 13 or 14
        // becomes 14, 16 or 17 becomes 19 if boat 0 is already upgraded and 16 otherwise, 20 or 22
        // becomes 20, and 23 or 24 becomes 25. Any other step is kept as it is.
        if (GeneralStats.tutorialPhase.content >= 0) {
            onProgress = true;
            if (GeneralStats.tutorialPhase.content <= 6) {
                // Restarting the first steps also clears the bottle count for the current zone.
                GeneralStats.bottlesFished.prefs[GeneralStats.currentZone.content].SetValue(0);
                GeneralStats.tutorialPhase.SetValue(0);
            }
            else if (GeneralStats.tutorialPhase.content == 7 || GeneralStats.tutorialPhase.content == 9) {
                GeneralStats.tutorialPhase.SetValue(8);
            }
            else if (GeneralStats.tutorialPhase.content == 10 || GeneralStats.tutorialPhase.content == 11) {
                GeneralStats.tutorialPhase.SetValue(11);
            }
            else if (GeneralStats.tutorialPhase.content == 13 || GeneralStats.tutorialPhase.content == 14) {
                GeneralStats.tutorialPhase.SetValue(14);
            }
            else if (GeneralStats.tutorialPhase.content == 16 || GeneralStats.tutorialPhase.content == 17) {
                if (GeneralStats.allBoats[0].state.content > 0) {
                    GeneralStats.tutorialPhase.SetValue(19);
                }
                else {
                    GeneralStats.tutorialPhase.SetValue(16);
                }


            }
            else if (GeneralStats.tutorialPhase.content == 20 || GeneralStats.tutorialPhase.content == 22) {
                GeneralStats.tutorialPhase.SetValue(20);
            }
            else if (GeneralStats.tutorialPhase.content == 23 || GeneralStats.tutorialPhase.content == 24) {
                GeneralStats.tutorialPhase.SetValue(25);
            }

            // A phase of 0, whether from a fresh start or from the rewind above, begins at step 2.
            if (GeneralStats.tutorialPhase.content == 0)
                GeneralStats.tutorialPhase.SetValue(2);

            PhaseChanged();
        }
    }
    
    public void PhaseChanged() {
    }

    void Update() {
        if (onProgress) {
            if (GeneralStats.tutorialPhase.content == 6) {
                phase6hand.SetActive(true);
                // The hand bobs up to 75 units down once per second; the same motion is used by
                // the other bobbing hands below.
                phase6hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
                veilActive = true;
            }
            if (GeneralStats.tutorialPhase.content == 8) {
                phase7Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
            }
            if (GeneralStats.tutorialPhase.content == 9) {
                // The hand slides from start to end while handAnimTime goes 0→1 (half a second)
                // and holds there until 1.5. It is then parked at (-20,-20) until 2.5, after which
                // it resets to -1, and Clamp01 keeps the hand at the start for another half
                // second.
                phase9Hand.transform.position = Vector3.Lerp(handPosStart.position, handPosEnd.position, Mathf.Clamp01(handAnimTime));
                handAnimTime += Time.deltaTime * 2;
                if (handAnimTime >= 1.5f) {
                    phase9Hand.transform.position = new Vector3(-20, -20);
                }
                if (handAnimTime > 2.5f)
                    handAnimTime = -1;
            }
            if (GeneralStats.tutorialPhase.content == 10) {
                phase10Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
            }
            if (GeneralStats.tutorialPhase.content == 11) {
                // notifTimer is not reset here and is also used by phase 24; from 3 seconds on,
                // the notification is hidden on every frame.
                notifTimer += Time.deltaTime;
                if (notifTimer >= 3) {
                    QuestNotification.instance.HideNotification();
                }
            }
            if (GeneralStats.tutorialPhase.content == 12) {
                // The hand and veil show only when the popup is closed, the main screen is up and
                // slot 0 has been seen ready.
                if (!popup.activeInHierarchy && UIController.uiState == UIState.Main && phase12condition) {
                    hand.SetActive(true);
                    hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
                    phase6Veil.SetActive(true);
                    veilActive = true;
                }
                else {
                    hand.SetActive(false);
                    phase6Veil.SetActive(false);
                }

                // The slot check runs about once a second, and once true, phase12condition stays
                // true.
                readyCheckTimer += Time.deltaTime;
                if (readyCheckTimer > 1) {
                    if (BottleSlots.instance.CheckSlotReady(0)) {
                        phase12condition = true;
                    }
                    readyCheckTimer = 0;
                }
            }
            if (GeneralStats.tutorialPhase.content == 15) {
                upgradeCheckTimer += Time.deltaTime;
                // Affordability is checked about once a second, not every frame.
                if (upgradeCheckTimer > 1) {
                    UpgradeCheck();
                    upgradeCheckTimer = 0;
                }
            }
            if (GeneralStats.tutorialPhase.content == 16) {
                // The hand and veil show only on the main screen with an empty UI queue; otherwise
                // they are hidden and the veil flag is cleared.
                if (UIController.uiState == UIState.Main && UIController.instance.queue.Count == 0) {
                    phase16Hand.SetActive(true);
                    phase16Veil.SetActive(true);
                    veilActive = true;
                    phase16Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
                }
                else {
                    phase16Hand.SetActive(false);
                    phase16Veil.SetActive(false);
                    veilActive = false;
                }
            }
            if (GeneralStats.tutorialPhase.content == 17) {
                phase17Hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
            }
            if (GeneralStats.tutorialPhase.content == 20) {
                if (!RelicPopup.instance.gameObject.activeSelf && UIController.uiState == UIState.Main) {
                    phase21hand.SetActive(true);
                    phase21hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
                }
                else {
                    phase21hand.SetActive(false);
                }
            }
            if (GeneralStats.tutorialPhase.content == 22) {
                phase22hand.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
            }
            if (GeneralStats.tutorialPhase.content == 24) {
                // The notification is shown once; 3 seconds of notifTimer later it is hidden and
                // EndNotif moves to 25.
                if (!showedKeepFishing && UIController.uiState == UIState.Main && UIController.instance.queue.Count <= 0) {
                    QuestNotification.instance.DoTutorialAnim();
                    QuestNotification.instance.TutorialText(Localization.GetText("tutorial", 6));
                    showedKeepFishing = true;
                }
                else if (showedKeepFishing) {
                    notifTimer += Time.deltaTime;
                    if (notifTimer >= 3) {
                        QuestNotification.instance.HideNotification();
                        EndNotif();
                    }
                }
            }
        }
        // Written every frame, even when the tutorial is not running.
        lastPhase = GeneralStats.tutorialPhase.content;
    }

    private void UpgradeCheck() {
        // Passes when zone 0's boat is already upgraded, or when its state is under 3 and both
        // costs for that state are affordable. For example, state 0 with a coin cost of 100 and
        // 120 coins, and a wood cost of 5 with 5 wood, moves the tutorial to 16.
        if ((GeneralStats.zoneMetas[0].boat.state.content > 0) ||
            (GeneralStats.zoneMetas[0].boat.state.content < 3 && GeneralStats.zoneMetas[0].boat.r_coinCosts[GeneralStats.zoneMetas[0].boat.state.content].content <= GeneralStats.coins.content && GeneralStats.zoneMetas[0].boat.r_woodCosts[GeneralStats.zoneMetas[0].boat.state.content].content <= GeneralStats.wood.content)) {
            // Even when affordable, the phase waits for the main screen and an empty UI queue.
            if (UIController.uiState == UIState.Main && UIController.instance.queue.Count <= 0) {
                GeneralStats.tutorialPhase.SetValue(16);
                PhaseChanged();
            }
        }
    }

    public void Fishing() {
        if (GeneralStats.tutorialPhase.content == 2) {
            GeneralStats.tutorialPhase.SetValue(3);
            PhaseChanged();
        }
    }

    public void Baited() {
        if (GeneralStats.tutorialPhase.content == 3) {
            GeneralStats.tutorialPhase.SetValue(4);
            PhaseChanged();
        }
    }

    public void Failed() {
        if (GeneralStats.tutorialPhase.content == 4) {
            // A failed catch at step 4 sends the player back to step 2 to fish again.
            GeneralStats.tutorialPhase.SetValue(2);
            PhaseChanged();
        }
    }

    public void Fished() {
        if (GeneralStats.tutorialPhase.content == 4) {
            GeneralStats.tutorialPhase.SetValue(6);
            PhaseChanged();
        }
    }

    public void OpenNowBuyed() {
        if (GeneralStats.tutorialPhase.content == 6) {
            GeneralStats.tutorialPhase.SetValue(7);
            PhaseChanged();
        }
    }

    public void BottleOppened() {
        if (GeneralStats.tutorialPhase.content == 12) {
            GeneralStats.tutorialPhase.SetValue(13);
            PhaseChanged();
        }
    }

    public void WoodMatsFished() {
        if (GeneralStats.tutorialPhase.content == 14) {
            GeneralStats.tutorialPhase.SetValue(15);
            PhaseChanged();
        }
    }

    public void SkinPopupClosed() {
        // Advances only when neither the closet pager nor the options board has a live instance.
        if (GeneralStats.tutorialPhase.content == 7 && ClosetPager.instance == null && OptionsBoard.instance == null) {
            GeneralStats.tutorialPhase.SetValue(8);
            PhaseChanged();
        }
    }

    public void OpenEditMenu() {
        if (GeneralStats.tutorialPhase.content == 8) {
            GeneralStats.tutorialPhase.SetValue(9);
            PhaseChanged();
        }
    }

    public void SkinEquiped() {
        if (GeneralStats.tutorialPhase.content == 9) {
            GeneralStats.tutorialPhase.SetValue(10);
            PhaseChanged();
        }
    }

    public void ClosedEditor() {
        if (GeneralStats.tutorialPhase.content == 10) {
            GeneralStats.tutorialPhase.SetValue(11);
            PhaseChanged();
        }
    }

    public void BottleFished() {
        if (GeneralStats.tutorialPhase.content == 11) {
            GeneralStats.tutorialPhase.SetValue(12);
            PhaseChanged();
        }
    }

    public void CatPopupClosed() {
        if (GeneralStats.tutorialPhase.content == 13) {
            GeneralStats.tutorialPhase.SetValue(14);
            PhaseChanged();
        }
    }

    public void EnterUpgradeMenu() {
        if (GeneralStats.tutorialPhase.content == 16) {
            GeneralStats.tutorialPhase.SetValue(17);
            PhaseChanged();
        }
    }

    public void BoatUpgrading() {
        if (GeneralStats.tutorialPhase.content == 17) {
            GeneralStats.tutorialPhase.SetValue(18);
            PhaseChanged();
        }
    }

    public void OpenBoat() {
        // Any running step from 0 to 18 jumps straight to 19, skipping the upgrade steps.
        if (GeneralStats.tutorialPhase.content <= 18 && GeneralStats.tutorialPhase.content >= 0) {
            GeneralStats.tutorialPhase.SetValue(19);
            PhaseChanged();
        }
    }

    public void GotRelic() {
        if (GeneralStats.tutorialPhase.content == 19) {
            // If the daily quest is already complete, the quest steps are skipped and the phase
            // goes to 24; otherwise it goes to 20.
            if (DailySystem.QuestCompleted()) {            
                GeneralStats.tutorialPhase.SetValue(24);
                PhaseChanged();
            }
            else if (GeneralStats.tutorialPhase.content == 19) {
                GeneralStats.tutorialPhase.SetValue(20);
                PhaseChanged();
            }
        }
    }

    public void OpenQuestMenu() {
        if (GeneralStats.tutorialPhase.content == 20) {
            // Goes from 20 straight to 22, skipping 21.
            GeneralStats.tutorialPhase.SetValue(22);
            PhaseChanged();
        }
    }

    public void GetQuestReward() {
        if (GeneralStats.tutorialPhase.content == 22) {
            GeneralStats.tutorialPhase.SetValue(23);
            PhaseChanged();
        }
    }

    public void CloseQuests() {
        if (GeneralStats.tutorialPhase.content == 23) {
            GeneralStats.tutorialPhase.SetValue(24);
            PhaseChanged();
        }
    }

    private void EndNotif() {
        if (GeneralStats.tutorialPhase.content == 24) {
            GeneralStats.tutorialPhase.SetValue(25);
            PhaseChanged();
        }
    }

    public void LvlUp() {
        if (GeneralStats.tutorialPhase.content == 25) {
            GeneralStats.tutorialPhase.SetValue(26);
            PhaseChanged();
        }
    }
}
