/*
 * Animates a water ripple that fades out, turns about Y at a random rate and spreads flat until it
 * is destroyed after delay seconds.
 */
using System;
using UnityEngine;

public class RippleControl : MonoBehaviour {
	GameObject mesh;

	public float delay;
	public float scaleSpeed = 1f;

	float rotationSpeed;
	float angle;

	// Use this for initialization
	void Start () {
		Destroy (gameObject, delay);
		rotationSpeed = UnityEngine.Random.Range(-60f, 60f);
		angle = UnityEngine.Random.Range(0, 360);

		transform.rotation = Quaternion.Euler (0, angle, 0);
		// Y scale never grows, because the growth vector below has a 0 Y.
		transform.localScale = Vector3.one * 0.5f;

		mesh = transform.Find("waterRipples").gameObject;
		mesh.GetComponent<Renderer> ().material.color = new Color (1, 1, 1, 1);
	}
	
	// Update is called once per frame
	void Update () {
		Color c = mesh.GetComponent<Renderer> ().material.color;
		// Alpha falls from 1 at 1/delay per second, reaching 0 as the object is destroyed.
		c.a -= Time.deltaTime / delay;
		mesh.GetComponent<Renderer> ().material.color = c;

		angle += rotationSpeed * Time.deltaTime;
		transform.rotation = Quaternion.Euler (0, angle, 0);
		transform.localScale += scaleSpeed * Time.deltaTime * new Vector3 (1f, 0f, 1f);
	}

	void OnDestroy() {
		if (mesh != null) {
			// Destroys the per-renderer material copy created by reading .material.
			Destroy (mesh.GetComponent<Renderer> ().material);
		}
	}
}
