using UnityEngine;

public class NPC : MonoBehaviour
{
}
