/*
 * Gives cat expressions one shared place to fetch their art. CatExpressionsCentral is a scene
 * component that holds sprites, materials, particle systems, props and an animation curve, and
 * exposes itself through the static instance. Each CatExpression subclass reads those assets
 * through that instance, sets the face fields it inherits (closed, mouthReplacement, superExcited,
 * blink, closedEyesReplacement) and moves parts of the Cat it is given. An expression is used as
 * Setup once, then Update each frame, then Finish, so instance must be assigned in Awake before
 * any Setup runs.
 */
using UnityEngine;

public class CatExpressionsCentral : MonoBehaviour {
	public Material tailMaterial;
	public Material tailMaterialMasked;
	
	public Sprite[] eyesClosed;
	public Sprite[] dizzyEyes;
	public Sprite[] straightClosedEyes;
	public Sprite[] loveEyes;
	public Sprite[] shyEyes;
	public Sprite[] forcedEyes;
	public Sprite[] sleepEyes;

	public Sprite openMouth, seriousMouth, forcedMouth, sleepMouth;

	public Sprite eyeStar;

	public Sprite dirty;
	
	public ParticleSystem exclam, sleeping;
	public GameObject shineEyes;
	
	public GameObject net, spyGlass, armNet;
	public GameObject tailRod;
	
	public AnimationCurve minihappyAnimCurve;

	/// <summary>
	/// Assigning in Awake makes the instance available before any Start or Update that sets up an
	/// expression; if two of these components exist, the last one to awaken wins.
	/// </summary>
	void Awake ( ) {
		instance = this;
	}

	public static CatExpressionsCentral instance;
}

internal class DiscoverExpression : CatExpression {

	/// <summary>
	/// Created on the first Setup and kept for the life of this expression object, so later
	/// activations reuse the same two renderers and Finish only hides them.
	/// </summary>
	SpriteRenderer[] stars;
	public DiscoverExpression ( ) {

	}

	public override void Setup ( Cat _cat ) {
		if ( stars == null ) {
			stars = new SpriteRenderer[2];
			// Cloning the eye's GameObject gives the star the eye's renderer settings before its
			// sprite is swapped. SetParent keeps the world transform by default, so localScale is
			// reset to one afterwards to make the star match the eye's scale exactly.
			stars[ 0 ] = GameObject.Instantiate( _cat.eyeLRend.gameObject ).GetComponent<SpriteRenderer>();
			stars[ 0 ].sprite = CatExpressionsCentral.instance.eyeStar;
			stars[ 0 ].transform.SetParent( _cat.eyeLRend.transform );
			stars[ 0 ].transform.localScale = Vector3.one;
			stars[ 0 ].transform.localPosition = new Vector3( 0.01f, -0.015f, 0f );

			stars[ 1 ] = GameObject.Instantiate( _cat.eyeRRend.gameObject ).GetComponent<SpriteRenderer>();
			stars[ 1 ].sprite = CatExpressionsCentral.instance.eyeStar;
			stars[ 1 ].transform.SetParent( _cat.eyeRRend.transform );
			stars[ 1 ].transform.localScale = Vector3.one;
			stars[ 1 ].transform.localPosition = new Vector3( -0.018f, -0.01f, 0f );
		}
		blink = 0f;

		stars[ 0 ].enabled = true;
		stars[ 1 ].enabled = true;

		mouthReplacement = CatExpressionsCentral.instance.openMouth;

		superExcited = true;
	}

	public override void Update ( Cat _cat ) {
		// Spins each star 80 degrees per second clockwise (negative z), scaled by deltaTime so the
		// speed does not depend on frame rate; at 60 fps that is about 1.33 degrees per frame.
		stars[ 0 ].transform.localRotation *= Quaternion.Euler( 0f, 0f, -80f * Time.deltaTime );
		stars[ 1 ].transform.localRotation *= Quaternion.Euler( 0f, 0f, -80f * Time.deltaTime );

		// The sorting layer and order are copied every frame so each star stays exactly one order
		// above its eye, even when the eye's sorting changes while the expression is active.
		stars[ 0 ].sortingLayerID = _cat.eyeLRend.sortingLayerID;
		stars[ 1 ].sortingLayerID = _cat.eyeRRend.sortingLayerID;
		stars[ 0 ].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
		stars[ 1 ].sortingOrder = _cat.eyeRRend.sortingOrder + 1;
	}

