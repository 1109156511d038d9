/*
 * Moves a fleeing ship through four waypoints found in the scene, turning and climbing toward the
 * current one on each physics step while the player exists and dangers are active. When the ship
 * is near its waypoint and the player is close and swimming, it spawns water-bomb robots spaced by
 * a delay. Destroyed robots are counted from the list, and each kill threshold advances the
 * waypoint and raises the spawn cap. The player's horizontal distance triggers warning dialogs. At
 * the last waypoint, with the player close, the chase is marked done and the next level loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class PirateFleeingShip : MonoBehaviour {
  List<GameObject> robots = new List<GameObject>();
  public Vector3[] goals;
  float speed = 20f;
  float rotationSpeed = 30;
  int nbSpawnRobots = 0;
  int nbSpawnRobotsMax = 3;
  int nbKilledRobots;
  float lastSpawnTime = 0f;
  int currentGoal = 0;
  Transform spawnTransform;
  Speaker pirate1;

  void Start() {
    spawnTransform = Utils.FindTransform(transform, "robotSpawnPoint");
    Debug.Log("Spawn " + spawnTransform.name);
    pirate1 = Utils.FindTransform(transform, "pirateCutscene").gameObject.GetComponent<Speaker>();
    pirate1.AddSentence(MasterManager.Get().globalLocalization.GetLine("pirateRobbery3"), Color.red, 5f);
    // The goals set in the inspector are replaced by the positions of four scene objects, so all
    // four must exist.
    goals = new Vector3[4];
    goals[0] = GameObject.Find("pirateShipFleeingPath1").transform.position;
    goals[1] = GameObject.Find("pirateShipFleeingPath2").transform.position;
    goals[2] = GameObject.Find("pirateShipFleeingPath3").transform.position;
    goals[3] = GameObject.Find("pirateShipFleeingPath4").transform.position;
  }

  void FixedUpdate() {
    if (!MasterManager.player) {
      return;
    }
    if (!MasterManager.CanDangersBeActive()) {
      return;
    }
    Vector3 goal = goals[currentGoal];
    Vector3 diff = goal - transform.position;
    // If the goal is behind or at a right angle (dot with forward ≤ 0), the ship turns at full
    // speed toward the side given by the dot with right. Otherwise the turn rate scales with that
    // dot: 0.5 gives 15 degrees per second.
    if (Vector3.Dot(diff.normalized, transform.forward) <= 0) {
      if (Vector3.Dot(diff.normalized, transform.right) < 0) {
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y - rotationSpeed * Time.deltaTime, 0f);
      } else {
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + rotationSpeed * Time.deltaTime, 0f);
      }
    } else {
      transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + Vector3.Dot(diff.normalized, transform.right) * rotationSpeed * Time.deltaTime, 0f);
    }
    // Vertical movement is 3 units per second toward the goal's height, added to 20 units per
    // second forward.
    float heightWay = 1;
    if (transform.position.y > goal.y) {
      heightWay = -1;
    }
    transform.position = transform.position + (transform.forward * speed + Vector3.up * heightWay * 3f) * Time.deltaTime;

    Vector3 diffToPlayer = transform.position - MasterManager.player.transform.position;
    // Removing the y part makes every player-distance test below horizontal only.
    diffToPlayer = diffToPlayer - diffToPlayer.y * Vector3.up;
    // The far warning key is removed below 450 and checked above 500, so no distance satisfies
    // both tests and the warning can play again after the player closes in.
    if (diffToPlayer.magnitude > 500f) {
      if (!SavedGame.Get().dialogs.ContainsKey("talPiratePurchaseFar1")) {
        MasterManager.dialogPlayer.Play("talPiratePurchaseFar1");
      }
    }
    if (diffToPlayer.magnitude < 450f) {
      if (SavedGame.Get().dialogs.ContainsKey("talPiratePurchaseFar1")) {
        SavedGame.Get().dialogs.Remove("talPiratePurchaseFar1");
      }
    }
    // Beyond 700 the too-far dialog is requested on every step, with no saved-key check.
    if (diffToPlayer.magnitude > 700f) {
      MasterManager.dialogPlayer.Play("talPiratePurchaseTooFar1");
    }
    float delayBetween = 3f;
    bool playerIsSwimming = MasterManager.playerControl.GetState() == MainCharacterControl.State.Swim ||
      MasterManager.playerControl.GetState() == MainCharacterControl.State.Turtle;
    // A robot spawns only within 200 of the player, at least 3 seconds after the last spawn,
    // within 100 of the goal, below the cap, and while the player is in the Swim or Turtle state.
    if (diffToPlayer.magnitude < 200f && Time.time > lastSpawnTime + delayBetween) {
      if ((transform.position - goal).magnitude < 100f && nbSpawnRobots < nbSpawnRobotsMax && playerIsSwimming) {
        robots.Add(Utils.Instantiate("Prefabs/Characters/Robot/waterBombRobot", spawnTransform.position, Quaternion.identity));
        nbSpawnRobots ++;
        lastSpawnTime = Time.time;
      }
    }
    // Destroyed Unity objects compare equal to null, so null entries count as kills; the count is
    // rebuilt from the whole list on each step.
    nbKilledRobots = 0;
    for (int i = 0; i < robots.Count; i ++) {
      if (robots[i] == null) {
        nbKilledRobots ++;
      }
    }
    // Caps and thresholds are totals over the whole chase: 3 spawns and 2 kills to leave the first
    // goal, 8 and 7 for the second, 18 and 17 for the third.
    if (currentGoal == 0) {
      nbSpawnRobotsMax = 3;
      if (nbKilledRobots >= 2) {
        currentGoal ++;
      }
    } else if (currentGoal == 1) {
      nbSpawnRobotsMax = 8;
      if (nbKilledRobots >= 7) {
        currentGoal ++;
      }
    } else if (currentGoal == 2) {
      nbSpawnRobotsMax = 18;
      if (nbKilledRobots >= 17) {
        currentGoal ++;
      }
    } else if (currentGoal == 3) {
      // The last stage sets no cap, so it stays at 18.
      if ((transform.position - goal).magnitude < 100f && diffToPlayer.magnitude < 300f) {
        SavedGame.Get().story.Add("pirateRobberyChase1", "Done");
        StoryManager.Get().LoadLevel("desertFactory");
      }
    }
    // A particle spawns when a random value falls below twice the step time, which gives about two
    // per second; each is placed at a random local offset and parented to the ship.
    if (Random.Range(0.0f, 1.0f) < Time.deltaTime * 2.0f) {
      GameObject part = (GameObject) Object.Instantiate(Resources.Load("Prefabs/Effects/speedTrailParticle"),
        transform.TransformPoint(new Vector3(Random.Range(-30f, 30f), Random.Range(-30f, 30f), Random.Range(-30f, 20f))), Quaternion.identity);
      part.transform.parent = transform;
      part.GetComponent<SpeedTrailParticle>().timeMax = 6f;
    }
  }
}
