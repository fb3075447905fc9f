/*
 * Defines the cat's facial expressions as small strategy objects built on one base class. Each
 * Setup fills the shared public fields (replacement eye and mouth sprites, closed, blink,
 * superExcited), and some subclasses also create props or move parts of the Cat. Update animates
 * per frame, and Finish hides the props or restores the transforms that Setup or Update changed.
 * Props are created only while their field is still null, so a later Setup on the same instance
 * reparents and re-enables the existing objects. Assets and shared particle systems all come from
 * CatExpressionsCentral.instance.
 */
using UnityEngine;

/// <summary>
/// Base expression whose three virtual methods do nothing. Fields start at their defaults (null
/// sprites, closed false, blink 0, superExcited false), and no method resets them, so a subclass
/// that never sets blink keeps 0 on every Setup.
/// </summary>
class CatExpression
{
  public Sprite[] eyesReplacement;
  public Sprite[] closedEyesReplacement;
  public Sprite mouthReplacement;
  public bool closed;
  public float blink;
  public bool superExcited;

  //conecta lo que necesitas del animator del gato
  public virtual void Setup(Cat _cat)
  {
  }

  /// <summary>
  /// Called once per frame while the expression is active; subclasses that do not override it have
  /// no per-frame behaviour.
  /// </summary>
  public virtual void Update(Cat _cat)
  {
  }

  //desconecta lo que has conectado antes.
  public virtual void Finish(Cat _cat)
  {
  }
}

/// <summary>
/// Changes only blink, leaving every sprite replacement null so the cat's own eyes and mouth stay
/// in use.
/// </summary>
class NormalExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 1f;
  }
}

class TailRodExpression : CatExpression
{
  public GameObject rod;
  public SpriteRenderer rodBaseRenderer;
  public Spine.Unity.BoneFollower bone;
  public SpriteRenderer[] stringRenderers;
  public Transform stringTransform;
  /// <summary>
  /// Builds the rod prop once from the tailRod prefab, then ties it to this cat on every call. The
  /// GetChild chains fix the prefab layout: child 0 holds the BoneFollower, its child 0 is the rod
  /// base, the next child is the string (transform and renderer), and that string's child is the
  /// second string renderer.
  /// </summary>
  public override void Setup(Cat _cat)
  {
    if (rod == null)
    {
      rod = MonoBehaviour.Instantiate(CatExpressionsCentral.instance.tailRod);
      rodBaseRenderer = rod.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
      bone = rod.transform.GetChild(0).GetComponent<Spine.Unity.BoneFollower>();
      stringTransform = rod.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Transform>();
      stringRenderers = new SpriteRenderer[2];
      stringRenderers[0] = rod.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
      stringRenderers[1] = rod.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
    }

    // Rebinding here lets the same rod follow the tail bone of whichever cat is passed in.
    bone.skeletonRenderer = _cat.tailSkeleton;
    bone.boneName = "bone11";
    blink = 1f;

    // SetParent keeps the world pose, so the local position, scale and rotation are reset
    // afterwards to sit exactly at the cat's origin.
    rod.transform.SetParent(_cat.transform);
    rod.transform.localPosition = Vector3.zero;
    rod.transform.localScale = Vector3.one;
    rod.transform.localRotation = Quaternion.identity;
    // The base draws one step in front of the tail, for example tail order 20 gives 21, while both
    // strings are pushed far back to -100.
    rodBaseRenderer.sortingOrder = (_cat.tailRend.sortingOrder + 1);
    stringRenderers[0].sortingOrder = -100;
    stringRenderers[1].sortingOrder = -100;

    rodBaseRenderer.enabled = true;
    stringRenderers[0].enabled = true;
    stringRenderers[1].enabled = true;
  }

  public override void Update(Cat _cat)
  {
    // Resets the world rotation each frame so the string stays upright however the followed bone
    // turns the rod.
    stringTransform.rotation = Quaternion.identity;
  }

  public override void Finish(Cat _cat)
  {
    // Only the renderers are hidden; the rod stays parented to the cat and is reused by the next
    // Setup.
    rodBaseRenderer.enabled = false;
    stringRenderers[0].enabled = false;
    stringRenderers[1].enabled = false;
  }
}

