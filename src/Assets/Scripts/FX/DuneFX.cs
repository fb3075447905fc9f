using UnityEngine;

// Duna de la zona: la arena se desliza despacio a un lado y a otro
public class DuneFX : MonoBehaviour
{
    public float drift = 0.05f;
    public float speed = 0.3f;

    Vector3 initPos;

    void Start()
    {
        initPos = transform.localPosition;
    }

    void Update()
    {
        transform.localPosition = initPos + Vector3.right * Mathf.Sin(Time.timeSinceLevelLoad * speed) * drift;
    }
}
