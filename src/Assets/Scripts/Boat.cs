/*
 * Runs a boat's crew slots and its decorative sprite categories, and turns screen taps into game
 * actions. Initialize binds each slot to the slot meta at the same index. Refresh hides slot
 * renderers, refreshes the slots, then shows, rotates or hides each category sprite from the
 * equipped boat level's data. Update picks a target for each released tap and dispatches it: the
 * nearest slot, a category sprite to clean, a bottle, or the boat area for fishing. Every frame
 * ends with Fishing.instance.FishingUpdate.
 */
using UnityEngine;
using System.Linq;

public class Boat : MonoBehaviour {

    /// <summary>
    /// Entries of img are chosen by a level's spritesIndex values; entry j of position pairs with
    /// entry j of that level's spritesIndex and spritesRotation.
    /// </summary>
    [System.Serializable]
    public struct Categories{
        [SerializeField]
        public Sprite[] img;
        [SerializeField]
        public SpriteRenderer[] position;
    }
	public BoatSlot[] slots;

	public Categories[] categories;

	public BoatMeta meta;

	public Rect[] boatRects;

	public float animSpeed = 2;

	public float editOffset;

	/// <summary>
	/// Static, so all Boat instances share it. While it is positive, Update only counts it down and
	/// skips every input branch, including HitFishing on press.
	/// </summary>
	public static float cooldown = 0;

	public SpecialAnimFX spAnim;

	/// <summary>
	/// Expects meta.slots to hold at least as many entries as slots; slot i receives meta slot i
	/// and its own index.
	/// </summary>
	public void Initialize(BoatMeta _meta){
		this.meta = _meta;
		for (int i = 0; i < this.slots.Length; i++) {
			this.slots [i].Initialize (this.meta.slots [i], i);
		}
	}

		
	public void Refresh(){
        SlotsVisible (false);
		foreach (BoatSlot item in this.slots) {
			item.Refresh ();
		}
        // Nothing is drawn if equipedState points past boatLevels. The inner loop stops at the
        // shorter of spritesIndex and position, so extra entries on either side are ignored.
        for (int i = 0; (meta.equipedState.content < meta.boatLevels.Length)&& i < meta.boatLevels [meta.equipedState.content].categories.Length; i++) {
            for (int j = 0; (j < meta.boatLevels [meta.equipedState.content].categories [i].spritesIndex.Length) && (j < categories[i].position.Length); j++) {
                // A negative index marks an empty or cleaned spot and hides the renderer.
                // Otherwise the index selects the img sprite, and spritesRotation gives the z
                // rotation in degrees.
                if (meta.boatLevels [meta.equipedState.content].categories [i].spritesIndex [j].content >= 0) {
                    categories[i].position [j].enabled = true;
                    categories [i].position [j].sprite = categories [i].img [meta.boatLevels [meta.equipedState.content].categories [i].spritesIndex [j].content];
                    categories[i].position[j].transform.localRotation = Quaternion.Euler (new Vector3(0, 0, meta.boatLevels [meta.equipedState.content].categories [i].spritesRotation [j].content));
                } else {
                    categories[i].position[j].enabled = false;
                }
            }
        }
    }

	/// <summary>
	/// Slots whose meta has no cat get a free unlocked cat from the pool, if one exists and the
	/// slot holds no Cat object. Every slot is refreshed either way.
	/// </summary>
	public void FillWithFreeCats(){
		for (int i = 0; i < this.slots.Length; i++) {
			if (slots [i].meta != null && slots [i].meta.cat == null) {
				CatMeta rndCat = GeneralStats.GetFreeUnlockedCat ();
				if (slots [i].cat == null && rndCat != null) {
					Cat cat = SailorPool.GetCat (rndCat);
					GameControl.instance.SetCat (cat, i);
					slots [i].cat.freezeAnims = false;
				}
			}
			this.slots [i].Refresh ();
		}
	}

    public void SlotsVisible(bool _visible){
        foreach (BoatSlot item in this.slots) {
            item.rend.enabled = _visible;
        }
    }

	/// <summary>
	/// Clears meta slots past the boat's slot count. For example, with 5 meta slots and 3 boat
	/// slots, indices 3 and 4 lose their skin and cat, get both prefs set to -1, and are refreshed
	/// and paused.
	/// </summary>
	public void CleanSlotsMetas(){
		for (int i = 0; i < meta.slots.Length; i++) {
			if (i >= slots.Length) {
				if (meta.slots [i].cat != null) {
					if (meta.slots [i].skin != null) {
						meta.slots [i].skin.Removed ();
					}
					meta.slots [i].cat.Removed ();
				}
				meta.slots [i].catIdPref.SetValue(-1);
				meta.slots [i].skinIdPref.SetValue(-1);
				meta.slots [i].Refresh ();
				meta.slots [i].PauseSlot ();
			}
		}
	}

	public void PauseSlotTimers(){
		for (int i = 0; i < slots.Length; i++) {
			slots [i].PauseTimer ();
		}
	}

