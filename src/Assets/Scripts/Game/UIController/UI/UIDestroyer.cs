/*
 * Closes a menu: it marks the menu state hidden, notifies UIController, then destroys either the
 * object found by tag or the object it is given.
 */
using UnityEngine;

public class UIDestroyer : MonoBehaviour {

	public void DestroyByTag(string tag)
    {
        MenuController.menuState = MenuState.Hidden;
        UIController.instance.ClosedMenu();
        Destroy(GameObject.FindGameObjectWithTag(tag));
    }

    public void DestroyByGameObject(GameObject GO)
    {
        MenuController.menuState = MenuState.Hidden;
        UIController.instance.ClosedMenu();
        Destroy(GO);
    }

}
