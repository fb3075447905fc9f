/*
 * Keeps a TextMesh showing the localized text for index and id, comparing it every frame and
 * assigning only when it differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TexthMeshLocalization : MonoBehaviour {

    public TextMesh textMesh;
    public int id;
    public string index;

    void Update()
    {
        if(textMesh.text != Localization.GetText(index,id))
            textMesh.text = Localization.GetText(index,id);
    }
}
