/*
 * Scrolls two ripple offsets over time, feeding one to the heightmap's disp and the other to the
 * material's _Disp2 float.
 */
using UnityEngine;

public class StaticRipplesFX : MonoBehaviour
{
    public MeshRenderer rend;
    public WaterHeightmap2DFX heightmap;
    float ripple;
    float ripple2;
    public float vel = 0.1f;
    public float vel2 = 0.15f;

    // Update is called once per frame
    void Update()
    {
        // Wrapping at 1/uScale keeps disp × uScale inside one heightmap period.
        ripple = (ripple + Time.deltaTime * vel) % (1f / heightmap.uScale);
        ripple2 = (ripple2 + Time.deltaTime * vel2) % 1f;
        heightmap.disp = ripple;

        rend.material.SetFloat("_Disp2", ripple2);
    }
}
