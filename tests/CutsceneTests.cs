/*
 * Cutscene and pirate-chase tests. Each test calls Level, which seeds Random with 7 so spawns
 * repeat, starts the game and skips the intro. It then registers prefabs and an animation clip
 * whose named events fire the cutscene's methods, and plays it through CutSceneManager. Time
 * advances in 0.02-second frames, through Run or through Chase, which also moves the hero each
 * frame. Assertions then read GUI labels, the current dialog, saved story keys and object
 * positions.
 */
using UnityEngine;
using Xunit;
using static Program;
using State = MainCharacterControl.State;

public class CutsceneTests : GameTest
{
    /// <summary>
    /// Event function names that Play calls place at the start and end of each cutscene clip.
    /// </summary>
    const string Init = "AnimationInit", End = "AnimationEnd";
    static GameObject Hero => MasterManager.player;
    static SavedGame Save => SavedGame.Get();
    static string Said => MasterManager.dialogPlayer.currentDialog;
    /// <summary>
    /// Positions count as equal within 0.001 units.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 1e-3f);

    /// <summary>
    /// Run(3) is 150 frames, enough for the game to load its first level before the intro is ended
    /// through its End("skip").
    /// </summary>
    static void Level()
    {
        Random.InitState(7);
        StartGame();
        Run(3);
        ((Scene000_Intro)Object.FindObjectOfType(typeof(Scene000_Intro))).End("skip");
    }
    static GameObject Put(string name, Vector3 at = default)
    {
        var go = new GameObject(name);
        go.transform.position = at;
        return go;
    }
    /// <summary>
    /// The prefab takes the last path segment as its name, so "Prefabs/Sounds/newQuestSound"
    /// registers a prefab named newQuestSound under the full path.
    /// </summary>
    static GameObject Asset(string path)
    {
        var p = Engine.Prefab(path.Split('/')[^1]);
        Engine.AddAsset(path, p);
        return p;
    }
    /// <summary>
    /// The prefab registered under Prefabs/Cutscenes/key gets the clip and the cutscene component T
    /// before playing, so the played copy carries both; it is then looked up by the bare key,
    /// without "(Clone)".
    /// </summary>
    static T Play<T>(string key, params (float, string)[] events) where T : BasicCutscene
    {
        AddAnimation(Asset("Prefabs/Cutscenes/" + key), Clip(key, 9, events)).gameObject.AddComponent<T>();
        CutSceneManager.Get().Play(key);
        return GameObject.Find(key).GetComponent<T>();
    }
    /// <summary>
    /// The cutscene camera copy is expected as a child of the named level object, e.g.
    /// "zephyrIsland/cutsceneCamera(Clone)".
    /// </summary>
    static Animation Cam(string parent) => GameObject.Find(parent + "/cutsceneCamera(Clone)").GetComponent<Animation>();

    [Theory, InlineData(1, "Zephyr Island"), InlineData(2, "Aqualums")]
    public void ChapterCard(int n, string title)
    {
        Level();
        // Registered first so that chapter 1's LaunchHeroSleepCutscene event has a cutscene to
        // start.
        AddAnimation(Asset("Prefabs/Cutscenes/Scene005_heroSleeps"), Clip("Scene005_heroSleeps", 9));
        var card = Play<Scene001_Chapter>("scene001_chapter" + n, (0, Init), (1, "LaunchHeroSleepCutscene"), (2, End));
        (card.chapterNb, card.skin) = (n, new GUISkin());
        string text = "Chapter " + n + "\n\n-\n\n" + title;
        // At 0.1 seconds the title is not drawn yet; setting alphaTitle to 1 makes the next single
        // 0.02-second frame draw it.
        Run(0.1f);
        Assert.DoesNotContain(text, GUI.labels);
        card.alphaTitle = 1;
        Run(0.02f);
        Assert.Contains(text, GUI.labels);
        // Two more seconds pass the End event at 2, after which chapter 1 must have launched the
        // sleep scene, chapter 2 must be playing talTakening1, and the card must be destroyed.
        Run(2);
        Assert.Equal(n == 1, (bool)GameObject.Find("Scene005_heroSleeps"));
        Assert.Equal(n == 2, Said == "talTakening1");
        Assert.True(Save.story.ContainsKey("chapter" + n + "Seen") && !card);
    }

