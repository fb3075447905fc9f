using UnityEngine;

/// <summary>
/// Sets the canvas camera and closes the menu that owns this object.
/// </summary>
public class CanvasCameraSetter : MonoBehaviour
{
    public Canvas canvas;

    // Start is called before the first frame update
    void Start()
    {
        canvas.worldCamera = Camera.main;
    }

    public void CloseButton()
    {
        UIController.instance.ClosedMenu();
        // Moves the boat back to its parent's origin before this menu is destroyed.
        GameControl.instance.boat.gameObject.transform.localPosition = new Vector2(0, 0);
        Destroy(this.gameObject); 
    }
}
