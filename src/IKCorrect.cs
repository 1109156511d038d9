using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IKCorrect : MonoBehaviour {
  private Animator anim;

  // Use this for initialization
  void Start() {
    anim = GetComponent<Animator>();
    // Turned off before any IK pass so that the foot goals set here are not stabilized by the
    // Animator.
    anim.stabilizeFeet = false;
    Debug.Log(anim.avatar);
    Debug.Log(anim.feetPivotActive);
    Debug.Log(anim.gravityWeight);
    Debug.Log(anim.pivotPosition);
    Debug.Log(anim.pivotWeight);
    Debug.Log(anim.leftFeetBottomHeight);
  }

  // Update is called once per frame
  void Update() {

  }

  /// <summary>
  /// Each foot goal is lowered 0.5 units along world up. For example, a foot at y 1.0 is aimed at y
  /// 0.5.
  /// </summary>
  void OnAnimatorIK(int layer) {
    Vector3 leftFoot = anim.GetIKPosition(AvatarIKGoal.LeftFoot);
    Vector3 rightFoot = anim.GetIKPosition(AvatarIKGoal.RightFoot);

    anim.SetIKPosition(AvatarIKGoal.LeftFoot, leftFoot + Vector3.up * -0.5f);
    anim.SetIKPosition(AvatarIKGoal.RightFoot, rightFoot + Vector3.up * -0.5f);

    // The weights are set here, in the IK pass, at full strength, so the feet follow the offset goals
    // completely.
    anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
    anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
  }

  void LateUpdate() {
    Vector3 leftFoot = anim.GetIKPosition(AvatarIKGoal.LeftFoot);
    Vector3 rightFoot = anim.GetIKPosition(AvatarIKGoal.RightFoot);

    anim.SetIKPosition(AvatarIKGoal.LeftFoot, leftFoot + Vector3.up * -0.5f);
    anim.SetIKPosition(AvatarIKGoal.RightFoot, rightFoot + Vector3.up * -0.5f);
  }
}
