/*
 * Blinks one or two eyes by squashing their y scale and swapping to the closed-eye sprites. A
 * countdown alternates between closed and open phases. A close normally lasts 0.1 seconds, with a
 * 10 percent chance of a 2-second close. A reopen waits 1 to 3 seconds, or only 0.2 seconds when
 * lastBlink is set and a 20 percent roll succeeds.
 */
using UnityEngine;

public class PulpoBlinkFX : MonoBehaviour
{
    public Transform[] eyes;
    public SpriteRenderer[] eyesRd;
    public SpriteRenderer[] eyesClosedRd;
    float blinkTime = 0;
    const float blinkTimeMax = 0.1f;
    bool lastBlink = false;
    bool open = true;
    float openProg = 1f;

    // Update is called once per frame
    void Update()
    {
        blinkTime -= Time.deltaTime;
        if (blinkTime < 0)
        {
            if (open)
            {
                float rand = UnityEngine.Random.value;
                // blinkTimeMax doubles as the 10 percent chance of the long 2-second close, which
                // also clears lastBlink.
                if (rand < blinkTimeMax)
                {
                    lastBlink = false;
                    blinkTime = 2;
                }
                else
                {
                    lastBlink = !lastBlink;
                    blinkTime = blinkTimeMax;
                }
                open = false;
            }
            else
            {
                float rand = UnityEngine.Random.value;
                if (lastBlink && rand < 0.2f)
                {
                    blinkTime = 0.2f;
                }
                else
                {
                    blinkTime = UnityEngine.Random.Range(1.0f, 3f);
                }
                open = true;
            }
        }

        // openProg eases toward 1 or 0 at 20 × deltaTime, so the eye shrinks over a few frames
        // rather than snapping.
        openProg = Mathf.Lerp(openProg, open ? 1f : 0f, Time.deltaTime * 20);

        // The y scale is openProg × the z scale, so z holds the fully open height and x is left
        // unchanged.
        eyes[0].localScale = new Vector3(eyes[0].localScale.x, openProg * eyes[0].localScale.z, eyes[0].localScale.z);
        // Below 0.3 the open sprite is hidden and the closed one is shown.
        bool active = openProg > 0.3f;
        eyesRd[0].enabled = active;
        eyesClosedRd[0].enabled = !active;

        // All three arrays need at least one entry, and a second eye is handled only when eyes has
        // two.
        if (eyes.Length > 1)
        {
            eyes[1].localScale = new Vector3(eyes[1].localScale.x, openProg * eyes[1].localScale.z, eyes[1].localScale.z); 
            eyesRd[1].enabled = active;
            eyesClosedRd[1].enabled = !active;
        }
    }
}
