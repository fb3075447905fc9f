using UnityEngine;

// A screen that the Android back key can close: each screen pushes itself on BackStackAndroid
// in its Suscribe override, and leaves the stack through Back.
public class Interface : MonoBehaviour
{
    public virtual void Suscribe()
    {
    }

    /// <summary>
    /// This pops the top entry, so a screen must be on top of the stack when it calls Back.
    /// </summary>
    public virtual void Back()
    {
        BackStackAndroid.RemoveLast();
    }
}
