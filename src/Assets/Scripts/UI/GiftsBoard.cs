/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class GiftsBoard : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
