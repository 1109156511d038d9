using UnityEngine;

public class SunControl : MonoBehaviour {
    public float period = 10;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // One full turn about local x every period seconds. period must be non-zero.
        transform.Rotate(Vector3.right * Time.deltaTime * 360 / period);
	}
}
