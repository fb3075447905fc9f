/*
 * Base class with empty Init and Prog hooks for animations driven by a progress value, plus a
 * sunken-boat version. That version lowers a boat along a curve and fades particle emitters in
 * over set progress windows. Its first Prog call caches each emitter's rate and passes sunk values
 * to the boat's cats. Update turns every emitter off once the UI leaves its animation state after
 * a progress below 1 was seen.
 */
using UnityEngine;

public class SpecialAnimFX : MonoBehaviour
{
    public virtual void Init()
    {

    }

    public virtual void Prog(float _prog)
    {

    }
}

public class SpecialAnimSunkenFX : SpecialAnimFX
{
    public AnimationCurve curve;
    public Transform boat;


    /// <summary>
    /// 2 means no animation is running. Prog stores the latest value, and Update resets it to 2
    /// after stopping the emitters.
    /// </summary>
    private float lastProg = 2f;

    public ParticleSystem[] parts;
    public float[] partsStart;
    public float[] partsStop;
    /// <summary>
    /// Each emitter's original constant rate, read on the first Prog call and used as the fade-in
    /// target.
    /// </summary>
    float[] partsQty;

    bool inited = false;

    public void Update()
    {
        if (UIController.uiState != UIState.Animation && lastProg < 1f)
        {
            lastProg = 2f;
            for (int i = 0; i < parts.Length; i++)
            {
                ParticleSystem.EmissionModule emission = parts[i].emission;
                emission.enabled = false;
            }
        }
    }

    public override void Prog(float _prog)
    {
        lastProg = _prog;

        if (!inited)
        {
            inited = true;
            partsQty = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                ParticleSystem.EmissionModule emission = parts[i].emission;
                partsQty[i] = emission.rateOverTime.constant;
            }

            // Change cats
            foreach (BoatSlot slot in GameControl.instance.boat.slots)
            {
                if (slot.boxCat != null)
                {
                    // Slots with sunk below 8 pass it on, and the rest pass -20.
                    slot.boxCat.SetSunken(slot.sunk < 8 ? slot.sunk : -20);
                }
            }
        }


        for (int i = 0; i < parts.Length; i++)
        {
            ParticleSystem.EmissionModule emission = parts[i].emission;
            // An emitter runs only strictly inside its start and stop window, and those at index 6
            // and up also need a lead cat. partsStart and partsStop need an entry per emitter.
            emission.enabled = _prog > partsStart[i] && _prog < partsStop[i] && (i < 6 || GameControl.instance.leadCat != null);
            if (emission.enabled)
            {
                ParticleSystem.MinMaxCurve rate = emission.rateOverTime;
                // The rate ramps from 0 to the cached rate over 0.25 of progress. With start 0.2
                // and progress 0.3, the emitter runs at 40 percent.
                rate.constant = Mathf.Lerp(0, partsQty[i], Mathf.InverseLerp(partsStart[i], partsStart[i] + 0.25f, _prog));
                emission.rateOverTime = rate;
            }
        }

        // A curve value of 0 puts the boat at -4.63 and 1 puts it at 0. LerpUnclamped carries the
        // boat beyond those for curve values outside 0..1.
        boat.localPosition = Vector3.up * Mathf.LerpUnclamped(-4.63f, 0, curve.Evaluate(_prog));
    }
}
