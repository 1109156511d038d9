/*
 * Base class for cutscene components. Init registers the object and fetches its camera from the
 * cutscene manager under the object's full name. Update pauses or resumes the animation to follow
 * the game state, and otherwise calls UpdateCutscene. End unregisters the object, records the clip
 * as seen and destroys it. Subclasses override these hooks and call the base versions.
 */
using UnityEngine;

public class BasicCutscene : MonoBehaviour {
  Animation anim = null;
  protected GameObject cutSceneCamera;
  bool isPaused = false;
  public bool isEscapable;

  // Animation trigger
  public void AnimationInit() {
    Init();
  }

  public virtual void Init() {
    anim = GetComponent<Animation>();
    MasterManager.cutSceneManager.RegisterAnim(Utils.GetFullName(gameObject), this);
    cutSceneCamera = MasterManager.cutSceneManager.GetCutsceneCamera(Utils.GetFullName(gameObject));
    if (MasterManager.playerControl != null) {
      MasterManager.playerControl.SetCutSceneStartState();
    }
  }

  public virtual void Pause() {
    if (anim != null) {
      Utils.PauseAnimation(anim);
    }
    isPaused = true;
  }

  public virtual void Resume() {
    if (anim != null) {
      Utils.ResumeAnimation(anim);
    }
    isPaused = false;
  }

  public virtual void UpdateCutscene() {
  }

  /// <summary>
  /// Pause and Resume run only when the game state changes, because isPaused records which of the
  /// two ran last.
  /// </summary>
  void Update() {
    // La cutscene n'est pas une animation de gui, il faut la pauser nous même dans GameManager
    if (GameManager.GetGameState() == GameManager.GameState.Menu &&!isPaused) {
      Pause();
    } else if (GameManager.GetGameState() == GameManager.GameState.InGame && isPaused) {
      Resume();
    }
    if (!isPaused) {
      UpdateCutscene();
    }
  }

  /* Trigger end */
  public void AnimationEnd() {
    End(string.Empty);
  }

  public virtual void End(string info) {
    // The component is fetched again rather than read from the field, so End does not depend on
    // Init having set it.
    Animation anim = GetComponent<Animation>();
    // An empty info string, which is what AnimationEnd passes, leaves the clip running; any other
    // value stops it.
    if (info != string.Empty && anim != null) {
      anim.Stop();
    }
    MasterManager.cutSceneManager.RemoveAnim(Utils.GetFullName(gameObject));
    MasterManager.cutSceneManager.RemoveCutsceneCamera(Utils.GetFullName(gameObject));
    // The seen flag's key is the clip name plus "Seen"; the check keeps the same key from being
    // added twice.
    if (anim != null && ! SavedGame.Get().story.ContainsKey(anim.clip.name + "Seen")) {
      SavedGame.Get().story.Add(anim.clip.name + "Seen", "Seen");
    }
    Destroy(gameObject);
  }
}
