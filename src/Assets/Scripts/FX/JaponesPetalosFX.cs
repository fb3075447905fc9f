/*
 * Shows the petal sprite except while the UI is in its animation state, and sets enabled only when
 * the value changes.
 */
using UnityEngine;

public class JaponesPetalosFX : MonoBehaviour
{
    public SpriteRenderer petalos;
    
    // Update is called once per frame
    void Update()
    {
        bool enabled = UIController.uiState != UIState.Animation;
        if (petalos.enabled != enabled)
        {
            petalos.enabled = enabled;
        }
    }
}
