/*
 * Tests of starting, saving and loading the game. They cover autosave rules, slot order, skipping
 * a broken save, level and sub-level loading, and the intro cutscene. Each test starts in a fresh
 * world inside its own temporary folder, so every *.sav file it sees was written by that test.
 * Restart followed by StartGame stands for a new launch that reads those files again. Time passes
 * only through Run's 0.02-second frames, and WaitForSave is needed before reading files, because
 * saving finishes on its own.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    /// <summary>
    /// On failure the message prints both vectors with two decimals.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

    /// <summary>
    /// Looked up on each use rather than stored, so after Restart each call goes through Get again.
    /// </summary>
    static SaveLoadManager Saves => SaveLoadManager.Get();

    /// <summary>A new game, played through its intro to the hand back to the player.</summary>
    static void PlayIntro()
    {
        StartGame();
        // 85 seconds is 4250 frames, which the last test shows is long enough for the intro to end
        // with the hero in the guild yard.
        Run(85f);
    }

    [Fact]
    public void NewGameLoadsTheFirstLevelAndWritesASave()
    {
        StartGame();
        Run(3f);
        WaitForSave();
        // The first 3 seconds of a new game write exactly one save file.
        Assert.Single(Directory.GetFiles(".", "*.sav"));
        Assert.Equal("thiefGuild", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("thiefGuildTutorial000"));
        Assert.Equal("thiefGuild", SavedGame.Get().level);
        Assert.True(SavedGame.Get().story.ContainsKey("thiefGuildMap"));
        Assert.NotNull(MasterManager.player);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Sea"));
        Assert.Equal(GameManager.GameState.InGame, GameManager.GetGameState());
    }

    [Fact]
    public void LoadGamePutsThePlayerWhereTheSaveSays()
    {
        StartGame();
        Run(3f);
        // Marking the intro as seen before saving lets the reloaded game skip it, which the later
        // IsAnythingPlaying check expects.
        SavedGame.Get().story["scene000_IntroSeen"] = "Seen";
        Saves.CreateAndSaveNewSlot(true);
        // Slot 0 holds the new game's first save, so the slot just created is index 1.
        Vector3 saved = Saves.GetSave(1).playerPosition;
        WaitForSave();

        Restart();
        StartGame();
        Run(4f);
        Assert.Equal("thiefGuild", Application.loadedLevelName);
        AssertNear(saved, MasterManager.player.transform.position);
        // The saved position differs from the guild-yard spawn, so this tells a real load apart
        // from a fresh spawn.
        Assert.NotEqual(GameObject.Find("playerSpawn_guildYard").transform.position, MasterManager.player.transform.position);
        Assert.False(CutSceneManager.Get().IsAnythingPlaying());
        Assert.True(SavedGame.Get().story.ContainsKey("scene000_IntroSeen"));
    }

    [Fact]
    public void AutosaveRecordsTheSlotAndDumpsIt()
    {
        PlayIntro();
        SavedGame.Get().story["tutorialFinished"] = "Done";
        // With both delays cut to 1 second, the next 2 seconds of play are enough for an autosave
        // and its write to disk.
        Saves.autoSaveMinDelay = Saves.autoDumpMinDelay = 1f;
        Run(2f);
        WaitForSave();
        Assert.True(Saves.GetSave(0).story.ContainsKey("tutorialFinished"));
        AssertNear(MasterManager.player.transform.position, Saves.GetSave(0).playerPosition);

        Restart();
        StartGame();
        // Read right after a restart, the key can only have come from the file written to disk.
        Assert.True(Saves.GetSave(0).story.ContainsKey("tutorialFinished"));
    }

    /// <summary>
    /// gameStart is set during the intro, after slot 0's first write, so its presence in slot 0
    /// marks that an autosave happened.
    /// </summary>
    [Fact]
    public void AutosaveIsRefusedBeforeTheTutorialEndsOrNearAnAlertedOrCloseGuard()
    {
        PlayIntro();
        Saves.autoSaveMinDelay = Saves.autoDumpMinDelay = 1f;
        // The tutorial is not finished yet, so no autosave may happen.
        Run(2f);
        Assert.False(Saves.GetSave(0).story.ContainsKey("gameStart"));

        SavedGame.Get().story["tutorialFinished"] = "Done";
        GameObject guard = new GameObject("guard") { tag = "Guard" };
        Ia ia = guard.AddComponent<Ia>();
        // A guard 10.5 units away blocks the autosave.
        guard.transform.position = MasterManager.player.transform.position + new Vector3(0f, 0f, 10.5f);
        Run(2f);
        Assert.False(Saves.GetSave(0).story.ContainsKey("gameStart"));

        // Far away but alerted still blocks it.
        guard.transform.position += new Vector3(0f, 0f, 100f);
        ia.state = Ia.State.Alerted;
        Run(2f);
        Assert.False(Saves.GetSave(0).story.ContainsKey("gameStart"));

        // Standing on the player but knocked out no longer blocks it.
        guard.transform.position = MasterManager.player.transform.position;
        ia.state = Ia.State.KO;
        Run(2f);
        Assert.True(Saves.GetSave(0).story.ContainsKey("gameStart"));
    }

    /// <summary>Writes the current game to a new slot under a new name.</summary>
    static void SaveToNewSlot()
    {
        // Waits first so that a write already under way ends before the name changes.
        WaitForSave();
        SavedGame.Get().ReInitName();
        Saves.CreateAndSaveNewSlot(true);
        WaitForSave();
    }

    [Fact]
    public void SaveSlotsAreListedOldestFirst()
    {
        StartGame();
        Run(3f);
        SavedGame.Get().story["second"] = "Yes";
        SaveToNewSlot();

        Restart();
        StartGame();
        // The start save plus the one added; index 0 is the older one without "second".
        Assert.Equal(2, Saves.GetSaveCount());
        Assert.False(Saves.GetSave(0).story.ContainsKey("second"));
        Assert.True(Saves.GetSave(1).story.ContainsKey("second"));
        Assert.Equal(Saves.GetSave(1).saveName, Saves.GetSaveFileInfo(1).Name);
        // An index past the end gives null for both the save and its file.
        Assert.Null(Saves.GetSave(2));
        Assert.Null(Saves.GetSaveFileInfo(2));
    }

    [Fact]
    public void ASaveThatFailsToDeserializeIsSkippedAtStart()
    {
        StartGame();
        Run(3f);
        SavedGame.Get().story["scene000_IntroSeen"] = "Seen";
        SaveToNewSlot();
        // The pause gives broken.sav a later time than the real saves; it is then expected as the
        // third entry, counted in GetSaveCount while GetSave(2) gives null.
        System.Threading.Thread.Sleep(20);
        File.WriteAllText("broken.sav", "not a save");

        Restart();
        StartGame();
        Assert.Equal(3, Saves.GetSaveCount());
        Assert.Null(Saves.GetSave(2));
        Run(4f);
        // The broken file is passed over and the game still resumes from the saved slot with the
        // intro marked seen.
        Assert.Equal("thiefGuild", Application.loadedLevelName);
        Assert.True(SavedGame.Get().story.ContainsKey("scene000_IntroSeen"));
    }

    [Fact]
    public void LevelLoadingActivatesGeneratedPartsAndCallsBack()
    {
        // The cave has a noDayLight child, which the test expects to make it count as indoors,
        // plus generated and collider parts that start inactive and must be active after loading.
        Engine.AddScene("cave", () =>
        {
            GameObject cave = new GameObject("cave");
            Program.Child(cave, "noDayLight");
            Program.Child(cave, "playerSpawn").tag = "PlayerSpawn";
            Program.Child(new GameObject("caveGenerated"), "rock").SetActive(false);
            Program.Child(Program.Child(new GameObject("caveColliders"), "walls"), "wall").SetActive(false);
        });
        StartGame();
        Run(3f);
        bool calledBack = false;
        // A skybox is set first so that the test can see loading clear it.
        RenderSettings.skybox = new Material();
        StoryManager.Get().LoadLevel("cave", () => calledBack = true, true, true, Color.black, 1f);
        Run(1f);
        // One second in, the game is still in the Loading state; three more seconds finish the
        // load and the callback.
        Assert.Equal(GameManager.GameState.Loading, GameManager.GetGameState());
        Run(3f);
        Assert.Equal("cave", Application.loadedLevelName);
        Assert.True(calledBack);
        Assert.Null(RenderSettings.skybox);
        Assert.Null(GameObject.Find("thiefGuild"));
        Assert.NotNull(GameObject.Find("caveGenerated/rock"));
        Assert.NotNull(GameObject.Find("walls/wall"));
        Assert.False(DayManager.Get().outside);
        Assert.False(CutSceneManager.Get().IsAnythingPlaying());
        AssertNear(GameObject.Find("cave/playerSpawn").transform.position, MasterManager.player.transform.position);
        Assert.Equal(GameManager.GameState.InGame, GameManager.GetGameState());
    }

    [Fact]
    public void AnEmptyLevelNameLeavesTheLevelLoadedAndRespawnsTheHero()
    {
        StartGame();
        Run(3f);
        MasterManager.player.transform.position = new Vector3(50f, 0f, 50f);
        // An empty name keeps thiefGuild loaded but must still move the hero from (50, 0, 50) back
        // to the guild-yard spawn.
        StoryManager.Get().LoadLevel("");
        Run(4f);
        Assert.Equal("thiefGuild", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("thiefGuild"));
        AssertNear(GameObject.Find("playerSpawn_guildYard").transform.position, MasterManager.player.transform.position);
    }

    [Fact]
    public void StorySequencesLoadTheSubLevelAndSpawn()
    {
        Engine.AddScene("zephyrIsland", () =>
        {
            GameObject island = new GameObject("zephyrIsland");
            Program.Child(island, "playerSpawn_home").tag = "PlayerSpawn";
            GameObject spawn = Program.Child(island, "playerSpawn");
            spawn.tag = "PlayerSpawn";
            spawn.transform.position = new Vector3(3f, 0f, 3f);
        });
        Engine.AddScene("zephyrIsland1", () => new GameObject("zephyrIsland1"));
        StartGame();
        Run(3f);
        // With theEgg done, zephyrIsland loads sub-level zephyrIsland1, adds theBoDojo as an
        // unfinished mission, and spawns at playerSpawn (3, 0, 3) instead of playerSpawn_home.
        SavedGame.Get().hero.missions["theEgg"] = true;
        StoryManager.Get().LoadLevel("zephyrIsland");
        Run(4f);
        Assert.NotNull(GameObject.Find("zephyrIsland1"));
        Assert.False(SavedGame.Get().hero.IsMissionComplete("theBoDojo"));
        Assert.True(SavedGame.Get().hero.missions.ContainsKey("theBoDojo"));
        AssertNear(new Vector3(3f, 0f, 3f), MasterManager.player.transform.position);
    }

    [Fact]
    public void SubLevelAndSpawnFollowTheStory()
    {
        StartGame();
        StoryManager story = StoryManager.Get();
        SavedGame save = SavedGame.Get();
        // Before any progress, each level's first sub-level and thiefGuild's guild-yard spawn are
        // chosen, and desertFactory has no sub-level.
        Assert.Equal("thiefGuildTutorial000", story.GetSubLevelName("thiefGuild"));
        Assert.Equal("guildYard", story.GetSpawnName("thiefGuild"));
        Assert.Equal("zephyrIsland0", story.GetSubLevelName("zephyrIsland"));
        Assert.Equal("home", story.GetSpawnName("zephyrIsland"));
        Assert.Equal("eagleIsland0", story.GetSubLevelName("eagleIsland"));
        Assert.Equal("aqualums0", story.GetSubLevelName("aqualums"));
        Assert.Null(story.GetSubLevelName("desertFactory"));
        // Finishing the tutorial, theEgg and the sand lever moves each level on one step.
        save.story["tutorialFinished"] = save.story["tutorial0"] = "Done";
        save.hero.missions["theEgg"] = true;
        save.mechanics["desertTowerGenerated/sandLeverArmSwitch_stateOn"] = 0;
        Assert.Null(story.GetSubLevelName("thiefGuild"));
        Assert.Equal("earthShipPost", story.GetSpawnName("thiefGuild"));
        Assert.Null(story.GetSpawnName("zephyrIsland"));
        Assert.Equal("zephyrIsland1", story.GetSubLevelName("zephyrIsland"));
        Assert.Null(story.GetSubLevelName("eagleIsland"));
        Assert.Equal("desertFactoryAdd1", story.GetSubLevelName("desertFactory"));
        // The necklace and the core dialog move zephyrIsland and desertFactory on again; the
        // aqualums contest then moves zephyrIsland to 3 and removes aqualums' sub-level.
        save.story["governorNecklaceFound"] = "Found";
        save.dialogs["magneticHarmonicCore"] = "Played";
        Assert.Equal("zephyrIsland2", story.GetSubLevelName("zephyrIsland"));
        Assert.Equal("desertFactoryAdd2", story.GetSubLevelName("desertFactory"));
        save.story["scene020_globalAqualumsContestSeen"] = "Seen";
        Assert.Equal("zephyrIsland3", story.GetSubLevelName("zephyrIsland"));
        Assert.Null(story.GetSubLevelName("aqualums"));
    }

    [Fact]
    public void CutsceneRegistersUsesItsCameraPausesInMenuAndEnds()
    {
        StartGame();
        Run(3f);
        Animation intro = GameObject.Find("scene000_Intro").GetComponent<Animation>();
        Assert.True(CutSceneManager.Get().IsAnythingPlaying());
        Assert.True(GameObject.Find("cutsceneCamera(Clone)").GetComponent<Animation>()["scene000_cameraFollow"].time > 0f);
        Assert.Equal(MainCharacterControl.State.CutsceneFullControl, MasterManager.playerControl.GetState());

        // Sets the private state to Menu the same way Restart does, to stand for opening the menu
        // during the cutscene.
        typeof(GameManager).GetField("gameState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, GameManager.GameState.Menu);
        float paused = intro["scene000_Intro"].time;
        Run(2f);
        // In Menu state the clip time must not move and the intro theme must stop; going back to
        // the game state resumes both.
        Assert.Equal(paused, intro["scene000_Intro"].time);
        Assert.False(MusicManager.Get().GetAudioSource("introTheme").isPlaying);
        GameManager.SetGameGameState();
        Run(1f);
        Assert.True(intro["scene000_Intro"].time > paused);
        Assert.True(MusicManager.Get().GetAudioSource("introTheme").isPlaying);

        Run(85f);
        // The destroyed intro object compares as false through Object's bool conversion.
        Assert.False(intro);
        Assert.Null(GameObject.Find("cutsceneCamera(Clone)"));
        Assert.False(CutSceneManager.Get().IsAnythingPlaying());
        Assert.Equal(MainCharacterControl.State.Normal, MasterManager.playerControl.GetState());
    }

    [Fact]
    public void IntroHandsTheMusicOverThenLeavesTheHeroInTheGuildYard()
    {
        StartGame();
        // At 76 seconds the intro is still playing with the grass material swapped and the guild
        // theme already the highest music.
        Run(76f);
        Assert.True(CutSceneManager.Get().IsAnythingPlaying());
        Assert.Equal("movingGrass", GameObject.Find("earthShip2/grassTuft01").GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("thiefGuildTheme", MusicManager.Get().GetHighestMusic());
        // Nine more seconds, 85 in all, end the intro: the hero is unparented at the guild-yard
        // spawn, intro000 is playing and the original materials are back.
        Run(9f);
        Assert.Null(MasterManager.player.transform.parent);
        AssertNear(GameObject.Find("playerSpawn_guildYard").transform.position, MasterManager.player.transform.position);
        Assert.Equal("intro000", MasterManager.dialogPlayer.currentDialog);
        Assert.True(SavedGame.Get().story.ContainsKey("scene000_IntroSeen"));
        Assert.True(SavedGame.Get().story.ContainsKey("gameStart"));
        Assert.Equal("grass", GameObject.Find("earthShip2/grassTuft01").GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("fir", GameObject.Find("earthShip2/firTree").GetComponent<MeshRenderer>().sharedMaterial.name);
    }
}