	void Update () {
		if (cooldown > 0)
			cooldown -= Time.deltaTime;
		else if (Input.GetMouseButtonUp(0) && UIController.uiState == UIState.Main && Director.instance.eventSystem.activeSelf && !UIController.IsPointerOverUIObject() && UIController.enabledActions && !UIController.swipeLocked) {
			BoatSlot nearestCat = null;
			float dist = float.MaxValue;
			for (int i = 0; i < slots.Length; i++) {
				// A slot is a candidate if it has a cat or a box cat, or if it has a renderer and
				// neither editor controller exists.
				if (slots[i].cat != null || slots [i].boxCat != null || (slots [i].rend && !CatEditorController.instance && !SkinEditorController.instance)) {
					float curDist = 0f;
					// Distance goes to the box cat's first renderer, else to the slot renderer.
					// Only when the renderer is missing is the smaller of the cat-body and
					// visible-bubble distances used.
					if (slots[i].boxCat != null) {
						curDist = Vector2.Distance (slots [i].boxCat.controller.renderers [0].transform.position,(Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition));
					} else if (slots[i].boxCat == null && slots [i].rend) {
						curDist = Vector2.Distance (slots [i].rend.transform.position,(Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition));
					}
					else{
						curDist = Mathf.Min(Vector2.Distance (slots [i].cat.bodyRend.transform.position, (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition)), (slots[i].bubble != null && slots[i].bubble.stateBubble.activeSelf ? Vector2.Distance (slots [i].bubble.stateBubble.transform.position, (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition)) : float.MaxValue));
					}
					// Only targets within 1 world unit count; the closest one wins.
					if (curDist < dist && curDist < 1) {
						nearestCat = slots [i];
						dist = curDist;
					}
				}
			}
			System.Tuple<int, int> categoryTuple = null;
			bool bottleSelected = false;
			bool category = false;
			bool main = true;

			// Outside Playing, an enabled category sprite within 0.4 units that is closer than the
			// current best replaces the slot. Any enabled sprite failing that test clears main. So
			// with one enabled sprite left and tapped, main stays true and the CleanBoat quest
			// fires.
			if (UIController.uiState != UIState.Playing) {
				for (int cat = 0; cat < this.categories.Length; cat++) {
					for (int sp = 0; sp < this.categories [cat].position.Length; sp++) {
						float curDist = Vector2.Distance (categories [cat].position [sp].transform.position, (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition));
						if (categories [cat].position [sp].enabled && curDist < dist && curDist < 0.4f) {
							nearestCat = null;
							dist = curDist;
							categoryTuple = new System.Tuple<int, int> (cat, sp);
							category = true;
						} else if(categories [cat].position [sp].enabled) {
							main = false;
						}
					}
				}
				// A bottle within 0.5 units and on screen overrides both the slot and the sprite.
				if (BottleSystem.instance.Active ()) {
					float bottleDist = BottleSystem.instance.Distance ();
					if (bottleDist < 0.5f && BottleSystem.instance.OnScreen ()) {
						categoryTuple = null;
						nearestCat = null;
						bottleSelected = true;	
					}
				}
			}

			if (nearestCat != null) {
				// Tapping a main slot with a cat starts fishing when allowed. Otherwise it hits
				// only during Playing in the Moving phase.
				if (nearestCat.main && nearestCat.cat != null) {
					if (UIController.instance.canFish) {
						UIController.instance.StartFishing ();
						Fishing.instance.StartGame ();
					} else {
						if (UIController.uiState == UIState.Playing) {
							if (Fishing.reducePhase == ReducePhase.Moving) {
								Fishing.instance.HitFishing ();
							}
						}
					}
				} else {
					if (UIController.uiState == UIState.Main) {
						nearestCat.CatPressed ();
					} else if (UIController.uiState == UIState.Playing && Fishing.reducePhase == ReducePhase.Moving) {
						Fishing.instance.HitFishing ();
					}
				}
			} else if (categoryTuple != null) {
				// Storing -1 in the level data keeps the sprite hidden on later Refresh calls;
				// cleaning pays 1 coin with an animation.
				categories [categoryTuple.Item1].position [categoryTuple.Item2].enabled = false;
				this.meta.boatLevels [meta.equipedState.content].categories [categoryTuple.Item1].spritesIndex [categoryTuple.Item2].SetValue (-1);
				GeneralStats.AddCoins (1);
				UIController.instance.coinsController.StartAnim (1, categories [categoryTuple.Item1].position [categoryTuple.Item2].transform.position, 1, true, true);
				if (category && main) {
					DailySystem.QuestEvent (QuestType.CleanBoat, 1);
				}
			} else if (bottleSelected) {
				BottleSystem.instance.TapBottle ();
			} else {
				// With no target, fishing starts only if a main slot holds a cat and the tap's
				// world point lies inside one of boatRects.
				if (UIController.instance.canFish) {
					bool cats = false;
					for (int j = 0; j < this.slots.Length; j++) {
						if (this.slots [j].cat != null && this.slots [j].main) {
							cats = true;
							break;
						}
					}
					if (cats) {
						foreach (Rect item in this.boatRects) {
							if (item.Contains (Camera.main.ScreenToWorldPoint (Input.mousePosition))) {
								UIController.instance.StartFishing ();
								Fishing.instance.StartGame ();
								break;
							}
						}
					}
				} else if (UIController.uiState == UIState.Playing && Fishing.reducePhase == ReducePhase.Moving) {
					Fishing.instance.HitFishing ();
				}
			}
		} else if (Input.GetMouseButtonDown(0) && UIController.uiState == UIState.Playing && Fishing.reducePhase == ReducePhase.Moving && Director.instance.eventSystem.activeSelf && !UIController.IsPointerOverUIObject() && UIController.enabledActions && !UIController.swipeLocked) {
			Fishing.instance.HitFishing();
		} else if (Input.GetMouseButtonUp(0) && UIController.instance.focused && Director.instance.eventSystem.activeSelf && !UIController.IsPointerOverUIObject() && !UIController.swipeLocked) {
			CatUIController.instance.PointerEvent ();
		} else if (Input.GetMouseButtonDown(0) && UIController.uiState == UIState.Main && Director.instance.eventSystem.activeSelf && !UIController.IsPointerOverUIObject() && UIController.enabledActions && !UIController.swipeLocked && GeneralStats.zoneMetas [1].state.content >= 0) {
			UIController.instance.StartSwipe ();
		}
		Fishing.instance.FishingUpdate ();
	}
}
