/*
 * Destroys its object after timeMax seconds of scaled game time.
 */
using UnityEngine;

public class SpeedTrailParticle : MonoBehaviour
{
    public float timeMax = 1f;

    private float age;

    void Update()
    {
        age += Time.deltaTime;
        if(age >= timeMax)
            Destroy(gameObject);
    }
}
