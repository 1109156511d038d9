/*
 * Keeps the game's save slots in memory and on disk. At startup every .sav file in the working
 * directory, oldest first, is deserialized into its own slot. currentSave holds the live state.
 * Update copies it into the active slot (saveIndex) when the game is in a savable moment, and from
 * time to time writes that slot to disk with BinaryFormatter on a background thread. Loading a
 * slot asks StoryManager to load its level, then makes a clone of the slot the new currentSave.
 * VersionDeserializationBinder resolves every serialized type name against the executing assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveLoadManager : MonoBehaviour
{
    /// <summary>
    /// One entry per slot; slots found at startup share their index with files, and an entry stays
    /// null when its file failed to deserialize.
    /// </summary>
    private List<SavedGame> saves = new List<SavedGame>();

    /// <summary>
    /// Cloned into a slot when saving, and replaced by a clone of a slot when one is loaded.
    /// </summary>
    private SavedGame currentSave = new SavedGame();

    private SavedGame lastSavableGame;

    /// <summary>
    /// Index of the active slot in saves; -1 means no slot, which keeps Update from autosaving.
    /// </summary>
    private int saveIndex = -1;

    /// <summary>
    /// Set on the main thread by ThreadedSave and cleared on the worker thread by WriteSave once
    /// serialization has returned, just before the file is closed.
    /// </summary>
    public bool isSaving;

    private float lastSaveTime;

    private float lastDumpTime;

    /// <summary>
    /// With 20 and 120, a snapshot is taken about every 20 s while savable, and a disk write
    /// happens on the first snapshot at least 120 s after the previous write.
    /// </summary>
    public float autoSaveMinDelay = 20f;

    public float autoDumpMinDelay = 120f;

    /// <summary>
    /// Filled only in Awake; slots added later by CreateAndSaveNewSlot get no entry, so
    /// GetSaveFileInfo returns null for them.
    /// </summary>
    public List<FileInfo> files;

    public List<SavedGame> GetSaves()
    {
        return saves;
    }

    /// <summary>
    /// A null placeholder is added first so the new slot's index can be taken from the count. The
    /// clone is stored there, and the autosave timer is reset before the slot is written at once.
    /// </summary>
    public void CreateAndSaveNewSlot(bool preSaveUpdate)
    {
        saves.Add(null);
        saveIndex = saves.Count - 1;
        saves[saveIndex] = currentSave.Clone();		
        if(preSaveUpdate)
            saves[saveIndex].PreSaveUpdate();		
        Debug.Log("Level 1 Init Save " + saves[saveIndex].playerPosition.ToString("f3") + " on " + saves[saveIndex].level +" for " + saves[saveIndex].playedTime);
        lastSaveTime = Time.time;
        ThreadedSave();
    }
	
    public static SaveLoadManager Get()
    { 
        GameObject aux = GameObject.FindGameObjectWithTag("SaveLoadManager");
        if(aux == null)
            aux = (GameObject)Instantiate( Resources.Load("Prefabs/Utils/Managers/saveLoadManager"));
        return aux.GetComponent<SaveLoadManager>();
    }
	
    /// <summary>
    /// Adds a null placeholder before each load so that LoadSaveSlotData can assign by index; slot
    /// i then matches files[i].
    /// </summary>
    private void Awake()
    {
        saveIndex = -1;

        DirectoryInfo info = new DirectoryInfo("./");
        files = info.GetFiles("*.sav").OrderBy(t => t.CreationTime).ToList<FileInfo>();
        for(int i=0;i<files.Count;i++)
        {
            saves.Add(null);
            bool b = LoadSaveSlotData ( files[i].FullName, i );
            Debug.Log ("found save " + i + " - " + files[i].FullName + " " + i + " " + b);
        }
    }

    /// <summary>
    /// Returns false if the file is missing or deserialization throws. In both cases saves[index]
    /// is left as it was, so index must already exist in saves.
    /// </summary>
    public bool LoadSaveSlotData (string filePath, int index) 
    { 
        if(File.Exists(filePath)) 
        {
            Stream stream = File.Open(filePath, FileMode.Open);
            if(stream != null)
            {
                try
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Binder = new VersionDeserializationBinder();
                    saves[index] = (SavedGame)serializer.Deserialize(stream);
                    stream.Close();
                    return true;
                }
                catch(Exception)
                {
                    Debug.LogError("Save " + filePath + " deserialization failed");
                    stream.Close();
                    return false;
                }
            }
            else
                return false;
        }
        else
            return false;
    }
	
    public SavedGame GetCurrentSave()
    {
        return currentSave;
    }

    public SavedGame GetSave(int i)
    {
        if(i < saves.Count)
        {
            return saves[i];
        }
        else
            return null;
    }

    public int GetSaveCount()
    {
        return saves.Count;
    }

    public FileInfo GetSaveFileInfo(int i)
    {
        if(i < files.Count)
        {
            return files[i];
        }
        else
            return null;
    }

    /// <summary>
    /// The lambda captures the local saveData, so a later reassignment of saves[saveIndex] by
    /// Update does not change which object the worker serializes. Needs a valid saveIndex.
    /// </summary>
    public void ThreadedSave()
    {
        isSaving = true;
        Debug.Log("thread save " + saveIndex + " " +saves[saveIndex].story.Keys.Count + " " + saves[saveIndex].saveName);
        SavedGame saveData = saves[saveIndex];
        Thread th = new Thread(() => WriteSave(saveData));
        th.IsBackground = true;
        th.Start();
    }

    /// <summary>
    /// saveName is used as a path relative to the working directory, and FileMode.Create overwrites
    /// an existing file.
    /// </summary>
    void WriteSave(SavedGame saveData)
    {		
        string saveName = saveData.saveName;
        DateTime begin = DateTime.Now;
        Stream newFile = File.Open(saveName, FileMode.Create);
        BinaryFormatter serializer = new BinaryFormatter();
        serializer.Binder = new VersionDeserializationBinder();
        serializer.Serialize(newFile,saveData);
        DateTime end = DateTime.Now;
        isSaving = false;
        newFile.Close();
        Debug.Log("CWL2 - Dump Saved to " + saveName + " " + begin + " to " + end);
    }

    public void LoadSlot(int i)
    {
        StartCoroutine(LoadSlotFade(i));
    }

    /// <summary>
    /// StoryManager.LoadLevel runs its own coroutine, so one frame after it starts currentSave and
    /// saveIndex already point to slot i while the level is still loading. The slot's
    /// PostLoadUpdate runs later, as that load's callback.
    /// </summary>
    private IEnumerator LoadSlotFade(int i)
    {
        Debug.Log("New Load Slot " + i +" " + saves[i].level);
        MusicManager.Get().RemoveMusic("null");
        StoryManager.Get().LoadLevel(saves[i].level, saves[i].PostLoadUpdate, true, true, Color.black, 1f);
        yield return null;
		
        currentSave = saves[i].Clone();
        saveIndex = i;
    }

    /// <summary>
    /// Like LoadSaveSlotData, but overwrites the active slot and logs nothing on failure.
    /// </summary>
    public bool LoadSaveDataOnly (string filePath) 
    { 
        if(File.Exists(filePath)) 
        {
            Stream stream = File.Open(filePath, FileMode.Open);
            if(stream != null)
            {
                try
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Binder = new VersionDeserializationBinder();
                    saves[saveIndex] = (SavedGame)serializer.Deserialize(stream);
                    stream.Close();
                    return true;
                }
                catch(Exception)
                {
                    stream.Close();
                    return false;
                }
            }
            else
                return false;
        }
        else
            return false;
    }
	
    /// <summary>
    /// Refuses when not in play, when the player is not at a safe position, during a cutscene, or
    /// when any non-knocked-out Guard is closer than visibilityDistance + 1 (distance 10.5 with
    /// visibility 10 refuses). It also refuses when a guard is alerted or wondering.
    /// </summary>
    private bool isSavable()
    { 
        if ( GameManager.GetGameState() != GameManager.GameState.InGame || GameManager.GetInGameState() != GameManager.InGameState.Play)
            return false;
        if( !MasterManager.playerControl.IsSafePosition() || CutSceneManager.Get().IsAnythingPlaying())
            return false;
        GameObject[] guards = GameObject.FindGameObjectsWithTag("Guard");
        for(int i=0;i<guards.Length;i++)
        {
            Ia ia = guards[i].GetComponent<Ia>();
            if(Vector3.Distance(guards[i].transform.position, MasterManager.playerControl.transform.position) < ia.visibilityDistance + 1f && !ia.IsKO())
            {
                Debug.LogError(""+guards[i].name + " too near " + ia.IsKO());
                return false;
            }
            if(ia != null) 
            {
                if(ia.IsAlerted() || ia.IsWondering())
                {
                    Debug.LogError(""+guards[i].name + " alerted or wondering");
                    return false;
                }
            }
        }

        if(!SavedGame.Get().story.ContainsKey("tutorialFinished")) // Don't save before the beginning of the game
        {            
            return false;
        }

        return true;
    }

    void Update()
    {
        if(saveIndex != -1 && isSavable())
        {
		
            // Time.time starts at 0 and so do both timestamps, so the first snapshot can come 20 s
            // into the session.
            if(Time.time > lastSaveTime + autoSaveMinDelay ) // record last safe game data
            {
                saves[saveIndex] = currentSave.Clone();
                saves[saveIndex].PreSaveUpdate();
                lastSaveTime = Time.time;

                if(Time.time > lastDumpTime + autoDumpMinDelay)
                {
                    ThreadedSave();
                    lastDumpTime = Time.time;
                }
            }
        }
    }
}

/// <summary>
/// Every type is resolved by its full name in the executing assembly, whatever assembly name the
/// stream records; null is returned when either name is empty.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
    public override Type BindToType( string assemblyName, string typeName )
    {
        if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) 
        {
            Type typeToDeserialize = null;
            assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

            // The following line of code returns the type. 
            typeToDeserialize = System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
			
            return typeToDeserialize;
        }
		
        return null;
    }
}
