/*
 * Unity component that stores itself in a static instance, starts StaticAnalytics on Start, and
 * forwards app pause and resume to its session timer.
 */
using UnityEngine;

public class Analytics : MonoBehaviour
{
    public static Analytics instance;

    public Analytics()
    {
    }

    void Awake()
	{
        instance = this;
	}

    // Start is called before the first frame update
    void Start()
    {	
		StaticAnalytics.Initialize();
    }

	void OnApplicationPause(bool _pauseStatus)
	{
		if (_pauseStatus)
		{
			StaticAnalytics.LeftApplication();
		}
		else
		{
			StaticAnalytics.ReturnedApplication();
		}
	}
}
