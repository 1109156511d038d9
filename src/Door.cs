/*
 * Switch flips the open flag and plays the default animation when the object has one.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool open;

    public void Switch()
    {
        open = !open;
        Animation anim = GetComponent<Animation>();
        if(anim != null)
            anim.Play();
    }
}
