/*
 * Startup gate for the first scene. Awake asks Legal to refresh the remote consent text. Update
 * then waits for that refresh and for a 1.5 second countdown before it either spawns the consent
 * prefab or goes straight on. Going on runs the curtain, then loads the "main" scene additively
 * and shows load progress in tex. When loading completes, this object is destroyed and
 * Curtain.finished is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Belnoren;

public class InitEntry : MonoBehaviour
{
    public GameObject consent;
    public Curtain curtain;
    
        public Text tex;
    
    public static InitEntry instance = null;
    
    #pragma warning disable 0162
    
    private bool doneRef                = false;
    private bool doneShow               = false;
    
    private AsyncOperation async;
    
    public void Awake()
    {
        instance = this;
	    Legal.RefreshConsent(RefreshedConsent, gameObject, this);
    }
    
    private void RefreshedConsent()
    {
        doneRef = true;
    }
    
    private float time       = 1.5f;
    private float preProg    = -1;

	private void Update()
	{
		Application.targetFrameRate = 60;
		
		if (!doneShow)
		{
		    // Both conditions must hold, so a fast refresh still waits out the countdown and a
		    // slow one delays past it; doneShow makes this branch run once.
		    if (time < 0 && doneRef)
		    {
		        if (!Legal.Initialize() && !Legal.hideConsent)
	            {
	                Consent.onEnded = delegate()
	                {
	                    Proceed();
	                };
	                Instantiate(consent);
	            }
	            else Proceed();
	            
	            doneShow = true;
		    }
		    else time -= Time.deltaTime;
		}
		
			if (async != null && preProg != async.progress)
			{
				// Adds 9 and caps at 99 so the label never reads 100 before completion; for
				// example, progress 0.5 gives 50 + 9 = 59%.
				tex.text = "Loading... " + Mathf.Clamp(Mathf.FloorToInt(async.progress * 100) + 9, 0, 99) + "%";
				preProg = async.progress;
			}
	}
	
	private void OnDestroy()
	{
	    // Clears the static callback so a consent screen ending later cannot call Proceed on this
	    // destroyed object.
	    Consent.onEnded = null;
	}
	
	private void Proceed()
	{
	    curtain.Launch( delegate()
	        {
				async = SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
				async.completed += delegate(AsyncOperation a)
				{
					Destroy(gameObject);
					Curtain.finished = true;
				};
	        }
	    );
	}
}
