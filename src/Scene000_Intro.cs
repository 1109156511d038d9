/*
 * Runs the opening cutscene. The player is parented onto a boat whose animation plays, the camera
 * follows it, and the grass and fir meshes on the boat are switched to moving materials. Pause and
 * Resume extend the base to the camera, player and boat animations and to all music. When the
 * intro theme passes a fixed sample position, it is removed and the guild theme restarts from
 * zero. End snaps everything to its final state, restores the player's parent and the materials,
 * starts a dialog and calls the base.
 */
using UnityEngine;

public class Scene000_Intro : BasicCutscene {
  public Texture2D title;

  GameObject boat;
  Transform playerParent;

  float alphaTitle;
  bool show;
  GUISkin skin;
  public Material movingGrass;
  public Material movingBush;
  Material defaultGrass;
  Material defaultBush;
  MeshRenderer[] boatRenderers;
  float timeScaleX;
  float timeScaleZ;
  float offsetX;
  float offsetZ;
  Animation boatAnimation;
  AudioSource introThemeAudio;
  int lastTimeSample;
  /// <summary>
  /// Sample position in the intro theme at which the music hands over to the guild theme.
  /// </summary>
  int endTimeSample = 3151518;

  /// <summary>
  /// Stores the shared materials so SetDefaultGrassMaterial can restore them; when several meshes
  /// match, the last one found wins.
  /// </summary>
  void InitDefaultGrassMaterial() {
    foreach (MeshRenderer mesh in boatRenderers) {
      if (mesh.name.Contains("grassTuft")) {
        defaultGrass = mesh.sharedMaterial;
      }
      if (mesh.name.Equals("firTree")) {
        defaultBush = mesh.sharedMaterial;
      }
    }
  }

  void SetMovingGrassMaterial() {
    foreach (MeshRenderer mesh in boatRenderers) {
      if (mesh.name.Contains("grassTuft")) {
        mesh.sharedMaterial = movingGrass;
      }
      if (mesh.name.Equals("firTree")) {
        mesh.sharedMaterial = movingBush;
      }
    }
  }

  void SetDefaultGrassMaterial() {
    foreach (MeshRenderer mesh in boatRenderers) {
      if (mesh.name.Contains("grassTuft")) {
        mesh.sharedMaterial = defaultGrass;
      }
      if (mesh.name.Equals("firTree")) {
        mesh.sharedMaterial = defaultBush;
      }
    }
  }

  public override void Init() {
    base.Init();
    // Positionner la caméra dans la première cutscene
    cutSceneCamera.GetComponent<Animation>().Play("scene000_cameraFollow");

    // Gérer parenté et placement du héros
    playerParent = MasterManager.player.transform.parent;
    MasterManager.playerControl.SetCutsceneFullControlState();

    skin = (GUISkin)Resources.Load("GUISkins/basicTheme");

    SavedGame.Get().story["gameStart"] = "Yeah";
    // The boat is looked up by name only when no reference is already set.
    if (! boat) {
      boat = GameObject.Find("earthShip2");
    }
    boatAnimation = boat.GetComponent<Animation>();
    boatAnimation.Play();
    DayManager.Get().normalizedTime = 0.4f;
    // Parenting to the boat makes the player ride its animation; the earlier parent, saved above,
    // is restored later.
    MasterManager.player.transform.parent = boat.transform;
    MasterManager.player.transform.localPosition = new Vector3(-1.429f, 1.011f, 8.019f);
    MasterManager.player.transform.localRotation = Quaternion.Euler(0, 0, 0);

    // The renderer array must be filled before the material helpers run, because they iterate over
    // it.
    boatRenderers = boat.GetComponentsInChildren<MeshRenderer>();
    InitDefaultGrassMaterial();
    SetMovingGrassMaterial();
  }

  void StartMusic() {
    MusicManager.Get().AddMusic("introTheme", 4, false);
    introThemeAudio = MusicManager.Get().GetAudioSource("introTheme");
  }

  void PlayerStartsRunning() {
    // Sortie du boa
    MasterManager.player.transform.parent = playerParent;
    MasterManager.player.GetComponent<Animation>().Play("scene000_heroRuns");
  }

  public override void Pause() {
    base.Pause();
    Utils.PauseAnimation(cutSceneCamera.GetComponent<Animation>());
    Utils.PauseAnimation(MasterManager.player.GetComponent<Animation>());
    Utils.PauseAnimation(boatAnimation);
    MusicManager.Get().PauseAllMusics();
  }

  public override void Resume() {
    base.Resume();
    Utils.ResumeAnimation(cutSceneCamera.GetComponent<Animation>());
    Utils.ResumeAnimation(MasterManager.player.GetComponent<Animation>());
    Utils.ResumeAnimation(boatAnimation);
    MusicManager.Get().ResumeAllMusics();
  }

  public override void End(string info) {
    show = false;
    alphaTitle = 0f;
    Debug.Log("End Intro");
    cutSceneCamera.GetComponent<Animation>().Stop();
    MasterManager.player.GetComponent<Animation>().Stop();
    MasterManager.player.transform.parent = playerParent;
    MasterManager.playerControl.SetPosition("playerSpawn_guildYard");
    // Setting normalized time to 1 and sampling jumps the boat to its last frame, as if the clip
    // had played out.
    boatAnimation[boatAnimation.clip.name].normalizedTime = 1f;
    boatAnimation.Sample();
    // When the guild theme is not the highest music, End performs the same handover that
    // UpdateCutscene does.
    if (MusicManager.Get().GetHighestMusic() != "thiefGuildTheme") {
      introThemeAudio = null;
      MusicManager.Get().GetAudioSource("thiefGuildTheme").time = 0f;
      MusicManager.Get().RemoveMusic("introTheme");
    }
    MasterManager.dialogPlayer.Play("intro000");
    SetDefaultGrassMaterial();
    base.End(info);
  }

  public override void UpdateCutscene() {
    if (introThemeAudio != null) {
      // Comparing against the previous sample makes the handover run once, on the step where
      // playback crosses endTimeSample.
      if (introThemeAudio.timeSamples > endTimeSample && lastTimeSample <= endTimeSample) {
        Debug.Log("top changement musique " + Time.time);
        MusicManager.Get().RemoveMusic("introTheme");
        introThemeAudio = null;
        MusicManager.Get().GetAudioSource("thiefGuildTheme").time = 0f;
      }
      if (introThemeAudio != null) {
        lastTimeSample = introThemeAudio.timeSamples;
      }
    }
  }
}
