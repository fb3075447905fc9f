/*
 * Runs a credits screen in which one speech bubble is shown at a time. The bubbles advance on a
 * two-second timer, and a tap near a worker shows that worker's bubble instead. Start registers
 * the screen on the back stack, and Back restores the options canvas and the current zone before
 * destroying the credits canvas.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreditsBoard : Interface
{
    public static CreditsBoard instance;
    public GameObject optionsCanvas;
    public GameObject creditsCanvas;
    public Boat boat;
    public List<Cat> cats;
    public List<Skin> skins;

    public GameObject[] bubbles;
    public GameObject[] workers;
    public UnityEngine.UI.Text[] tags;

    float timer;
    int index;

    private void Awake()
    {
        instance = this;
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        optionsCanvas.SetActive(true);
        GameControl.instance.currentZone.gameObject.SetActive(true);
        base.Back();
        Destroy(creditsCanvas.gameObject);
    }

    /// <summary>
    /// Activates only the bubble at _index and hides the rest, calling SetActive only when a state
    /// actually changes. It resets the timer so the next automatic advance waits a full two
    /// seconds.
    /// </summary>
    private void Tick(int _index)
    {
        for (int i = 0; i < bubbles.Length; i++)
        {
            if (i == _index) { if (!bubbles[i].activeSelf) bubbles[i].SetActive(true); }
            else if (bubbles[i].activeSelf) bubbles[i].SetActive(false);
        }

        timer = 0;
    }

    private void OnEnable()
    {
        index = 0;
        Tick(index);
        for (int i = 0; i < tags.Length; i++) tags[i].text = "@" + SocialManager.GetTag(i);
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer > 2)
        {
            // The index wraps around; with 3 bubbles it goes 2 → 0.
            index = (index + 1) % bubbles.Length;
            Tick(index);
        }

        // Taps that land on UI elements are ignored, so buttons do not also switch bubbles.
        if (Input.GetMouseButtonDown(0)) { if (!UIController.IsPointerOverUIObject())
            {
                int index = -1;
                float closest = float.MaxValue;

                for (int i = 0; i < workers.Length; i++)
                {
                    float distance = Vector2.Distance(workers[i].transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition));
                    // Picks the nearest worker within 2 world units. If none is that close, index
                    // stays -1 and the bubble is left as it is. Workers and bubbles are paired by
                    // array index.
                    if (distance < 2 && distance < closest) { index = i; closest = distance; }
                }
            
            if (index != -1) Tick(index);
            }

        }
    }

    public void BubblePressed(int index)
    {
        SocialManager.UrlClickCredits(index);
    }

    void Start()
    {
        Suscribe();
    }

    public void CloseButton()
    {
        Back();
    }
}
