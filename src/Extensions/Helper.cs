/*
 * Extension method that checks only the direct children of a GameObject and returns component T
 * from the first child whose tag matches, or null.
 */
using UnityEngine;

public static class Helper
{
    public static T FindComponentInChildWithTag<T>(this GameObject parent,string tag) where T : Component
    {
        Transform t = parent.transform;
        foreach(Transform tr in t)
        {
            if(tr.tag == tag)
            {
                return tr.GetComponent<T>();
            }
        }
        return null;
    }
}
