/*
 * Keeps running cutscenes and cutscene cameras in two tables keyed by a full name string.
 * RegisterAnim and RemoveAnim maintain the cutscene table, and IsAnythingPlaying counts the
 * entries whose objects are still alive; MainCharacterControl and MasterManager read it to leave
 * cutscene states and to hold dangers back. A camera is made from the cutsceneCamera prefab on the
 * first request for a name and reused after that. CleanAll destroys both sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CutSceneManager : Singleton<CutSceneManager>
{
    private Dictionary<string, BasicCutscene> anims = new Dictionary<string, BasicCutscene>();

    private Dictionary<string, GameObject> cameras = new Dictionary<string, GameObject>();

    // The prefab's animation clip is named like the key.
    public void Play(string key)
    {
        GameObject cutscene = Instantiate(Resources.Load("Prefabs/Cutscenes/" + key)) as GameObject;
        // Renaming drops the "(Clone)" suffix that Instantiate adds, so the object carries the
        // plain key.
        cutscene.name = key;
        cutscene.GetComponent<Animation>().Play();
    }

    public void RegisterAnim(string fullName, BasicCutscene cutscene)
    {
        // Registering a name again replaces the earlier cutscene.
        anims[fullName] = cutscene;
    }

    public void RemoveAnim(string fullName)
    {
        anims.Remove(fullName);
    }

    public GameObject GetCutsceneCamera(string fullName)
    {
        GameObject cam;
        // A destroyed camera compares equal to null through Unity's overloaded ==, so a stale
        // entry falls through and is replaced.
        if(cameras.TryGetValue(fullName, out cam) && cam != null)
            return cam;
        cam = Instantiate(Resources.Load("Prefabs/Utils/cutsceneCamera")) as GameObject;
        // The new camera starts at the main camera's pose, so the cutscene's view opens where the
        // player's view was.
        if(MasterManager.mainCamera != null)
        {
            cam.transform.position = MasterManager.mainCamera.transform.position;
            cam.transform.rotation = MasterManager.mainCamera.transform.rotation;
        }
        cameras[fullName] = cam;
        return cam;
    }

    public void RemoveCutsceneCamera(string fullName)
    {
        GameObject cam;
        if(cameras.TryGetValue(fullName, out cam))
        {
            if(cam != null)
                Destroy(cam);
            cameras.Remove(fullName);
        }
    }

    public bool IsAnythingPlaying()
    {
        // The keys are copied with ToList because removing from a dictionary while enumerating it
        // throws.
        foreach(string key in anims.Keys.ToList())
        {
            if(anims[key] == null)
                anims.Remove(key);
        }
        return anims.Count > 0;
    }

    public void CleanAll()
    {
        foreach(BasicCutscene cutscene in anims.Values)
        {
            if(cutscene != null)
                Destroy(cutscene.gameObject);
        }
        foreach(GameObject cam in cameras.Values)
        {
            if(cam != null)
                Destroy(cam);
        }
        // The tables are emptied only after both loops, since Clear during enumeration would
        // throw.
        anims.Clear();
        cameras.Clear();
    }
}
