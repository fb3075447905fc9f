/*
 * Logs a marker line when a scroll event moves upward by more than half a unit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Dragger : MonoBehaviour, IScrollHandler
{
    public void OnScroll(PointerEventData eventData)
    {
        if(eventData.scrollDelta.y > .5f)
        {
            print("#### PARRIBA");
        }
    }
}
