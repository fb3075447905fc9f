/*
 * Fits the game view to a clamped aspect ratio and keeps every registered UI canvas scaled to
 * match. CanvasFix components join two parallel static lists: the canvases, and each canvas's
 * original reference resolution at the same index. Update polls the screen size; on a change,
 * OnAspectChanged calls ComputeCameraAspect to clamp the aspect and set heightMultiplier. It then
 * shrinks the camera viewport to a centred letterbox or pillarbox. It also rescales every canvas's
 * reference height and re-anchors its safe-area content. Awake on the main controller claims the
 * static instance and applies the same canvas pass, then runs Update once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Set only by the controller whose main flag is on; SubscribeCanvas falls back to Camera.main
    /// while it is null.
    /// </summary>
    public static CameraController instance;
    public bool main;
    public bool forceCameraSize;

    public float cameraSize = 5, cameraSize2 = 6;

    public Camera cam;

    /// <summary>
    /// Index i here always pairs with index i in m_canvasesRect, so every add or removal must touch
    /// both lists.
    /// </summary>
    public static List<CanvasFix> m_canvases;
    /// <summary>
    /// Holds the reference resolution each canvas had when it subscribed, so rescaling always
    /// starts from the original value and never compounds.
    /// </summary>
    public static List<Vector2> m_canvasesRect;

    public static List<CanvasFix> canvases
    {
        get
        {
            if (m_canvases == null)
            {
                m_canvases = new List<CanvasFix>(10);
            }
            return m_canvases;
        }
    }
    public static List<Vector2> canvasesRect
    {
        get
        {
            if (m_canvasesRect == null)
            {
                m_canvasesRect = new List<Vector2>(10);
            }
            return m_canvasesRect;
        }

    }


    // Only used for resolution change. Used to determine whether to switch camera to portrait or landscape mode
    private Vector2 landscapeMinAspectRatio = new Vector2(3f, 4f);
    // 9:19.5
    private Vector2 landscapeMaxAspectRatio = new Vector2(9f, 19.5f);
    // 19.5:9
    private Vector2 portraitMinAspectRatio = new Vector2(19.5f, 9f);
    // 16:9
    private Vector2 portraitLimitMinAspectRatio = new Vector2(16f, 9f);
    // 4:3
    private Vector2 portraitMaxAspectRatio = new Vector2(4f, 3f);

    // Used to prevent variations when calculating screen width and height
    private int prevScreenWidth;
    private int prevScreenHeight;
    private int effectiveScreenWidth;
    private int effectiveScreenHeight;

    public float aspect
    {
        get
        {
            return camAspect;
        }
    }

    // used for resolution update
    private float camAspect = 1;

    private void Awake()
    {
        // With an aspect clamped to 9:19.5, afterLimitProportion is 1 and the size is cameraSize2
        // (6). At 9:16 or wider that branch is skipped and the field keeps whatever value it
        // already had.
        if (forceCameraSize)
        {
            float screenAspect = (float)Screen.width / (float)Screen.height;
            ComputeCameraAspect(screenAspect);
            cam.orthographicSize = Mathf.Lerp(cameraSize, cameraSize2, afterLimitProportion);
        }
        if (main)
        {
            // Destroy here removes the other main Camera component, leaving this controller's cam
            // as the camera in use.
            if (Camera.main != cam && Camera.main != null)
            {
                Destroy(Camera.main);
            }

            instance = this;

            // Iterates backwards so that removing a destroyed canvas does not shift the entries
            // still to be visited.
            for (int i = canvases.Count - 1; i >= 0; i--)
            {
                if (canvases[i] != null)
                {
                    // Worked example: an original height of 1920, a heightMultiplier of 1.21875
                    // and a viewport height of 0.975 give 1.21875 × 1920 / 0.975 = 2400.
                    canvases[i].canvasScaler.referenceResolution = new Vector2(canvases[i].canvasScaler.referenceResolution.x, heightMultiplier * canvasesRect[i].y / cam.rect.height);
                    FixSafeArea(canvases[i]);
                }
                else
                {
                    canvases.RemoveAt(i);
                    canvasesRect.RemoveAt(i);
                }
            }
        }

        hasSafeArea = HaveSafeArea();
        // Called directly so the first viewport and canvas layout are applied before the first
        // frame.
        Update();
    }

    /// <summary>
    /// Converts Screen.safeArea from pixels into 0–1 anchors by dividing by the canvas's pixel
    /// size. The safeContent rect then covers exactly the safe area. Canvases without safeContent
    /// are left unchanged.
    /// </summary>
    public static void FixSafeArea(CanvasFix _canvas)
    {
        if (_canvas.safeContent != null)
        {
            var safeArea = Screen.safeArea;

            Vector2 min, max;

            min = new Vector2(safeArea.position.x, safeArea.position.y);
            max = new Vector2(safeArea.position.x + safeArea.size.x, safeArea.position.y + safeArea.size.y);

            min.x /= _canvas.canvas.pixelRect.width;
            min.y /= _canvas.canvas.pixelRect.height;
            max.x /= _canvas.canvas.pixelRect.width;
            max.y /= _canvas.canvas.pixelRect.height;

            _canvas.safeContent.anchorMin = min;
            _canvas.safeContent.anchorMax = max;
        }
    }

    public static void SubscribeCanvas(CanvasFix _canvas)
    {
        canvases.Add(_canvas);
        // The unscaled resolution is stored before it is overwritten below, so the next line still
        // reads the original height.
        canvasesRect.Add(_canvas.canvasScaler.referenceResolution);

        if (instance != null)
        {
            _canvas.canvasScaler.referenceResolution = new Vector2(_canvas.canvasScaler.referenceResolution.x, heightMultiplier * _canvas.canvasScaler.referenceResolution.y / instance.cam.rect.height);
            FixSafeArea(_canvas);
        }
        else
        {
            // Before a main controller exists, the canvas is scaled against Camera.main's rect and
            // the safe area is not fitted; the Awake pass of the main controller fits it later.
            _canvas.canvasScaler.referenceResolution = new Vector2(_canvas.canvasScaler.referenceResolution.x, heightMultiplier * _canvas.canvasScaler.referenceResolution.y / Camera.main.rect.height);
        }

        _canvas.canvasScaler.enabled = true;
    }

    public static void UnsubscribeCanvas(CanvasFix _canvas)
    {
        if (CameraController.canvases.Contains(_canvas))
        {
            // The index is taken before Remove so the matching resolution entry is removed at the
            // same position.
            int idx = CameraController.canvases.IndexOf(_canvas);
            CameraController.canvases.Remove(_canvas);
            CameraController.canvasesRect.RemoveAt(idx);
        }
    }

    void Update()
    {
        if (prevScreenWidth != Screen.width || prevScreenHeight != Screen.height)
        {
            prevScreenWidth = Screen.width;
            prevScreenHeight = Screen.height;

            // Prevent wrong resolution updates due to the screen size being reported as 0
            // when the screen is minimized or no other window is in front of Unity Editor
            if (prevScreenWidth > 0 && prevScreenHeight > 0)
            {
                OnAspectChanged();
            }
        }

        if (prevSize != Camera.main.orthographicSize)
        {

            prevSize = Camera.main.orthographicSize;

        }

    }

    private float prevSize;

    /// <summary>
    /// Method called only if aspect ratio changes
    /// </summary>
    private void OnAspectChanged()
    {
        // Uses the cached sizes so this matches the values Update just compared.
        float screenAspect = (float)prevScreenWidth / (float)prevScreenHeight;

        ComputeCameraAspect(screenAspect);

        // Camera viewport size. Orthographic camera is always visible on the full width of 
        // the viewport and partially on its height (depending on aspect).
        // Rect is relative to the screen (all values between 0 and 1)
        bool wide = screenAspect > camAspect;
        Rect camRect = cam.rect;
        // Portrait example: at 1080×2400 the screen aspect is 0.45, which is clamped to about
        // 0.4615. Since 0.45 is not wider, dimension is 0.45 / 0.4615 ≈ 0.975. The viewport
        // becomes full width and 0.975 high, offset 0.0125 from the bottom.
        float dimension = wide ? camAspect / screenAspect : screenAspect / camAspect;
        camRect.width = wide ? dimension : 1f;
        camRect.height = wide ? 1f : dimension;
        camRect.x = wide ? (1 - dimension) * 0.5f : 0;
        camRect.y = wide ? 0 : (1 - dimension) * 0.5f;

        effectiveScreenWidth = (int)(camRect.width * prevScreenWidth);
        effectiveScreenHeight = (int)(camRect.height * prevScreenHeight);

        cam.rect = camRect;

        for (int i = canvases.Count - 1; i >= 0; i--)
        {
            if (canvases[i] != null)
            {
                canvases[i].canvasScaler.referenceResolution = new Vector2(canvases[i].canvasScaler.referenceResolution.x, heightMultiplier * canvasesRect[i].y / cam.rect.height);
                FixSafeArea(canvases[i]);
            }
            else
            {
                canvases.RemoveAt(i);
                canvasesRect.RemoveAt(i);
            }
        }
    }

    private static float heightMultiplier = 1;
    public bool splash;
    public static float afterLimitProportion;
    public static bool afterLimitProportionDone;

    private void ComputeCameraAspect(float screenAspect)
    {
        bool isLandscape = screenAspect > 1;

        // Reset on every call, so heightMultiplier stays 1 unless the portrait limit below
        // applies.
        heightMultiplier = 1;

        if (isLandscape)
        {
            // Landscape mode
            float minAspect = landscapeMinAspectRatio.x / landscapeMinAspectRatio.y;
            float maxAspect = landscapeMaxAspectRatio.x / landscapeMaxAspectRatio.y;
            camAspect = Mathf.Clamp(screenAspect, minAspect, maxAspect);
        }
        else
        {
            // Portrait range runs from 9/19.5 ≈ 0.4615 to 3/4 = 0.75, with a limit of 9/16 =
            // 0.5625.
            float minAspect = portraitMinAspectRatio.y / portraitMinAspectRatio.x;
            float maxAspect = portraitMaxAspectRatio.y / portraitMaxAspectRatio.x;
            float minLimitAspect = portraitLimitMinAspectRatio.y / portraitLimitMinAspectRatio.x;
            camAspect = Mathf.Clamp(screenAspect, minAspect, maxAspect);

            // Below 9:16 the canvas height grows in proportion to the aspect ratio. For example,
            // 0.5625 / 0.4615 = 1.21875. afterLimitProportion runs from 0 at 9:16 to 1 at 9:19.5.
            if (camAspect < portraitLimitMinAspectRatio.y / portraitLimitMinAspectRatio.x)
            {
                heightMultiplier = (portraitLimitMinAspectRatio.y / camAspect) / portraitLimitMinAspectRatio.x;
                afterLimitProportion = Mathf.InverseLerp(minLimitAspect, minAspect, camAspect);
                afterLimitProportionDone = true;
            }
        }
    }

    public static bool hasSafeArea = false;

    /// <summary>
    /// A safe area is reported only when it is smaller than the screen along the long axis, in
    /// Portrait or LandscapeLeft. Every other orientation returns false.
    /// </summary>
    public static bool HaveSafeArea()
    {
        if(Screen.orientation == ScreenOrientation.Portrait)
        {
            if (Screen.height != Screen.safeArea.height)
            {
                return true;

            }
            else
            {
                return false;
            }
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            if (Screen.width != Screen.safeArea.width)
            {
                return true;

            }
            else
            {
                return false;
            }
        }



        return false;
    }
}
