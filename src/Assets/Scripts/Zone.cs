/*
 * Runs the zone's reward reveal, a shorter arrival animation, and setup for share images.
 * StartAnim and StartMiniAnim call Clean, set a countdown timer and run Update once. Each frame,
 * Update then moves the boat along boatMove, slides the reveal stone along stoneMove and scrolls
 * the sea tiles. Once the main timer reaches 2.5 s left, it waits for a tap. The tap invokes and
 * clears BottleSlots.actionBottle, and adds a handler to UIController.endedPopupsCallback that
 * returns to the main UI and calls Clean. The state it shares with other code is static:
 * UIController.uiState, UIController.chestPrize and BottleSlots.prizesLeft.
 */
using UnityEngine.UI;
using UnityEngine;

public class Zone : MonoBehaviour {

	/// <summary>
	/// Lengths in seconds of the main reveal and the arrival animation; boatInitial is the boat's
	/// starting x.
	/// </summary>
	const float maxAnimTime = 7;
	const float maxMiniAnimTime = 4;

	const float boatInitial = 6;
	public Transform revealStone;
	public Transform revealChestTr;
	public SpriteRenderer revealChest;
	Transform prize;
	public AnimationCurve boatMove;
	public AnimationCurve stoneMove;
	public Transform[] sea;

	public WaterRipplesFX[] water;

	public bool waitingPick = false;

	public Transform shareBottleDiscover;
	public SpriteRenderer shareRelic;
	public BoatSlot shareCat;
	public DuneFX duneFX;

	public Transform[] shareObjects;
	public Transform[] shareObjectsPosition;

	public WaterHeightmapFX waterheight;

	public float sunkLevel;

	/// <summary>
	/// A timer above zero means its animation is running; Update skips the animation at zero or
	/// below.
	/// </summary>
	float animTime = -1;
	float miniAnimTime = -1;

	public SpriteRenderer chest;
	public Sprite[] chestSprites;

	/// <summary>
	/// Kept from StartAnim for later frames: the type selects the tap handler's quest event and the
	/// counter position, and the info picks the chest sprite.
	/// </summary>
	int lastRewardType;
	int lastRewardInfo;

	/// <summary>
	/// Clean runs first, so its zeroing of animTime and boat reset come before the new timer and
	/// scaling. A boat without spAnim is shrunk to 0.8 and lowered 0.45. Only reward type 2 shows
	/// the chest, with chestSprites[_extraInfo]. Update is called at once so the first frame is
	/// already placed.
	/// </summary>
	public void StartAnim(int _rewardType, int _extraInfo) {
		lastRewardType = _rewardType;
		lastRewardInfo = _extraInfo;
		Clean ();

		animTime = maxAnimTime;

		revealStone.position = new Vector3(0, revealStone.position.y, 0);
		UIController.chestPrize = true;
		if (GameControl.instance.boat.spAnim == null) {
			GameControl.instance.boat.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			GameControl.instance.boat.transform.position += Vector3.up * (-0.45f);
		} else {
			GameControl.instance.boat.spAnim.Init ();
		}

		switch (_rewardType) {
		case 2: // Chest
			revealChest.enabled = true;
			chest.sprite = chestSprites [_extraInfo];
			break;
		}

		Update ();
	}

	/// <summary>
	/// The UI state is set after the first Update.
	/// </summary>
	public void StartMiniAnim() {
		Clean ();
		miniAnimTime = maxMiniAnimTime;
		Update ();
		UIController.uiState = UIState.AnimationStatic;
	}

	/// <summary>
	/// Keeps the spacing between the two sea tiles and puts them side by side at x = 0 and x =
	/// -spacing. For example, tiles at x = 3 and x = -7 are 10 apart and become 0 and -10.
	/// </summary>
	public void Clean() {
		CatExpressionsCentral.instance.sleeping.Clear ();
		UIController.instance.boatConfetti.Stop ();
		UIController.instance.boatConfetti.Clear ();
		animTime = 0;
		if (GameControl.instance.boat != null) {
			GameControl.instance.boat.transform.localScale = Vector3.one;
			GameControl.instance.boat.transform.position = Vector3.zero;
		}
		if (sea != null && sea.Length >= 2) {
			float nW = Mathf.Abs (sea [0].position.x - sea [1].position.x);
			sea [0].position = new Vector3 (0, sea [0].position.y, 0);
			sea [1].position = new Vector3 (-nW, sea [0].position.y, 0);
		}
		if (revealStone != null) {
			revealStone.position = new Vector3 (-5.3f, revealStone.position.y, 0);
		}
		if (revealChest != null) {
			revealChest.enabled = false;
		}
	}