    [Fact]
    public void HeroSleeps()
    {
        Level();
        var island = Put("zephyrIsland");
        // Bed and start points are placed on the frame children the cutscene reads; the hero must
        // sit on the first, then end on the second.
        Vector3 bed = new(5, 1, 5), start = new(9, 0, 2);
        Child(island, "frame_heroSleeps").transform.position = bed;
        Child(island, "frame_heroStart").transform.position = start;
        Put("link", new(3, 2, 3)).tag = "Link";
        Asset("Prefabs/Sounds/newQuestSound");
        Play<Scene005_heroSleeps>("Scene005_heroSleeps", (0, Init), (1, "LinkRings"), (2, End));
        var hero = Hero.GetComponent<HeroCutsceneControl>();
        Run(0.1f);
        Assert.True(Cam("zephyrIsland")["scene005_cameraZoomOut"].time > 0 && hero.sleeping);
        Near(bed, Hero.transform.position);
        Run(1);
        // The link is at (3, 2, 3), so the quest sound is expected 0.7 below it, at (3, 1.3, 3).
        Near(new(3, 1.3f, 3), GameObject.Find("newQuestSound(Clone)").transform.position);
        Run(1);
        Near(start, Hero.transform.position);
        Assert.True(!hero.sleeping && Said == "talGetLink");
    }

    [Fact]
    public void EagleIsland()
    {
        Level();
        Put("eagleIsland");
        Play<Scene010_EagleIslands>("scene010_eagle", (0, Init), (1, End));
        Run(0.1f);
        Assert.True(Cam("eagleIsland")["scene010_eaglePano"].time > 0);
        // The cutscene sets the day clock to 0.4, checked to two decimals.
        Assert.Equal(0.4f, DayManager.Get().normalizedTime, 2);
        Run(1);
        Assert.True(Said == "renoEagleIslandStart" && Save.story.ContainsKey("scene010_eagleSeen"));
    }

    [Fact]
    public void DungeonOpening()
    {
        Level();
        Vector3 josh = new(2, 0, 6);
        Put("josh", josh).tag = "Instructor";
        var door = Put("door_dungeonBo").AddComponent<Door>();
        Asset("Prefabs/Effects/Particles/Smoke/zenSmoke").tag = "Smoke";
        Play<Scene015_DungeonOpening>("scene015", (0, Init), (1, "Scene015JoshSmoke"), (2, "Scene015MoveCam"), (3, "Scene015OpenDungeonBoDoor"), (4, End));
        Run(0.1f);
        var cam = Cam("thiefGuild");
        // The cutscene camera must start where the main camera is.
        Near(Camera.main.transform.position, cam.transform.position);
        Run(1);
        var puffs = GameObject.FindGameObjectsWithTag("Smoke");
        // After 1 second the JoshSmoke event has made five puffs; the fifth (index 4) sits 1.44
        // above where the instructor stood, and the instructor is gone.
        Near(josh + 1.44f * Vector3.up, puffs[4].transform.position);
        Assert.True(puffs.Length == 5 && !GameObject.FindGameObjectWithTag("Instructor") && MasterManager.playerControl.GetState() == State.Normal);
        Run(3);
        Assert.True(cam["scene015_cameraDungeonBoOpening"].time > 0 && door.open && !GameObject.Find("scene015"));
    }

    /// <summary>
    /// Four waypoints at the corners of a 300 by 300 square, placed as pirateShipFleeingPath1 to 4.
    /// </summary>
    static Vector3[] path = { new(0, 0, 150), new(300, 0, 150), new(300, 0, 450), new(0, 0, 450) };
    GameObject ship;
    /// <summary>
    /// Bit k is set once the ship has come within 100 units of path[k]; all four bits give 15.
    /// </summary>
    int reached;
    static GameObject[] Robots => GameObject.FindGameObjectsWithTag("Robot");

    /// <summary>
    /// The player state is set before the ship component is added, so the ship starts against that
    /// state.
    /// </summary>
    void Ship(State state = State.Swim)
    {
        Level();
        for (int i = 0; i < 4; i++)
            Put("pirateShipFleeingPath" + (i + 1), path[i]);
        ship = Put("ship");
        Child(ship, "robotSpawnPoint");
        Child(ship, "pirateCutscene").AddComponent<Speaker>();
        Asset("Prefabs/Characters/Robot/waterBombRobot").tag = "Robot";
        Asset("Prefabs/Effects/speedTrailParticle").AddComponent<SpeedTrailParticle>();
        MasterManager.playerControl.state = state;
        ship.AddComponent<PirateFleeingShip>();
    }

    /// <summary>
    /// Runs seconds * 50 frames of 0.02 seconds, e.g. Chase(20, ...) is 1000 frames; each frame the
    /// hero is put away units along x from the ship and the waypoint bits are updated, and with
    /// kill every robot is destroyed.
    /// </summary>
    void Chase(float seconds, float away, bool kill = false)
    {
        for (int i = 0; i < seconds * 50; i++)
        {
            if (ship)
                Hero.transform.position = ship.transform.position + new Vector3(away, 0, 0);
            for (int k = 0; ship && k < 4; k++)
                reached |= Vector3.Distance(ship.transform.position, path[k]) < 100 ? 1 << k : 0;
            Kill(kill ? Robots.Length : 0);
            Engine.Frame(0.02f);
        }
    }
    /// <summary>
    /// Each pass reads the tagged robots again and destroys the first one.
    /// </summary>
    static void Kill(int n)
    {
        while (n-- > 0)
            Object.DestroyImmediate(Robots[0]);
    }

