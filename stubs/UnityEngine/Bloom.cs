// Stand-in for the engine's Standard Assets Bloom image effect: keeps its settings, draws nothing.
using UnityEngine;

public class Bloom : MonoBehaviour
{
    public float bloomIntensity = 0.5f;
    public float bloomThreshhold = 0.5f;
}