class SleepExpression : CatExpression
{
  /// <summary>
  /// Seconds between sleep particles emitted by each cat.
  /// </summary>
  const float maxTimeSleep = 1.5f;
  float timeSleep;
  float timeOffset;
  /// <summary>
  /// Eye rest positions captured in Setup; Update offsets from them and Finish restores them.
  /// </summary>
  Vector3 lPos1;
  Vector3 lPos2;
  public override void Setup(Cat _cat)
  {
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.sleepEyes;
    mouthReplacement = CatExpressionsCentral.instance.sleepMouth;
    lPos1 = _cat.eyeLRend.transform.localPosition;
    lPos2 = _cat.eyeRRend.transform.localPosition;
    // The first particle comes after a random 0 to 1.5 s, and timeOffset gives each cat its own
    // phase of the breathing wave.
    timeSleep = UnityEngine.Random.Range(0f, maxTimeSleep);
    timeOffset = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
  }

  public override void Update(Cat _cat)
  {
    // t swings between 0 and 1 with a period of π seconds, because the sine argument grows at 2
    // per second.
    float t = (Mathf.Sin(Time.timeSinceLevelLoad * 2f + timeOffset) + 1) * .5f;

    // With mouth z scale 1, t = 1 gives a mouth scale of (1.4, 0.1, 1) and t = 0 gives (1, 1, 1),
    // so the mouth squashes wide and flat. The z scale is used as the base on both axes.
    float zscalex = Mathf.Lerp(0, .4f, t);
    float zscaley = Mathf.Lerp(0, -.9f, t);
    float szw = _cat.mouthRend.transform.localScale.z;

    _cat.mouthRend.transform.localScale = new Vector3(szw + zscalex, szw + zscaley, szw);

    // Eyes rise by up to 0.05 when t = 0 and return to rest when t = 1, in the opposite phase to
    // the mouth squash.
    Vector3 pos = new Vector3(0, Mathf.Lerp(.05f, 0, t), 0);
    _cat.eyeLRend.transform.localPosition = lPos1 + pos;
    _cat.eyeRRend.transform.localPosition = lPos2 + pos;

    timeSleep -= Time.deltaTime;
    if (timeSleep < 0)
    {
      // Adding the overshoot keeps the cadence steady: a timer at -0.02 becomes 1.48 instead of
      // 1.5.
      timeSleep = maxTimeSleep + timeSleep;
      // The sleeping particle system is shared, so it is moved to an offset above this cat just
      // before it emits its one particle.
      CatExpressionsCentral.instance.sleeping.transform.position = _cat.transform.position + new Vector3(.3f, .6f, 0);
      CatExpressionsCentral.instance.sleeping.Emit(1);
    }
  }

  public override void Finish(Cat _cat)
  {
    // Restores a uniform mouth scale built from the z scale, and puts the eyes back at the
    // positions captured in Setup.
    float z = _cat.mouthRend.transform.localScale.z;
    _cat.mouthRend.transform.localScale = Vector3.one * z;
    _cat.eyeLRend.transform.localPosition = lPos1;
    _cat.eyeRRend.transform.localPosition = lPos2;
  }
}

class ArmNetExpression : CatExpression
{
  public GameObject net;
  public SpriteRenderer netRenderer;

  /// <summary>
  /// Instantiates the armNet prefab once, then attaches it to the right arm at the arm's origin and
  /// draws it one sorting step behind that arm.
  /// </summary>
  public override void Setup(Cat _cat)
  {
    blink = 1f;

    if (net == null)
    {
      net = MonoBehaviour.Instantiate(CatExpressionsCentral.instance.armNet);
      netRenderer = net.transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    net.transform.SetParent(_cat.armRRend.transform);
    net.transform.localPosition = Vector3.zero;
    net.transform.localScale = Vector3.one;
    net.transform.localRotation = Quaternion.identity;
    netRenderer.sortingOrder = (_cat.armRRend.sortingOrder - 1);

    netRenderer.enabled = true;
  }
  /// <summary>
  /// Only hides the net renderer; the net object stays parented to the arm.
  /// </summary>
  public override void Finish(Cat _cat)
  {
    netRenderer.enabled = false;
  }
}

class NetExpression : CatExpression
{
  public GameObject net;
  public SpriteRenderer netRenderer;

