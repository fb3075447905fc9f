/*
 * Keeps a static list of open UI interfaces so the Android back key acts on the topmost one.
 * Screens push themselves with Stack, and Escape calls PopLast, which runs Back on the top entry.
 * ClearStack resets the list to the UIController root alone. Start calls it, and so does Update
 * whenever the menu is showing unfocused with any other count. Pops and index removals wait while
 * the UI animates, fades, is veiled, or shouldGoBack is false.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;


public class BackStackAndroid : MonoBehaviour
{
    public static BackStackAndroid Instance;

    /// <summary>
    /// Static, so the list is shared across the scene. Index 0 is meant to hold the UIController
    /// root.
    /// </summary>
    static List<Interface> stack = new List<Interface>();

    public static bool shouldGoBack = true;

    static bool CanGoBack
    {
        get
        {
            // Back actions are blocked while the UI is in an animation or fade state, while the
            // veil image is showing, and when the stack is empty.
            return stack.Count > 0 && shouldGoBack && UIController.uiState != UIState.Animation && UIController.uiState != UIState.AnimationStatic && UIController.uiState != UIState.Fade && !Veil.instance.veilImage.enabled;
        }
    }
    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        ClearStack();
    }

    // Update is called once per frame
    void Update()
    {
        if (UIController.uiState == UIState.Menu && !UIController.instance.focused && stack.Count != 1)
        {
			ClearStack ();
        }

        // Escape is ignored while the tutorial bubble panel is active.
        if (Input.GetKeyUp(KeyCode.Escape) && !NewTutorial.instance.tutorialBubblePanel.activeSelf)
        {
            PopLast();
        }

    }

    public static void Stack(Interface _interface)
    {
        stack.Add(_interface);
    }

    static void Log(string _title)
    {
        string _total = _title;

        foreach (Interface _master in stack)
        {
            _total = _total + "\n" + _master.name;
        }

        Debug.Log(_total);
    }

    public void PopLast()
    {
        if(CanGoBack)
        {
			// Calls Back on the top entry but does not remove it from the list.
			stack [stack.Count - 1].Back ();
        }
    }

    public static void RemoveAt(int index)
    {
        // Index 0 is never removed. RemoveLast on a one-entry stack passes 0 and does nothing, and
        // on an empty stack it passes -1 and also does nothing.
        if(CanGoBack && index > 0 && index < stack.Count) // the root UIController stays
        {
            stack.RemoveAt(index);
        }
    }


    public void ClearStack()
    {
        stack.Clear();
        stack.Add((Interface) UIController.instance);
    }

    public void PushOpenQuitPopUp()
    {
        // Pushes the root again, so the next PopLast calls Back on UIController itself.
        stack.Add((Interface)UIController.instance);
    }

    public void OpenQuitPopUp()
    {
        MelvovexAudio.WEvent("popup", 0, 1, 1);

		PopupPool.Instance.ReusePopup<QuitPopUp> ();
    }

    public static void RemoveLast()
    {
        RemoveAt(stack.Count - 1);
    }

}
