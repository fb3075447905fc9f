using UnityEngine;

// Aparición gelatinosa del tablero de misiones: solo visual, el juego no le pide nada
public class GelatinaStartFX : MonoBehaviour
{
}
