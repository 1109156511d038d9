/*
 * Keeps one cloud on a horizontal orbit around a target, which is the main camera when none is
 * assigned, at the parent's height. Start rolls a random speed, heading, roll and size and picks a
 * cloud material. Each Update then advances the heading and applies the scale and speed factors
 * that CloudGenerator copies in.
 */
using System;
using UnityEngine;

public class CloudControl : MonoBehaviour {
	public Transform target;

	private float ry;
	private float rz;

	private float speedInit = 0.2f;
	private float scaleInit = 1f;
	private float radius = 4300f;

	public float scaleFactor = 1f;
	public float speedFactor = 1f;

	void Start () {
		speedInit = UnityEngine.Random.Range(0.02f, 1f);
		radius = 2000;
		ry = UnityEngine.Random.Range(0f, 360f);
		rz = UnityEngine.Random.Range(0f, 360f);
		scaleInit = UnityEngine.Random.Range(300f, 600f);

		if (target == null && Camera.main) {
			target = Camera.main.transform;
		}

		// Integer Random.Range excludes its upper bound, so the path ends in 2, 3 or 4.
		string path = "Materials/clouds" + UnityEngine.Random.Range(2, 5).ToString();
		GetComponentInChildren<MeshRenderer>().sharedMaterial = (Material)Resources.Load(path);
	}
	

	void Update () {
		if (!target) {
			// With no target, Start runs again every frame, rerolling every random value and the
			// material until a main camera exists.
			Start();
		}
		if (!target) {
			return;
		}
		transform.localScale = new Vector3(scaleInit * scaleFactor, scaleInit * scaleFactor, scaleInit * scaleFactor);

		ry += speedInit * speedFactor * Time.deltaTime;
		transform.rotation = Quaternion.Euler(0, ry, 0);
		// The cloud sits radius units behind its heading from the target, at the parent's Y, so
		// transform.parent must exist.
		transform.position = new Vector3 (target.position.x, transform.parent.position.y, target.position.z) + radius * -transform.forward;
		transform.LookAt (target);
		transform.rotation *= Quaternion.Euler (0, 0, rz);
	}
}
