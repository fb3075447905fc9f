/*
 * Scrolls two phases per frame: ripple drives heightmap.disp and ripple2 drives the material's
 * _Disp2. With sync set, reads come from sync and writes are dropped, so this instance mirrors it.
 */
using UnityEngine;

public class WaterRipplesFX : MonoBehaviour {

	public WaterRipplesFX sync;

	public MeshRenderer rend;

	public WaterHeightmapFX heightmap;

	float ripple{
		get{
			if (sync != null)
				return sync.ripple;
			return m_ripple;
		}
		set{
			if (sync == null)
				m_ripple = value;
		}
	}
	private float m_ripple;

	float ripple2{
		get{
			if (sync != null)
				return sync.ripple2;
			return m_ripple2;
		}
		set{
			if (sync == null)
				m_ripple2 = value;
		}
	}
	private float m_ripple2;

	public float vel = 0.1f;
	public float vel2 = 0.15f;

	/// <summary>
	/// Returns a non-negative remainder, e.g. mod(-0.25, 1) = 0.75; needed because the velocities
	/// are negated.
	/// </summary>
	float mod(float x, float m) {
	    float r = x % m;
	    return r < 0 ? r + m : r;
	}

	void Update () {
		// Wrapping at 1/uScale makes disp*uScale cover one heightmap cycle, e.g. about 9.09 for
		// uScale 0.11.
		ripple = mod(ripple + Time.deltaTime * -vel,1f / heightmap.uScale);
		ripple2 = mod(ripple2 + Time.deltaTime * -vel * vel2, 1);
		heightmap.disp = ripple;
		rend.material.SetFloat ("_Disp2", ripple2);
	}
}
