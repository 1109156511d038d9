using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IKLook : MonoBehaviour {
  // Allows multiple targets by having POIs register themselves
  // also the look biases are configurated differently, since SetLookAtWeight has control
  // of how much to rotate head, eyes, spine, etc.

  protected Animator animator;
  private float ikPowerGoal = 0f;
  private float ikPower = 0f;
  public Vector3 goal; // point of interest
  private Vector3 goalGoal; // desitination point for point of interest

  public bool trackPOI;
  public GameObject head; // head for point-of-interest distance measurements, etc.

  // max distance that animated target can trigger
  public float radius = 4;
  // how fast rotation happens, used for multiple factors
  public float lookSpeed = 3;
  // how fast we change to new target
  public float directionChangeSpeed = 1;

  // goal in terms of how far to look around us, local coordinates
  private Vector3 goalDirection = Vector3.forward;
  private Vector3 goalDirectionGoal = Vector3.forward;

  // if POI is within 90deg // 2 straight ahead
  public float forwardDotMin = 0.5f;

  // if POI is above this line, we'll only include if POI is below upDotMax

  public float upDotMin = -0.5f;
  // if POI is above this line, don't track
  public float upDotMax = 1;

  public Vector3 rotationBias = Vector3.zero; // used when head somehow looks into face

  private Vector3 bias = Vector3.up * 0.1f; // used in measing 'lower eyeballs behind instead of straight ahead'

  /// <summary>
  /// The list is static and shared by every IKLook. Contains keeps a point from being added twice.
  /// </summary>
  public static void RegisterPOI(IKLookPOI poi) {
    if (!pois.Contains(poi))
      pois.Add(poi);
  }

  private static List<IKLookPOI> pois = new List<IKLookPOI>();
  // gameobject to set in view
  // non-realistic, for dev testing
  public void SetTarget(Transform t) {
    target = t;
  }

  // filtered per-frame POI's
  private PickableItem[] pickableObjects;
  private TextLauncher[] textLaunchers;
  private GameObject[] enemies;
  private GameObject[] chests;
  private NPC[] npcs;
  private Transform target = null;

  // Use this for initialization
  void Start() {
    animator = GetComponent<Animator>();
    // A local point one unit ahead of the head, or of the root when no head is set.
    goalDirection = transform.InverseTransformPoint((head != null ? head.transform.position : transform.position) + transform.forward);
  }

  //a callback for calculating IK
  void OnAnimatorIK()
  {
    // some levels don't have a main player (title screens) so might need to rely on avatar as intended POI
    if (MasterManager.player == null) {
      animator.SetLookAtWeight(0);
      return;
    }

    // Blending only while a target exists keeps the last direction while the weight fades out,
    // because Update zeroes goalDirectionGoal when nothing is found.
    if (ikPowerGoal > 0) {
      goal = Vector3.Lerp(goal, goalGoal, Time.deltaTime * directionChangeSpeed);
      goalDirection = Vector3.Lerp(goalDirection, goalDirectionGoal, Time.deltaTime * directionChangeSpeed);
    }



    //if the IK is active, set the position and rotation directly to the goal.
    ikPower = Mathf.Lerp(ikPower, ikPowerGoal, Time.deltaTime * lookSpeed);
    animator.SetLookAtWeight(ikPower);

    // head may not be specified for some smaller poses, hands don't matter
    if (head == null) {
      animator.SetLookAtPosition(transform.TransformPoint(goalDirection));
    }
    else {
      // The point is taken into head space so that rotationBias turns it about the head, using the
      // head's own axes.
      Vector3 biased = head.transform.InverseTransformPoint(transform.TransformPoint(goalDirection));
      Vector3 rotated = Quaternion.Euler(rotationBias) * biased;

      animator.SetLookAtPosition(head.transform.TransformPoint(rotated));

    } // T original->local-> biased-> rotatedpoint -> worldspace

  }

  void Update()
  {
    float closestDistance = float.MaxValue;
    Vector3 scanGoal;
    float scanLength = float.MaxValue;

    // These are reset every frame, so a target must be found again each frame or the weight goal
    // drops to 0.
    goalGoal = Vector3.zero;
    goalDirectionGoal = Vector3.zero;
    int foundIdx = -1;
    //ok to look straight ahead
    ikPowerGoal = 0;

    if (trackPOI) {
      // remove old ones
      for (int i = pois.Count - 1; i >= 0; i--) {
        if (pois[i] == null)
          pois.RemoveAt(i);
        else {
          Vector3 worldGoal;
          // anchor transforms needed for stuff like searchable envelope
          if (pois[i].anchor != null) {
            worldGoal = pois[i].anchor.transform.TransformPoint(pois[i].localBias);
          }
          else {
            worldGoal = pois[i].transform.TransformPoint(pois[i].localBias);
          }

          scanGoal = worldGoal - (head != null ? head.transform.position : transform.position);
          scanLength = scanGoal.magnitude;

          // Keeping only points nearer than closestDistance selects the nearest qualifying point.
          if (scanLength < radius && scanLength < closestDistance &&
              // and "nearby gameobject" + not too high/low in our FOV
              Vector3.Dot(scanGoal.normalized, transform.forward) > forwardDotMin &&
              Vector3.Dot(scanGoal.normalized, transform.up) >= upDotMin &&
              Vector3.Dot(scanGoal.normalized, transform.up) <= upDotMax
             ) {
            foundIdx = i;
            closestDistance = scanLength;

            goalGoal = worldGoal;
            goalDirectionGoal = transform.InverseTransformPoint(worldGoal);
            ikPowerGoal = 1;

          }
        }
      }
    }

    if (target != null) {
      Debug.Log(gameObject.name + " target not null");
      scanGoal = target.transform.position - (head != null ? head.transform.position : transform.position);
      scanLength = scanGoal.magnitude;

      // closestDistance carries over from the point scan, so the set target wins only when it is
      // nearer than the chosen point.
      if (scanLength < radius && scanLength < closestDistance &&
          // and "nearby gameobject" + not too high/low in our FOV
          Vector3.Dot(scanGoal.normalized, transform.forward) > forwardDotMin &&
          Vector3.Dot(scanGoal.normalized, transform.up) >= upDotMin &&
          Vector3.Dot(scanGoal.normalized, transform.up) <= upDotMax
         ) {
        closestDistance = scanLength;

        goalDirectionGoal = transform.InverseTransformPoint(target.transform.position);
        // ikPower -> ikPowerGoal transition, which is enabled as soon as it's found
        ikPowerGoal = 1;
      }
    }

  }
}
