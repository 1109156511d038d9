/*
 * Animates a water splash as a ballistic arc. From a launch speed of 4 and gravity 9.81 it derives
 * peak height and flight time. Over that time it grows the height along a parabola, widens, fades,
 * tilts and drifts the splash, and destroys it one second after landing.
 */
using System;
using UnityEngine;

public class SplashControl : MonoBehaviour {
	GameObject mesh;

	float delay;

	float rotationSpeed;
	float angleX;

	float maxHeight;

	float speed;

	float timeStart;

	public float scale = 1f;

	// Use this for initialization
	void Start () {
        float h = 4f;
        // Peak h²/(2g) ≈ 0.82 and flight time 2h/g ≈ 0.82 s.
        maxHeight = h * h / (9.81f * 2);
        delay = 2f * h / (9.81f);
		
		Destroy (gameObject, delay + 1);
		speed = UnityEngine.Random.Range(0f, 1f);
		rotationSpeed = UnityEngine.Random.Range(0f, 10f);
		angleX = UnityEngine.Random.Range(0, 20);



		transform.rotation = transform.rotation * Quaternion.Euler (angleX, 0, 0);
		// Zero scale hides the splash until the first Update.
		transform.localScale = Vector3.zero;

		mesh = transform.Find("waterSplash").gameObject;
		mesh.GetComponent<Renderer> ().material.color = new Color (1, 1, 1, 1);

		timeStart = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		float t = (Time.time - timeStart) / delay;

		Color c = mesh.GetComponent<Renderer> ().material.color;
		// Alpha reaches 0 at t ≈ 0.83, before the flight ends, and keeps falling.
		c.a = 1f - 1.2f*t;
		mesh.GetComponent<Renderer> ().material.color = c;

		transform.rotation *= Quaternion.Euler(rotationSpeed * Time.deltaTime, 0f, 0f);

        // −t(t−1)/0.25 is 0 at t = 0 and 1 and peaks at 1 when t = 0.5, so the height tops out at
        // maxHeight midway.
        float h = - t * (t - 1) / 0.25f * maxHeight;
		// Width grows linearly from 0.1 to about 0.71 at t = 1.
		float a = t * maxHeight * 0.75f + 0.1f;
		Vector3 vScale = new Vector3(a, h, 1);
		transform.localScale = vScale;

		transform.position += transform.forward * speed * Time.deltaTime;

	}

	void OnDestroy() {
		if (mesh != null) {
			Destroy (mesh.GetComponent<Renderer> ().material);
		}
	}
}
