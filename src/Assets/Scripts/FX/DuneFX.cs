using UnityEngine;

// Duna de la zona: solo visual, el juego no le pide nada
public class DuneFX : MonoBehaviour
{
}
