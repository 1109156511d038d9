/*
 * A hub that survives scene loads. It caches the player, the main camera, the cutscene manager and
 * the dialog player in static fields for the other scripts to read, and at Start it opens the
 * game. UpdatePlayerLinks finds the player and the camera by tag, and the cached links stay as
 * they were found until it runs again. CanDangersBeActive combines GameManager's two states with
 * the cutscene check.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MasterManager : Singleton<MasterManager>
{
    public static GameObject player;

    public static MainCharacterControl playerControl;

    public static GameObject mainCamera;

    public static MouseCameraControl mainCameraControl;

    public static CutSceneManager cutSceneManager;

    public static DialogPlayer dialogPlayer;

    public static string firstLevel = "thiefGuild";

    public static float fontFactor = 1f / 1080f;

    public bool backgroundZoneLoad;

    public Localization globalLocalization;

    void Awake()
    {
        // DontDestroyOnLoad keeps the master object and its children, including the managers and
        // the main camera, alive across LoadScene.
        DontDestroyOnLoad(gameObject);
        cutSceneManager = CutSceneManager.Get();
        dialogPlayer = FindObjectOfType(typeof(DialogPlayer)) as DialogPlayer;
        globalLocalization = new Localization("Localization/global");
        UpdatePlayerLinks();
    }

    // The game's start: the newest save, else a new game.
    void Start()
    {
        SaveLoadManager saveLoad = SaveLoadManager.Get();
        // Slots are scanned from the last index down, and the first one that is not null is
        // loaded. For example, with three slots where slot 2 is empty, slot 1 is loaded.
        for(int i = saveLoad.GetSaveCount() - 1; i >= 0; i--)
        {
            if(saveLoad.GetSave(i) != null)
            {
                saveLoad.LoadSlot(i);
                return;
            }
        }
        // With no save, the player data is initialised, a new slot is created and saved, and the
        // level recorded in that save is loaded.
        StoryManager.Get().InitPlayerData();
        saveLoad.CreateAndSaveNewSlot(false);
        StoryManager.Get().LoadLevel(SavedGame.Get().level);
    }

    public static Scene GetMasterScene()
    {
        return Get().gameObject.scene;
    }

    public void UpdatePlayerLinks()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        playerControl = player != null ? player.GetComponent<MainCharacterControl>() : null;
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        mainCameraControl = mainCamera != null ? mainCamera.GetComponent<MouseCameraControl>() : null;
    }

    public static bool CanDangersBeActive()
    {
        // All three conditions must hold. cutSceneManager is set in Awake, so this must not run
        // before that.
        return GameManager.GetGameState() == GameManager.GameState.InGame
            && GameManager.GetInGameState() == GameManager.InGameState.Play
            && !cutSceneManager.IsAnythingPlaying();
    }
}
