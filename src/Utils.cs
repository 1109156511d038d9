/*
 * Static helpers for objects and legacy animations: building and following slash-separated object
 * paths, freezing and restarting animation states through their speed, a sphere cast that also
 * reports where the sphere stops, and instantiating from an asset or a Resources path.
 */
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// ~0 sets every bit, so the mask covers every layer.
    /// </summary>
    public static int utilsSafePlaceMask = ~0;

    // "root/child/.../name"
    public static string GetFullName(GameObject obj)
    {
        string fullName = obj.name;
        // Parent names are prepended one by one, so c under b under a gives "a/b/c".
        for(Transform t = obj.transform.parent; t != null; t = t.parent)
            fullName = t.name + "/" + fullName;
        return fullName;
    }

    public static void PauseAnimation(Animation anim)
    {
        foreach(AnimationState state in anim)
            state.speed = 0f;
    }

    public static void ResumeAnimation(Animation anim)
    {
        // Resume sets speed 1 and not the speed a state had before pausing, so a state that ran at
        // 0.5 comes back at 1.
        foreach(AnimationState state in anim)
            state.speed = 1f;
    }

    // On a hit, safePos is the sphere's centre where it touches.
    public static bool RaySphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, out Vector3 safePos, float distance, int mask)
    {
        if(Physics.SphereCast(origin, radius, direction, out hit, distance, mask))
        {
            // For example, origin (0, 0, 0), direction (0, 0, 2) and hit.distance 3 give (0, 0,
            // 3), because the direction is normalized first.
            safePos = origin + direction.normalized * hit.distance;
            return true;
        }
        safePos = origin;
        return false;
    }

    public static GameObject Instantiate(Object asset, Vector3 position, Quaternion rotation)
    {
        return Object.Instantiate(asset, position, rotation) as GameObject;
    }

    public static GameObject Instantiate(string resourcePath, Vector3 position, Quaternion rotation)
    {
        // Loads from Resources and calls the asset overload, whose as-cast gives null when the
        // asset is not a GameObject.
        return Instantiate(Resources.Load(resourcePath), position, rotation);
    }

    public static void MoveAtFrame(GameObject obj, string framePath)
    {
        // GameObject.Find accepts a "/"-separated path of names, and the object must exist.
        Transform frame = GameObject.Find(framePath).transform;
        obj.transform.position = frame.position;
        obj.transform.rotation = frame.rotation;
    }

    // Depth-first over the whole tree, root included.
    public static Transform FindTransform(Transform root, string name)
    {
        if(root.name == name)
            return root;
        // The first match in depth-first order wins, so of two nodes with the same name, the one
        // under the earlier child is returned.
        foreach(Transform child in root)
        {
            Transform found = FindTransform(child, name);
            if(found != null)
                return found;
        }
        return null;
    }
}
