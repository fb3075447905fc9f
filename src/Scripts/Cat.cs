/*
 * Drives one layered cat character built from separate renderers: a breathing squash-and-stretch
 * on the transform, an expression state machine with random blinking, sorting order and layer
 * placement, and shader values pushed through one MaterialPropertyBlock per renderer. Awake
 * creates those blocks; TintColor, SunkLevel and GreyScale write into them and push them with
 * SetPropertyBlocks, so those calls depend on Awake having run. An optional Skin sits on top and
 * gets every order, layer, tint, sunk, greyscale and mask change forwarded to it. A displaced skin
 * is held in previousSkin so a preview can be restored, forgotten or deleted. Each frame Update
 * handles deferred skin flags, then idle scaling, then ManageExpressions.
 */
using UnityEngine;
using Spine.Unity;

public class Cat : MonoBehaviour {
	/// <summary>
	/// Each value except None is the index of its handler in the catExpressions array built by
	/// InitializeExpressions. None is the starting value of prevExpression, so the first
	/// StartExpression call with any real expression passes the change check.
	/// </summary>
	public enum CatExpressions { None = -1, Normal = 0, Happy = 1, Dizzy = 2, Satisfied = 3, Shy = 4, Love = 5, Marvel = 6, Effort = 7, Effort2 = 8, Surprise = 9, Discover = 10, Stranded = 11, StrandedAnim = 12, MarvelAnim = 13, HappyAnim = 14, Effort3 = 15, ReceivingScratches = 16, ReceivingBath = 17, ReceivingFood = 18, CryAnim = 19, Net = 20, SpyGlass = 21, ArmNet = 22, TailRod = 23, Sleep = 24, Angry = 25, Minihappy = 26, Dirty = 27, Minihappy2 = 28}
	[HideInInspector]
	public CatMeta meta;
    /// <summary>
    /// TintColor skips all work when asked for the color stored here, so a first call with white
    /// changes nothing.
    /// </summary>
    Color lastColor = Color.white;

	public SpriteRenderer bodyRend;
	/// <summary>
	/// Each block is paired with the renderer above it and keeps that renderer's shader values
	/// (_Color2, _Sunken, _Greyscale) between calls.
	/// </summary>
	MaterialPropertyBlock bodyRendBlock;
	public SpriteRenderer armLRend;
	MaterialPropertyBlock armLRendBlock;
	public SpriteRenderer armRRend;
	MaterialPropertyBlock armRRendBlock;
	public SpriteRenderer earLRend;
	MaterialPropertyBlock earLRendBlock;
	public SpriteRenderer earRRend;
	MaterialPropertyBlock earRRendBlock;
	public MeshRenderer tailRend;
	public SpriteRenderer eyeLRend;
	MaterialPropertyBlock eyeLRendBlock;
	public SpriteRenderer eyeRRend;
	MaterialPropertyBlock eyeRRendBlock;
	public SpriteRenderer mouthRend;
	MaterialPropertyBlock mouthRendBlock;
	public SkeletonAnimation tailSkeleton;
	public TailReplacerFX tailReplacer;
	MaterialPropertyBlock tailRendBlock;

	public bool isQuitCat = false;
	public Color tailColor;
	/// <summary>
	/// Written into the tail block as _UVX and _UVY, together with tailColor, only once in Awake.
	/// </summary>
	public float tailU = 0, tailV = 0;

	[HideInInspector]
	public bool overrideScale = false;
	/// <summary>
	/// Blink phase: true while the eyes are between blinks.
	/// </summary>
	bool open = true;
	public Skin skin;
	[HideInInspector]
	public float reScaleX = 1;
	[HideInInspector]
	public float reScaleY = 1;

	/// <summary>
	/// Offsets added to the base passed to SetupOrder. With base 100: tail 101, ears 104, body 106,
	/// eyes 108, mouth 111, arms 114, or 119 on a main slot.
	/// </summary>
	const int tailPos = 1;
	public const int bodyUnderPos = 2;
	const int earsPos = 4;
	public const int bodyPos = 6;
	const int facePos = 8;
	public const int bodyOverPos = 9;
	const int mouthPos = 11;
	public const int armsPos = 14;
	public const int armsOverPos = 16;
	/// <summary>
	/// Eases toward 1 (open) or 0 (shut) each frame; the eyes count as open while it is above 0.3.
	/// </summary>
	float openProg = 1;

	[HideInInspector]
	BoatSlot lastSlot;
	[HideInInspector]
	public SpriteRenderer dirtyRend;
	[HideInInspector]
	public int currentPos = 0;
	[HideInInspector]
	public bool freezeAnims = false;
	[HideInInspector]
	public float idleTime = 0;
	[HideInInspector]
	public Vector3 originalLArm;
	[HideInInspector]
	public Vector3 originalRArm;

