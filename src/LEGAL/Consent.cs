using UnityEngine;

namespace Belnoren
{
	// Dialogo de consentimiento: sus botones llaman a Legal y se cierra al contestar
	public class Consent : MonoBehaviour
	{
	    public static System.Action onEnded = null;
	    
	    private bool asked, consented;
	    
	    private void Awake()
	    {
	        asked       = Legal.Initialize();
	        consented   = Legal.consented;
	    }
	    
	    public void HitConsent()    { Legal.HitConsent(); End(); }
	    public void HitNoConsent()  { Legal.HitNoConsent(); End(); }
	    public void HitMinor()      { Legal.HitMinor(); End(); }
	    
	    private void Update()
	    {
	        // Contestado desde fuera del dialogo
	        if (asked != Legal.Initialize() || consented != Legal.consented) End();
	    }
	    
	    private void End()
	    {
	        Destroy(gameObject);
	        asked = Legal.Initialize();
	        consented = Legal.consented;
	        if (onEnded != null) onEnded();
	    }
	}
}
