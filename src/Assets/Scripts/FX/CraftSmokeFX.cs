using UnityEngine;

// Humo de obra alrededor del barco mientras se mejora. MakeEnd suelta la nube final y, al disiparse, vuelve a Main.
public class CraftSmokeFX : MonoBehaviour
{
    public ParticleSystem smoke;
    public ParticleSystem endPuff;
    public float endTime = 1.5f;

    float time = -1;

    public void Appear()
    {
        time = -1;
        smoke.Play();
    }

    public void MakeEnd()
    {
        smoke.Stop();
        endPuff.Play();
        time = endTime;
        BoatMeta boat = GameControl.instance.boat.meta; // la nube final descubre el barco en su nuevo nivel
        GameControl.instance.ChangeBoat(boat, boat.equipedState.content);
    }

    public void Disappear()
    {
        time = -1;
        smoke.Stop();
        smoke.Clear();
    }

    void Update()
    {
        if (time < 0) return;
        time -= Time.deltaTime;
        if (time < 0 && UIController.uiState == UIState.AnimationStatic)
        {
            UIController.instance.EnterMain();
        }
    }
}
