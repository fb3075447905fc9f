/*
 * Shows a veil image and can hide it after a countdown run by Update. DisableVeil hides it at once
 * and cancels the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class Veil : MonoBehaviour
{
    public static Veil instance;
    public Image veilImage;
    private bool activeTimer;
    private float timer;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (activeTimer)
        {
            timer -= Time.deltaTime;
            // The test is strictly below zero, so a zero-second duration still shows the veil for
            // one frame.
            if (timer < 0)
            {
                veilImage.enabled = false;
                activeTimer = false;
            }
        }
    }

    public void ActiveVeilWithTimer(float seconds)
    {
        veilImage.enabled = true;
        activeTimer = true;
        timer = seconds;
    }

    public void DisableVeil()
    {
        veilImage.enabled = false;
        activeTimer = false;
    }
}
