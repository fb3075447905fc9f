/*
 * Just before the object renders, swaps in the given material whenever the current material uses a
 * different shader.
 */
using UnityEngine;

public class TailReplacerFX : MonoBehaviour
{
    public Material material;
    public MeshRenderer meshRenderer;

    void OnWillRenderObject()
    {
        if (meshRenderer.material.shader != material.shader)
        {
            meshRenderer.material = material;
        }
    }
}