    /// <summary>
    /// Records the arms' starting positions, starts the Normal expression unless frozen, then
    /// creates the property blocks. The eye renderers are used here without null checks, so both
    /// must be assigned.
    /// </summary>
    public void Awake() {
        if(armLRend != null) {
            originalLArm = armLRend.transform.localPosition;
        }
        if(armRRend != null) {
            originalRArm = armRRend.transform.localPosition;
        }
        if(!freezeAnims) {
            StartExpression(CatExpressions.Normal, -1);
        }
        // Awake is public, so this guard keeps a second call from replacing blocks that already
        // hold values.
        if(!inited) {
            inited = true;
            bodyRendBlock = new MaterialPropertyBlock();
            // Reading the renderer's current block first means the later SetPropertyBlock calls
            // keep whatever values were already set on it.
            if(bodyRend != null) bodyRend.GetPropertyBlock(bodyRendBlock);
            armRRendBlock = new MaterialPropertyBlock();
            if(armRRend != null) armRRend.GetPropertyBlock(armRRendBlock);
            armLRendBlock = new MaterialPropertyBlock();
            if(armLRend != null) armLRend.GetPropertyBlock(armLRendBlock);
            earRRendBlock = new MaterialPropertyBlock();
            if(earRRend != null) earRRend.GetPropertyBlock(earRRendBlock);
            earLRendBlock = new MaterialPropertyBlock();
            if(earLRend != null) earLRend.GetPropertyBlock(earLRendBlock);
            eyeRRendBlock = new MaterialPropertyBlock();
            eyeRRend.GetPropertyBlock(eyeRRendBlock);
            eyeLRendBlock = new MaterialPropertyBlock();
            eyeLRend.GetPropertyBlock(eyeLRendBlock);
            mouthRendBlock = new MaterialPropertyBlock();
            if(mouthRend != null) mouthRend.GetPropertyBlock(mouthRendBlock);
            tailRendBlock = new MaterialPropertyBlock();
            if(tailRend != null) {
                tailRend.GetPropertyBlock(tailRendBlock);
                tailRendBlock.SetFloat("_UVX", tailU);
                tailRendBlock.SetFloat("_UVY", tailV);
                tailRendBlock.SetColor("_Color", tailColor);
                tailRend.SetPropertyBlock(tailRendBlock);
            }
        }
    }

    /// <summary>
    /// Set by ForceIdleTime so that Start keeps the forced phase instead of picking a random one.
    /// </summary>
    bool forcedInitialTime = false;
    public void Start() {
        if(!forcedInitialTime) {
            // A random phase per cat keeps cats that start together from breathing in step.
            idleTime = UnityEngine.Random.Range(0, Mathf.PI * 2);
        }
    }

    /// <summary>
    /// Compares the slot's skin meta with the current skin's meta. If the slot has no skin, Delete
    /// is called on the current skin and the method returns. If the skin differs, the old one is
    /// deleted and a pooled one is fetched. Because skin is already assigned before SetupSkin runs,
    /// SetupSkin sees no change and records no preview.
    /// </summary>
    public void Refresh(BoatSlot _slot) {
        if(_slot.meta.skin == null) {
            if(skin != null) {
                skin.Delete();
            }
            return;
        }

        if((skin == null || (skin != null && skin.meta != _slot.meta.skin))) {
            if(skin != null) {
                skin.Delete();
            }
            skin = SailorPool.GetSkin(_slot.meta.skin);
            SetupSkin(skin, _slot);
        }
    }
	// Update is called once per frame
	public void Update () {
		// Update only ever turns the dirty overlay off. It stays on only while the last slot
		// reports the Dirty state.
		if(dirtyRend != null && dirtyRend.enabled) { dirtyRend.enabled = lastSlot != null && lastSlot != null && lastSlot.meta.getState == (int)SlotMeta.SlotState.Dirty; }
		// These flags let other code ask for skin work, which then runs on the next Update.
		if(foldSkin) {
			foldSkin = false;
			if(skin != null) { skin.Fold();  }
		}
		if(setupSkin) {
			setupSkin = false;
			if(skin != null) { SetupOrder(this.currentPos); SetupSkin(skin); }
		}
		if(Application.isPlaying) {
			if(!freezeAnims) {
				// The transform's z scale acts as the base scale. The x and y scales are set from
				// it times the rescale factors, and the phase is reset so breathing restarts from
				// zero once the override ends.
				if(overrideScale) {
					idleTime = 0;
					transform.localScale = new Vector3(transform.localScale.z * reScaleX, transform.localScale.z * reScaleY, transform.localScale.z);
				}
				else if(currentExpression != null && currentExpression.superExcited) {
					IdleExcited(this.transform.localScale.z);
				} else {
					Idle(this.transform.localScale.z);
				}
				ManageExpressions();
			}
			// The tail skeleton's enabled state follows freezeAnims and is assigned only when it
			// differs.
			if(tailSkeleton != null && tailSkeleton.enabled != (!freezeAnims)) { tailSkeleton.enabled = !freezeAnims; }
		}
	}

