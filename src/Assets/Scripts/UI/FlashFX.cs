/*
 * Drives one full-screen white Image for three effects: a quick Flash, a Photo flash with a share
 * veil, and a Fade in and out. Update advances each effect's timer on its own. Photo also starts a
 * 3 second unscaled timer that hides the veil and runs its callback once, unless EndVeil clears
 * the callback first. Fade sets the UI state to Fade and calls onHalfTime once, when the fade
 * passes its midpoint.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashFX : MonoBehaviour
{
    public Image sr;
    float time;
    const float maxTime = .75f;
    const float maxTimePhoto = .5f;
    float fadeTime;
    float maxFadeTime;
    System.Action onHalfTime;

    public Image shareVeil;

    System.Action endSafeVeil;
    float safeveilTimer;

    public void Flash()
    {
        sr.color = Color.white;
        sr.enabled = true;
        time = maxTime;
    }

    public void Photo(System.Action _endSafeVeil)
    {
        safeveilTimer = 3;
        sr.color = Color.white;
        sr.enabled = true;
        time = maxTimePhoto;
        endSafeVeil = _endSafeVeil;
        shareVeil.enabled = true;
    }

    public void Fade(float _time, System.Action _onHalfFade)
    {
        onHalfTime = _onHalfFade;
        sr.color = new Color(1, 1, 1, 0);
        sr.enabled = true;
        maxFadeTime = _time;
        fadeTime = _time;
        UIController.uiState = UIState.Fade;
    }

    public void EndVeil()
    {
        shareVeil.enabled = false;
        endSafeVeil = null;
    }

    private void OnDestroy()
    {
        endSafeVeil = null;
        onHalfTime = null;
    }

    public void Update()
    {
        if (safeveilTimer > 0)
        {
            // Unscaled time keeps the veil timer running even when the time scale is zero.
            safeveilTimer -= Time.unscaledDeltaTime;
            if (safeveilTimer <= 0 && shareVeil.enabled)
            {
                shareVeil.enabled = false;
                if(endSafeVeil != null)
                {
                    endSafeVeil();
                    endSafeVeil = null;
                }
            }
        }

        if (time > 0)
        {
            time -= Time.deltaTime;
            // Alpha divides by maxTime even for a Photo, so a photo flash starts near 0.67 alpha
            // (0.5 / 0.75) and reaches zero after 0.5 s.
            float val = time / maxTime;
            sr.color = new Color(1, 1, 1, val);

            if (time <= 0)
            {
                sr.enabled = false;
            }
        }

        if (fadeTime > 0)
        {
            float prevFade = fadeTime;
            fadeTime -= Time.deltaTime;

            // The callback fires only on the frame whose step crosses the 0.5 ratio, so once per
            // Fade.
            if ((prevFade / maxFadeTime) > 0.5f && (fadeTime / maxFadeTime) <= .5f && onHalfTime != null)
            {
                onHalfTime();
            }

            float colTime = maxFadeTime * .5f;
            // Alpha rises from 0 to 1 over the first half and falls back over the second; with
            // _time = 2, fadeTime 1.5 and fadeTime 0.5 both give 0.5.
            float col = (fadeTime > colTime) ? (1 - (fadeTime - colTime) / colTime) : (fadeTime / colTime);
            sr.color = new Color(1, 1, 1, col);

            if (fadeTime <= 0)
            {
                sr.enabled = false;
            }
        }
    }
}