    [Fact]
    public void PirateChase()
    {
        Ship();
        Run(0.1f);
        Assert.Contains("You will never catch us!", GUI.labels);
        Chase(20, 20, true);
        var trails = ship.GetComponentsInChildren<SpeedTrailParticle>();
        Assert.True(trails.Length > 0 && System.Array.TrueForAll(trails, t => t.timeMax == 6));
        // The chase is expected to end by loading desertFactory, so that scene is registered with
        // a PlayerSpawn for the hero.
        Engine.AddScene("desertFactory", () => Child(Put("desertFactory"), "spawn").tag = "PlayerSpawn");
        Chase(100, 20, true);
        Assert.True(reached == 15 && Save.story["pirateRobberyChase1"] == "Done" && Application.loadedLevelName == "desertFactory");
    }

    [Fact]
    public void ChaseGoalThresholds()
    {
        Ship();
        // Rows are (seconds chased, robots expected alive, robots then killed); robots left alive
        // carry into the next row.
        foreach (var (t, alive, kills) in new[] { (20, 3, 1), (30, 2, 1), (40, 6, 4), (30, 2, 1), (60, 11, 0) })
        {
            Chase(t, 20);
            Assert.Equal(alive, Robots.Length);
            Kill(kills);
        }
    }

    /// <summary>
    /// No robot appears in the first 2 seconds; in the next 2, only a turtle-riding hero 150 away
    /// gets one, while walking at 150 or swimming at 250 gets none.
    /// </summary>
    [Theory, InlineData(State.Turtle, 150, 1), InlineData(State.Normal, 150, 0), InlineData(State.Swim, 250, 0)]
    public void RobotSpawnConditions(State state, float away, int robots)
    {
        Ship(state);
        Chase(2, away);
        Assert.Empty(Robots);
        Chase(2, away);
        Assert.Equal(robots, Robots.Length);
    }

    [Fact]
    public void FarWarningGap()
    {
        string far = "talPiratePurchaseFar1";
        Ship();
        // At 520 the far warning plays and is recorded; at 520 and 470 it is not played again, at
        // 430 its record is cleared, and at 720 the too-far warning plays and the far record is
        // back.
        Chase(0.1f, 520);
        Assert.Equal(far, Said);
        MasterManager.dialogPlayer.currentDialog = null;
        Chase(1, 520);
        Chase(1, 470);
        Assert.True(Said == null && Save.dialogs.ContainsKey(far));
        Chase(1, 430);
        Assert.False(Save.dialogs.ContainsKey(far));
        Chase(0.1f, 720);
        Assert.True(Said == "talPiratePurchaseTooFar1" && Save.dialogs.ContainsKey(far));
    }

    [Fact]
    public void AttackHitZones()
    {
        Level();
        Asset("Prefabs/Utils/SoundEcho").AddComponent<SoundEcho>();
        Transform cam = Camera.main.transform, guard = Put("guard", cam.position + 2 * cam.forward).transform;
        guard.rotation = Quaternion.Euler(0, 90, 0);
        guard.gameObject.AddComponent<IaEvents>();
        var clip = Clip("attack", 1);
        // The events become CreatePreHitZone at 0.1 with prefab PreZone and CreateHitZone at 0.5
        // with prefab Zone.
        foreach (var (t, f) in new[] { (0.1f, "Pre"), (0.5f, "") })
            clip.AddEvent(new() { time = t, functionName = "Create" + f + "HitZone", objectReferenceParameter = Engine.Prefab(f + "Zone") });
        AddAnimation(guard.gameObject, clip).Play();
        Vector3 rest = cam.position;
        Run(0.2f);
        // At 0.2 seconds only the pre-zone exists and no echo has been made.
        Assert.True(guard.Find("PreZone(Clone)") && !GameObject.Find("SoundEcho(Clone)"));
        Run(0.4f);
        Near(guard.position, guard.Find("Zone(Clone)").position);
        // By 0.6 seconds the camera must have moved from its resting place, and an echo of radius
        // 5 in unscaled time must stand 3 units along world z from the guard.
        Assert.True(Vector3.Distance(rest, cam.position) > 1e-3f);
        var echo = (SoundEcho)Object.FindObjectOfType(typeof(SoundEcho));
        Near(guard.position + new Vector3(0, 0, 3), echo.transform.position);
        Assert.True(echo.radius == 5 && echo.unscaledTime);
    }
}