	/// <summary>
	/// Sets the breathing phase and marks it forced so Start keeps it. If the cat is not already
	/// Normal, it starts Normal with a one-second timer; blinkTime = 1 puts off the first blink.
	/// </summary>
	public void ForceIdleTime(float time) {
		idleTime = time;
		forcedInitialTime = true;
		StartExpression(CatExpressions.Normal, 1, false, null);
		prevExpression = expression;
		blinkTime = 1;
	}

	public float GetIdleTime() {
		return idleTime;
	}

	[HideInInspector]
	public CatExpressions prevExpression = CatExpressions.None;
	public CatExpressions expression = CatExpressions.None;
	float expressionTime = -1;

	/// <summary>
	/// Picks the expression from the excited flag and the _special code: 6 Dirty, 4 StrandedAnim, 5
	/// Angry, 7 Sleep, and 1 the slot's fishing expression when not excited. If this is the cat
	/// open in CatUIController and an interaction is running, the matching Receiving expression
	/// overrides that choice.
	/// </summary>
	public void ExcitedMode(bool _mode, int _special, BoatSlot slot) {
		CatExpressions _expression = CatExpressions.Normal;
		_expression = _mode ? Cat.CatExpressions.Effort2 : Cat.CatExpressions.Normal;
		switch (_special) {
			case 6:
				_expression = Cat.CatExpressions.Dirty;
				break;
			case 4:
				_expression = Cat.CatExpressions.StrandedAnim;
				break;
			case 5:
				_expression = Cat.CatExpressions.Angry;
				break;
			case 7:
				_expression = Cat.CatExpressions.Sleep;
				break;
			case 1:
				if (!_mode) {
					// A skin that hides the tail cannot show TailRod, so ArmNet is used instead.
					_expression = (skin != null && skin.hideTail && slot.fishingExperssion == CatExpressions.TailRod) ?  CatExpressions.ArmNet : slot.fishingExperssion;
				}
				break;
		}

		if (CatUIController.instance.actualCat == this) {
			switch (CatUIController.interacting) {
				case SlotMeta.SlotState.Bored:
					_expression = CatExpressions.ReceivingScratches;
					break;
				case SlotMeta.SlotState.Dirty:
					_expression = CatExpressions.ReceivingBath;
					break;
				case SlotMeta.SlotState.Hungry:
					_expression = CatExpressions.ReceivingFood;
					break;
			}
		}

		// Purr audio starts when entering any of the three Receiving expressions and stops when
		// leaving them; prevInteracting makes each event fire once per transition.
		if (prevExpression != _expression) {
			if (_expression == CatExpressions.ReceivingScratches || _expression == CatExpressions.ReceivingBath || _expression == CatExpressions.ReceivingFood) {
				if (!prevInteracting) {
					prevInteracting = true;
					MelvovexAudio.WEvent("cat_ronron");
				}
			} else {
				if (prevInteracting) {
					prevInteracting = false;
					MelvovexAudio.WEvent("cat_ronron_stop");
				}
			}
		}

		// A running Surprise is not interrupted from here.
		if (prevExpression != _expression && this.expression != CatExpressions.Surprise) {
			StartExpression(_expression, -1);
		}
	}

	[HideInInspector]
	public bool prevInteracting = false;

	/// <summary>
	/// Squashes and stretches around the base scale: x and y swing by ±1% in opposite directions.
	/// With base 1 and sin(5·idleTime) = 1, sinIdle is 1, giving x 1.01 and y 0.99. At 0.75 phase
	/// units per second one swing takes about 1.68 s.
	/// </summary>
	public void Idle(float _baseScale) {
		// isQuitCat adds 17 to the base for a single frame and is then cleared.
		_baseScale = isQuitCat ? _baseScale + 17 : _baseScale;
		isQuitCat = false;
		idleTime += Time.deltaTime * 0.75f;
		// Wrapping at 2π leaves sin(5·idleTime) continuous, because 5·2π is a whole number of
		// cycles.
		if(idleTime > Mathf.PI*2) { idleTime = idleTime % (Mathf.PI * 2); }
		float sinIdle = (Mathf.Sin(idleTime * 5) + 1) / 2;
		Vector3 idleScale = new Vector3(_baseScale + Mathf.Lerp(-_baseScale * 0.01f, _baseScale * 0.01f, sinIdle), _baseScale + Mathf.Lerp(_baseScale * 0.01f, -_baseScale * 0.01f, sinIdle), _baseScale);
		this.transform.localScale = idleScale;
	}