  /// <summary>
  /// Attaches the net prop to the left arm. Unlike ArmNetExpression, it uses a fixed sorting order
  /// of 134 and does not reset the local rotation after SetParent.
  /// </summary>
  public override void Setup(Cat _cat)
  {
    blink = 1f;

    if (net == null)
    {
      net = MonoBehaviour.Instantiate(CatExpressionsCentral.instance.net);
      netRenderer = net.transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    net.transform.SetParent(_cat.armLRend.transform);
    net.transform.localPosition = Vector3.zero;
    net.transform.localScale = Vector3.one;
    netRenderer.sortingOrder = 134;

    netRenderer.enabled = true;
  }
  public override void Finish(Cat _cat)
  {
    netRenderer.enabled = false;
  }
}

class SpyGlassExpression : CatExpression
{
  public GameObject spyGlass;
  public SpriteRenderer spyGlassRenderer;

  /// <summary>
  /// Poses the left arm with fixed values (position and a 59° tilt), hangs the spy glass on it and
  /// sets the cat's leftEyeBlink flag.
  /// </summary>
  public override void Setup(Cat _cat)
  {
    blink = 0f;

    if (spyGlass == null)
    {
      spyGlass = MonoBehaviour.Instantiate(CatExpressionsCentral.instance.spyGlass);
      spyGlassRenderer = spyGlass.transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    _cat.armLRend.transform.localPosition = new Vector3(.24f, .454f, 0);
    _cat.armLRend.transform.localRotation = Quaternion.Euler(0, 0, 59f);

    spyGlass.transform.SetParent(_cat.armLRend.transform);
    spyGlass.transform.localPosition = Vector3.zero;
    spyGlass.transform.localScale = Vector3.one;
    spyGlass.transform.localRotation = Quaternion.identity;
    // The glass is sorted relative to the right arm, one step behind it, even though it hangs from
    // the left arm.
    spyGlassRenderer.sortingOrder = (_cat.armRRend.sortingOrder - 1);

    spyGlassRenderer.enabled = true;
    _cat.leftEyeBlink = true;
  }
  public override void Finish(Cat _cat)
  {
    spyGlassRenderer.enabled = false;
    // Puts the left arm back at fixed constants, not at a saved pose, so these must match the
    // arm's real rest pose.
    _cat.armLRend.transform.localPosition = new Vector3(-.237f, .268f, 0);
    _cat.armLRend.transform.localRotation = Quaternion.identity;
    _cat.leftEyeBlink = false;
  }
}

class HappyExpression : CatExpression
{
  float mouthTime;
  bool mouthMode;
  public override void Setup(Cat _cat)
  {
    closed = true;
    mouthMode = UnityEngine.Random.value < .5f;
    // mouthTime starts at 0, so this call flips mouthMode right away and arms a 1.5 to 3 s timer.
    Update(_cat);
    mouthReplacement = CatExpressionsCentral.instance.openMouth;
  }

  /// <summary>
  /// Counts the timer down and, each time it expires, flips mouthMode and picks a new random
  /// interval.
  /// </summary>
  public override void Update(Cat _cat)
  {
    mouthTime -= Time.deltaTime;
    if (mouthTime <= 0)
    {
      mouthMode = !mouthMode;
      mouthTime = UnityEngine.Random.Range(1.5f, 3f);
    }
  }
}

class DizzyExpression : CatExpression
{
  /// <summary>
  /// Swaps in dizzy eyes and the forced mouth with blink 0; Update then spins both eyes.
  /// </summary>
  public override void Setup(Cat _cat)
  {
    eyesReplacement = CatExpressionsCentral.instance.dizzyEyes;
    mouthReplacement = CatExpressionsCentral.instance.forcedMouth;
    blink = 0f;
  }

  public override void Update(Cat _cat)
  {
    // Spins each eye 80° per second around z; the negative angle gives a clockwise turn.
    _cat.eyeLRend.transform.localRotation *= Quaternion.Euler(0, 0, -80f * Time.deltaTime);
    _cat.eyeRRend.transform.localRotation *= Quaternion.Euler(0, 0, -80f * Time.deltaTime);
  }

  public override void Finish(Cat _cat)
  {
    // Resets the rotation to identity, not to a saved value, so eyes are assumed to rest
    // unrotated.
    _cat.eyeLRend.transform.localRotation = Quaternion.identity;
    _cat.eyeRRend.transform.localRotation = Quaternion.identity;
  }
}

class SatisfiedExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.straightClosedEyes;
  }
}

/// <summary>
/// Same closed straight eyes as SatisfiedExpression, with superExcited also set.
/// </summary>
class ReceivingBathExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.straightClosedEyes;
    superExcited = true;
  }
}

