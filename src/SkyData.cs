/*
 * A sky preset's fog, ambient, bloom, lens flare and light values for day, night, dawn and dusk,
 * with Lerp building a new preset that blends two others field by field.
 */
using System;
using UnityEngine;

// A sky preset, read by DayManager.
[Serializable]
public class SkyData
{
    /// <summary>
    /// Fog colours for the four times of day, all fully opaque.
    /// </summary>
    public Color fogDay = new Color(0.7f, 0.8f, 0.9f, 1f);
    public Color fogNight = new Color(0.05f, 0.07f, 0.15f, 1f);
    public Color fogDusk = new Color(0.9f, 0.5f, 0.3f, 1f);
    public Color fogDawn = new Color(0.9f, 0.7f, 0.6f, 1f);
    /// <summary>
    /// The night ambient light is darker and bluer than the day one.
    /// </summary>
    public Color ambientLight = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Color nightAmbientLight = new Color(0.1f, 0.1f, 0.2f, 1f);
    /// <summary>
    /// Bloom is weaker at night, with power 0.3 against 0.5 in the day, and the threshold drops the
    /// same way.
    /// </summary>
    public float lensFlarePower = 1f;
    public float bloomPower = 0.5f;
    public float bloomPowerNight = 0.3f;
    public float bloomThreshold = 0.5f;
    public float bloomThresholdNight = 0.3f;
    /// <summary>
    /// The fog runs from 50 to 1000 units.
    /// </summary>
    public float fogNear = 50f;
    public float fogFar = 1000f;
    /// <summary>
    /// The back lights are 0.3 of their main lights for both bodies: 0.3 of a sun at 1 and 0.15 of
    /// a moon at 0.5.
    /// </summary>
    public float sunMaxIntensity = 1f;
    public float sunMaxBackIntensity = 0.3f;
    public float moonMaxIntensity = 0.5f;
    public float moonMaxBackIntensity = 0.15f;
    public Color sunDayLightColor = new Color(1f, 0.95f, 0.85f, 1f);
    public Color sunDawnLightColor = new Color(1f, 0.75f, 0.6f, 1f);
    public Color sunDuskLightColor = new Color(1f, 0.55f, 0.35f, 1f);
    public Color moonLightColor = new Color(0.6f, 0.7f, 1f, 1f);
    public Color sunColor = new Color(1f, 0.9f, 0.6f, 1f);
    public Color moonColor = new Color(0.9f, 0.9f, 1f, 1f);

    /// <summary>
    /// t = 0 gives a's values and t = 1 gives b's. Color.Lerp and Mathf.Lerp clamp t to 0–1. For
    /// example, fogNear values of 50 and 150 at t = 0.25 give 75.
    /// </summary>
    public static SkyData Lerp(SkyData a, SkyData b, float t)
    {
        // The result is a new object, so neither input changes, which SkyZone relies on when
        // averaging. A field left out of this list would come back with its initializer value
        // instead of a blend.
        SkyData s = new SkyData();
        s.fogDay = Color.Lerp(a.fogDay, b.fogDay, t);
        s.fogNight = Color.Lerp(a.fogNight, b.fogNight, t);
        s.fogDusk = Color.Lerp(a.fogDusk, b.fogDusk, t);
        s.fogDawn = Color.Lerp(a.fogDawn, b.fogDawn, t);
        s.ambientLight = Color.Lerp(a.ambientLight, b.ambientLight, t);
        s.nightAmbientLight = Color.Lerp(a.nightAmbientLight, b.nightAmbientLight, t);
        s.lensFlarePower = Mathf.Lerp(a.lensFlarePower, b.lensFlarePower, t);
        s.bloomPower = Mathf.Lerp(a.bloomPower, b.bloomPower, t);
        s.bloomPowerNight = Mathf.Lerp(a.bloomPowerNight, b.bloomPowerNight, t);
        s.bloomThreshold = Mathf.Lerp(a.bloomThreshold, b.bloomThreshold, t);
        s.bloomThresholdNight = Mathf.Lerp(a.bloomThresholdNight, b.bloomThresholdNight, t);
        s.fogNear = Mathf.Lerp(a.fogNear, b.fogNear, t);
        s.fogFar = Mathf.Lerp(a.fogFar, b.fogFar, t);
        s.sunMaxIntensity = Mathf.Lerp(a.sunMaxIntensity, b.sunMaxIntensity, t);
        s.sunMaxBackIntensity = Mathf.Lerp(a.sunMaxBackIntensity, b.sunMaxBackIntensity, t);
        s.moonMaxIntensity = Mathf.Lerp(a.moonMaxIntensity, b.moonMaxIntensity, t);
        s.moonMaxBackIntensity = Mathf.Lerp(a.moonMaxBackIntensity, b.moonMaxBackIntensity, t);
        s.sunDayLightColor = Color.Lerp(a.sunDayLightColor, b.sunDayLightColor, t);
        s.sunDawnLightColor = Color.Lerp(a.sunDawnLightColor, b.sunDawnLightColor, t);
        s.sunDuskLightColor = Color.Lerp(a.sunDuskLightColor, b.sunDuskLightColor, t);
        s.moonLightColor = Color.Lerp(a.moonLightColor, b.moonLightColor, t);
        s.sunColor = Color.Lerp(a.sunColor, b.sunColor, t);
        s.moonColor = Color.Lerp(a.moonColor, b.moonColor, t);
        return s;
    }
}
