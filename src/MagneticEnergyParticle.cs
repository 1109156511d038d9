/*
 * Spawns a particle within 10 units of the player and 2 below, then pulls it toward the player's
 * left hand at a rate that rises over life. Meanwhile it spins the particle and lifts a child
 * along a cosine bump.
 */
using System;
using UnityEngine;

public class MagneticEnergyParticle : MonoBehaviour {
    public Transform particleLocalTransform;

    public float life;
    float startTime;
    float yAmplitude = 1f;
    float zAmplitude = 1f;


    // Use this for initialization
    void Start () {
        Vector2 offset = UnityEngine.Random.insideUnitCircle * 10f;
        // MasterManager.playerControl must exist when Start runs and on every Update.
        transform.position = MasterManager.playerControl.transform.position + new Vector3(offset.x, 0, offset.y) - Vector3.up * 2;
        transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f) * Vector3.up);

        startTime = Time.time;
        yAmplitude = UnityEngine.Random.Range(0f, 1f);
        zAmplitude = UnityEngine.Random.Range(0f, 1.5f);
    }
	
	// Update is called once per frame
	void Update () {
        float t = (Time.time - startTime) / life;
        float k = Mathf.Lerp(3, 14, Mathf.Clamp(t, 0, 1));
        transform.position = Vector3.Lerp(transform.position, MasterManager.playerControl.leftHandTransform.position, k * Time.deltaTime);
        transform.rotation = transform.rotation * Quaternion.Euler(new Vector3(0, Time.deltaTime * 360, 0));
        // (1−cos 2πt)/2 runs 0→1→0 over one life, so the offset peaks at t = 0.5 at zAmplitude
        // forward and yAmplitude up.
        particleLocalTransform.localPosition = (1 - Mathf.Cos(t * 2 * Mathf.PI)) * zAmplitude * 0.5f * Vector3.forward + (1 - Mathf.Cos(t * 2 * Mathf.PI)) * yAmplitude * 0.5f * Vector3.up;
    }
}