class ShyExpression : CatExpression
{
  float mouthTime;
  bool mouthMode;
  public override void Setup(Cat _cat)
  {
    closed = true;
    mouthMode = UnityEngine.Random.value < .5f;
    // The first Update flips the random starting mode, so the opening mouth is null or the open
    // mouth with equal chance.
    Update(_cat);
    closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
  }

  public override void Update(Cat _cat)
  {
    mouthTime -= Time.deltaTime;
    if (mouthTime <= 0)
    {
      mouthMode = !mouthMode;
      // mouthMode true clears the replacement and shows the cat's own mouth; false shows the open
      // mouth, swapping every 1.5 to 3 s.
      mouthReplacement = (mouthMode ? null : CatExpressionsCentral.instance.openMouth);
      mouthTime = UnityEngine.Random.Range(1.5f, 3f);
    }
  }
}

/// <summary>
/// Expresiones siendo acariciados
/// </summary>
class ReceivingScratchesExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    closed = true;
    Update(_cat);
    closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
    mouthReplacement = CatExpressionsCentral.instance.openMouth;
    superExcited = true;
  }
}

class LoveExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    // Blink of 1.5 with heart-style loveEyes open and shyEyes when closed.
    blink = 1.5f;
    eyesReplacement = CatExpressionsCentral.instance.loveEyes;
    closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
  }
}

class MarvelExpression : CatExpression
{
  SpriteRenderer[] stars;
  public override void Setup(Cat _cat)
  {
    if (stars == null)
    {
      stars = new SpriteRenderer[2];
      // Each star is a clone of the eye object with its sprite swapped, parented to that eye and
      // offset slightly from its centre, and created only once per instance.
      stars[0] = MonoBehaviour.Instantiate(_cat.eyeLRend.gameObject).GetComponent<SpriteRenderer>();
      stars[0].sprite = CatExpressionsCentral.instance.eyeStar;
      stars[0].transform.SetParent(_cat.eyeLRend.transform);
      stars[0].transform.localScale = Vector3.one;
      stars[0].transform.localPosition = new Vector3(0.01f, -0.015f, 0);

      stars[1] = MonoBehaviour.Instantiate(_cat.eyeRRend.gameObject).GetComponent<SpriteRenderer>();
      stars[1].sprite = CatExpressionsCentral.instance.eyeStar;
      stars[1].transform.SetParent(_cat.eyeRRend.transform);
      stars[1].transform.localScale = Vector3.one;
      stars[1].transform.localPosition = new Vector3(-0.018f, -0.01f, 0);
    }

    blink = 0;
    stars[0].enabled = true;
    stars[1].enabled = true;
  }

  /// <summary>
  /// Spins the stars at 80° per second and copies the eye's sorting layer each frame, keeping each
  /// star one order above its eye even if the eye's values change.
  /// </summary>
  public override void Update(Cat _cat)
  {
    stars[0].transform.localRotation *= Quaternion.Euler(0, 0, -80f * Time.deltaTime);
    stars[1].transform.localRotation *= Quaternion.Euler(0, 0, -80f * Time.deltaTime);
    stars[0].sortingLayerID = _cat.eyeLRend.sortingLayerID;
    stars[1].sortingLayerID = _cat.eyeRRend.sortingLayerID;

    stars[0].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
    stars[1].sortingOrder = _cat.eyeRRend.sortingOrder + 1;
  }

  public override void Finish(Cat _cat)
  {
    stars[0].enabled = false;
    stars[1].enabled = false;
  }
}


/// <summary>
/// Closed forced eyes with the forced mouth and no blink; the Effort classes below vary only the
/// mouth and superExcited.
/// </summary>
class ForcedExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
    mouthReplacement = CatExpressionsCentral.instance.forcedMouth;
  }
}

class EffortExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
  }
}

class Effort2Expression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
    mouthReplacement = CatExpressionsCentral.instance.openMouth;
    superExcited = true;
  }
}

class Effort3Expression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
    mouthReplacement = CatExpressionsCentral.instance.openMouth;
  }
}

class StrandedExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
    mouthReplacement = CatExpressionsCentral.instance.seriousMouth;
    superExcited = true;
  }
}

/// <summary>
/// Same face as StrandedExpression but without superExcited.
/// </summary>
class StrandedAnimExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
    mouthReplacement = CatExpressionsCentral.instance.seriousMouth;
  }
}

