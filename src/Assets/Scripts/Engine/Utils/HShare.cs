using System;
using System.Collections;
using UnityEngine;

// Shares a popup (cat, skin or relic): the caller hides what must not show, HShare waits for the frame
// to be drawn (the screenshot), hands it to the native share sheet and calls back.
// The share sheet is a device that is not here: the share is logged and reported done.
public class HShare : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last HShare to wake is the one used.
    /// </summary>
    public static HShare instance;
    public static bool onshare = false;

    void Awake()
    {
        instance = this;
    }

    public void PrepareCatPopup(Action _callback, string _itemName)
    {
        StartCoroutine(Share(_callback, "cat", _itemName));
    }

    public void PrepareSkinPopup(Action _callback, string _itemName)
    {
        StartCoroutine(Share(_callback, "skin", _itemName));
    }

    public void PrepareRelicPopup(Action _callback, string _itemName)
    {
        StartCoroutine(Share(_callback, "relic", _itemName));
    }

    /// <summary>
    /// onshare stays true across the wait; WaitForEndOfFrame lets the frame with the caller's
    /// hidden parts be drawn before the share, and the callback runs after onshare is cleared.
    /// </summary>
    IEnumerator Share(Action _callback, string _kind, string _itemName)
    {
        onshare = true;
        yield return new WaitForEndOfFrame();
        Debug.Log("HShare: shared " + _kind + " " + _itemName + " " + SocialManager.gameUrl);
        onshare = false;
        if (_callback != null) _callback();
    }
}
