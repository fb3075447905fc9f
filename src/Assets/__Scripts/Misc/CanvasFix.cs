/*
 * Links a Canvas to CameraController exactly once. Whichever of OnEnable, Awake or Start runs
 * first sets the canvas camera and subscribes, and the done flag blocks repeats. Destroying the
 * canvas unsubscribes it so the controller's parallel lists stay aligned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasFix : MonoBehaviour
{
    public Canvas canvas;
    public Camera camer;
    public CanvasScaler canvasScaler;
    public RectTransform safeContent;
    bool done = false;

    /// <summary>
    /// Fills in Canvas and CanvasScaler from the same object when the component is reset in the
    /// editor.
    /// </summary>
    void Reset()
    {
        if (canvasScaler == null)
        {
            canvas = GetComponent<Canvas>();
            canvasScaler = GetComponent<CanvasScaler>();
        }

    }

    void CheckInit()
    {
        if (!done)
        {
            // The world camera is set before subscribing because the safe-area fit reads the
            // canvas pixel rect.
            canvas.worldCamera = camer == null ? Camera.main : camer;
            CameraController.SubscribeCanvas(this);
            done = true;
        }
    }

    void CheckFinish()
    {
        if (done)
        {
            CameraController.UnsubscribeCanvas(this);
            done = false;
        }
    }
    void OnEnable()
    {
        CheckInit();
    }

    void Awake()
    {
        CheckInit();
    }

    void Start()
    {
        CheckInit();
    }

    void OnDestroy()
    {
        CheckFinish();
    }
}
