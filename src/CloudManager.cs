/*
 * Registers the object with DayManager as a cloud zone at Start, but only when isZone is set.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour
{
    public float localRateFactor = 1f;

    public bool isZone;

    void Start()
    {
        if(isZone)
            DayManager.Get().RegisterCloudZone(this);
    }
}
