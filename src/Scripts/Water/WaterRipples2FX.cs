/*
 * Advances two phases each frame and writes them to the material's _Disp and _Disp2. ripple wraps
 * at 1/_UScale and ripple2 at 1.
 */
using UnityEngine;

public class WaterRipples2FX : MonoBehaviour {

	public MeshRenderer rend;

	float ripple;
	float ripple2;

	public float vel = 0.1f;
    public float vel2 = 0.15f;
	
	void Update () {
		ripple = (ripple + Time.deltaTime * vel)%(1 / rend.material.GetFloat("_UScale"));
        ripple2 = (ripple2 + Time.deltaTime * vel2) % 1;
		rend.material.SetFloat ("_Disp", ripple);
        rend.material.SetFloat("_Disp2", ripple2);
	}
}
