/*
 * A guard's state with a visibility distance; it starts at Patrol and has one query for each state
 * except Patrol.
 */
using UnityEngine;

// A guard.
public class Ia : MonoBehaviour
{
    public float visibilityDistance = 10f;

    public enum State { Patrol, Wondering, Alerted, KO }

    public State state;

    public bool IsKO()
    {
        return state == State.KO;
    }

    public bool IsAlerted()
    {
        return state == State.Alerted;
    }

    public bool IsWondering()
    {
        return state == State.Wondering;
    }
}
