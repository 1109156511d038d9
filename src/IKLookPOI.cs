using UnityEngine;

// A point that IKLook characters look at.
public class IKLookPOI : MonoBehaviour
{
    public GameObject anchor;

    public Vector3 localBias;

    void Start()
    {
        IKLook.RegisterPOI(this);
    }
}
