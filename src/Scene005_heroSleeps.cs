/*
 * Plays the hero-sleep cutscene on the island. Init parents the camera to the island object,
 * starts the zoom-out, sets the time of day and places the sleeping hero at a frame. End forces
 * the zoom to its end, wakes the hero, moves him to the start frame and starts a dialog.
 */
using UnityEngine;

public class Scene005_heroSleeps : BasicCutscene {
  public override void Init() {
    base.Init();
    // Gérer parenté et placement du héros
    cutSceneCamera.transform.parent = GameObject.Find("zephyrIsland").transform;
    cutSceneCamera.GetComponent<Animation>().Play("scene005_cameraZoomOut");
    DayManager.Get().normalizedTime = 0.4f;
    Utils.MoveAtFrame(MasterManager.player, "zephyrIsland/frame_heroSleeps");
    MasterManager.player.GetComponent<HeroCutsceneControl>().StartSleep();
  }

  /// <summary>
  /// Plays a sound 0.7 units below the object tagged Link.
  /// </summary>
  void LinkRings() {
    // Son rings
    Utils.Instantiate("Prefabs/Sounds/newQuestSound", GameObject.FindGameObjectWithTag("Link").transform.position - 0.7f * Vector3.up, Quaternion.identity);
  }

  public override void End(string info) {
    cutSceneCamera.GetComponent<Animation>()["scene005_cameraZoomOut"].normalizedTime = 1f;
    MasterManager.player.GetComponent<HeroCutsceneControl>().EndSleep();
    Utils.MoveAtFrame(MasterManager.player, "zephyrIsland/frame_heroStart");
    MasterManager.dialogPlayer.Play("talGetLink");
    base.End(info);
  }
}