	public override void Finish ( Cat _cat ) {
		stars[ 0 ].enabled = false;
		stars[ 1 ].enabled = false;
    }

}

/// <summary>
/// Uses the same star setup as DiscoverExpression, with two differences: the open mouth is assigned
/// only on the call that creates the stars, and superExcited is not set.
/// </summary>
internal class SurpriseExpression : CatExpression {
	SpriteRenderer[] stars;
	public SurpriseExpression ( ) {
	}

	public override void Setup ( Cat _cat ) {
		if ( stars == null ) {
			stars = new SpriteRenderer[2];
			stars[ 0 ] = GameObject.Instantiate( _cat.eyeLRend.gameObject ).GetComponent<SpriteRenderer>();
			stars[ 0 ].sprite = CatExpressionsCentral.instance.eyeStar;
			stars[ 0 ].transform.SetParent( _cat.eyeLRend.transform );
			stars[ 0 ].transform.localScale = Vector3.one;
			stars[ 0 ].transform.localPosition = new Vector3( 0.01f, -0.015f, 0f );

            stars[ 1 ] = GameObject.Instantiate( _cat.eyeRRend.gameObject ).GetComponent<SpriteRenderer>();
			stars[ 1 ].sprite = CatExpressionsCentral.instance.eyeStar;
			stars[ 1 ].transform.SetParent( _cat.eyeRRend.transform );
			stars[ 1 ].transform.localScale = Vector3.one;
			stars[ 1 ].transform.localPosition = new Vector3( -0.018f, -0.01f, 0f );

			mouthReplacement = CatExpressionsCentral.instance.openMouth;
		}
		blink = 0f;

		stars[ 0 ].enabled = true;
		stars[ 1 ].enabled = true;
	}

	public override void Update ( Cat _cat ) {
		stars[ 0 ].transform.localRotation *= Quaternion.Euler( 0f, 0f, -80f * Time.deltaTime );
		stars[ 1 ].transform.localRotation *= Quaternion.Euler( 0f, 0f, -80f * Time.deltaTime );

		stars[ 0 ].sortingLayerID = _cat.eyeLRend.sortingLayerID;
		stars[ 1 ].sortingLayerID = _cat.eyeRRend.sortingLayerID;
		stars[ 0 ].sortingOrder = _cat.eyeLRend.sortingOrder + 1;
		stars[ 1 ].sortingOrder = _cat.eyeRRend.sortingOrder + 1;
	}

	public override void Finish ( Cat _cat ) {
		stars[ 0 ].enabled = false;
		stars[ 1 ].enabled = false;
	}
}

internal class AngryExpression : CatExpression {
	public AngryExpression ( ) {

	}

	/// <summary>
	/// Overrides only Setup, so it closes the eyes with the straight closed-eye sprites and shows
	/// the forced mouth.
	/// </summary>
	public override void Setup ( Cat _cat ) {
		closed = true;
		closedEyesReplacement = CatExpressionsCentral.instance.straightClosedEyes;
		mouthReplacement = CatExpressionsCentral.instance.forcedMouth;
	}
}

internal class MinihappyAnimExpression : CatExpression {

	/// <summary>
	/// Seconds since Setup; divided by maxTime to sample the shared curve.
	/// </summary>
	float time;

	const float maxTime = 2f;

	public MinihappyAnimExpression ( ) {

	}