	/// <summary>
	/// Same motion as Idle, four times faster (3 vs 0.75 per second) and ±7.5% wide, so one swing
	/// takes about 0.42 s.
	/// </summary>
	void IdleExcited(float _baseScale) {
		idleTime += Time.deltaTime * 3;
		if (idleTime > Mathf.PI * 2) { idleTime = idleTime % (Mathf.PI * 2); }
		float sinIdle = (Mathf.Sin(idleTime * 5) + 1) / 2;
		Vector3 idleScale = new Vector3(_baseScale + Mathf.Lerp(-_baseScale * 0.075f, _baseScale * 0.075f, sinIdle), _baseScale + Mathf.Lerp(_baseScale * 0.075f, -_baseScale * 0.075f, sinIdle), _baseScale);
		this.transform.localScale = idleScale;
	}

	/// <summary>
	/// The skin displaced by SetupSkin or UnbindSkin, kept until the preview is cancelled,
	/// forgotten or deleted.
	/// </summary>
	Skin previousSkin;

	/// <summary>
	/// When the skin changes, the old one is folded, kept as previousSkin, and previewed is set.
	/// The new skin is then parented to this cat and given the current order and greyscale. Its
	/// sunk level comes from the slot, or 10 when there is no slot.
	/// </summary>
	public void SetupSkin(Skin _skin, BoatSlot _slot = null) {
		if (skin != _skin) {
			if (skin != null) {
				skin.Fold();
				previousSkin = skin;
				skin = null;
			}
			previewed = true;
		}

		skin = _skin;
		if (_skin != null) {
			_skin.transform.SetParent(this.transform);
			_skin.SetupCat(this);
			_skin.SetupOrder(this.currentPos, _slot);
			_skin.GreyScale(isGreyscale);
			if (_slot != null) {
				_skin.SunkLevel(_slot.sunk);
			} else {
				_skin.SunkLevel(10);
			}
		}
		
	}

	public bool isManiqui = false;

	/// <summary>
	/// Sets each part's sorting order to the base plus its offset, lifts the arms by 5 on a main
	/// slot, and forwards the call to the skin.
	/// </summary>
	public void SetupOrder(int _base, BoatSlot _slot = null) {
		// Hides the dirty overlay only when a slot is given and it is not dirty; with no slot the
		// overlay is left as it is.
		if(dirtyRend != null && _slot != null && _slot.meta.getState != (int)SlotMeta.SlotState.Dirty) { dirtyRend.enabled = false; }

		lastSlot = _slot;
		currentPos = _base;
		bodyRend.sortingOrder = bodyPos + _base;

		armLRend.sortingOrder = armsPos + _base;
		armRRend.sortingOrder = armsPos + _base;
		if(_slot != null && _slot.main) { armLRend.sortingOrder += 5; armRRend.sortingOrder += 5; }

		if (earLRend != null) {
			earLRend.sortingOrder = earsPos + _base;
		}
		if (earRRend != null) {
			earRRend.sortingOrder = earsPos + _base;
		}

		if (tailRend != null) {
			tailRend.sortingOrder = tailPos + _base;
		}

		eyeLRend.sortingOrder = facePos + _base;
		eyeRRend.sortingOrder = facePos + _base;

		if(mouthRend != null) {
			mouthRend.sortingOrder = mouthPos + _base;
		}

		if (skin != null) {
			skin.SetupOrder(_base, _slot);
		}
	}

	/// <summary>
	/// Tints every part black and stops all animation.
	/// </summary>
	public void SetLocked() {
		TintColor(Color.black);
		freezeAnims = true;
	}

	public void SetupLayer(string _layer) {
		bodyRend.sortingLayerName = _layer;
		armLRend.sortingLayerName = _layer;
		armRRend.sortingLayerName = _layer;

		if (earLRend != null) {
			earLRend.sortingLayerName = _layer;
		}
		if (earRRend != null) {
			earRRend.sortingLayerName = _layer;
		}

		if (tailRend != null) {
			tailRend.sortingLayerName = _layer;
		}

		eyeLRend.sortingLayerName = _layer;
		eyeRRend.sortingLayerName = _layer;

		if(mouthRend != null) {
			mouthRend.sortingLayerName = _layer;
		}

		if (skin != null) {
			skin.SetupLayer(_layer);
		}
	}

