/*
 * Scrolls a set of transforms sideways at speed × a shared global multiplier. Each one is wrapped
 * to the opposite side once it passes rightLimit plus its width.
 */
using UnityEngine;

public static class ParallaxFX
{
    public const float rightLimit = 3.83f;

    /// <summary>
    /// Shared by every ParallaxLevelFX, so changing it scales all scroll speeds at once.
    /// </summary>
    public static float globalSpeed = 1f;
}

public class ParallaxLevelFX : MonoBehaviour
{
    public Transform[] elements;
    Vector3[] originalPositions;
    public float width = 1f;
    public float speed = 1f;

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].position += Vector3.right * Time.deltaTime * speed * ParallaxFX.globalSpeed;

            if (elements[i].position.x > ParallaxFX.rightLimit + width)
            {
                // The jump is the full loop length. With rightLimit 3.83 and width 1, an element
                // just past 4.83 moves back 9.66, to about -4.83.
                elements[i].position -= Vector3.right * ((ParallaxFX.rightLimit * 2f) + width * 2f);
            }
            else if (elements[i].position.x < -ParallaxFX.rightLimit - width)
            {
                elements[i].position += Vector3.right * ((ParallaxFX.rightLimit * 2f) + width * 2f);
            }
        }
    }
}
