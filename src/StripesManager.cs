/*
 * Reports a black-stripes factor through static queries; this class never changes it from 0, so
 * IsOff returns true.
 */
using UnityEngine;

public class StripesManager : MonoBehaviour
{
	[HideInInspector]
    public static float stripeLengthFactor = 0.08f;

    private static float blackStripesFactor = 0f;
    public Texture blackTex;

    private float lastTime;
	
    void Start()
    {
        lastTime = Time.realtimeSinceStartup;
    }

    public static float GetFactor()
    {
        return blackStripesFactor;
    }
    public static bool IsOff()
    {
        // Values below 0.0001 count as off, allowing for float error.
        return blackStripesFactor < 0.0001f;
    }
    public static bool IsOn()
    {
        return !IsOff();
    }
	
    void OnGUI () {
    }
}