	/// <summary>
	/// Pushes the stored blocks to the renderers. Body, arms and ears are used without null checks,
	/// so those must be assigned.
	/// </summary>
	void SetPropertyBlocks() {
		bodyRend.SetPropertyBlock(bodyRendBlock);
		armLRend.SetPropertyBlock(armLRendBlock);
		armRRend.SetPropertyBlock(armRRendBlock);
		earLRend.SetPropertyBlock(earLRendBlock);
		earRRend.SetPropertyBlock(earRRendBlock);
		if (tailRend != null) {
			tailRend.SetPropertyBlock(tailRendBlock);
		}
		if (eyeLRend != null) {
			eyeLRend.SetPropertyBlock(eyeLRendBlock);
		}
		if (eyeRRend != null) {
			eyeRRend.SetPropertyBlock(eyeRRendBlock);
		}
		if (mouthRend != null) {
			mouthRend.SetPropertyBlock(mouthRendBlock);
		}
	}

	/// <summary>
	/// Sets _Color2 on every block, applies them and forwards the tint to the skin. It is skipped
	/// when the color matches lastColor, so calling it every frame with the same color costs
	/// little.
	/// </summary>
	public void TintColor(Color _color) {
        if(_color != lastColor) {
            bodyRendBlock.SetColor("_Color2", _color);
            armLRendBlock.SetColor("_Color2", _color);
            armRRendBlock.SetColor("_Color2", _color);
            earLRendBlock.SetColor("_Color2", _color);
            earRRendBlock.SetColor("_Color2", _color);
            eyeLRendBlock.SetColor("_Color2", _color);
            eyeRRendBlock.SetColor("_Color2", _color);
            mouthRendBlock.SetColor("_Color2", _color);
            tailRendBlock.SetColor("_Color2", _color);

            SetPropertyBlocks();
            if(skin != null) skin.TintColor(_color);
            lastColor = _color;
        }
	}

	/// <summary>
	/// Unlike TintColor there is no change check, so every call writes and pushes all blocks.
	/// </summary>
	public void SunkLevel(float _level) {
		bodyRendBlock.SetFloat("_Sunken", _level);
		armLRendBlock.SetFloat("_Sunken", _level);
		armRRendBlock.SetFloat("_Sunken", _level);
		earLRendBlock.SetFloat("_Sunken", _level);
		earRRendBlock.SetFloat("_Sunken", _level);
		eyeLRendBlock.SetFloat("_Sunken", _level);
		eyeRRendBlock.SetFloat("_Sunken", _level);
		mouthRendBlock.SetFloat("_Sunken", _level);
		tailRendBlock.SetFloat("_Sunken", _level);

		SetPropertyBlocks(); if (skin != null) skin.SunkLevel(_level);
	}

	/// <summary>
	/// Kept so that SetupSkin can give later skins the same greyscale state.
	/// </summary>
	bool isGreyscale = false;
	public void GreyScale(bool _greyScale) {
		isGreyscale = _greyScale;
		bodyRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		armLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		armRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		earLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		earRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		eyeLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		eyeRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		mouthRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
		tailRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);

