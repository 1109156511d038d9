/*
 * Serializable save contents: the story, dialog and mechanics tables, hero data, level, player
 * position and played time. Get returns SaveLoadManager's current save. PreSaveUpdate copies the
 * level, the position and the elapsed play time from the running game into the save.
 * PostLoadUpdate puts the hero back at the saved position and sets the clock start that
 * PreSaveUpdate subtracts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SavedGame
{
    public Dictionary<string, string> story = new Dictionary<string, string>();

    public Dictionary<string, string> dialogs = new Dictionary<string, string>();

    public Dictionary<string, int> mechanics = new Dictionary<string, int>();

    public HeroData hero = new HeroData();

    public string level;

    public float playedTime;

    public Vector3 playerPosition = Vector3.zero;

    public string saveName = "";

    // Time.time when the running game was loaded, for playedTime.
    static float playStartTime;

    public static SavedGame Get()
    {
        return SaveLoadManager.Get().GetCurrentSave();
    }

    public void ReInitName()
    {
        // The file name is a GUID as 32 hex digits without dashes, followed by ".sav".
        saveName = Guid.NewGuid().ToString("N") + ".sav";
    }

    public void Clear()
    {
        story = new Dictionary<string, string>();
        dialogs = new Dictionary<string, string>();
        mechanics = new Dictionary<string, int>();
        hero = new HeroData();
        // saveName and playedTime are kept, so a cleared save still writes to the same file and
        // keeps its time.
        level = null;
        playerPosition = Vector3.zero;
    }

    public SavedGame Clone()
    {
        // MemberwiseClone copies value fields and shares references, so the tables and hero data
        // are rebuilt below to keep the clone independent.
        SavedGame s = (SavedGame)MemberwiseClone();
        s.story = new Dictionary<string, string>(story);
        s.dialogs = new Dictionary<string, string>(dialogs);
        s.mechanics = new Dictionary<string, int>(mechanics);
        s.hero = hero.Clone();
        return s;
    }

    public void PreSaveUpdate()
    {
        if(MasterManager.player != null)
            playerPosition = MasterManager.player.transform.position;
        level = Application.loadedLevelName;
        // The time since the last PostLoadUpdate, taken from Time.time, is added to playedTime.
        playedTime += Time.time - playStartTime;
    }

    public void PostLoadUpdate()
    {
        if(MasterManager.player != null)
            MasterManager.player.transform.position = playerPosition;
        playStartTime = Time.time;
    }
}
