/*
 * Holds the hero's control state and moves him to a named object's pose. While he is in either
 * cutscene state, each Update returns him to Normal once CutSceneManager has no live cutscene
 * left.
 */
using UnityEngine;

public class MainCharacterControl : MonoBehaviour
{
    public enum State { Normal, Swim, Turtle, CutSceneStart, CutsceneFullControl }

    public State state;

    public Transform leftHandTransform;

    public State GetState()
    {
        return state;
    }

    public void SetCutSceneStartState()
    {
        state = State.CutSceneStart;
    }

    public void SetCutsceneFullControlState()
    {
        state = State.CutsceneFullControl;
    }

    public void ReInitAction()
    {
        state = State.Normal;
    }

    public bool IsSafePosition()
    {
        // Only Normal counts as safe, so swimming, turtle and both cutscene states do not.
        return state == State.Normal;
    }

    public void SetPosition(string spawnName)
    {
        // The named object must exist in a loaded scene, because its transform is read without a
        // check.
        GameObject spawn = GameObject.Find(spawnName);
        transform.position = spawn.transform.position;
        transform.rotation = spawn.transform.rotation;
    }

    void Update()
    {
        if((state == State.CutSceneStart || state == State.CutsceneFullControl)
            && !MasterManager.cutSceneManager.IsAnythingPlaying())
            state = State.Normal;
    }
}
