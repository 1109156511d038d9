/*
 * Spins a cloud about world Y at a random rate and gives every vertex colour c with an alpha
 * pulsing by the sine of game time.
 */
using System;
using UnityEngine;

public class SingleCloudControl : MonoBehaviour {

	public Material material;
	public Color c;

	Mesh mesh;
	Color[] colors;
	Vector3[] vertices;

	float lifeTime;

	public float rYSpeed = 1f;

	// Use this for initialization
	void Start () {
		rYSpeed = UnityEngine.Random.Range(-10f, 10f) * 0.5f;
		material = GetComponentInChildren<MeshRenderer>().sharedMaterial;
		// .mesh yields an instance owned here, which OnDestroy destroys.
		mesh = GetComponentInChildren<MeshFilter>().mesh;
		colors = new Color[mesh.vertexCount];
		vertices = mesh.vertices;
		lifeTime = 10;
	}

	// Update is called once per frame
	void Update () {
		// Multiplying on the left turns the cloud about world Y, at up to 5 degrees per second
		// either way.
		transform.rotation = Quaternion.Euler (Vector3.up * rYSpeed * Time.deltaTime) * transform.rotation; 

		lifeTime -= Time.deltaTime;

		for (int i = 0; i < colors.Length; i++) {
			// Time.time drives the alpha, so every cloud pulses in step between 0 and 1.
			colors [i] = new Color (c.r, c.g, c.b, Mathf.Sin (Time.time) * 0.5f + 0.5f);
		}
		mesh.colors = colors;
		mesh.vertices = vertices;
	}

	void OnDestroy () {
		Destroy (mesh);
	}
}