		SetPropertyBlocks(); if(skin != null) skin.GreyScale(_greyScale);
	}

	/// <summary>
	/// True makes each part visible only outside sprite masks. The tail is a mesh, so it instead
	/// gets the masked or plain tail material from CatExpressionsCentral through tailReplacer.
	/// </summary>
	public void SetupInteractionWithMask(bool _interaction) {
		SetSpriteMaskInteraction(bodyRend, _interaction);
		SetSpriteMaskInteraction(armLRend, _interaction);
		SetSpriteMaskInteraction(armRRend, _interaction);
		
		if(earLRend != null) {
			SetSpriteMaskInteraction(earLRend, _interaction);
		}
		if(earRRend != null) {
			SetSpriteMaskInteraction(earRRend, _interaction);
		}
		
		SetSpriteMaskInteraction(eyeLRend, _interaction);
		SetSpriteMaskInteraction(eyeRRend, _interaction);
		
		if(mouthRend != null) {
            SetSpriteMaskInteraction(mouthRend, _interaction);
		}

		if(tailRend != null) {
			tailReplacer.material = _interaction ? CatExpressionsCentral.instance.tailMaterialMasked : CatExpressionsCentral.instance.tailMaterial;
			tailRend.SetPropertyBlock(tailRendBlock);
		}

		if(skin != null) skin.SetupInteractionWithMask(_interaction);
	}

	private void SetSpriteMaskInteraction(SpriteRenderer spriteRenderer, bool _interaction) {
		spriteRenderer.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleOutsideMask : SpriteMaskInteraction.None;
	}

	/// <summary>
	/// Folds the current skin and returns it to SailorPool; previousSkin and previewed are left
	/// untouched.
	/// </summary>
	public void DeleteSkin() {
		if (skin != null) {
			skin.Fold();
			SailorPool.ReturnSkin(skin);
			skin = null;
		}
		
		SetupCatPartsVisibility();
	}

	/// <summary>
	/// Detaches the current skin without pooling it, records it as previousSkin and returns it, or
	/// returns null if there was none. previewed is set either way.
	/// </summary>
	public Skin UnbindSkin() {
		Skin previousPreviousSkin = null;
		if (skin != null) {
			skin.Fold();
			previousPreviousSkin = skin;
			skin = null;
			previousSkin = previousPreviousSkin;
		}
		
		previewed = true;
		SetupCatPartsVisibility();
		return previousPreviousSkin;
	}

	/// <summary>
	/// True while previousSkin can still be restored by CancelSkinPreview.
	/// </summary>
	bool previewed = false;

	/// <summary>
	/// SetupSkin folds the preview skin and stores it in previousSkin, so the next two lines drop
	/// that reference: the preview skin ends up folded and no longer held by this cat.
	/// </summary>
	public void CancelSkinPreview() {
		if (previewed) {
			SetupSkin(previousSkin, lastSlot);
			previousSkin = null;
			previewed = false;
			SetupCatPartsVisibility();
		}
	}

	/// <summary>
	/// Keeps the current skin and forgets the previous one without folding or pooling it.
	/// </summary>
	public void CancelPreviousSkin() {
		if (previewed) {
			previousSkin = null;
			previewed = false;
		}
	}

	/// <summary>
	/// Marks the previous skin's meta as removed, folds it and returns it to the pool.
	/// </summary>
	public void DeletePreviousSkin() {
		if (previousSkin != null && previewed) {
			previousSkin.meta.Removed();
			previousSkin.Fold();
			SailorPool.ReturnSkin(previousSkin);
			previewed = false;
			previousSkin = null;
		}
		SetupCatPartsVisibility();
	}

	/// <summary>
	/// An explicit skin argument takes precedence over the current skin; with neither, every part
	/// is shown.
	/// </summary>
	public void SetupCatPartsVisibility(Skin _skin = null) {
		bool hideHands = (_skin != null) ? _skin.hideHands : (skin != null) ? skin.hideHands : false;
		bool hideEars = (_skin != null) ? _skin.hideEars : (skin != null) ? skin.hideEars : false;
		bool hideTail = (_skin != null) ? _skin.hideTail : (skin != null) ? skin.hideTail : false;
		bool hideMouth = (_skin != null) ? _skin.hideMouth : (skin != null) ? skin.hideMouth : false;

		armLRend.enabled = !hideHands;
		armRRend.enabled = !hideHands;
		earLRend.enabled = !hideEars;
		earRRend.enabled = !hideEars;
		if (tailRend != null) { tailRend.enabled = !hideTail; }
		if (mouthRend != null) { mouthRend.enabled = !hideMouth; }
	}

	/// <summary>
	/// Runs only when the expression changes or _force is set. The old expression is finished and
	/// its pending end action runs before the new one is set up. A negative _time holds the
	/// expression until it is replaced; otherwise ManageExpressions counts it down and then returns
	/// to Normal.
	/// </summary>
	public void StartExpression(CatExpressions _expression, float _time, bool _force = false, System.Action _endAction = null) {
		if (prevExpression != _expression || _force) {
			blinkTime = Random.value*3;
			InitializeExpressions();

			expressionTime = _time;
			if (currentExpression != null) {
				currentExpression.Finish(this);
					if (animEndAction != null) {
						// The action is cleared before it is invoked, so a StartExpression call
						// made from inside it cannot run it a second time.
						System.Action newEnd = animEndAction; animEndAction = null; newEnd.Invoke();
					}
			}
			currentExpression = catExpressions[(int)_expression];
			currentExpression.Setup(this);
			expression = _expression;
			prevExpression = _expression;
			animEndAction = _endAction;
		}
	}

	/// <summary>
	/// Freezes the cat in the Normal expression and restores the original eye and mouth sprites and
	/// the eye scales, undoing any half-finished blink.
	/// </summary>
	public void CleanExpression() {
		freezeAnims = true;
		expression = CatExpressions.Normal;
		this.StartExpression(CatExpressions.Normal, -1);
		blinkTime = 1;
		openProg = 1;
		if (normalEyes != null) {
			eyeLRend.sprite = normalEyes[0];
			eyeRRend.sprite = normalEyes[1];
		}
		// Setting every axis to the z scale undoes the blink's vertical squash.
		eyeLRend.transform.localScale = Vector3.one * eyeLRend.transform.localScale.z;
		eyeRRend.transform.localScale = Vector3.one * eyeRRend.transform.localScale.z;
		if(normalMouthSprite == null && mouthRend != null) normalMouthSprite = mouthRend.sprite;
		if (mouthRend != null) {
			mouthRend.sprite = normalMouthSprite;
		}
	}

	Sprite[] normalEyes = null;
	Sprite normalMouthSprite = null;
	CatExpression[] catExpressions = null;

	/// <summary>
	/// Builds the handler array on first use. The eye and mouth sprites are captured before any
	/// expression has changed them, and the first call comes from Awake through StartExpression.
	/// </summary>
	void InitializeExpressions() {
		if (catExpressions == null) {
			normalEyes = new Sprite[2];
			normalEyes[0] = eyeLRend.sprite;
			normalEyes[1] = eyeRRend.sprite;
			if(mouthRend != null) normalMouthSprite = mouthRend.sprite;

			// 29 slots, one for each enum value from 0 to 28.
			catExpressions = new CatExpression[0x1D];

			catExpressions[0] = new NormalExpression();
			catExpressions[1] = new HappyExpression();
			catExpressions[2] = new DizzyExpression();
			catExpressions[3] = new SatisfiedExpression();
			catExpressions[4] = new ShyExpression();
			catExpressions[5] = new LoveExpression();
			catExpressions[6] = new MarvelExpression();
			catExpressions[7] = new EffortExpression();
			catExpressions[0x0f] = new Effort3Expression();
			catExpressions[8] = new Effort2Expression();
			catExpressions[9] = new SurpriseExpression();
			catExpressions[10] = new DiscoverExpression();
			catExpressions[11] = new StrandedExpression();
			catExpressions[12] = new StrandedAnimExpression();
			catExpressions[13] = new MarvelAnimExpression();
			catExpressions[14] = new HappyAnimExpression();
			catExpressions[16] = new ReceivingScratchesExpression();
			catExpressions[17] = new ReceivingBathExpression();
			catExpressions[18] = new ReceivingFoodExpression();
			catExpressions[19] = new CryAnimExpression();
			catExpressions[20] = new NetExpression();
			catExpressions[21] = new SpyGlassExpression();
			catExpressions[22] = new ArmNetExpression();
			catExpressions[23] = new TailRodExpression();
            catExpressions[24] = new SleepExpression();
            catExpressions[25] = new AngryExpression();
			catExpressions[26] = new MinihappyAnimExpression();
			catExpressions[27] = new DirtyExpression();
			catExpressions[28] = new Minihappy2AnimExpression();
		}
	}

	/// <summary>
	/// Starts a forced two-second Minihappy with the end action, unless this is the lead cat while
	/// a fish animation is playing; for the lead cat the rod is hidden first. The sound plays even
	/// when the expression is skipped.
	/// </summary>
	public void MiniHappy(bool _sound = true, System.Action _endAction = null) {
		if (prevExpression != Cat.CatExpressions.Minihappy) {
			if (this != GameControl.instance.leadCat || FishAnimsFX.instance.currentAnimID == FishAnimsFX.AnimationID.None) {
				if (this == GameControl.instance.leadCat) { GameControl.instance.fishing.HideRod(); }
				StartExpression(Cat.CatExpressions.Minihappy, 2, true, _endAction);
			}
		}
		if (_sound) {
			MelvovexAudio.WEvent("cat_happy");
		}
	}

	/// <summary>
	/// Same as MiniHappy but with the Minihappy2 expression.
	/// </summary>
	public void MiniHappy2(bool _sound = true, System.Action _endAction = null) {
        if(prevExpression != Cat.CatExpressions.Minihappy2) {
            if(this != GameControl.instance.leadCat || FishAnimsFX.instance.currentAnimID == FishAnimsFX.AnimationID.None) {
                if(this == GameControl.instance.leadCat) { GameControl.instance.fishing.HideRod(); }
                StartExpression(Cat.CatExpressions.Minihappy2, 2, true, _endAction);
            }
        }
        if(_sound) {
            MelvovexAudio.WEvent("cat_happy");
        }
    }

	bool inited = false;

	/// <summary>
	/// Starts any expression written straight into the public expression field, counts down timed
	/// expressions, then runs the blink state machine and updates the eye and mouth sprites.
	/// </summary>
	void ManageExpressions() {
		InitializeExpressions();
		if (expression != prevExpression) {
			StartExpression(expression, -1);
		}

		if (expressionTime >= 0) {
			expressionTime -= Time.deltaTime;
			if (expressionTime < 0) {
				StartExpression(CatExpressions.Normal, -1);
			}
		}
		if (currentExpression != null) {
			currentExpression.Update(this);
			blinkTime -= Time.deltaTime * currentExpression.blink;
			// blinkTime drops at blink units per second. When the eyes are open, a roll under 0.1
			// (unless crying) gives a long close of 2 units; otherwise the eyes close for
			// 0.1·blink units, which is 0.1 s at any positive rate. When the eyes are shut, a
			// blink that toggled lastBlink to true has a 50% chance (30% when crying) of reopening
			// for just 0.2 units, which gives a double blink; otherwise the eyes stay open for 2
			// to 6 units.
			if (!currentExpression.closed && blinkTime < 0) {
				if (open) {
					float val = Random.value;
					if (val < blinkTimeMax && prevExpression != CatExpressions.CryAnim) {
						lastBlink = false;
						blinkTime = 2f;
					} else {
						lastBlink = !lastBlink;
						blinkTime = blinkTimeMax * currentExpression.blink;
					}

					open = false;
				} else {
					float val = Random.value;
					if (lastBlink && (val < (prevExpression != CatExpressions.CryAnim ? 0.5f : 0.3f))) {
						blinkTime = 0.2f;
					} else {
						blinkTime = Random.Range(2f, 6f);
					}
					open = true;
				}
			}
			// Expressions marked closed keep the eyes shut; a blink rate of zero or less keeps
			// them open.
			finalOpen = (currentExpression.closed) ? false : (open || currentExpression.blink <= 0);
			// At 60 fps the factor is about 0.33, so closing from 1 goes 0.67, 0.44, 0.30, and the
			// closed sprites show on the third frame.
			openProg = Mathf.Lerp(openProg, finalOpen ? 1 : 0, Time.deltaTime * 20);
			bool currentOpen = openProg > 0.3f;
			// Wink: the left eye shows a closed sprite and the right eye follows openProg.
			if (leftEyeBlink) {
				eyeLRend.sprite = currentExpression.closedEyesReplacement != null ? currentExpression.closedEyesReplacement[0] : CatExpressionsCentral.instance.eyesClosed[0];
				eyeRRend.sprite = currentExpression.eyesReplacement != null ? currentExpression.eyesReplacement[1] : normalEyes[1];
				eyeRRend.transform.localScale = new Vector3(eyeRRend.transform.localScale.x, openProg * eyeRRend.transform.localScale.z, eyeRRend.transform.localScale.z);
				eyeLRend.transform.localScale = Vector3.one * eyeLRend.transform.localScale.z;
			} else if (currentOpen) {
				eyeLRend.sprite = currentExpression.eyesReplacement != null ? currentExpression.eyesReplacement[0] : normalEyes[0];
				eyeRRend.sprite = currentExpression.eyesReplacement != null ? currentExpression.eyesReplacement[1] : normalEyes[1];
				eyeLRend.transform.localScale = new Vector3(eyeLRend.transform.localScale.x, openProg * eyeLRend.transform.localScale.z, eyeLRend.transform.localScale.z);
				eyeRRend.transform.localScale = new Vector3(eyeRRend.transform.localScale.x, openProg * eyeRRend.transform.localScale.z, eyeRRend.transform.localScale.z);
			} else {
				eyeLRend.sprite = currentExpression.closedEyesReplacement != null ? currentExpression.closedEyesReplacement[0] : CatExpressionsCentral.instance.eyesClosed[0];
				eyeRRend.sprite = currentExpression.closedEyesReplacement != null ? currentExpression.closedEyesReplacement[1] : CatExpressionsCentral.instance.eyesClosed[1];
				eyeLRend.transform.localScale = Vector3.one * eyeLRend.transform.localScale.z;
				eyeRRend.transform.localScale = Vector3.one * eyeRRend.transform.localScale.z;
			}
			if (mouthRend != null) {
				mouthRend.sprite = currentExpression.mouthReplacement != null ? currentExpression.mouthReplacement : normalMouthSprite;
			}
		}
		
	}

	/// <summary>
	/// Serves both as the chance of a long close and as the factor for a short close's length.
	/// </summary>
	const float blinkTimeMax = 0.1f;
	float blinkTime = 0;
	bool lastBlink = false;
	public bool finalOpen = false;
	System.Action animEndAction = null;
    /// <summary>
    /// Requests picked up and cleared by the next Update.
    /// </summary>
    public bool setupSkin = false;
    public bool foldSkin = false;
	public bool leftEyeBlink = false;

	/// <summary>
	/// Null until the first StartExpression. Its blink rate, closed flag and sprite replacements
	/// drive ManageExpressions.
	/// </summary>
	CatExpression currentExpression = null;
}
