using UnityEngine;

// The first-run intro (Director's `anim` prefab): Director makes it with the world hidden and
// uiState IntroFX; the curtain starts it when it lifts. When it has played, the world comes back
// and the game starts.
public class IntroFX : MonoBehaviour
{
    public static IntroFX instance;

    public float duration = 6f;

    float time = -1f;

    void Awake()
    {
        instance = this;
    }

    public void Startup()
    {
        time = 0f;
    }

    void Update()
    {
        if (time < 0f) return;

        time += Time.deltaTime;
        if (time >= duration)
        {
            time = -1f;
            Director.instance.SetupAnim(true);
            Director.instance.StartGame();
            Destroy(gameObject);
        }
    }
}
