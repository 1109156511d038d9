// The start: plays the engine's part (scenes, prefabs, frames) for the game's scripts in src/.
// Blank art and plain objects; all behaviour comes from the game's own code.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Main runs Setup, opens the master scene and then calls Engine.Frame itself, so the whole run
/// happens inside this one call and ends by printing a summary.
/// </summary>
public static class Program
{
    /// <summary>Puts the prefabs at their Resources paths and names the scenes' builders.</summary>
    public static void Setup()
    {
        // The prefabs are registered first because the master builder instantiates the
        // Prefabs/Utils/mainCamera asset through Resources.Load.
        Prefabs();
        Engine.AddScene("master", Master);
        Engine.AddScene("thiefGuild", ThiefGuild);
        // The tutorial scene's builder makes only one empty object named after the scene.
        Engine.AddScene("thiefGuildTutorial000", () => new GameObject("thiefGuildTutorial000"));
    }

    static void Main()
    {
        Setup();
        SceneManager.LoadScene("master");
        // 4500 frames of 0.02 s each give 90 s of game time, longer than the 80 s intro clip
        // registered in Prefabs.
        for (int frame = 0; frame < 4500; frame++)
            Engine.Frame(0.02f);
        // Polls every 10 ms until SaveLoadManager reports no save in progress, so the current save
        // is read only after saving has finished.
        while (SaveLoadManager.Get().isSaving)
            System.Threading.Thread.Sleep(10);
        SavedGame save = SavedGame.Get();
        // Prints the loaded level, the hero's position, the top-priority music and the keys
        // recorded in the save's story and dialog tables.
        Console.WriteLine("Level " + Application.loadedLevelName + ", hero at " + MasterManager.player.transform.position
            + ", music " + MusicManager.Get().GetHighestMusic() + ", story: " + string.Join(" ", save.story.Keys)
            + ", dialogs: " + string.Join(" ", save.dialogs.Keys));
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the child keeps a zero local offset and so sits exactly
        // at its parent's position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Each (time, function) pair becomes an AnimationEvent that calls the method named function on
    /// the animated object once playback passes time seconds.
    /// </summary>
    public static AnimationClip Clip(string name, float length, params (float time, string function)[] events)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        foreach (var e in events)
            clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
        return clip;
    }

