/*
 * Holds the references one scroller cell needs: the images and renderers for its look, the meta it
 * shows, and the pooled cat and skin models that page fillers place in it and later return to
 * SailorPool.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScrollerCell : MonoBehaviour
{
    public bool isSideScrollerCell = false;
    public Image backgroundImage, itemImage;
    public SpriteRenderer itemSpriteRenderer;
    public SpriteRenderer newImage;
    public GameObject blockedUI;

    public int quantity = 0;
    public Meta meta;
    public ScrollerCellType scrollerCellType;

    //Skin
    public Material defaultMaterial, disableMaterial;
    public TextMesh counterTextMesh;
    public GameObject counterGO;

    // notification image
    public SpriteRenderer notif;

    public Cat itemCat;
    public Skin itemSkin;

    // Use this for initialization
    void Start()
    {
        if(scrollerCellType == ScrollerCellType.Skin){
        }
    }

    public void LoadRelicMeta(RelicMeta _meta)
    {
        meta = _meta;

        // Relics with state 0 or below use the disabled material, and any positive state uses the
        // default one.
        if (_meta.state.content <= 0)
            itemSpriteRenderer.material = disableMaterial;
        else
            itemSpriteRenderer.material = defaultMaterial;
    }
}
