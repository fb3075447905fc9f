/*
 * Runs the cat-care screen for one cat in a boat slot. PrepareForCat stores the cat and slot,
 * shows the HUD and registers the controller on the Android back stack. Each care button sets
 * `status` to a minigame, and Update sends every frame to the matching handler. While the pointer
 * is held near the cat, that handler moves a cursor sprite and its particles and adds up time
 * until it passes `scratchTime`. FinishMinigame then clears the slot's state when it matches, pays
 * coins and restores the main HUD, while ExitFocus or Back tears everything down. The static
 * `interacting` property exposes the care action in progress at any moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Only the first instance to wake becomes `instance` and gets the name-field and HUD setup; later
/// instances skip it.
/// </summary>
public class CatUIController : Interface
{
    [HideInInspector]
	public Cat actualCat;
    /// <summary>
    /// Set only through PrepareForCat; the minigame handlers read its meta and transform, so a
    /// minigame must start after a cat has been prepared.
    /// </summary>
    BoatSlot actualSlot;
    public InputField nameField;
    
    public static CatUIController instance;

    public CanvasGroup catHUD;
    public CanvasGroup noWorkHUD;
    
    public SpriteRenderer handCursor;
    public SpriteRenderer spongeCursor;
    public SpriteRenderer foodCursor;
    public Sprite[] foodCursors;
    public ParticleSystem handCursorParts;
    public ParticleSystem spongeCursorParts;
    public ParticleSystem foodCursorParts;

    /// <summary>
    /// World-unit radius around the cat body, used both to drop focus on a far tap and to decide
    /// whether a cursor is touching the cat.
    /// </summary>
    const float interactDistance = 1f;
    
    public CatHUDStatus status;
    public enum CatHUDStatus
    {
        disabled,
        main,
        scratch,
        type2,
        type3
    }

    public GUIStyle myStyle;
    /// <summary>
    /// Ratio of `timeScratched` to `scratchTime`; a minigame ends once it is strictly above 1, e.g.
    /// with a `scratchTime` of 3, at 3.02 s of counted time it is 1.007.
    /// </summary>
    float minigameCompletition;
    /// <summary>
    /// Pointer position from the last held frame; it is not updated while released, so the first
    /// frame of a new press measures from where the previous drag ended.
    /// </summary>
    Vector2 prevPos;
    public float scratchTime;
    /// <summary>
    /// Speed threshold in world units per second, e.g. moving 0.005 units in a 0.02 s frame gives
    /// 0.25 and counts.
    /// </summary>
    const float minUnitsSecond = 0.1f;
    float timeScratched;

    public static SlotMeta.SlotState m_interacting = SlotMeta.SlotState.Idle;

    public static SlotMeta.SlotState interacting{
        get
        {
            return m_interacting;
        }
        set
        {
            m_interacting = value;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            // name field controller
            InputField.SubmitEvent se = new InputField.SubmitEvent();
            se.AddListener(OnEditEnd);
            // Assigning a fresh SubmitEvent replaces whatever onEndEdit held, leaving OnEditEnd as
            // its only listener.
            nameField.onEndEdit = se;

            actualCat = null;
            SetHUDEnabled(false);
        }
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        ExitFocus();
    }

    public void PrepareForCat()
    {
        // Reuses the stored cat and slot, so `actualCat` must already be set.
        PrepareForCat(actualCat, actualSlot);
    }

    public void PrepareForCat(Cat _cat, BoatSlot slot)
    {
        actualCat = _cat;
        actualSlot = slot;
        nameField.text = actualCat.meta.GetName();

        SetHUDEnabled(true);
        status = CatHUDStatus.main;
        handCursor.enabled = false;
        spongeCursor.enabled = false;
        foodCursor.enabled = false;
        
        // Runs on every call, including the re-entry from FinishMinigame.
        Suscribe();
    }

    public void OnEditEnd(string _name)
    {
        BackStackAndroid.shouldGoBack = true;

        // Text over `characterLimit` is not stored, and in both cases the field is reset to what
        // GetName returns.
        if (nameField.text.Length <= nameField.characterLimit)
        {
            actualCat.meta.catName.SetValue(nameField.text);
        }

        nameField.text = actualCat.meta.GetName();
    }

    void Update()
    {
    	// `disabled` and `main` need no per-frame work.
    	switch (status)
        {
            case CatHUDStatus.scratch:
            	ScratchUpdate();
            	break;
            case CatHUDStatus.type2:
            	Type2Update();
            	break;
            case CatHUDStatus.type3:
            	Type3Update();
            	break;
        }
    }

    public void PointerEvent()
    {
    	// Vector2 distance drops depth, so in the main view a tap more than one unit from the cat
    	// body leaves focus.
    	if (status == CatHUDStatus.main && Vector2.Distance(actualCat.bodyRend.transform.position,
            Camera.main.ScreenToWorldPoint(Input.mousePosition)) > interactDistance)
        {
            ExitFocus();
        }
    }

    public void ExitFocus()
    {
        base.Back();
        // Called while `actualCat` is still set so FinishMinigames can hide its dirty renderer.
        FinishMinigames();
    	UIController.instance.ResetCamera();
        actualCat = null;
        actualSlot = null;
    	SetHUDEnabled(false);
        status = CatHUDStatus.disabled;
        MelvovexAudio.WEvent("cat_ronron_stop");
    }

    void SetHUDEnabled(bool _enabled)
    {
        catHUD.alpha = _enabled ? 1f : 0f;
    	catHUD.interactable = _enabled;
        catHUD.blocksRaycasts = _enabled;
    }

    // Boton cariño
    public void ScratchMiniGame()
    {
    	StartMiniGame(CatHUDStatus.scratch);
    }

    // Boton limpieza
    public void Type2MiniGame()
    {
    	StartMiniGame(CatHUDStatus.type2);
    }

    // Boton comida
    public void Type3MiniGame()
    {
    	StartMiniGame(CatHUDStatus.type3);
    }

    void StartMiniGame(CatHUDStatus _minigame)
    {
    	status = _minigame;
        minigameCompletition = 0f;
        SetHUDEnabled(false);
        // Progress restarts from zero each time a minigame begins, whichever type it is.
        timeScratched = 0f;

        // Turned back on in FinishMinigame and FinishMinigames.
        BackStackAndroid.shouldGoBack = false;
    }

    void FinishMinigame(SlotMeta.SlotState typeFinished)
    {
        BackStackAndroid.shouldGoBack = true;

        status = CatHUDStatus.main;
        minigameCompletition = 0f;
        SetHUDEnabled(true);
        MelvovexAudio.WEvent("cat_ronron_stop");

        // Sick timers are cleared and the slot set idle only when the finished minigame matches
        // the slot's current state; a mismatched minigame still earns the rewards below.
        if (typeFinished == (SlotMeta.SlotState)actualSlot.meta.getState)
        {
            actualSlot.meta.nextSickPref.SetValue(-1L);
            actualSlot.meta.nextSickStatePref.SetValue(-1);
            actualSlot.meta.SetIdle();

            GeneralStats.firstCatCared.SetValue(true);
        }
            
        // Restores the HUD and `main` status; FinishMinigames then hides all cursors and
        // re-enables back navigation.
        PrepareForCat(actualCat, actualSlot);

        GameControl.instance.CheckMohinos();
        actualCat.MiniHappy(true);
        FinishMinigames();

        // final de minijuego, recompensa por feedback
        int coinsEarned = Random.value < 0.75f ? 1 : 2;
        GeneralStats.AddCoins(coinsEarned);
        UIController.instance.coinsController.StartAnim(1, actualCat.transform.position + Vector3.up, coinsEarned);

        // A slot with a relic leaves focus right after the reward, clearing `actualCat` and
        // `actualSlot`.
        if (actualSlot.meta.hasRelic)
        {
            ExitFocus();
        }

        DailySystem.QuestEvent(QuestType.CareCat, 1);
    }

    void ScratchUpdate()
    {
        if (Input.GetMouseButton(0))
        {
            if (!handCursor.enabled)
            {
                handCursor.enabled = true;
            }

            // posición del cursor de la mano
            Vector3 curssorPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Flattens the cursor onto the 2D plane instead of leaving it at the camera's depth.
            curssorPos.z = 0f;
            handCursor.transform.position = curssorPos;
            handCursorParts.transform.position = curssorPos;

            // velocidad del cursor 1 por unidad x segundo
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float dist = Vector2.Distance(mousePos, prevPos);
            // Speed from last frame, e.g. 0.02 units over a 0.016 s frame is 1.25 units per
            // second.
            float mSpeed = dist / Time.deltaTime;

            // distancia al gato
            float distToCat = Vector2.Distance(actualCat.bodyRend.transform.position, mousePos);

            var em = handCursorParts.emission;
            var parent = handCursorParts.main;
            // Particles simulate in the slot's space so they move with the slot.
            parent.customSimulationSpace = actualSlot.transform;

            if (distToCat < interactDistance)
            {
                em.enabled = true;
                interacting = SlotMeta.SlotState.Bored;

                // Only time spent both over the cat and moving counts; holding still over it shows
                // particles without progress.
                if (mSpeed > minUnitsSecond)
                {
                    timeScratched += Time.deltaTime;
                    minigameCompletition = timeScratched / scratchTime;

                    if (minigameCompletition > 1)
                    {
                        interacting = SlotMeta.SlotState.Idle;
                        em.enabled = false;
                        handCursor.enabled = false;
                        // Puts `status` back to `main`, so this handler stops running from the
                        // next frame; `prevPos` is still written below.
                        FinishMinigame(SlotMeta.SlotState.Bored);
                    }
                }
            }
            else
            {
                interacting = SlotMeta.SlotState.Idle;
                em.enabled = false;
            }

            prevPos = curssorPos;
        }
        else 
        {
            var em = handCursorParts.emission;
            if (em.enabled)
            {
                em.enabled = false;
            }
            // Releasing keeps `timeScratched`, so progress resumes on the next press.
            interacting = SlotMeta.SlotState.Idle;
        }
    }

    /// <summary>
    /// Same flow as ScratchUpdate, with the sponge cursor and the Dirty state.
    /// </summary>
    void Type2Update()
    {
    	if (Input.GetMouseButton(0))
        {
            if (!spongeCursor.enabled)
            {
                spongeCursor.enabled = true;
            }

            // posición del cursor de la esponja
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0f;
            spongeCursor.transform.position = mousePos;
            spongeCursorParts.transform.position = mousePos;

            // velocidad del cursor 1 por unidad x segundo
            Vector2 cursorPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float dist = Vector2.Distance(cursorPos, prevPos);
            float mSpeed = dist / Time.deltaTime;

            // distancia al gato
            float distToCat = Vector2.Distance(actualCat.bodyRend.transform.position, cursorPos);

            var em = spongeCursorParts.emission;
            var parent = spongeCursorParts.main;
            parent.customSimulationSpace = actualSlot.transform;
            // Normal particle speed while cleaning; raised to 5 on completion and in
            // FinishMinigames.
            parent.simulationSpeed = 1f;

            if (distToCat < interactDistance)
            {
                em.enabled = true;
                interacting = SlotMeta.SlotState.Dirty;

                if (mSpeed > minUnitsSecond)
                {
                    timeScratched += Time.deltaTime;
                    minigameCompletition = timeScratched / scratchTime;

                    if (minigameCompletition > 1)
                    {
                        interacting = SlotMeta.SlotState.Idle;
                        parent.simulationSpeed = 5f;
                        em.enabled = false;
                        spongeCursor.enabled = false;
                        FinishMinigame(SlotMeta.SlotState.Dirty);
                    }
                }
            }
            else
            {
                interacting = SlotMeta.SlotState.Idle;
                em.enabled = false;
            }

            // The z-cleared Vector3 is stored as a Vector2.
            prevPos = mousePos;
        }
        else 
        {
            var em = spongeCursorParts.emission;
            if (em.enabled)
            {
                em.enabled = false;
            }
            interacting = SlotMeta.SlotState.Idle;
        }
    }

    /// <summary>
    /// Same flow as the other two, with the food cursor and the Hungry state, but every frame over
    /// the cat counts whether or not the pointer moves.
    /// </summary>
    void Type3Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (!foodCursor.enabled)
            {
                foodCursor.enabled = true;
            }

            // posición del cursor de la comida
            Vector3 curssorPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            curssorPos.z = 0f;
            foodCursor.transform.position = curssorPos;
            foodCursorParts.transform.position = curssorPos;

            // velocidad del cursor 1 por unidad x segundo
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float dist = Vector2.Distance(mousePos, prevPos);
            float mSpeed = dist / Time.deltaTime;

            // distancia al gato
            float distToCat = Vector2.Distance(actualCat.bodyRend.transform.position, mousePos);

            var em = foodCursorParts.emission;
            var parent = foodCursorParts.main;
            parent.customSimulationSpace = actualSlot.transform;

            if (distToCat < interactDistance)
            {
                em.enabled = true;
                // Chosen from last frame's completion: `foodCursors[0]` below 0.5,
                // `foodCursors[1]` from then on, so the array needs at least two sprites.
                foodCursor.sprite = minigameCompletition < 0.5 ? foodCursors[0] : foodCursors[1];
                timeScratched += Time.deltaTime;
                minigameCompletition = timeScratched / scratchTime;

                interacting = SlotMeta.SlotState.Hungry;

                if (minigameCompletition > 1)
                {
                    em.enabled = false;
                    interacting = SlotMeta.SlotState.Idle;
                    foodCursor.enabled = false;
                    FinishMinigame(SlotMeta.SlotState.Hungry);
                }
            }
            else
            {
                interacting = SlotMeta.SlotState.Idle;
                em.enabled = false;
            }

            prevPos = curssorPos;
        }
        else 
        {
            var em = foodCursorParts.emission;
            if (em.enabled)
            {
                em.enabled = false;
            }
            interacting = SlotMeta.SlotState.Idle;
        }
    }

    /// <summary>
    /// Stops all three cursors and emitters whichever minigame ran; the null check lets it run
    /// after `actualCat` has been cleared.
    /// </summary>
    void FinishMinigames()
    {
        var em = foodCursorParts.emission;
        if (em.enabled) em.enabled = false;
        foodCursor.enabled = false;

        var parentsponge = spongeCursorParts.main;
        parentsponge.simulationSpeed = 5f;
        em = spongeCursorParts.emission;
        if (em.enabled) em.enabled = false;
        spongeCursor.enabled = false;

        em = handCursorParts.emission;
        if (em.enabled) em.enabled = false;
        handCursor.enabled = false;

        if (actualCat != null && actualCat.dirtyRend != null) actualCat.dirtyRend.enabled = false;

        interacting = SlotMeta.SlotState.Idle;

        BackStackAndroid.shouldGoBack = true;
    }
}
