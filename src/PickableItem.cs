using UnityEngine;

public class PickableItem : MonoBehaviour
{
}
