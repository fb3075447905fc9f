/*
 * Writes tailU, tailV and tailColor into the tail renderer's property block once in Start, so the
 * values apply per object without assigning a new material.
 */
using UnityEngine;

public class TailFX : MonoBehaviour
{
    public TailReplacerFX replacer;
    public float tailU;
    public float tailV;

    private MaterialPropertyBlock tailRendBlock;
    public Color tailColor;
    public MeshRenderer tailRend;


    // Start is called before the first frame update
    void Start()
    {
        tailRendBlock = new MaterialPropertyBlock();
        if (tailRend != null)
        {
            // Reading the existing block first keeps any values already set on the renderer.
            tailRend.GetPropertyBlock(tailRendBlock);
            
            tailRendBlock.SetFloat("_UVX", tailU);
            tailRendBlock.SetFloat("_UVY", tailV);
            tailRendBlock.SetColor("_Color", tailColor);
            tailRend.SetPropertyBlock(tailRendBlock);
        }
    }
}
