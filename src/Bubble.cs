/*
 * Holds the UI pieces of a pooled seat bubble, which BoatSlot binds and updates, and forwards taps
 * to the bound seat.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bubble : MonoBehaviour {
    public Canvas canvas;
    public bool active;
    public long currentText = -1;
    public GameObject pool;
    public CanvasGroup relicNotification;
    public Image state;
    public Image state2;
    public Sprite[] stateSprites;
    public Sprite[] stateSprites2;
    public GameObject stateBubble;

    public BoatSlot slot;

    /// <summary>
    /// Does nothing while no seat is bound.
    /// </summary>
    public void Tap()
    {
        if(slot != null)
        {
            slot.CatPressed();
        }
    }
}
