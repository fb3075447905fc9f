using UnityEngine;

// The animated paws backdrop that some popups show behind them instead of their own background,
// placed at the popup's sorting layer and order. It stays on an active object; only its sprites hide.
public class BackgroundPatusas : MonoBehaviour
{
    public static BackgroundPatusas instance;

    public SpriteRenderer[] paws;
    public float fadeTime = 0.5f;

    float alpha;
    bool fading;

    void Awake()
    {
        instance = this;
        CloseBackgorund();
    }

    // Shown at once (skin, cat and level popups).
    public void StartIdle(string _layer, int _order)
    {
        Show(_layer, _order);
        SetAlpha(1f);
    }

    // Fades in (the box-opening sequence).
    public void StartAnimationFade(string _layer, int _order)
    {
        Show(_layer, _order);
        SetAlpha(0f);
        fading = true;
    }

    public void CloseBackgorund()
    {
        fading = false;
        foreach (SpriteRenderer paw in paws)
        {
            paw.enabled = false;
        }
    }

    void Update()
    {
        if (fading)
        {
            SetAlpha(alpha + Time.deltaTime / fadeTime);
            fading = alpha < 1f;
        }
    }

    void Show(string _layer, int _order)
    {
        fading = false;
        foreach (SpriteRenderer paw in paws)
        {
            paw.sortingLayerName = _layer;
            paw.sortingOrder = _order;
            paw.enabled = true;
        }
    }

    void SetAlpha(float _alpha)
    {
        alpha = Mathf.Clamp01(_alpha);
        foreach (SpriteRenderer paw in paws)
        {
            paw.color = new Color(paw.color.r, paw.color.g, paw.color.b, alpha);
        }
    }
}
