/*
 * A quit confirmation popup that keeps a static Instance and hooks into the Android back stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuitPopUp : Popup
{
    public static QuitPopUp Instance;

    void Awake()
    {
        Instance = this;
    }

    public void QuitGame()
    {
        // Play the button sound on button press
        MelvovexAudio.WEvent("button");
        Application.Quit();
    }

    override public void Suscribe(){
        // Registers on the back stack before the base subscription runs.
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }
    public override void Back(){
        // Play the button sound on close menu
        MelvovexAudio.WEvent("button");
        // Closing clears the whole back stack and queues the quit popup to open again on the next
        // back press. It then closes the menu and resets the coin pool.
        BackStackAndroid.Instance.ClearStack();
        BackStackAndroid.Instance.PushOpenQuitPopUp();
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void CloseQuitPopup()
    {
        Back();
    }

    public void CloseOutside()
    {
        if( closeCooldown <= 0 )
        {
            Back();
        }
    }
}
