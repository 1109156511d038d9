/*
 * Each zone adds itself to a static list on Awake. GetMixedSkyPreset drops destroyed zones and
 * averages the presets of the zones whose radius contains the main camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkyZone : MonoBehaviour
{
    public SkyData skyData;

    public float radius = 100f;

    private static List<SkyZone> zones = new List<SkyZone>();

    void Awake()
    {
        zones.Add(this);
    }

    // The average preset of the zones holding the main camera, null when in none.
    public static SkyData GetMixedSkyPreset()
    {
        zones.RemoveAll(z => z == null);
        if(MasterManager.mainCamera == null)
            return null;
        Vector3 cam = MasterManager.mainCamera.transform.position;
        SkyData mixed = null;
        int n = 0;
        foreach(SkyZone z in zones)
        {
            if(Vector3.Distance(z.transform.position, cam) > z.radius)
                continue;
            // This is a running mean with weight 1/(n+1). For zones A, B and C it gives A, then
            // Lerp(A, B, 0.5), then Lerp(that, C, 1/3), so each ends at 1/3. A single zone's
            // preset is returned as it is, not copied.
            mixed = n == 0 ? z.skyData : SkyData.Lerp(mixed, z.skyData, 1f / (n + 1));
            n++;
        }
        return mixed;
    }
}
