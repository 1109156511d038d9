/*
 * Exercises the world systems: the day cycle, sky and cloud zones, cloud generation, energy
 * particles, impact and water effects, IK feet and gaze, and manager singletons. Each test builds
 * its scene from the small static helpers, advances the engine with Run or Engine.Frame, then
 * checks transforms, lights, render settings or material values. Day and Hero both go through
 * Master, so the game is started and the master manager disabled before any manager is queried.
 */
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    static Vector3 Vec(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// Compares positions by distance, so the tolerance is a radius around the expected point
    /// rather than a per-axis limit.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) => Assert.True(Vector3.Distance(expected, actual) < tolerance);
    static void Close(float expected, float actual, float tolerance = 0.01f) => Assert.Equal(expected, actual, tolerance);
    static GameObject Put(string name, Vector3 position = default) { GameObject go = new GameObject(name); go.transform.position = position; return go; }
    /// <summary>
    /// The master manager is disabled right after start so that only what each test drives
    /// advances.
    /// </summary>
    static void Master() { StartGame(); MasterManager.Get().enabled = false; }
    static T At<T>(Component owner, string path) => owner.transform.Find(path).GetComponent<T>();
    static Bloom Bloom() => MasterManager.mainCamera.GetComponent<Bloom>();
    static IKLookPOI Poi(float z) => Put("poi", Vec(0, 0, z)).AddComponent<IKLookPOI>();

    /// <summary>
    /// With a period of 1e6 the settling frame barely moves time, so the normalizedTime set
    /// afterwards, applied by ForceUpdate, is the state under test. The camera sits at (0,5,50),
    /// which the sun and moon checks use as their pivot.
    /// </summary>
    static DayManager Day(float t)
    {
        Master();
        DayManager d = DayManager.Get();
        MasterManager.mainCamera.transform.position = Vec(0, 5, 50);
        d.period = 1e6f; Engine.Frame(0.02f);
        d.normalizedTime = t; d.ForceUpdate();
        return d;
    }

    static void Hero()
    {
        Master();
        Object.Instantiate(Resources.Load("Prefabs/Characters/Hero/heroRoot2"));
        // Relinks the manager so MasterManager.playerControl refers to the freshly spawned hero;
        // the energy test reads its hand through it.
        MasterManager.Get().UpdatePlayerLinks();
    }

    static Animator Looker(Transform t = null)
    {
        IKLook l = Put("npc").AddComponent<IKLook>();
        // SetTarget may receive null, leaving only points of interest to look at.
        l.trackPOI = true; l.SetTarget(t);
        return l.GetComponent<Animator>();
    }

    /// <summary>
    /// The named child and its fresh material exist before T is added, so the component already has
    /// them when it first runs.
    /// </summary>
    static T Water<T>(string m) where T : Component
    {
        GameObject g = Put("fx");
        Program.Child(g, m).AddComponent<MeshRenderer>().sharedMaterial = new Material();
        return g.AddComponent<T>();
    }

    [Fact] public void DayAndNightAroundTheCamera()
    {
        DayManager d = Day(0.3f);
        SkyData s = d.defaultWorldSkyData;
        // At time 0.3 the expected night factor 0.25 also drives the bloom and ambient blends
        // checked below.
        Close(0.25f, d.GetNightFactor()); Close(0.707f, d.GetDawnFactor()); Close(0, d.GetDuskFactor());
        Close(2 / 3f, At<Light>(d, "sun/subSun").intensity); Close(1 / 6f, At<Light>(d, "moon/subMoon").intensity);
        Close(0.5f * s.lensFlarePower, At<LensFlare>(d, "sun/subSun").brightness);
        Close(Mathf.Lerp(s.bloomPower, s.bloomPowerNight, 0.25f), Bloom().bloomIntensity);
        Close(Color.Lerp(s.ambientLight, s.nightAmbientLight, 0.25f).b, RenderSettings.ambientLight.b);
        Close(s.fogFar, RenderSettings.fogEndDistance);
        // The sun is expected 700 units from the point under the camera, and the moon mirrored
        // through that point.
        Vector3 pivot = Vec(0, 0, 50), sun = d.transform.Find("sun/subSun").position;
        Close(700, Vector3.Distance(pivot, sun), 0.5f);
        Assert.True(sun.y > 0);
        Near(pivot - (sun - pivot), d.transform.Find("moon/subMoon").position, 0.5f);
    }

    [Fact] public void DayManagerIsMadeFromItsPrefab()
    {
        GameObject p = Engine.Prefab("dayManager");
        p.AddComponent<DayManager>().tag = "DayManager";
        // Registering the prefab under its resource path lets DayManager.Get build the manager;
        // the second Get must return the same instance.
        Engine.AddAsset("Prefabs/Utils/Managers/dayManager", p);
        DayManager d = DayManager.Get();
        Assert.True(d && d == DayManager.Get());
    }

    [Fact] public void TimeRunsBeforeGameStartOrAfterTuto054()
    {
        DayManager d = Day(0.5f);
        // With a period of 10, each second of Run advances normalizedTime by 0.1, so 0.5 becomes
        // 0.6.
        d.period = 10;
        Run(1); Close(0.6f, d.normalizedTime);
        // Once gameStart is in the story, time must stay at 0.6 until tuto054 is recorded; after
        // that 0.95 + 0.1 wraps to 0.05.
        SavedGame.Get().story["gameStart"] = "";
        Run(1); Close(0.6f, d.normalizedTime);
        SavedGame.Get().dialogs["tuto054"] = "";
        d.normalizedTime = 0.95f;
        Run(1); Close(0.05f, d.normalizedTime);
    }

    [Fact] public void IndoorsPinsTimeAndHidesSky()
    {
        DayManager d = Day(0.5f);
        // Indoors, time is expected pinned at 0.15, full night, no bloom and no lights; going back
        // outside restores four lights.
        d.outside = false; d.ForceUpdate();
        Assert.Equal(0.15f, d.normalizedTime); Assert.Equal(1f, d.GetNightFactor());
        Assert.Equal(0f, Bloom().bloomIntensity); Assert.Equal(0, d.GetComponentsInChildren<Light>().Length);
        d.outside = true; d.ForceUpdate();
        Assert.Equal(4, d.GetComponentsInChildren<Light>().Length);
    }

    [Fact] public void OneLightCastsShadows()
    {
        DayManager d = Day(0.1f);
        foreach (float t in new[] { 0.1f, 0.5f, 0.9f })
        {
            d.normalizedTime = t; d.ForceUpdate();
            // Only at midday must the sun cast hard shadows and the moon none; at 0.1 and 0.9 both
            // checks must fail.
            bool day = t == 0.5f;
            Assert.Equal(day, At<Light>(d, "sun/subSun").shadows == LightShadows.Hard);
            Assert.Equal(day, At<Light>(d, "moon/subMoon").shadows == LightShadows.None);
        }
    }

    [Fact] public void SkyAndCloudZones()
    {
        DayManager d = Day(0.5f);
        foreach (float far in new[] { 100f, 300f, 5000f })
            Put("sky", Vec(far / 10, 0, 0)).AddComponent<SkyZone>().skyData.fogFar = far;
        CloudManager def = Put("clouds").AddComponent<CloudManager>(), zone = Put("zone").AddComponent<CloudManager>();
        d.defautCloudManagers = new[] { def };
        // The zone's rate of 0.3 is expected to leave the default manager at 0.7; once the zone is
        // destroyed it returns to 1.
        zone.isZone = true; zone.localRateFactor = 0.3f;
        Engine.Frame(0.02f);
        Close(200, RenderSettings.fogEndDistance); Close(0.7f, def.localRateFactor);
        Object.Destroy(zone.gameObject);
        Run(0.04f); Assert.Equal(1f, def.localRateFactor);
    }

    [Fact] public void CloudsCircleTheCameraAndPulse()
    {
        // A fixed seed keeps the random cloud scales and materials the same on every run.
        Random.InitState(1);
        for (int i = 2; i < 5; i++)
            Engine.AddAsset("Materials/clouds" + i, new Material { name = "clouds" + i });
        GameObject cloud = Engine.Prefab("cloud");
        cloud.AddComponent<CloudControl>();
        Program.Child(cloud, "mesh").AddComponent<MeshRenderer>();
        CloudGenerator g = Put("sky", Vec(0, 300, 0)).AddComponent<CloudGenerator>();
        g.cloud = cloud; g.nbClouds = 3; g.scaleFactor = 2;
        // With no main camera yet, the first cloud is expected at the origin.
        Run(0.1f); Near(Vector3.zero, g.transform.GetChild(0).position);
        Put("camera", Vec(10, 5, 20)).AddComponent<Camera>().tag = "MainCamera";
        Run(0.1f); Assert.Equal(3, g.transform.childCount);
        foreach (Transform c in g.transform)
        {
            // Once a camera exists, every cloud must sit 2000 units from it horizontally and at
            // the generator's height of 300.
            Close(2000, Vector3.Distance(c.position, Vec(10, 300, 20)), 0.5f); Close(300, c.position.y);
            Assert.InRange(c.localScale.x, 600f, 1200f);
            Assert.Matches("^clouds[234]$", c.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
        }
        GameObject one = Put("cloud");
        MeshFilter f = one.AddComponent<MeshFilter>();
        f.sharedMesh = new Mesh { vertices = new Vector3[3] };
        one.AddComponent<MeshRenderer>();
        SingleCloudControl s = one.AddComponent<SingleCloudControl>();
        s.c = Color.red;
        Run(1);
        // After one second, vertex alpha must follow sin(time) × 0.5 + 0.5 while red comes from
        // s.c, and the cloud must have turned rYSpeed degrees about the vertical axis.
        Close(Mathf.Sin(Time.time) * 0.5f + 0.5f, f.mesh.colors[2].a); Assert.Equal(1f, f.mesh.colors[2].r);
        Near(Quaternion.Euler(0, s.rYSpeed, 0) * Vector3.forward, one.transform.forward);
    }

    [Fact] public void EnergyParticlesReachGoals()
    {
        Random.InitState(2);
        Hero();
        Transform hand = MasterManager.playerControl.leftHandTransform;
        hand.localPosition = Vec(0.5f, 1, 0);
        MagneticEnergyParticle m = Put("m").AddComponent<MagneticEnergyParticle>();
        m.life = 1; m.particleLocalTransform = Program.Child(m.gameObject, "l").transform;
        HologramEnergyParticle h = Put("h").AddComponent<HologramEnergyParticle>();
        h.life = 1; h.finalRadius = 0.5f; h.particleLocalTransform = Program.Child(h.gameObject, "l").transform;
        h.goalTransform = Put("goal", Vec(0, 10, 0)).transform;
        // After one frame the magnetic particle must start between 1.7 and 2 units below the
        // hand's parent; after three seconds it must reach the hand.
        Engine.Frame(0.02f); Assert.InRange(m.transform.position.y - hand.parent.position.y, -2f, -1.7f);
        Run(3); Near(hand.position, m.transform.position);
        // The hologram particle must end within its finalRadius of 0.5 from the goal, plus a small
        // margin.
        Assert.InRange(Vector3.Distance(h.goalTransform.position, h.transform.position), 0f, 0.51f);
    }

    [Fact] public void ImpactRipplesSplashesAndSunMove()
    {
        Random.InitState(3);
        Impact i = Put("impact").AddComponent<Impact>();
        i.lifeTime = 1;
        RippleControl r = Water<RippleControl>("waterRipples");
        r.delay = 1; r.scaleSpeed = 2;
        SplashControl s = Water<SplashControl>("waterSplash");
        Put("sun").AddComponent<SunControl>().period = 2;
        Run(0.5f); Near(Vector3.one * 2.5f, i.transform.localScale);
        Material copy = At<Renderer>(r, "waterRipples").sharedMaterial;
        Close(0.5f, copy.color.a);
        Near(Vec(1.5f, 0.5f, 1.5f), r.transform.localScale); Near(Vector3.up, r.transform.up);
        // t is the elapsed fraction of the splash's flight, so the expected height follows the
        // parabola 4t(1 − t) scaled by its peak.
        float t = 0.48f / (8 / 9.81f), top = 16 / 19.62f;
        Near(Vec(t * top * 0.75f + 0.1f, 4 * t * (1 - t) * top, 1), s.transform.localScale);
        Close(1 - 1.2f * t, At<Renderer>(s, "waterSplash").sharedMaterial.color.a);
        // A sun with a period of 2 must point straight down after half a second.
        Near(-Vector3.up, GameObject.Find("sun").transform.forward);
        // After 1.1 s in total, the impact, the ripple and its copied material must all be
        // destroyed.
        Run(0.6f); Assert.True(i == null && r == null && copy == null);
    }

    [Fact] public void FeetLowerAndEyesFindNearestPoint()
    {
        Hero();
        // The walker stands at height 1, and its feet IK targets are expected at 0.5 with full
        // weight.
        Animator feet = Put("walker", Vector3.up).AddComponent<IKCorrect>().GetComponent<Animator>(), look = Looker();
        foreach (float z in new[] { 3f, 2f, -1f, 6f })
            Poi(z);
        Run(5);
        foreach (AvatarIKGoal g in new[] { AvatarIKGoal.LeftFoot, AvatarIKGoal.RightFoot })
            Assert.True(Mathf.Abs(feet.GetIKPosition(g).y - 0.5f) < 0.001f && feet.GetIKPositionWeight(g) == 1);
        // The point at z = −1 is nearer but lies behind, so the expected gaze is the nearest point
        // ahead, at z = 2.
        Close(1, look.lookAtWeight); Near(Vec(0, 0, 2), look.lookAtPosition, 0.05f);
    }

    [Fact] public void LookTargetWinsIfNearerAndDeadPointsDrop()
    {
        Hero();
        Transform t = Put("target", Vec(0, 0, 3)).transform;
        Animator look = Looker(t);
        IKLookPOI p = Poi(2);
        // The target at 3 loses to the point at 2; moved to 1, it wins.
        Run(5); Near(Vec(0, 0, 2), look.lookAtPosition, 0.05f);
        t.position = Vec(0, 0, 1);
        Run(5); Near(Vec(0, 0, 1), look.lookAtPosition, 0.05f);
        t.position = Vec(0, 0, -1);
        Object.Destroy(p.gameObject);
        // With the target behind and the point destroyed, nothing is left to look at, so the gaze
        // weight must fade below 0.01 within two seconds.
        Run(2); Assert.True(look.lookAtWeight < 0.01f);
    }

    [Fact] public void StripesOffAndSingletonsFound()
    {
        Master();
        Put("stripes").AddComponent<StripesManager>();
        Run(0.1f); Assert.True(StripesManager.IsOff() && !StripesManager.IsOn());
        MusicManager music = MusicManager.Get();
        Assert.Same(GameObject.Find("master").GetComponent<MusicManager>(), music);
        // After Restart the old manager is gone, so Get must return a new MusicManager instance.
        Restart(); StartGame();
        Assert.True(MusicManager.Get() && MusicManager.Get() != music);
    }
}