/// <summary>
/// Same star eyes as MarvelExpression, with the open mouth added.
/// </summary>
class MarvelAnimExpression : CatExpression
{
  SpriteRenderer[] stars;
  public override void Setup(Cat _cat)
  {
    if (stars == null)
    {
      stars = new SpriteRenderer[2];
      stars[0] = MonoBehaviour.Instantiate(_cat.eyeLRend.gameObject).GetComponent<SpriteRenderer>();
      stars[0].sprite = CatExpressionsCentral.instance.eyeStar;
      stars[0].transform.SetParent(_cat.eyeLRend.transform);
      stars[0].transform.localScale = Vector3.one;
      stars[0].transform.localPosition = new Vector3(0.01f, -0.015f, 0);

      stars[1] = MonoBehaviour.Instantiate(_cat.eyeRRend.gameObject).GetComponent<SpriteRenderer>();
      stars[1].sprite = CatExpressionsCentral.instance.eyeStar;
      stars[1].transform.SetParent(_cat.eyeRRend.transform);
      stars[1].transform.localScale = Vector3.one;
      stars[1].transform.localPosition = new Vector3(-0.018f, -0.01f, 0);
    }

    blink = 0;
    stars[0].enabled = true;
    stars[1].enabled = true;

    mouthReplacement = CatExpressionsCentral.instance.openMouth;
  }

  public override void Update(Cat _cat)
  {
    stars[0].transform.localRotation *= Quaternion.Euler(0, 0, -80f * Time.deltaTime);
    stars[1].transform.localRotation *= Quaternion.Euler(0, 0, -80f * Time.deltaTime);
    stars[0].sortingLayerID = _cat.eyeLRend.sortingLayerID;
    stars[1].sortingLayerID = _cat.eyeRRend.sortingLayerID;

    stars[0].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
    stars[1].sortingOrder = _cat.eyeRRend.sortingOrder + 1;
  }

  public override void Finish(Cat _cat)
  {
    stars[0].enabled = false;
    stars[1].enabled = false;
  }
}

class CryAnimExpression : CatExpression
{
  GameObject[] shines;
  GameObject dirty;

  /// <summary>
  /// Indices 0 and 2 hold the inner shine sprites drawn two above their eye; indices 1 and 3 hold
  /// the outer ones drawn one above.
  /// </summary>
  SpriteRenderer[] renderers;
  /// <summary>
  /// Rest local positions of each shine's child 0, used as the base for the jitter in Update.
  /// </summary>
  Vector3[] origin;
  public override void Setup(Cat _cat)
  {
    if (shines == null)
    {
      shines = new GameObject[2];
      shines[0] = MonoBehaviour.Instantiate(CatExpressionsCentral.instance.shineEyes);
      shines[0].transform.SetParent(_cat.eyeLRend.transform);
      // Both shines are scaled to 0.83693, and only the left one is shifted by 0.018 on x.
      shines[0].transform.localScale = Vector3.one * 0.83693f;
      shines[0].transform.localPosition = new Vector3(0.018f, 0, 0);

      shines[1] = MonoBehaviour.Instantiate(CatExpressionsCentral.instance.shineEyes);
      shines[1].transform.SetParent(_cat.eyeRRend.transform);
      shines[1].transform.localScale = Vector3.one * 0.83693f;
      shines[1].transform.localPosition = Vector3.zero;

      renderers = new SpriteRenderer[4];

      renderers[0] = shines[0].transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
      renderers[1] = shines[0].transform.GetChild(0).GetComponent<SpriteRenderer>();
      renderers[2] = shines[1].transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
      renderers[3] = shines[1].transform.GetChild(0).GetComponent<SpriteRenderer>();

      origin = new Vector3[2];
      origin[0] = shines[0].transform.GetChild(0).localPosition;
      origin[1] = shines[1].transform.GetChild(0).localPosition;
    }
    blink = 1.5f;
    closed = false;

    // Setup shows the shines unconditionally; the first Update hides them again if the cat's eyes
    // are not finalOpen.
    shines[0].SetActive(true);
    shines[1].SetActive(true);

    renderers[0].sortingLayerID = _cat.eyeLRend.sortingLayerID;
    renderers[0].sortingOrder = _cat.eyeLRend.sortingOrder + 2;
    renderers[1].sortingLayerID = _cat.eyeLRend.sortingLayerID;
    renderers[1].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
    renderers[2].sortingLayerID = _cat.eyeRRend.sortingLayerID;
    renderers[2].sortingOrder = _cat.eyeRRend.sortingOrder + 2;
    renderers[3].sortingLayerID = _cat.eyeRRend.sortingLayerID;
    renderers[3].sortingOrder = _cat.eyeRRend.sortingOrder + 1;

    mouthReplacement = CatExpressionsCentral.instance.seriousMouth;
  }

