using UnityEngine;

public class MouseCameraControl : MonoBehaviour
{
    public float distance = 5f, height = 2f;

    private float buzzPower;

    private float buzzEnd;

    private Vector3 buzzOffset = Vector3.zero;

    // Behind the player, looking at him.
    public void InitPosition()
    {
        // By tag: the player links are refreshed only after the new player is placed.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if(player == null)
            return;
        Transform p = player.transform;
        transform.position = p.position - p.forward * distance + Vector3.up * height;
        transform.LookAt(p);
    }

    // A shake, weaker with the distance from position up to range.
    public void SetBuzz(Vector3 position, float range, float power, float duration, float frequency)
    {
        buzzPower = power * Mathf.Clamp(1f - Vector3.Distance(position, transform.position) / range, 0f, 1f);
        buzzEnd = Time.time + duration;
    }

    void LateUpdate()
    {
        transform.position -= buzzOffset;
        buzzOffset = Time.time < buzzEnd ? Random.insideUnitSphere * buzzPower : Vector3.zero;
        transform.position += buzzOffset;
    }
}
