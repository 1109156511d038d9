/*
 * StartSleep sets the sleeping flag and EndSleep clears it.
 */
using UnityEngine;

public class HeroCutsceneControl : MonoBehaviour
{
    public bool sleeping;

    public void StartSleep()
    {
        sleeping = true;
    }

    public void EndSleep()
    {
        sleeping = false;
    }
}