    public static Animation AddAnimation(GameObject go, params AnimationClip[] clips)
    {
        // Each clip is stored under its own name, so callers can play it by that name later.
        Animation animation = go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips)
            animation.AddClip(clip, clip.name);
        // The first clip becomes the default, which the argument-free Animation.Play() plays, as
        // CutSceneManager.Play does; an empty clips array throws here.
        animation.clip = clips[0];
        return animation;
    }

    static void Prefabs()
    {
        GameObject hero = Engine.Prefab("heroRoot2");
        // The Player tag is how MasterManager.UpdatePlayerLinks and
        // MouseCameraControl.InitPosition find the hero.
        hero.tag = "Player";
        GameObject hand = Child(hero, "leftHand");
        hero.AddComponent<MainCharacterControl>().leftHandTransform = hand.transform;
        hero.AddComponent<HeroCutsceneControl>();
        // The hero carries one 3 s clip, which is also his default.
        AddAnimation(hero, Clip("scene000_heroRuns", 3f));
        Engine.AddAsset("Prefabs/Characters/Hero/heroRoot2", hero);

        GameObject camera = Engine.Prefab("mainCamera");
        // The MainCamera tag lets MasterManager.UpdatePlayerLinks find this camera once the master
        // builder has instantiated it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MouseCameraControl>();
        camera.AddComponent<Bloom>();
        Engine.AddAsset("Prefabs/Utils/mainCamera", camera);

        GameObject cutsceneCamera = Engine.Prefab("cutsceneCamera");
        cutsceneCamera.AddComponent<Camera>();
        // CutSceneManager.GetCutsceneCamera instantiates this prefab; its default clip is the
        // first one, the 80 s scene000_cameraFollow.
        AddAnimation(cutsceneCamera, Clip("scene000_cameraFollow", 80f), Clip("scene005_cameraZoomOut", 10f),
            Clip("scene010_eaglePano", 10f), Clip("scene015_cameraDungeonBoOpening", 10f));
        Engine.AddAsset("Prefabs/Utils/cutsceneCamera", cutsceneCamera);

        // The intro's events, as its clip sends them; the music hands over at 71.5 s of introTheme.
        GameObject intro = Engine.Prefab("scene000_Intro");
        Scene000_Intro introScript = intro.AddComponent<Scene000_Intro>();
        introScript.movingGrass = new Material { name = "movingGrass" };
        introScript.movingBush = new Material { name = "movingBush" };
        // The clip is named like the prefab key, as CutSceneManager.Play expects; its four events
        // are sent through SendMessage to the components of the instantiated intro at 0, 1, 60 and
        // 80 s.
        AddAnimation(intro, Clip("scene000_Intro", 80f, (0f, "AnimationInit"), (1f, "StartMusic"), (60f, "PlayerStartsRunning"), (80f, "AnimationEnd")));
        Engine.AddAsset("Prefabs/Cutscenes/scene000_Intro", intro);

        GameObject sea = Engine.Prefab("waterPlan");
        sea.tag = "Sea";
        Engine.AddAsset("Prefabs/Effects/waterPlan", sea);

        // AudioClip.Create takes a length in samples: 44100 × 120 samples at 44100 Hz make a 120 s
        // stereo clip, and the guild theme gets 44100 × 90, so 90 s.
        Engine.AddAsset("Musics/introTheme", AudioClip.Create("introTheme", 44100 * 120, 2, 44100, false));
        Engine.AddAsset("Musics/thiefGuildTheme", AudioClip.Create("thiefGuildTheme", 44100 * 90, 2, 44100, false));
    }

    static GameObject Light(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<Light>();
        return go;
    }

    static void Master()
    {
        GameObject master = new GameObject("master");
        master.AddComponent<MasterManager>();
        master.AddComponent<CutSceneManager>();
        master.AddComponent<MusicManager>();
        // A 1 × 1 texture is enough because UIManager.OnGUI stretches it over the whole screen and
        // tints it with GUI.color.
        master.AddComponent<UIManager>().fadeTexture = new Texture2D(1, 1);
        master.AddComponent<PathFindingManager>();
        master.AddComponent<DialogPlayer>();
        GameObject story = Child(master, "storyManager");
        story.tag = "StoryManager";
        story.AddComponent<StoryManager>();
        GameObject saveLoad = Child(master, "saveLoadManager");
        saveLoad.tag = "SaveLoadManager";
        saveLoad.AddComponent<SaveLoadManager>();

        GameObject day = Child(master, "dayManager");
        day.tag = "DayManager";
        DayManager dayManager = day.AddComponent<DayManager>();
        dayManager.skyboxMaterial = new Material();
        dayManager.fogMaterial = new Material();
        // Builds dayManager/sun/subSun and dayManager/moon/subMoon, each sub object carrying a
        // Light, a LensFlare, a renderer with its own material and a child light named backLight.
        foreach (string body in new[] { "sun", "moon" })
        {
            GameObject sub = Light(Child(day, body), body == "sun" ? "subSun" : "subMoon");
            sub.AddComponent<LensFlare>();
            sub.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            Light(sub, "backLight");
        }
        ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Utils/mainCamera"))).transform.SetParent(master.transform, false);
    }

    static void ThiefGuild()
    {
        GameObject guild = new GameObject("thiefGuild");
        // MainCharacterControl.SetPosition looks up spawn points by object name, so the hero is
        // placed here by passing playerSpawn_guildYard.
        GameObject spawn = Child(guild, "playerSpawn_guildYard");
        spawn.tag = "PlayerSpawn";
        // The spawn is a child of the guild root, which stays at the origin, so its world position
        // is (12, 0, -4).
        spawn.transform.position = new Vector3(12f, 0f, -4f);
        GameObject boat = Child(guild, "earthShip2");
        AddAnimation(boat, Clip("earthShip2_intro", 60f));
        // Both grass tufts share this one material, while the fir tree gets a material of its own.
        Material grass = new Material { name = "grass" };
        foreach (string part in new[] { "grassTuft01", "grassTuft02", "firTree" })
            Child(boat, part).AddComponent<MeshRenderer>().sharedMaterial = part == "firTree" ? new Material { name = "fir" } : grass;
    }
}