  public override void Update(Cat _cat)
  {
    // A random direction of length 0.01, shared by both eyes so the shines tremble together.
    Vector3 rand = Random.insideUnitCircle.normalized * 0.01f;

    shines[0].transform.GetChild(0).localPosition = origin[0] + rand;
    shines[1].transform.GetChild(0).localPosition = origin[1] + rand;

    renderers[0].sortingLayerID = _cat.eyeLRend.sortingLayerID;
    renderers[0].sortingOrder = _cat.eyeLRend.sortingOrder + 2;
    renderers[1].sortingLayerID = _cat.eyeLRend.sortingLayerID;
    renderers[1].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
    renderers[2].sortingLayerID = _cat.eyeRRend.sortingLayerID;
    renderers[2].sortingOrder = _cat.eyeRRend.sortingOrder + 2;
    renderers[3].sortingLayerID = _cat.eyeRRend.sortingLayerID;
    renderers[3].sortingOrder = _cat.eyeRRend.sortingOrder + 1;

    // The shines follow the cat's finalOpen state, and SetActive runs only when that state
    // changes.
    if (shines[0].activeSelf != _cat.finalOpen)
    {
      shines[0].SetActive(_cat.finalOpen);
    }
    if (shines[1].activeSelf != _cat.finalOpen)
    {
      shines[1].SetActive(_cat.finalOpen);
    }
  }

  public override void Finish(Cat _cat)
  {
    shines[0].SetActive(false);
    shines[1].SetActive(false);
  }
}

class DirtyExpression : CryAnimExpression
{
  /// <summary>
  /// Adds a dirt overlay on top of the crying face. The renderer is stored on the Cat, so it is
  /// created once per cat and then reused.
  /// </summary>
  public override void Setup(Cat _cat)
  {
    base.Setup(_cat);

    if (_cat.dirtyRend == null)
    {
      GameObject go = new GameObject("dirty");
      _cat.dirtyRend = go.AddComponent<SpriteRenderer>();
      _cat.dirtyRend.sprite = CatExpressionsCentral.instance.dirty;
      _cat.dirtyRend.transform.SetParent(_cat.transform);
      _cat.dirtyRend.transform.localPosition = _cat.bodyRend.transform.localPosition;
      _cat.dirtyRend.transform.localRotation = Quaternion.identity;
      _cat.dirtyRend.transform.localScale = Vector3.one;
    }

    // The order sits 10 above the cat's currentPos; for example, currentPos 5 gives 15.
    _cat.dirtyRend.sortingOrder = _cat.currentPos + 9 + 1;
    _cat.dirtyRend.enabled = true;
  }
}

/// <summary>
/// Closed forced eyes, and the mouth opens and shuts on a rhythm driven by the cat's idleTime.
/// </summary>
class ReceivingFoodExpression : CatExpression
{
  public override void Setup(Cat _cat)
  {
    blink = 0;
    closed = true;
    closedEyesReplacement = CatExpressionsCentral.instance.forcedEyes;
    superExcited = true;
  }

  public override void Update(Cat _cat)
  {
    // The phase is idleTime/(2π) mod 0.125. For idleTime 0.5 that is about 0.0796, above 0.062, so
    // the mouth is open; for 0.3 it is about 0.0477, so it is null. One cycle spans about 0.785 of
    // idleTime.
    mouthReplacement = (_cat.idleTime / (Mathf.PI * 2)) % 0.125f > 0.062 ? CatExpressionsCentral.instance.openMouth : null;
  }
}

/// <summary>
/// Same as HappyExpression, with superExcited set.
/// </summary>
class HappyAnimExpression : CatExpression
{
  float mouthTime;
  bool mouthMode;
  public override void Setup(Cat _cat)
  {
    closed = true;
    mouthMode = UnityEngine.Random.value < .5f;
    Update(_cat);
    mouthReplacement = CatExpressionsCentral.instance.openMouth;
    superExcited = true;
  }

  public override void Update(Cat _cat)
  {
    mouthTime -= Time.deltaTime;
    if (mouthTime <= 0)
    {
      mouthMode = !mouthMode;
      mouthTime = UnityEngine.Random.Range(1.5f, 3f);
    }
  }
}