	public override void Setup ( Cat _cat ) {
		time = 0f;
		closed = true;
		mouthReplacement = CatExpressionsCentral.instance.openMouth;
        superExcited = true;

		// Raises both arms by rotating them ±60 degrees and mirroring the left arm's x scale. The
		// position shift is added to the current position, so Finish restores the stored originals
		// instead of subtracting it, which keeps positions from drifting over repeated uses.
		_cat.armLRend.transform.localRotation = Quaternion.Euler( 0f, 0f, -60f );
		_cat.armRRend.transform.localRotation = Quaternion.Euler( 0f, 0f,  60f );
		_cat.armLRend.transform.localScale = new Vector3( -1f, 1f, 1f );
		_cat.armRRend.transform.localScale = new Vector3( 1f, 1f, 1f );
		_cat.armLRend.transform.localPosition += new Vector3( -0.2f, 0.15f, 0f );
		_cat.armRRend.transform.localPosition += new Vector3( 0.2f, 0.15f, 0f );

		// Hands body scaling to reScaleX and reScaleY for as long as this expression runs.
		_cat.overrideScale = true;
	}

	public override void Update ( Cat _cat ) {
		time += Time.deltaTime;
		// This reaches 1 after 2 seconds and keeps growing, so the value past that point is
		// whatever the curve's wrap mode returns.
		float rawTime = time / maxTime;
		float scaleY = CatExpressionsCentral.instance.minihappyAnimCurve.Evaluate( rawTime );

		// X is the mirror of Y around 1, so the body squashes as it stretches: a curve value of
		// 1.2 gives x 0.8, and 1 gives an unscaled body.
		_cat.reScaleX = 2f - scaleY;
		_cat.reScaleY = scaleY;
	}

	public override void Finish ( Cat _cat ) {
		mouthReplacement = null;
		closed = false;

		_cat.armLRend.transform.localRotation = Quaternion.identity;
		_cat.armRRend.transform.localRotation = Quaternion.identity;

		_cat.armLRend.transform.localScale = new Vector3( 1f, 1f, 1f );
		// Left x scale 1 and right x scale -1 are the resting values, the reverse of the mirrored
		// pose set in Setup.
		_cat.armRRend.transform.localScale = new Vector3( -1f, 1f, 1f );
		_cat.armLRend.transform.localPosition = _cat.originalLArm;
		_cat.armRRend.transform.localPosition = _cat.originalRArm;

		_cat.overrideScale = false;
	}

}

/// <summary>
/// Same squash-and-stretch as MinihappyAnimExpression, but only the left arm is raised, and only
/// the left arm is restored in Finish.
/// </summary>
internal class Minihappy2AnimExpression : CatExpression {

	float time;

	const float maxTime = 2f;

	public Minihappy2AnimExpression ( ) {

	}

	public override void Setup ( Cat _cat ) {
		time = 0f;
		closed = true;
		mouthReplacement = CatExpressionsCentral.instance.openMouth;
		superExcited = true;

		_cat.armLRend.transform.localRotation = Quaternion.Euler( 0f, 0f, -60f );
		_cat.armLRend.transform.localScale = new Vector3( -1f, 1f, 1f );
		_cat.armLRend.transform.localPosition += new Vector3( -0.2f, 0.15f, 0f );

		_cat.overrideScale = true;
	}

	public override void Update ( Cat _cat ) {
		time += Time.deltaTime;
		float rawTime = time / maxTime;
		float scaleY = CatExpressionsCentral.instance.minihappyAnimCurve.Evaluate( rawTime );

		_cat.reScaleX = 2f - scaleY;
		_cat.reScaleY = scaleY;
	}

	public override void Finish ( Cat _cat ) {
		mouthReplacement = null;
		closed = false;

		_cat.armLRend.transform.localRotation = Quaternion.identity;

		_cat.armLRend.transform.localScale = new Vector3( 1f, 1f, 1f );
		_cat.armLRend.transform.localPosition = _cat.originalLArm;

		_cat.overrideScale = false;
	}

}
