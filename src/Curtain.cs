using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class Curtain : MonoBehaviour {
	/// <summary>
	/// Length in seconds of the start phase; the water levels rise over this span.
	/// </summary>
	private const float startTime = 3f;
	private const float minMiddleTime = 2f;
	private const float maxMiddleTime = 12f;
	private const float endTime = 2.25f;
	private float time;
	/// <summary>
	/// Local y of the water levels when off screen; the start phase lerps from here to 0, and the
	/// end phase lerps back.
	/// </summary>
	private const float dist = -15.6f;
	private float dist2 = 8.94f;

	public Transform[] wLevels;
	public Transform[] waves;
	public Transform allContainer;
	public Transform logo;
	public AnimationCurve startCurve;
	public AnimationCurve endCurve;
	public AnimationCurve endCurveLogo;

	/// <summary>
	/// Static flag set outside this class; the middle phase waits for it before the curtain opens.
	/// </summary>
	public static bool finished = false;
	public static Curtain instance;
	public Text tex;
	public Canvas loadingCanvas;

    #region Step 0: Start

    /// <summary>
    /// A value of -1 keeps Update idle until Launch sets it to 0; it then steps through 0, 1 and 2.
    /// </summary>
    private int step = -1;
	private Action middleAction;

	public void Launch(Action _middleAction)
	{
		instance = this;
		step = 0;
		time = startTime;
		finished = false;
		middleAction = _middleAction;
		logo.localScale = Vector3.one;
	}
	
	// Update is called once per frame
	void Update () {
		switch (step) {
			case 0: StartPhase (); break;
			case 1: MiddlePhase (); break;
			case 2: EndPhase (); break;
		}
	}

	private void StartPhase()
	{
		time -= Time.deltaTime;
		// k runs from 0 to 1 over startTime; for example, time 1.5 gives k 0.5.
		float k = Mathf.Clamp01(1f - time / (startTime));

		float w = 0.03f;
	
		for (int i=0; i<4; i++) {
			// Each level lags by w, so level 0 leads; for example, k 0.5 and i 3 give (0.5 - 0.09)
			// / 0.88 ≈ 0.47.
			float localK = (k - i*w) / (1f - 4f * w);
			float pos = Mathf.LerpUnclamped (dist, 0f, startCurve.Evaluate(localK));
			wLevels[i].localPosition = new Vector3(0f, pos);
		}

		logo.transform.localPosition = wLevels [3].localPosition;

		if (time < 0f) {
			step++;
			time = 0f;
			// middleAction runs once, at the moment the start phase ends.
			if (middleAction != null) middleAction ();

			tex.color = new Color (1f, 1f, 1f, 0.7f);
		}

		LateralWater ();
	}

    #endregion

    #region Step 1: Middle Phase

    private void MiddlePhase()
	{
		time += Time.deltaTime;
		// The curtain stays closed for at least minMiddleTime and until finished is true.
		if (time > minMiddleTime && finished) {
			step++;
			time = endTime;
			tex.color = new Color (1f, 1f, 1f, 0f);
		}
        if (time < 0f) {
            step++;
            time = minMiddleTime;
            time = endTime;

            tex.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    #endregion

    #region Step 2: End

    private void EndPhase()
	{
		time -= Time.deltaTime;
		// With endTime 2.25, k goes from 0 at time 2.25 to 1 at 0.25; for example, time 1.25 gives
		// k 0.5.
		float k = Mathf.Clamp01(1f - (time - (endTime - 2f)) / 2f);
		float kLogo = Mathf.Clamp01(1f - time / 0.65f);

		float w = 0.03f;

		for (int i=0; i<4; i++) {
			// The stagger is reversed, so level 3 leaves first.
			float localK = (k - (3-i)*w) / (1f - 4f * w);
			float pos = Mathf.LerpUnclamped (0f, dist, endCurve.Evaluate(localK));
			wLevels[i].localPosition = new Vector3(0f, pos);
		}

		logo.localScale = Vector3.one * endCurveLogo.Evaluate (kLogo);

		if (time < 0.95f && UIController.uiState == UIState.PreGame && !Director.instance.eventSystem.activeSelf)
			UIController.instance.PopupRoutine ();

		if (time < 0.1f && !Director.instance.eventSystem.activeSelf && UIController.uiState == UIState.PreGame)
			Director.instance.StartGame ();

		if (time < 0f) {
			if (IntroFX.instance != null)
				IntroFX.instance.Startup ();
			// Destroying this object stops Update, so this block runs only once.
			Destroy (gameObject);
			Destroy(loadingCanvas.gameObject);
		}

		LateralWater ();
	}

    #endregion

    #region LateralWater

    private void LateralWater()
	{
		for (int i=0; i<4; i++) {
			// Level i moves at 1.5 * (3 - i) units per second, so level 3 stays still; waves holds
			// two entries per level.
			Vector3 mov = 1.5f * Vector3.right * Time.deltaTime * (3-i);
			waves[2*i].position += mov;
			waves[2*i + 1].position += mov;
		}

		for (int i=0; i<waves.Length; i++) {
			// Wrapping by 2 * dist2 keeps each wave's x between -dist2 and dist2.
			if (waves [i].position.x > dist2) {
				waves [i].position -= Vector3.right * 2f * dist2;
			}
			if (waves [i].position.x < -dist2) {
				waves [i].position += Vector3.right * 2f * dist2;
			}
		}
	}

    #endregion
}