	/// <summary>
	/// The phase grows by 3 per second and wraps at 2π. Because the sine uses 5 × phase, a full
	/// turn is a whole number of cycles and the wrap causes no jump. The x scale swings between
	/// 0.925 and 1.075 times the z scale while y does the opposite, using z as the base size.
	/// </summary>
	float IdleExcited(Transform _t, float _idleTime) {
		float z = _t.localScale.z;
		_idleTime += Time.deltaTime * 3;
		if (_idleTime > 2*Mathf.PI) {
			_idleTime %= (2 * Mathf.PI);
		}
		float preS2 = (Mathf.Sin (_idleTime * 5) + 1) / 2f;
		Vector3 scaleFinal = new Vector3 (z * Mathf.Lerp (0.925f, 1.075f, preS2), z * Mathf.Lerp (1.075f, 0.925f, preS2), z);
		_t.localScale = scaleFinal;
		return _idleTime;
	}

	float rockIdle = 0;
	float exclTime;
	void Update () {
		if (revealChest != null && revealChest.enabled && BottleSlots.prizesLeft > 0 ) {
			rockIdle = IdleExcited (revealChestTr, rockIdle);
		}
		if (animTime > 0) {
			animTime -= Time.deltaTime;

			if (GameControl.instance.boat.spAnim == null) {
				Vector3 tPos = GameControl.instance.boat.transform.position;
				// Progress is (7 − animTime) / 5, so the boat reaches the end of its curve when 2
				// s remain. At animTime 4.5 the progress is 0.5.
				tPos.x = Mathf.LerpUnclamped (boatInitial, 1, boatMove.Evaluate ((maxAnimTime - animTime) / (maxAnimTime - 2)));
				GameControl.instance.boat.transform.position = tPos;
			} else {
				GameControl.instance.boat.spAnim.Prog ((maxAnimTime - animTime) / (maxAnimTime - 2));
			}

			// The stone's progress is (7 − animTime − 2.5) / 3: zero at 4.5 s left and 1 at 1.5 s
			// left.
			float preS = stoneMove.Evaluate ((float)(maxAnimTime - animTime - 2.5) / 3);
			revealStone.position = new Vector3 (Mathf.LerpUnclamped (-5.3f, 0, preS), revealStone.position.y, 0);

			// The sea scrolls at 4 units per second and slows to a stop as the stone arrives.
			float cSpeed = 4 * Time.deltaTime * (1-preS);

			if (sea != null && sea.Length >= 2) {
				float nW = Mathf.Abs (sea [0].position.x - sea [1].position.x);

				foreach (Transform bg in sea) {
					bg.position += Vector3.right * cSpeed;
					// A tile that reaches the spacing width is moved back by twice that width, to
					// behind the other tile.
					if(bg.position.x >= nW) {
						bg.position -= Vector3.right * nW * 2;
					}
				}
			}

			if (water != null && GameControl.instance.boat.spAnim == null) {
				foreach (WaterRipplesFX r in water) {
					r.vel = Mathf.Lerp (0.6f, 0.1f, preS);
				}
			}

			if (GameControl.instance.boat.spAnim == null) {
				ParallaxFX.globalSpeed = Mathf.Lerp (GameControl.instance.boat.animSpeed, 1f, preS);
			}

			// Once 2.5 s remain and the user has not yet acted, the tap wait starts; exclTime is
			// set only on the frame the wait begins.
			if (animTime <= 2.5f) {
				if (UIController.uiState == UIState.Animation) { // Before user taps
					if (!waitingPick) {
						exclTime = 0.4f;
					}
					waitingPick = true;
				}
			}
		}

		if (miniAnimTime > 0) {
			miniAnimTime -= Time.deltaTime;

			Vector3 tPos = GameControl.instance.boat.transform.position;
			// The arrival runs over the full 4 s and moves x from 6 to 0.
			tPos.x = Mathf.LerpUnclamped (boatInitial, 0, boatMove.Evaluate ((maxMiniAnimTime - miniAnimTime) / (maxMiniAnimTime - 0)));
			GameControl.instance.boat.transform.position = tPos;

			if (miniAnimTime <= 0) {
				NewTutorial.instance.PrepareFor (13);
				UIController.instance.EnterMain ();
			}
		}

		// The bottle action runs once and is cleared. The added handler later resets the prize
		// flag, sends a quest event for reward type 3, returns to main, cleans up, refreshes the
		// zone and grabs the rod.
		if (waitingPick) {
			if (Input.GetMouseButtonUp (0)) {
				waitingPick = false;
				UIController.uiState = UIState.PostAnimation;
				BottleSlots.actionBottle.Invoke ();
				BottleSlots.actionBottle = null;

				UIController.endedPopupsCallback += () => {
					MelvovexAudio.WEvent("map_animation_end", 0 , 1, 1);
					UIController.chestPrize = false;
					if(lastRewardType == 3) {
						DailySystem.QuestEvent (QuestType.OpenBell, 1);
					}

					CatExpressionsCentral.instance.exclam.Clear ();
					UIController.instance.EnterMain ();
					Clean ();
					BubbleNotificationManager.dontShowBubbles = false;

					GameControl.instance.RefreshZone (GeneralStats.currentZone.content, false);

					GameControl.instance.fishing.GrabRod ();
				};
			}
		}

		// When the sheet has more than three sprites, the chest uses index info while prizes
		// remain and 3 + info once none do. For example, info 1 gives sprite 1, then sprite 4.
		if (chestSprites.Length > 3) {
			if (BottleSlots.prizesLeft > 0) {
				revealChest.sprite = chestSprites [0 + lastRewardInfo];
			} else {
				revealChest.sprite = chestSprites [3 + lastRewardInfo];
			}
		}

		// The counter shows only when more than one prize is left. Its text is rewritten only when
		// the number changes, and it is placed at the chest plus (0.5, 1.05) for type 2, otherwise
		// at the origin. When hidden, it is moved to −15 unless it is already left of −10.
		if ((waitingPick || UIController.chestPrize) && BottleSlots.prizesLeft > 1) {
			if (UIController.instance.chestCountText.text != BottleSlots.prizesLeft.ToString ()) {
				UIController.instance.chestCountText.text = BottleSlots.prizesLeft.ToString ();
			}
			Vector3 tP = Vector3.zero;
            switch (lastRewardType)
            {
                case 2: // Chest
                    tP = revealChestTr.transform.position + new Vector3(0.5f, 1.05f, 0f);
                    break;
	        }
			UIController.instance.chestCount.position = tP;
		} else {
			if (UIController.instance.chestCount.position.x > -10f) {
				UIController.instance.chestCount.position = Vector3.one * -15f;
			}
		}
	}

