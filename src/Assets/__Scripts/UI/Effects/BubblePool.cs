/*
 * Pools Bubble objects under this transform. A bubble is reused when its active flag is false, and
 * a new prefab instance is made only when none is free. ResetPool returns all bubbles by clearing
 * the flag, reparenting them and moving them offscreen. Hide and Show set the static hide flags
 * shared with the rest of the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubblePool : MonoBehaviour
{
    public static BubblePool instance = null;

    public static bool hideBubbles;
    public static bool hideAll;

    private List<Bubble> bubbles;
    public GameObject bubblePrefab;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        if (bubbles == null) bubbles = new List<Bubble>();
    }

    public Bubble GetBubble()
    {
        Bubble newBubble = null;
        // Linear scan: returns the first inactive bubble, so pool order decides which one is
        // reused.
        foreach (Bubble b in bubbles)
        {
            if (!b.active)
            {
                newBubble = b;
                break;
            }
        }
        if (newBubble == null)
        {
            newBubble = Instantiate(bubblePrefab, gameObject.transform).GetComponent<Bubble>();
            newBubble.pool = gameObject;
            bubbles.Add(newBubble);
            
        }

        newBubble.active = true;
        return newBubble;
    }

    public void ResetPool()
    {
        if (bubbles == null) bubbles = new List<Bubble>();
        foreach (Bubble b in bubbles)
        {
            b.active = false;
            b.transform.SetParent(transform);
            // Parks returned bubbles at (-30, -30), out of view.
            b.transform.position = new Vector3(-30, -30, 0);
        }
    }

    public void Hide()
    {
        hideAll = true;

        foreach (Bubble b in bubbles)
        {
            // Only bubbles currently in use have their canvas turned off.
            if (b.active) b.canvas.enabled = false;
        }
    }

    public void Show(bool force = false)
    {
        // Clears both static flags only; it does not turn bubble canvases back on.
        hideBubbles = false;
        hideAll = false;
    }
}
