/*
 * Pins up to four buttons beside the boat's box-cat slots every frame, and parks a button at (20,
 * 20) when its slot has no visible box cat or the UI is not in Main. The slot-1 button pulses and
 * can show patusa in zone 0 when one slot is unlocked; OpenPopup opens a BoxPopup for a slot from
 * Main.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BoxCatsHUD : MonoBehaviour
{
    public GameObject[] buttons;
    public float xOffset;
    public float yOffset;

    public Image patusa;

    public float patusaMovementScale;

    public static bool activatePatusa = false;

    void Update()
    {

        // Indexes buttons[0..3], so at least four buttons are required.
        for(int i=0; i < 4; i++) {
            if (GameControl.instance.boat != null && GameControl.instance.boat.slots.Length > i) {
                BoatSlot curSlot = GameControl.instance.boat.slots[i];
                if (curSlot.boxCat != null && curSlot.boxCat.instance.activeSelf && UIController.uiState == UIState.Main)
                {
                  // The x offset is scaled by the slot's localScale.x, so a mirrored slot puts the
                  // button on the other side.
                  buttons[i].transform.position = curSlot.transform.position + new Vector3(xOffset * curSlot.transform.localScale.x, 0,0) + new Vector3(0f, yOffset, 0f);
                  if(i == 1 && GeneralStats.currentZone.content == 0 && GeneralStats.SlotsUnlocked() == 1){
                    buttons[i].transform.localScale = Vector3.one * Mathf.Lerp(0.29952f, 0.44928f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f * 0.3744f, 0.3744f));
                    patusa.enabled = activatePatusa;
                  }else if(i == 1){
                    patusa.enabled = false;
                  }
                } else if (buttons[i].transform.position.x < 10) {
                    buttons[i].transform.position = new Vector3(20f,20f,0f);
                }
            } else if (buttons[i].transform.position.x < 10) {
                buttons[i].transform.position = new Vector3(20f,20f,0f);
            }
        }

        // Bobs between 0 and -75 * patusaMovementScale on a ping-pong of level time.
        patusa.transform.localPosition = new Vector3(0f, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75 * patusaMovementScale, 0f);
    }

    public void OpenPopup(int slot)
    {
        if(UIController.uiState == UIState.Main){
          MelvovexAudio.WEvent("popup");
          PopupPool.Instance.ReusePopup<BoxPopup>().Prepare(slot);
        }
    }
}
