using UnityEngine;

// Aparición gelatinosa: al activarse se estira y encoge hasta quedarse en su escala
public class GelatinaStartFX : MonoBehaviour
{
    public float duration = 0.6f;
    public float strength = 0.25f;

    Vector3 initScale;
    float time = -1;

    void Awake()
    {
        initScale = transform.localScale;
    }

    void OnEnable()
    {
        time = 0;
    }

    void Update()
    {
        if (time < 0) return;
        time += Time.deltaTime;
        float prog = Mathf.Clamp01(time / duration);
        float wobble = Mathf.Sin(prog * Mathf.PI * 3f) * (1f - prog) * strength;
        transform.localScale = new Vector3(initScale.x * (1f + wobble), initScale.y * (1f - wobble), initScale.z);
        if (prog >= 1) time = -1;
    }
}
