/*
 * Plays the eagle-island panorama with the camera parented to the island; End jumps the pan to its
 * last frame and starts the island's dialog.
 */
using UnityEngine;

public class Scene010_EagleIslands : BasicCutscene {
  public override void Init() {
    base.Init();
    cutSceneCamera.transform.parent = GameObject.Find("eagleIsland").transform;
    cutSceneCamera.GetComponent<Animation>().Play("scene010_eaglePano");
    DayManager.Get().normalizedTime = 0.40f;
  }

  public override void End(string info) {
    cutSceneCamera.GetComponent<Animation>()["scene010_eaglePano"].normalizedTime = 1f;
    MasterManager.dialogPlayer.Play("renoEagleIslandStart");
    base.End(info);
  }
}
