/*
 * Destroys its object once duration seconds have passed since Start: on scaled game time, or with
 * unscaledTime on real time, which also runs while timeScale is 0.
 */
using UnityEngine;

public class SoundEcho : MonoBehaviour
{
    public float radius = 1f;

    public bool unscaledTime;

    public float duration = 1f;

    private float startTime;

    float Now()
    {
        return unscaledTime ? Time.realtimeSinceStartup : Time.time;
    }

    // Start runs after the spawner has set unscaledTime.
    void Start()
    {
        startTime = Now();
    }

    void Update()
    {
        if(Now() - startTime >= duration)
            Destroy(gameObject);
    }
}
