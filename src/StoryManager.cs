/*
 * Drives level changes and the story content tied to them. Each LoadLevel overload starts
 * LoadLevelCoroutine. The coroutine fades out, loads the scene and activates its generated
 * children, adds a sublevel picked from save progress, and spawns the camera, player and sea. It
 * then starts the level's cutscenes or dialogs, runs the caller's callback and fades back in.
 * Progress is read from and written to the SavedGame.Get() dictionaries: story, dialogs and
 * mechanics. Keys ending in "Said" or "Seen" mark dialogs and cutscenes that have already
 * happened.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Invoked by LoadLevelCoroutine after the level, sublevel, player and sequences are set up,
    /// before the fade-in.
    /// </summary>
    public delegate void CallbackFinish();

    /// <summary>
    /// Resets the save for a new game. story.Add throws if thiefGuildMap is still present after
    /// Clear, whereas the two indexer assignments below overwrite.
    /// </summary>
    public void InitPlayerData()
    {
        SavedGame.Get().Clear();
        SavedGame.Get().playedTime = 0f;
        SavedGame.Get().ReInitName();
        SavedGame.Get().story.Add("thiefGuildMap", "Found");
        SavedGame.Get().story["zephyrIslandMap"] = "found";
        SavedGame.Get().story["quackShackMap"] = "found";
        SavedGame.Get().level = MasterManager.firstLevel;
    }
	
	/// <summary>
	/// Candidates are tagged objects whose parent's name contains the loaded level name. The first
	/// candidate whose name contains from wins. Failing that, the last candidate whose name has no
	/// underscore is used, and failing that, the first tagged object of any scene. Example: with
	/// from "dock" and candidates "spawn" then "spawn_dock", "spawn_dock" is returned; with from
	/// null, "spawn" is.
	/// </summary>
	Transform GetLastLoadedSpawn(string tag, string from)
	{
        Debug.Log("Searching spawn " + from);
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag(tag);
        GameObject spawnPoint = null;
        if (spawnPoints.Length >= 1)
            spawnPoint = spawnPoints [0];
		foreach(GameObject go in spawnPoints)
		{
            if (go.transform.parent
               && go.transform.parent.name.Contains( Application.loadedLevelName) )
            {
                if ( from != null && from != string.Empty)
                {
                    if(go.name.Contains(from))
                        return go.transform;
                }
                if ( go.name.Split('_').Length == 1)
                    spawnPoint = go;
            }
		}
		if(spawnPoint != null)
			return spawnPoint.transform;
		return null;
	}

    /// <summary>
    /// Ensures a camera exists, replaces any player with a fresh prefab at the level's spawn, and
    /// adds the sea if the level has none.
    /// </summary>
    public void InstantiateMandatoryObjects(string from, string levelName)
	{
        Debug.Log("Instantiate mandatory from " +from + " level "+levelName);
        if ( GameObject.FindGameObjectWithTag("MainCamera") == null)
        {
            GameObject camera = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
            SceneManager.MoveGameObjectToScene(camera, MasterManager.GetMasterScene());
        }
        GameObject currentPlayer;
        if ( (currentPlayer = GameObject.FindGameObjectWithTag("Player") ) != null)
        {
            // DestroyImmediate removes the old player now, so the Player-tag lookups below can
            // only find the new one.
            Object.DestroyImmediate(currentPlayer);
        }

        Debug.Log("Instantiate Player");
        Transform playerSpawn = GetLastLoadedSpawn("PlayerSpawn", from);
        if(playerSpawn)
        {
            Vector3 safePos;
            RaycastHit hit;
            // Sphere cast (radius 0.3, length 1) from one unit above the spawn against the
            // safe-place mask. If nothing is hit, safePos falls back to spawn + 0.3 up, and the
            // 0.3 subtracted at instantiation then puts the player exactly on the spawn.
            bool isSafe = Utils.RaySphereCast(playerSpawn.position + Vector3.up, 0.3f, -transform.up, out hit, out safePos, 1.0f, Utils.utilsSafePlaceMask );
            if(!isSafe)
            {
                safePos = playerSpawn.position + Vector3.up * 0.3f;
            }
            Debug.Log("At " + playerSpawn.position + " = " + (safePos - Vector3.up * 0.3f) + " " + Utils.GetFullName(playerSpawn.gameObject) );
            GameObject player = (GameObject)Instantiate( Resources.Load("Prefabs/Characters/Hero/heroRoot2"), safePos - Vector3.up * 0.3f, playerSpawn.rotation);
            SceneManager.MoveGameObjectToScene(player, MasterManager.GetMasterScene());
            Camera.main.GetComponent<MouseCameraControl>().InitPosition();
            Debug.Log("Player is " + Utils.GetFullName(GameObject.FindGameObjectWithTag("Player")) + " " + GameObject.FindGameObjectWithTag("Player").GetInstanceID() );	
        }
        else
        {
            Debug.Log("No spawn point found! Can't instantiate the player");
        }
        // Called even when no spawn was found and no player was created.
        MasterManager.Get().UpdatePlayerLinks();

        if (GameObject.FindGameObjectWithTag("Sea") == null && GameObject.Find(levelName + "/noWaterPlan") == null)
        { // Don't create the waterplan on the level if there is already one (like the waterplan in the theif guild)
            Debug.Log("Instantiate Sea");
            GameObject waterPlanGO = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/waterPlan"));
            SceneManager.MoveGameObjectToScene(waterPlanGO, MasterManager.GetMasterScene());
        }
	}
	
    /// <summary>
    /// Swaps the player for a fresh prefab at the same position and rotation; does nothing when no
    /// player exists.
    /// </summary>
    private void ReInstantiatePlayer()
    {
        GameObject currentPlayer;
        if ( (currentPlayer = GameObject.FindGameObjectWithTag("Player") ) != null)
        {
            Vector3 oldPos = currentPlayer.transform.position;
            Quaternion oldRotation = currentPlayer.transform.rotation;
            Object.DestroyImmediate(currentPlayer);
            Debug.Log("Instantiate Player");
            GameObject player = (GameObject)Instantiate( Resources.Load("Prefabs/Characters/Hero/heroRoot2"), oldPos, oldRotation);
            SceneManager.MoveGameObjectToScene(player, MasterManager.GetMasterScene());
            Camera.main.GetComponent<MouseCameraControl>().InitPosition();
            Debug.Log("Player is " + Utils.GetFullName(GameObject.FindGameObjectWithTag("Player")) + " " + GameObject.FindGameObjectWithTag("Player").GetInstanceID() );
            MasterManager.Get().UpdatePlayerLinks();
        }
    }

    public static StoryManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("StoryManager");
        if(go == null)
            go = (GameObject) GameObject.Instantiate( Resources.Load("Prefabs/Utils/Managers/storyManager"));
        return go.GetComponent<StoryManager>();
    }

    /// <summary>
    /// Plays the dialog only the first time, recording key + "Said"; LaunchDialogNoCheck plays
    /// every time but records the flag once, since a second Add would throw.
    /// </summary>
    void LaunchDialog(string key)
    {
        if(!SavedGame.Get().story.ContainsKey(key + "Said"))
        {
            MasterManager.dialogPlayer.Play(key);		
            SavedGame.Get().story.Add(key + "Said","Said");
        }				
    }

    void LaunchDialogNoCheck(string key)
    {
        MasterManager.dialogPlayer.Play(key);		
        if(!SavedGame.Get().story.ContainsKey(key + "Said"))
        {
            SavedGame.Get().story.Add(key + "Said","Said");
        }
    }

    /// <summary>
    /// Plays unless key + "Seen" is in story; this method does not add that flag itself.
    /// </summary>
    void LaunchCutscene(string key)
    {
        if(!SavedGame.Get().story.ContainsKey(key + "Seen"))
        {
            Debug.Log("Lauching " + key);
            CutSceneManager.Get().Play(key);
        }
    }

    /// <summary>
    /// Only the first matching branch runs. LoadLevelCoroutine calls it for the level and again for
    /// its sublevel, so zephyrIsland before theEgg reaches the zephyrIsland0 branch through the
    /// sublevel. The zephyrIsland3 branch calls Play directly and is guarded by chapter3Seen
    /// instead.
    /// </summary>
    private void InitSequences(string level)
    {
        if(level == "thiefGuildTutorial000")
        {
            LaunchCutscene("scene000_Intro");
        }
        else if(level == "zephyrIsland0")
        {
            LaunchCutscene("scene001_chapter");
        }
        else if(level == "zephyrIsland1")
        {
            SavedGame.Get().hero.EnableMission("theBoDojo");
        }
        else if(level == "eagleIsland0")
        {
            LaunchCutscene("scene010_eagleIslandPresentation");
        }
        else if(level == "aqualums0")
        {
            LaunchCutscene("scene020_aqualumsContest");
        }
        else if(level == "zephyrIsland3" && SavedGame.Get().dialogs.ContainsKey("talKraken1") && !SavedGame.Get().story.ContainsKey("chapter3Seen"))
        {
            CutSceneManager.Get().Play("scene001_chapter3");
        }
        else if(level == "aqualums" && SavedGame.Get().story.ContainsKey("scene020_globalAqualumsContestSeen") && !SavedGame.Get().story.ContainsKey("chapter2Seen"))
        {
            LaunchCutscene("scene001_chapter2");
        }
        else if ( level == "greenIsland" && SavedGame.Get().hero.items[8].enabled)
        {
            LaunchCutscene("scene100_pirateFactoryRobbery");
        }
        else if (level == "pirateWarehouse")
        {
            LaunchDialog("pirateWarehouseStart");
        }


    }

    /// <summary>
    /// Picks the additive sublevel from progress, or null for none. Example: zephyrIsland with
    /// theEgg complete, governorNecklaceFound set and scene020_globalAqualumsContestSeen set gives
    /// zephyrIsland3. desertFactory gets a sublevel only when the lever mechanic entry exists and
    /// equals 0.
    /// </summary>
    public string GetSubLevelName(string level)
    {
        if(level == "thiefGuild")
        {
            if(!SavedGame.Get().story.ContainsKey("tutorialFinished"))
                return "thiefGuildTutorial000";
        }
        else if(level == "zephyrIsland")
        {
            if( !SavedGame.Get().hero.IsMissionComplete("theEgg") )
                return "zephyrIsland0";
            else
            {
                if(!SavedGame.Get().story.ContainsKey("governorNecklaceFound"))
                    return "zephyrIsland1";
                else
                {
                    if(!SavedGame.Get().story.ContainsKey("scene020_globalAqualumsContestSeen"))
                        return "zephyrIsland2";
                    else
                        return "zephyrIsland3";
                }
            }
        }
        else if(level == "eagleIsland")
        {
            if( !SavedGame.Get().hero.IsMissionComplete("theEgg") )
                return "eagleIsland0";
        }
        else if(level == "aqualums")
        {
            if( !SavedGame.Get().story.ContainsKey("scene020_globalAqualumsContestSeen") )
                return "aqualums0";
        }
        else if(level == "desertFactory")
        {
            if (SavedGame.Get().mechanics.ContainsKey("desertTowerGenerated/sandLeverArmSwitch_stateOn")
                && SavedGame.Get().mechanics["desertTowerGenerated/sandLeverArmSwitch_stateOn"] == 0)
            {
                if (SavedGame.Get().dialogs.ContainsKey("magneticHarmonicCore") )
                    return "desertFactoryAdd2";
                else
                    return "desertFactoryAdd1";
            }
        }
        return null;
    }
	
    /// <summary>
    /// Name fragment used by GetLastLoadedSpawn when the caller gives no from; null lets the
    /// default spawn be used.
    /// </summary>
    public string GetSpawnName(string level)
    {
        if(level == "thiefGuild")
        {
            if(!SavedGame.Get().story.ContainsKey("tutorial0"))
                return "guildYard";
            else
                return "earthShipPost";
        }
        else if ( level == "zephyrIsland")
        {
            if ( !SavedGame.Get().hero.IsMissionComplete("theEgg") )
                return "home";
        }
        return null;
    }	
	
    /// <summary>
    /// Loads these assets while the screen is faded out; the results are discarded.
    /// </summary>
    private void PreLoadHeavyObjects()
    {
        Resources.Load("Prefabs/Effects/Particles/Smoke/zenSmoke");
        Resources.Load("Prefabs/Utils/punchSound");
        Resources.Load("Prefabs/Utils/SoundEcho");
        Resources.Load("Prefabs/Effects/Particles/Smoke/bombSmoke");
        Resources.Load("Prefabs/Effects/Particles/Explosion/explosionBurst");
        Resources.Load("Prefabs/Sounds/bombSound");
        Resources.Load("Prefabs/Animals/turtle");	
    }

    public void LoadLevel (string levelName, CallbackFinish callback, bool setGameState, bool initSequences, Color fadeColor, float fadeSpeed)
    {
        // The error is only logged; the coroutine is still started with the empty name.
        if(levelName == null || levelName == "")
        {
            Debug.LogError("Impossible to load Empty LevelName");
        }
        StartCoroutine(LoadLevelCoroutine(levelName, callback, null, setGameState, initSequences, fadeColor, fadeSpeed));
    }

    public void LoadLevel (string levelName)
    {
        Debug.Log("LoadLEvel " + levelName);
        StartCoroutine(LoadLevelCoroutine(levelName, null, null, true, true, Color.black, 1f));
    }
    public void LoadLevel (string levelName, string from)
    {
        StartCoroutine(LoadLevelCoroutine(levelName, null, from, true, true, Color.black, 1f));
    }
	
    private IEnumerator LoadLevelCoroutine (string levelName, CallbackFinish callback, string from, bool setGameState, bool initSequences, Color fadeColor, float fadeSpeed)
    {
        Debug.Log("Start loadlevelCoroutine " + levelName);
        MusicManager.Get().RemoveMusic("introTheme"); // To delete music starting on title screen
        GameManager.SetLoadingGameState();
        UIManager.Get().SetFadeGoal(fadeColor, fadeSpeed);
        // Waits fadeSpeed seconds, so the value 1 used by the short overloads allows one second of
        // fade-out before anything is torn down.
        yield return new WaitForSeconds(fadeSpeed);
        UIManager.Get().ClearHelp();
        MusicManager.Get().StopAllMusics();
        if(MasterManager.player != null)
        {
            // The player's cloth components are switched off and deactivated before the scene is
            // replaced.
            Cloth[] clothes = MasterManager.player.GetComponentsInChildren<Cloth>();
            for(int i = 0; i < clothes.Length; i++)
            {
                clothes[i].enabled = false;
                clothes[i].gameObject.SetActive(false);
            }			
        }
        GameManager.SetPlayInGameState();
		
        MasterManager.cutSceneManager.CleanAll();
		
        SceneManager.LoadScene(levelName);

        // SceneManager.LoadScene finishes on the next frame, so this yield lets the Find calls
        // below see the new scene's objects.
        yield return null;
		
        PathFindingManager.Get().LoadLevelGraph(levelName);
		
        Debug.Log("Search for " + levelName + "Generated");
        GameObject levelGenerated = GameObject.Find(levelName + "Generated");
        if(levelGenerated != null)
        {
            int n = levelGenerated.transform.childCount;
            for(int i=0; i < n; i++)
            {
                levelGenerated.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        Debug.Log("Search for " + levelName + "Colliders");
        // Under the Colliders root, the grandchildren are activated and the direct children are
        // left as they are.
        GameObject levelColliders = GameObject.Find(levelName + "Colliders");
        if(levelColliders != null)
        {
            foreach(Transform child in levelColliders.transform)
            {
                int n = child.childCount;
                for(int i=0; i < n; i++)
                {
                    child.GetChild(i).gameObject.SetActive(true);
                }
            }
        }
        string sublevel = GetSubLevelName(levelName);
		
        if(sublevel != null)
        {
            Debug.Log("Loading sub level " + sublevel);
            Application.LoadLevelAdditive(sublevel);
        }
        // An additive load completes on a later frame; waiting here lets the sublevel's spawn
        // points take part in the player spawn search.
        yield return null;
        PreLoadHeavyObjects();

        // An explicit from always wins over the name from GetSpawnName.
        string autoFrom = from;
        if(autoFrom == null)
            autoFrom = GetSpawnName(levelName);

        InstantiateMandatoryObjects(autoFrom, levelName);
        yield return null;
		
        UIManager.Get().ClearAll(); // Clear old minigames, dialogs...
        GameObject nobackgroundLoad = GameObject.Find(levelName + "/noBackgroundLoad");
        Debug.Log("Checking noBackgroundLoad in " + levelName + " : " + nobackgroundLoad );
        // The shared loadingZones scene is added unless the global flag is off or the level
        // carries a noBackgroundLoad marker.
        if (MasterManager.Get().backgroundZoneLoad && nobackgroundLoad == null)
        {
            Application.LoadLevelAdditive("loadingZones");
            yield return null;
        }
        GameObject noDayLight = GameObject.Find(levelName + "/noDayLight");
        if(noDayLight == null)
        {
            DayManager.Get().outside = true;
        }
        else
        {
            DayManager.Get().outside = false;
        }
        if(initSequences)
        {
            Debug.Log("INIT SEQUENCES " + levelName + " sub " + sublevel);
            InitSequences(levelName);
            if(sublevel != null)
                InitSequences(sublevel);
        }
        yield return null;
		
        Debug.Log("Callback to " + callback);
        if(callback != null)
            callback();	

        Debug.Log("After Callback to " + callback);
        // The fade-in always lasts one second whatever fadeSpeed was, and the game state is set
        // only after it has begun.
        yield return new WaitForSeconds(1.5f);
        Debug.Log("Load Level Coroutine End");
        UIManager.Get().SetFadeGoal(new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0f), 1f);
        if(setGameState)
        {
            GameManager.SetGameGameState();
        }
    }

    void Update()
    {
    }
}
