/*
 * Moves one particle from a random point near its spawn toward a random point around
 * goalTransform, spinning it and wobbling a child. Start sets the offsets and amplitudes, and
 * Update eases the particle toward the goal at a rate that grows with age.
 */
using System;
using UnityEngine;

public class HologramEnergyParticle : MonoBehaviour {
    public Transform particleLocalTransform;
    public Transform goalTransform;

    public float life;
    float startTime;
    float xAmplitude = 1f;
    float yAmplitude = 1f;
    float zAmplitude = 1f;

    public float initRadius = 1;
    public float finalRadius;
    Vector3 finalOffset = Vector3.zero;


    // Use this for initialization
    void Start () {
        Vector3 initialOffset = UnityEngine.Random.insideUnitSphere * initRadius;
        finalOffset = UnityEngine.Random.insideUnitSphere * finalRadius;

        transform.position = transform.position + initialOffset;
        transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f) * Vector3.up);

		startTime = Time.time;

        xAmplitude = UnityEngine.Random.Range(-0.15f, 0.15f);
        yAmplitude = UnityEngine.Random.Range(-0.1f, 0.1f);
        zAmplitude = UnityEngine.Random.Range(-0.15f, 0.15f);
    }
	
	// Update is called once per frame
	void Update () {
		// t is the fraction of life elapsed; k rises from 3 to 14 per second, so at half life k is
		// 8.5 and the particle closes in faster.
		float t = (Time.time - startTime) / life;
		float k = Mathf.Lerp(3, 14, Mathf.Clamp(t, 0, 1));
        transform.position = Vector3.Lerp(transform.position, goalTransform.position + finalOffset, k * Time.deltaTime);
        // Spins 360 degrees per second about local Y.
        transform.rotation = transform.rotation * Quaternion.Euler(new Vector3(0, Time.deltaTime * 360, 0));
        // All three axes share one sine, so the child swings along a single random line, one cycle
        // per life, and is back at the centre at t = 1.
        particleLocalTransform.localPosition = Mathf.Sin(t * 2 * Mathf.PI) * zAmplitude * Vector3.forward + Mathf.Sin(t * 2 * Mathf.PI) * yAmplitude * Vector3.up + Mathf.Sin(t * 2 * Mathf.PI) * xAmplitude * Vector3.right;
    }
}
