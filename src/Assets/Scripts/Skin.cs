/*
 * Dresses a cat in an outfit made of separate sprite parts and a tail renderer. Awake creates one
 * MaterialPropertyBlock per renderer. SetupCat then re-parents the arm and body parts onto the
 * cat's own renderers and points the tail follower at the cat's tail skeleton. Fold undoes this
 * and parks the skin away from the scene. The order, layer and mask methods adjust how the parts
 * are drawn. TintColor, SunkLevel and GreyScale write shader values into the blocks and push them
 * to the renderers through SetPropertyBlocks. For that reason Awake must run before any of those
 * three, and Delete needs a cat set by SetupCat.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class Skin : MonoBehaviour {
	[Header("Cat Modifications")]
	public bool hideTail;
	public bool hideEars;
	public bool hideHands;
	public bool hideMouth;

	[Header("Skin data")]
	public Transform armL;
	public Transform armR;
	public Transform body;
	public Transform bodyExtra;

	/// <summary>
	/// Each renderer below has its own property block, so per-skin shader values such as tint, sunk
	/// level and greyscale can differ without editing the shared material.
	/// </summary>
	public SpriteRenderer armLRend;
		MaterialPropertyBlock armLRendBlock;

	public SpriteRenderer armRRend;
		MaterialPropertyBlock armRRendBlock;

	public SpriteRenderer bodyRend;
		MaterialPropertyBlock bodyRendBlock;

	public Renderer tailRend;
		MaterialPropertyBlock tailRendBlock;

	public BoneFollower tailFollow;

	public SpriteRenderer bodyExtraRend;
		MaterialPropertyBlock bodyExtraRendBlock;


	public SkeletonAnimation tailAnim;

	/// <summary>
	/// extraRendPositions is read in step with extraRends: entry c is the sorting offset that
	/// SetupOrder adds to the base for extraRends[c]. It must be at least as long as extraRends.
	/// </summary>
	public SpriteRenderer[] extraRends;
		MaterialPropertyBlock[] extraRendsBlocks;
	public int[] extraRendPositions;

	public TailReplacerFX tailReplacer;

	public Cat extraCat;

	Cat currentCat;
	int currentPos;

	[HideInInspector]
	public SkinMeta meta;

	/// <summary>
	/// These are written into the tail block in Awake, and only when a tailReplacer is assigned.
	/// </summary>
	public float tailU;
	public float tailV;
	public Color tailColor;

	/// <summary>
	/// Awake is public and may be called again; this flag stops a second call from replacing the
	/// blocks and losing values already set on them.
	/// </summary>
	bool inited = false;

	/// <summary>
	/// Starts at white, so TintColor(Color.white) on a fresh skin changes nothing and pushes no
	/// blocks.
	/// </summary>
	Color lastColor = Color.white;

	/// <summary>
	/// Every block is created even when its renderer is null, so the tint, sunk and greyscale
	/// methods can write to them without null checks. GetPropertyBlock seeds each block with the
	/// renderer's current values. extraRends is read here without a null check.
	/// </summary>
	public void Awake() {
		if (!inited) {
			inited = true;
			
			bodyRendBlock = new MaterialPropertyBlock();
			if (bodyRend != null) {
				bodyRend.GetPropertyBlock(bodyRendBlock);
			}

			armRRendBlock = new MaterialPropertyBlock();
			if (armRRend != null) {
				armRRend.GetPropertyBlock(armRRendBlock);
			}

			armLRendBlock = new MaterialPropertyBlock();
			if (armLRend != null) {
				armLRend.GetPropertyBlock(armLRendBlock);
			}

			bodyExtraRendBlock = new MaterialPropertyBlock();
			if (bodyExtraRend != null) {
				bodyExtraRend.GetPropertyBlock(bodyExtraRendBlock);
			}

			extraRendsBlocks = new MaterialPropertyBlock[extraRends.Length];
			for (int c = 0; c < extraRends.Length; c++) {
				extraRendsBlocks[c] = new MaterialPropertyBlock();
				extraRends[c].GetPropertyBlock(extraRendsBlocks[c]);
			}

			// The tail is the only part whose block is pushed back here, because only the tail
			// gets values (UV offsets and colour) written during Awake.
			tailRendBlock = new MaterialPropertyBlock ();
			if (tailRend != null) {
				tailRend.GetPropertyBlock (tailRendBlock);
				if (tailReplacer != null) {
					tailRendBlock.SetFloat ("_UVX", tailU);
					tailRendBlock.SetFloat ("_UVY", tailV);
					tailRendBlock.SetColor ("_Color", tailColor);
				}
				tailRend.SetPropertyBlock (tailRendBlock);
			}
		}
	}

	/// <summary>
	/// Each part is re-parented with a zeroed local position and rotation and unit scale, so it
	/// sits exactly on the cat's matching renderer and follows its animation. The cat's armLRend,
	/// armRRend and bodyRend must be set for any part this skin has.
	/// </summary>
	public void SetupCat(Cat _cat) {
		currentCat = _cat;

		if (armL != null) {
			armL.SetParent (currentCat.armLRend.transform);
			armL.transform.localPosition = Vector3.zero;
			armL.transform.localRotation = Quaternion.identity;
			armL.transform.localScale = Vector3.one;
		}
		if (armR != null) {
			armR.SetParent (currentCat.armRRend.transform);
			armR.transform.localPosition = Vector3.zero;
			armR.transform.localRotation = Quaternion.identity;
			armR.transform.localScale = Vector3.one;
		}
		if (body != null) {
			body.SetParent (currentCat.bodyRend.transform);
			body.transform.localPosition = Vector3.zero;
			body.transform.localRotation = Quaternion.identity;
			body.transform.localScale = Vector3.one;
		}

		// The follower is enabled and bound to bone "bone3" of the cat's tail skeleton before
		// Initialize is called.
		if (tailFollow != null && _cat.tailSkeleton != null) {
			tailFollow.skeletonRenderer = _cat.tailSkeleton;
			tailFollow.SetBone ("bone3");
            tailFollow.enabled = true;
			tailFollow.Initialize();
		}

		if (bodyExtra != null) {
			bodyExtra.SetParent (currentCat.bodyRend.transform);
			bodyExtra.transform.localPosition = Vector3.zero;
			bodyExtra.transform.localRotation = Quaternion.identity;
			bodyExtra.transform.localScale = Vector3.one;
		}

		// Passes this skin to the cat so it can set which of its own parts are visible; Fold
		// passes null to reset this.
		currentCat.SetupCatPartsVisibility (this);

		// The tail animation runs only when the cat's animations are not frozen.
		if (tailAnim != null) {
			tailAnim.enabled = !_cat.freezeAnims;
		}
	}

	/// <summary>
	/// Moves the parts back under this object and resets their local position and scale. It then
	/// detaches the whole skin and parks it at (20, 20, 20).
	/// </summary>
	public void Fold() {
		if (armL != null) {
		    armL.SetParent(transform);
		    armL.localPosition = Vector3.zero;
		    armL.localScale = Vector3.one;
		}

		if (armR != null) {
		    armR.SetParent(transform);
		    armR.localPosition = Vector3.zero;
		    armR.localScale = Vector3.one;
		}

		if (body != null) {
		    body.SetParent(transform);
		    body.localPosition = Vector3.zero;
		    body.localScale = Vector3.one;
		}

		if (bodyExtra != null) {
		    bodyExtra.SetParent(transform);
		    bodyExtra.localPosition = Vector3.zero;
		    bodyExtra.localScale = Vector3.one;
		}

		if (tailFollow != null) {
			tailFollow.enabled = false;
		}

		if (currentCat != null) {
			currentCat.SetupCatPartsVisibility (null);
		}

		transform.position = Vector3.one * 20f;
		transform.localScale = Vector3.one;
		transform.SetParent(null);
	}

	/// <summary>
	/// Sets sorting offsets from the base: tail +2, body +9, extraCat +15, arms +16, bodyExtra +17.
	/// With base 100, the tail is 102, the body 109 and the arms 116, or 121 when the slot is the
	/// main one, which puts the arms above bodyExtra at 117. Arm and bodyExtra renderers are
	/// touched when their transform is assigned, so the renderer must be set too.
	/// </summary>
	public void SetupOrder(int _base, BoatSlot _slot = null) {
		currentPos = _base;
		if (armL != null) {
			armLRend.sortingOrder = _base + 16;
			if (_slot != null) {
				if (_slot.main) { // Main interface
					armLRend.sortingOrder += 5;
				}
			}
		}
		if (armR != null) {
			armRRend.sortingOrder = _base + 16;
			if (_slot != null) {
				if (_slot.main) { // Main interface
					armRRend.sortingOrder += 5;
				}
			}
		}

		if (body != null && bodyRend != null) {
			bodyRend.sortingOrder = _base + 9;
		}
		if (tailRend != null) {
			tailRend.sortingOrder = _base + 2;
		}

		if (bodyExtra != null) {
			bodyExtraRend.sortingOrder = _base + 16 + 1;
		}

		if (extraRends != null && extraRends.Length > 0) {
			for (int c = 0; c < extraRends.Length; c++) {
				extraRends [c].sortingOrder = _base + extraRendPositions [c];
			}
		}

		if (extraCat != null) {
			extraCat.SetupOrder (_base + 15, null);
		}
	}

	/// <summary>
	/// Applies the same sorting layer to every assigned part; extraCat is not changed here.
	/// </summary>
	public void SetupLayer(string _layer) {
		if (body != null && bodyRend != null) {
			bodyRend.sortingLayerName = _layer;
		}

		if (bodyExtra != null) {
			bodyExtraRend.sortingLayerName = _layer;
		}

		if (armL != null) {
			armLRend.sortingLayerName = _layer;
		}

		if (armR != null) {
			armRRend.sortingLayerName = _layer;
		}

		if (tailRend != null) {
			tailRend.sortingLayerName = _layer;
		}


		if (extraRends != null && extraRends.Length > 0) {
			for (int c = 0; c < extraRends.Length; c++) {
				extraRends [c].sortingLayerName = _layer;
			}
		}
	}

	/// <summary>
	/// Skips all work when the colour equals the last one applied; the colour is written to the
	/// "_Color2" property of every block.
	/// </summary>
	public void TintColor(Color _color) {
		if (_color != lastColor) {
			bodyRendBlock.SetColor ("_Color2", _color);
			armLRendBlock.SetColor ("_Color2", _color);
			armRRendBlock.SetColor ("_Color2", _color);
			tailRendBlock.SetColor ("_Color2", _color);
			bodyExtraRendBlock.SetColor ("_Color2", _color);

			for (int c = 0; c < extraRendsBlocks.Length; c++) {
				extraRendsBlocks [c].SetColor ("_Color2", _color);
			}
			SetPropertyBlocks ();
			lastColor = _color;
		}
	}

	/// <summary>
	/// Unlike TintColor this has no cache, so every call writes and pushes all the blocks.
	/// </summary>
	public void SunkLevel(float _level) {
		bodyRendBlock.SetFloat ("_Sunken", _level);
		armLRendBlock.SetFloat ("_Sunken", _level);
		armRRendBlock.SetFloat ("_Sunken", _level);
		tailRendBlock.SetFloat ("_Sunken", _level);
		bodyExtraRendBlock.SetFloat ("_Sunken", _level);

		for (int c = 0; c < extraRendsBlocks.Length; c++) {
			extraRendsBlocks [c].SetFloat ("_Sunken", _level);
		}
		SetPropertyBlocks ();
	}

    /// <summary>
    /// The flag is sent to the shader as 1 or 0.
    /// </summary>
    public void GreyScale(bool _greyScale ) {
        bodyRendBlock.SetFloat("_Greyscale", _greyScale?1:0);
        armLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        armRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        tailRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        bodyExtraRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);

        for (int c = 0; c < extraRendsBlocks.Length; c++) {
            extraRendsBlocks[c].SetFloat("_Greyscale", _greyScale ? 1 : 0);
        }
        SetPropertyBlocks();
    }

    /// <summary>
    /// Pushes each block to its renderer when that renderer exists. The extra renderers are looped
    /// over by block count, so extraRends must not have shrunk since Awake.
    /// </summary>
    void SetPropertyBlocks() {
		if (bodyRend != null) {
			bodyRend.SetPropertyBlock (bodyRendBlock);
		}
		if (armLRend != null) {
			armLRend.SetPropertyBlock (armLRendBlock);
		}
		if (armRRend != null) {
			armRRend.SetPropertyBlock (armRRendBlock);
		}
		if (bodyExtraRend != null) {
			bodyExtraRend.SetPropertyBlock (bodyExtraRendBlock);
		}
		for (int c = 0; c < extraRendsBlocks.Length; c++) {
			extraRends [c].SetPropertyBlock (extraRendsBlocks [c]);
		}

		if (tailRend != null) {
			tailRend.SetPropertyBlock (tailRendBlock);
		}
    }

	/// <summary>
	/// Returns the cat's skin to the pool and clears the cat's reference before Fold. currentCat
	/// must be set, so SetupCat must have run first.
	/// </summary>
	public void Delete() {
		SailorPool.ReturnSkin (currentCat.skin);
		currentCat.skin = null;
		Fold ();
	}

	/// <summary>
	/// Sprite parts switch between drawing only inside a sprite mask and ignoring masks.
	/// </summary>
	public void SetupInteractionWithMask(bool _interaction) {
		if (bodyRend != null) {
			bodyRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
		}
		if (bodyExtra != null) {
			bodyExtraRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
		}

		if (armL != null) {
			armLRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
		}
		if (armR != null) {
			armRRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
		}

		if (tailRend != null) {
			// A tail that is not a SpriteRenderer has no maskInteraction. Instead, tailReplacer's
			// material is swapped between the masked and unmasked tail materials, and the tail
			// block is applied again after the swap.
			if (tailRend is SpriteRenderer) {
				(tailRend as SpriteRenderer).maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
			} else if (tailRend != null) {
				tailReplacer.material = _interaction ? CatExpressionsCentral.instance.tailMaterialMasked : CatExpressionsCentral.instance.tailMaterial;
				tailRend.SetPropertyBlock (tailRendBlock);
			}
		}

		if (extraRends != null && extraRends.Length > 0) {
			for (int c = 0; c < extraRends.Length; c++) {
				extraRends [c].maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
			}
		}
	}
}
