/*
 * At Start, spawns nbClouds copies of the cloud prefab under this object and passes each
 * CloudControl the scale and speed factors. The factors are copied once, so later edits here do
 * not reach existing clouds.
 */
using System;
using UnityEngine;

public class CloudGenerator : MonoBehaviour {
	public GameObject cloud;
	public int nbClouds = 500;

	public float scaleFactor = 1f;
	public float speedFactor = 1f;


	// Use this for initialization
	void Start () {
		for (int i = 0; i < nbClouds; i++) {
			GameObject g = UnityEngine.Object.Instantiate (cloud, Vector3.zero, Quaternion.identity);
			g.transform.parent = transform;
			CloudControl c = g.GetComponent<CloudControl> ();
			c.scaleFactor = scaleFactor;
			c.speedFactor = speedFactor;
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
