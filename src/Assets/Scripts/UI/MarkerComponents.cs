/*
 * Toggles a group of Images together; the cached flag skips the loop when the requested state is
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarkerComponents : MonoBehaviour
{
    public Image[] components;

    bool visible = true;

    public void SetVisible(bool _visible)
    {
        if(visible != _visible)
        {
            foreach(Image img in components)
            {
                img.enabled = _visible;
            }

            visible = _visible;
        }
    }
}
