/*
 * Runs a day cycle from normalizedTime, which LateUpdate advances by deltaTime/period and wraps
 * past 1. From it the code derives a night blend plus dawn and dusk pulses, pushes them into the
 * skybox, reflection and mist materials, and sets ambient light, fog, bloom, flare, light
 * intensities and shadows from SkyZone's mixed SkyData, or the default when none is returned. Sun
 * and moon pivots follow the camera and turn with time, 180 degrees apart. Cloud zones register
 * themselves, and their rate factor sets the rate of the default cloud managers. Start must cache
 * the sun and moon children before LateUpdate runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DayManager : MonoBehaviour {
    public float period                 = 60;                   //  Time in seconds for one day
    public float normalizedTransitionTime = 0.2f;           //  Ratio for transition between two cycles (sunset dawn and night day)
    public float normalizedTime         = 0;                        //  Time between 0 and 1

    //  Sun parameters
    public float sunScale               = 100f;
    public float sunAngleY             = 0;
    public float sunDistance            = 700;
    public float sunZenithDistance      = 0;

    //  Moon parameters
    public float moonScale              = 150f;
    public float moonAngleY            = 0;
    public float moonDistance           = 700;
    public float moonZenithDistance     = 0;

    public CloudManager[] defautCloudManagers;
    public Material     skyboxMaterial;
    public SkyData      defaultWorldSkyData;

    public Material     fogMaterial;

    public bool         outside         = true;

    Transform           sun;
    Transform           moon;
    Transform           subSun;
    Transform           subMoon;
    Light               sunLight;
    Light               sunBackLight;
    Light               moonLight;
    Light               moonBackLight;
    float               sunMaxIntensity;
    float               sunMaxBackIntensity;
    float               moonMaxIntensity;
    float               moonMaxBackIntensity;
    Material            sunMaterial;
    Material            moonMaterial;
    [HideInInspector]   public float globalLightPower;

    public Material[]   mistMaterial;
    public Material[]   cloudMaterials;
    public Material[]   globalSkyReflectionMaterial;

    LensFlare           lensFlare;

    Bloom               bloom;

    float               blend;
    float               blendDusk;
    float               blendDawn;

    [Header("Wind Parameters")]
    public Texture2D    windNoiseTexture;
    public float        windScale;
    public Vector2      windSpeed;
    public float        windPower;

    private List<CloudManager> cloudManagers = new List<CloudManager>();

    /// <summary>
    /// Duplicates are ignored, and destroyed entries are pruned in LateUpdate.
    /// </summary>
    public void RegisterCloudZone(CloudManager c)
    {
        if (!cloudManagers.Contains(c))
        {
            cloudManagers.Add(c);
        }
    }

    private float GetBlend() {
        return blend;
    }

    /// <summary>
    /// Returns 1 at full night and 0 at full day; GetDayFactor returns the complement.
    /// </summary>
    public float GetNightFactor() {
        return blend;
    }

    public float GetDawnFactor() {
        return blendDawn;
    }

    public float GetDuskFactor() {
        return blendDusk;
    }

    public float GetDayFactor() {
        return 1 - blend;
    }

    /// <summary>
    /// Finds the tagged manager, or instantiates the prefab from Resources; later calls find that
    /// instance only if the prefab carries the DayManager tag.
    /// </summary>
    public static DayManager Get() {
        GameObject g = GameObject.FindGameObjectWithTag ("DayManager");
        if (!g) {
            g = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Utils/Managers/dayManager"));
        }
        return g.GetComponent<DayManager> ();
    }
    // Use this for initialization
    void Start () {
        // The children sun, sun/subSun with a backLight child, moon and moon/subMoon must exist,
        // or these lookups throw.
        sun = transform.Find("sun");
        subSun = transform.Find("sun/subSun");
        sunLight = subSun.GetComponent<Light>();
        lensFlare = subSun.GetComponent<LensFlare>();
        sunBackLight = subSun.transform.Find("backLight").GetComponent<Light>();
        // Reading .material gives this renderer its own instance, so the colour writes in
        // LateUpdate leave the shared asset untouched.
        sunMaterial = subSun.GetComponentInChildren<MeshRenderer>().material;

        moon  = transform.Find("moon");
        subMoon = transform.Find("moon/subMoon");
        moonLight = subMoon.GetComponent<Light>();
        moonBackLight = subMoon.transform.Find("backLight").GetComponent<Light>();
        moonMaterial = subMoon.GetComponentInChildren<MeshRenderer>().material;

        Debug.Log("Set skybox");

        RenderSettings.skybox = null;

        // MasterManager.mainCamera must be set when Start runs.
        bloom = MasterManager.mainCamera.GetComponent<Bloom>();
    }

    /// <summary>
    /// Runs a full LateUpdate, with the same early exits, and advances time by another deltaTime.
    /// </summary>
    public void ForceUpdate() {
        LateUpdate();
    }

    public void OnLevelWasLoaded(int level)
    {
        RenderSettings.skybox = null;
    }

    void UpdateMaterialBlend(Material m) {
        m.SetFloat("_Blend", blend);
        m.SetFloat("_BlendDusk", blendDusk);
        m.SetFloat("_BlendDawn", blendDawn);
    }

    /// <summary>
    /// Blends day to night by blend, then toward dusk and dawn by their pulses; dawn is applied
    /// last.
    /// </summary>
    Color GetFinalFogColor(SkyData s) {
        return Color.Lerp(Color.Lerp(Color.Lerp(s.fogDay, s.fogNight, blend), s.fogDusk, blendDusk), s.fogDawn, blendDawn);
    }
	
	// Update is called once per frame
	void LateUpdate () {
        if (!MasterManager.mainCamera) {
            return;
        }

        if (GameManager.GetGameState() == GameManager.GameState.Loading) {
            return;
        }

        // Time advances only after the tuto054 dialog or before the gameStart story flag; between
        // the two, the clock stands still.
        if (SavedGame.Get().dialogs.ContainsKey("tuto054") || !SavedGame.Get().story.ContainsKey("gameStart")) {
            normalizedTime += Time.deltaTime / period;
        }

        // Indoors, time is pinned at 0.15 and the sun and moon are hidden; the activeSelf checks
        // call SetActive only on a change.
        if (!outside) {
            normalizedTime = 0.15f;
            if (sun.gameObject.activeSelf) {
                sun.gameObject.SetActive(false);
                moon.gameObject.SetActive(false);
            }
        } else {
            if (!sun.gameObject.activeSelf) {
                sun.gameObject.SetActive(true);
                moon.gameObject.SetActive(true);
            }
        }

        // One subtraction per frame wraps time past 1 back toward 0.
        if(normalizedTime > 1) {
            normalizedTime -= 1;
        }

        blend = 1;
        // a..b is the dawn window centred on 0.25, and c..d is the dusk window centred on 0.75;
        // with the default 0.2, a=0.15, b=0.35, c=0.65, d=0.85.
        float a = 1f / 4f - 0.5f * normalizedTransitionTime;
        float b = 1f / 4f + 0.5f * normalizedTransitionTime;

        float c = 3f / 4f - 0.5f * normalizedTransitionTime;
        float d = 3f / 4f + 0.5f * normalizedTransitionTime;

        // blend is 1 at night and 0 by day; at 0.25 with the default window it is 1 − 0.1/0.2 =
        // 0.5. After d no branch matches, so it keeps the 1 set above.
        if (normalizedTime < a) {
            blend = 1;
        } else if(normalizedTime < b) {
            blend = 1 - ((normalizedTime - a) / normalizedTransitionTime);
        } else if (normalizedTime < c) {
            blend = 0;
        } else if(normalizedTime < d) {
            blend = (normalizedTime - c) / normalizedTransitionTime;
        }
        // Half-sine pulses are 0 outside their range and 1 in the middle, e.g. dusk at 0.75 gives
        // sin(π/2)=1. The fixed ranges line up with the blend windows only while
        // normalizedTransitionTime is 0.2.
        blendDusk = Mathf.Sin((Mathf.Clamp(normalizedTime, 0.65f, 0.85f) - 0.65f) / 0.2f * Mathf.PI);
        blendDawn = Mathf.Sin((Mathf.Clamp(normalizedTime, 0.15f, 0.35f) - 0.15f) / 0.2f * Mathf.PI);

        UpdateMaterialBlend(skyboxMaterial);

        SkyData mixedSkyData = SkyZone.GetMixedSkyPreset();

        if (mixedSkyData == null) {
            mixedSkyData = defaultWorldSkyData;
        }

        if (outside) {
            RenderSettings.ambientLight = Color.Lerp(mixedSkyData.ambientLight, mixedSkyData.nightAmbientLight, blend);
        } else {
            RenderSettings.ambientLight = new Color(0.15f, 0.15f, 0.15f, 1f);
        }

        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;

        // Brightness is 1 at blend 0 and falls to 0 by blend 0.5; blend 0.25 gives 0.5.
        lensFlare.brightness = Mathf.Clamp(-(blend - 0.5f) * 2, 0, 1) * mixedSkyData.lensFlarePower;

        if (!outside) {
            bloom.bloomIntensity = 0;
        } else {
            bloom.bloomIntensity = Mathf.Lerp(mixedSkyData.bloomPower, mixedSkyData.bloomPowerNight, blend);
            bloom.bloomThreshhold = Mathf.Lerp(mixedSkyData.bloomThreshold, mixedSkyData.bloomThresholdNight, blend);
        }

        // The curve is continuous: 0.4 at 0.25 and 0.75, 1.0 at noon (0.6·sin(π/2)+0.4), and 0.7
        // at 0 and 1.
        if (normalizedTime < 0.25f) {
            globalLightPower = 0.3f * Mathf.Sin((normalizedTime + 0.25f) * Mathf.PI / 0.5f) + 0.4f;
        } else if (normalizedTime < 0.75f) {
            globalLightPower = 0.6f * Mathf.Sin((normalizedTime - 0.25f) * Mathf.PI / 0.5f) + 0.4f;
        } else {
            globalLightPower = 0.3f * Mathf.Sin((normalizedTime - 0.75f) * Mathf.PI / 0.5f) + 0.4f;
        }

        //  Wind parameters
        Shader.SetGlobalFloat("_WavePower", windPower);
        Shader.SetGlobalFloat("_timeScaleX", windSpeed.x);
        Shader.SetGlobalFloat("_timeScaleZ", windSpeed.y);
        Shader.SetGlobalFloat("_texSize", windScale);
        
        if (MasterManager.player != null) {
            // The player position, lifted by 0.4, is published to all shaders; without a player
            // the last value stays.
            Shader.SetGlobalVector("_CharacterPos", MasterManager.player.transform.position + 0.4f * Vector3.up);
        }


        // Each slot here must be filled, because these entries are not null-checked as the mist
        // ones are.
        foreach (Material m in globalSkyReflectionMaterial)
        {
            m.SetFloat("_NightFactor", GetNightFactor());
            m.SetFloat("_DawnFactor", GetDawnFactor());
            m.SetFloat("_DuskFactor", GetDuskFactor());
        }
        foreach (Material m in mistMaterial)
        {
            if (m)
            {
                m.SetFloat("_NightFactor", GetNightFactor());
                m.SetFloat("_DawnFactor", GetDawnFactor());
                m.SetFloat("_DuskFactor", GetDuskFactor());
            }
        }

        // The moon casts hard shadows in the night half and the sun in the day half, so only one
        // light casts shadows at a time.
        if(normalizedTime < 0.25f || normalizedTime > 0.75f) {
            moonLight.shadows = LightShadows.Hard;
            sunLight.shadows = LightShadows.None;
        } else {
            moonLight.shadows = LightShadows.None;
            sunLight.shadows = LightShadows.Hard;
        }

        // Fog is written only outdoors; indoors, RenderSettings keeps the last outdoor fog.
        if (outside) {
            RenderSettings.fog = true;
            RenderSettings.fogEndDistance = mixedSkyData.fogFar;
            RenderSettings.fogStartDistance = mixedSkyData.fogNear;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = GetFinalFogColor(mixedSkyData);
            fogMaterial.SetColor("_Tint", RenderSettings.fogColor);
        }




        // The pivot follows the camera horizontally at height 0, so the sun keeps a fixed distance
        // from the viewer.
        sun.transform.position = new Vector3(MasterManager.mainCamera.transform.position.x, 0, MasterManager.mainCamera.transform.position.z);
        // With the pivot reset to identity, subSun.forward below equals its local forward, so the
        // offset is built in pivot space before the real rotation is applied.
        sun.transform.rotation = Quaternion.identity;

        subSun.transform.localRotation = Quaternion.Euler(0, sunZenithDistance, 0);
        subSun.transform.localPosition = -subSun.transform.forward * sunDistance;
        subSun.transform.localScale = new Vector3(sunScale, sunScale, sunScale);
        // The X angle t·360−90 gives one full turn per period.
        sun.transform.rotation = Quaternion.Euler(normalizedTime * 360 - 90, sunAngleY, 0);

        moon.transform.position = new Vector3(MasterManager.mainCamera.transform.position.x, 0, MasterManager.mainCamera.transform.position.z);
        moon.transform.rotation = Quaternion.identity;

		subMoon.transform.localRotation = Quaternion.Euler(0, moonZenithDistance, 0);
		subMoon.transform.localPosition = -subMoon.transform.forward * moonDistance;
		subMoon.transform.localScale = new Vector3(moonScale, moonScale, moonScale);
        // The −270 offset keeps the moon 180 degrees from the sun.
        moon.transform.rotation = Quaternion.Euler(normalizedTime * 360 - 270, moonAngleY, 0);

        sunMaxIntensity = mixedSkyData.sunMaxIntensity;
        sunMaxBackIntensity = mixedSkyData.sunMaxBackIntensity;
        moonMaxIntensity = mixedSkyData.moonMaxIntensity;
        moonMaxBackIntensity = mixedSkyData.moonMaxBackIntensity;

        // mixU is the intensity both lights share at blend 0.5. The sun falls linearly from its
        // max to mixU and then to 0, while the moon rises from 0 to mixU and then to its max. Sun
        // 1 and moon 0.5 give mixU ≈ 0.33; both maxima at 0 yield NaN.
        float mixU = sunMaxIntensity * moonMaxIntensity / (sunMaxIntensity + moonMaxIntensity);
        float mixV = sunMaxBackIntensity * moonMaxBackIntensity / (sunMaxBackIntensity + moonMaxBackIntensity);
        if(blend < 0.5f) {
            sunLight.intensity = - (sunMaxIntensity - mixU) / 0.5f * blend + sunMaxIntensity;
            moonLight.intensity = blend * mixU / 0.5f;

            sunBackLight.intensity = - (sunMaxBackIntensity - mixV) / 0.5f * blend + sunMaxBackIntensity;
            moonBackLight.intensity = blend * mixV / 0.5f;
        } else {
            sunLight.intensity = - mixU / 0.5f * (blend - 0.5f) + mixU;
            moonLight.intensity = (blend - 0.5f) * (moonMaxIntensity - mixU) / 0.5f + mixU;

            sunBackLight.intensity = - mixV / 0.5f * (blend - 0.5f) + mixV;
            moonBackLight.intensity = (blend - 0.5f) * (moonMaxBackIntensity - mixV) / 0.5f + mixV;
        }

        // Sun colour follows only the dawn and dusk pulses, not blend.
        Color sunColor = Color.Lerp(
            Color.Lerp(mixedSkyData.sunDayLightColor, 
                mixedSkyData.sunDawnLightColor, blendDawn), mixedSkyData.sunDuskLightColor, blendDusk);

        sunLight.color = sunColor;
        // Moon light is white by day and moonLightColor at full night.
        moonLight.color = Color.Lerp(Color.white, mixedSkyData.moonLightColor, blend);

        sunMaterial.color = mixedSkyData.sunColor;
        moonMaterial.color = mixedSkyData.moonColor;

        float s = 0;

        // The loop walks backwards so RemoveAt skips nothing, and destroyed managers test equal to
        // null. s ends as the factor of the live manager with the lowest index, or 0 when there is
        // none.
        for(int i = cloudManagers.Count-1; i >= 0; i--)
        {
            if (cloudManagers[i] != null)
            {
                s = cloudManagers[i].localRateFactor;
            }
            else
            {
                cloudManagers.RemoveAt(i);
            }
        }

        for (int j = 0; j < defautCloudManagers.Length; j++)
        {
            // Defaults take 1 − s clamped to 0..1; a zone factor of 0.7 leaves 0.3.
            defautCloudManagers[j].localRateFactor = Mathf.Clamp(1 - s, 0, 1);
        }
    }
}
