using UnityEngine;

// Caja de gato sorpresa: en reposo o excitada (se agita); SetRenderPosition la coloca en su capa de dibujo
public class BoxFX : MonoBehaviour
{
    public Renderer[] renderers;
    [HideInInspector] public MaterialPropertyBlock[] materialProperties;
    [HideInInspector] public bool renderSetted;
    public bool excited;
    public float shakeAngle = 6f;
    public float shakeSpeed = 25f;

    public void SetRenderPosition(string _layer, int _order)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = _layer;
            renderers[i].sortingOrder = _order + i;
        }
        renderSetted = true;
    }

    public void Normal()
    {
        excited = false;
    }

    void Update()
    {
        float angle = excited ? Mathf.Sin(Time.timeSinceLevelLoad * shakeSpeed) * shakeAngle : 0f;
        transform.localRotation = Quaternion.Euler(0, 0, angle);
    }
}
