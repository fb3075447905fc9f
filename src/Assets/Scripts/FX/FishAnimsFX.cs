/*
 * Times the cat's fishing animations. StartAnim sets currentAnimID and, for the throw and the
 * pick-out, a countdown; Update counts it down and calls Fishing when it crosses zero. Rest and
 * Reel set no countdown and trigger nothing.
 */
using UnityEngine;

// Animaciones de pesca del gato que lleva la caña. Al acabar el lanzamiento avisa a Fishing.EndedThrowing;
// al sacar la pieza, Fishing.ReleasePrize.
public class FishAnimsFX : MonoBehaviour
{
    public enum FishAnimations { Rest, PrePrepare2, Reel, Pickout }
    public enum AnimationID { None, Throw, Reel, Pickout }

    public static FishAnimsFX instance;

    public AnimationID currentAnimID = AnimationID.None;
    public float throwTime = 0.8f;
    public float pickoutTime = 0.5f;

    float time = -1;

    void Awake()
    {
        instance = this;
    }

    public void StartAnim(FishAnimations _anim)
    {
        // Dropping to -1 cancels any countdown still running, so a new animation stops the old
        // one's callback.
        time = -1;
        switch (_anim)
        {
            case FishAnimations.Rest:
                currentAnimID = AnimationID.None;
                break;
            case FishAnimations.PrePrepare2:
                currentAnimID = AnimationID.Throw;
                time = throwTime;
                break;
            case FishAnimations.Reel:
                currentAnimID = AnimationID.Reel;
                break;
            case FishAnimations.Pickout:
                currentAnimID = AnimationID.Pickout;
                time = pickoutTime;
                // Nothing in this file sets showBuoy back to true.
                BoyaFX.showBuoy = false; // la pieza cuelga del sedal en lugar del flotador
                break;
        }
    }

    void Update()
    {
        if (time < 0) return;
        time -= Time.deltaTime;
        // The countdown goes below zero only once; later frames return at the first check, so each
        // StartAnim gives at most one callback. A throwTime of 0.8 lasts about 48 frames at 60
        // fps.
        if (time >= 0) return;

        if (currentAnimID == AnimationID.Throw)
        {
            Fishing.instance.EndedThrowing();
        }
        else if (currentAnimID == AnimationID.Pickout)
        {
            // Pickout clears its ID before the callback, while Throw keeps its ID.
            currentAnimID = AnimationID.None;
            Fishing.instance.ReleasePrize();
        }
    }
}