	/// <summary>
	/// shareObjectsPosition must be at least as long as shareObjects; each object copies the
	/// position and scale of its partner.
	/// </summary>
	void PrepareShare() {
		revealStone.position = shareBottleDiscover.position;
		revealStone.localScale = shareBottleDiscover.localScale;
		for (int c = 0; c < shareObjects.Length; c++) {
			shareObjects [c].position = shareObjectsPosition [c].position;
			shareObjects [c].localScale = shareObjectsPosition [c].localScale;
		}
	}

	public void PrepareShareRelic(RelicMeta relic) {
		PrepareShare ();
		shareRelic.sprite = relic.sprite;
		shareRelic.enabled = true;
	}

	/// <summary>
	/// freezeAnims is set before the pooled cat is placed in the share slot.
	/// </summary>
	public void PrepareShareCat(CatMeta cat) {
		PrepareShare ();
		Cat sampleCat = SailorPool.GetCat(cat);
		sampleCat.freezeAnims = true;
		shareCat.SetupCat (sampleCat);
	}

	public void PrepareShareSkin(CatMeta catMeta, SkinMeta skinMeta) {
		PrepareShare ();
		Cat sampleCat = SailorPool.GetCat(catMeta);
		sampleCat.freezeAnims = true;
		shareCat.SetupCat (sampleCat);
		Skin sSkin = SailorPool.GetSkin (skinMeta);
		sampleCat.SetupSkin (sSkin, null);
		sampleCat.SetupLayer ("GUI");
	}

	/// <summary>
	/// Returns only the slot's cat to the pool and clears the slot's reference to it.
	/// </summary>
	public void CleanShare() {
		if (shareCat != null) {
			if (shareCat.cat != null) {
				SailorPool.ReturnCat (shareCat.cat);
				shareCat.cat = null;
			}
		}
	}
}
