/*
 * Plays a dungeon-opening cutscene. Init moves the camera under the guild object at the main
 * camera's pose. The other steps remove the instructor in smoke, play the camera move and switch
 * the door named after dungeonName.
 */
using UnityEngine;

public class Scene015_DungeonOpening : BasicCutscene {
  GameObject master;
  Animation cameraAnimation;
  public string dungeonName = "dungeonBo";

  public override void Init() {
    base.Init();
    cutSceneCamera.transform.parent = GameObject.Find("/thiefGuild").transform;
    // Copying the main camera's pose starts the cutscene camera at the current view.
    cutSceneCamera.transform.position = Camera.main.transform.position;
    cutSceneCamera.transform.rotation = Camera.main.transform.rotation;
    cameraAnimation = cutSceneCamera.GetComponent<Animation>();
  }

  void Scene015JoshSmoke() {
    master = GameObject.FindGameObjectWithTag("Instructor");
    // Five smoke effects are stacked 0.36 units apart upward from the instructor before it is
    // destroyed.
    for (int i = 0; i < 5; i ++) {
      Utils.Instantiate(Resources.Load("Prefabs/Effects/Particles/Smoke/zenSmoke"), master.transform.position + i * 0.36f * Vector3.up, Quaternion.identity);
    }
    Destroy(master);
    GameObject.FindGameObjectWithTag("Player").GetComponent<MainCharacterControl>().ReInitAction();
  }

  void Scene015MoveCam() {
    cameraAnimation.Play("scene015_cameraDungeonBoOpening");
  }

  void Scene015OpenDungeonBoDoor() {
    // The door object must be named "door_" plus dungeonName, for example door_dungeonBo with the
    // default value.
    GameObject doorBo = GameObject.Find("door_" + dungeonName);
    Door d = doorBo.GetComponent<Door>();
    d.Switch();
  }

  public override void End(string info) {
    GameManager.SetPlayInGameState();
    Debug.Log("BOOM END CUTSCENE 015");
    base.End(info);
  }
}
