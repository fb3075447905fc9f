/*
 * Switches each of a zone's sprites between the grey-scale material with the blocked tint and the
 * default material in white.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapZoneController : MonoBehaviour
{
    public MapController mapController;

    public SpriteRenderer[] parts;

    public void SetBlocked(bool _blocked)
    {
        foreach(SpriteRenderer part in parts)
        {
            part.material = _blocked ? mapController.greyScaleMaterial : mapController.defaultMaterial;
            part.color = _blocked ? mapController.blockedTint : Color.white;
        }
    }
}
