/*
 * Shows one of two GameObjects, onGO or offGO, as a switch's state; SwitchButton flips each one's
 * active flag independently of the other.
 */
using UnityEngine;

public class SliderButton : MonoBehaviour {

	public GameObject onGO;
	public GameObject offGO;

    public void SwitchButton()
    {
        onGO.SetActive(onGO.activeSelf ? false : true);
        offGO.SetActive(offGO.activeSelf ? false : true);
    }

    public void SwitchOnButton()
    {
        onGO.SetActive(true);
        offGO.SetActive(false);
    }

    public void SwitchOffButton()
    {
        onGO.SetActive(false);
        offGO.SetActive(true);
    }
}
