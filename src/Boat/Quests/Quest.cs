/*
 * Holds Inspector references for one quest entry's UI: checkbox, texts, icon, reward button and
 * progress bar.
 */
using UnityEngine;
using UI = UnityEngine.UI;

public class Quest : MonoBehaviour
{
    [Header("UI Quest Elements"), Space(15)]
    public GameObject checkBox;

    [Space(10)]
    public UI.Text titleText;
    public UI.Text descriptionText;

    [Space(10)]
    public UI.Image iconImage;
    public UI.Button rewardButton;

    public GameObject progressBar;
    public UI.Image progressBarImage;
    public UI.Text progressBarText;
}
