using UnityEngine;

/// <summary>
/// Grows uniformly and is destroyed after lifeTime seconds.
/// </summary>
public class Impact : MonoBehaviour {
	public float lifeTime = 2;
	public float scaleSpeed = 3f;

	// Use this for initialization
	void Start () {
		Destroy (gameObject, lifeTime);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// In FixedUpdate, deltaTime is the fixed step. Defaults add 3 per second, +6 over 2
		// seconds.
		float d = scaleSpeed * Time.deltaTime;

		transform.localScale = transform.localScale + new Vector3 (d, d, d);
	}
}
