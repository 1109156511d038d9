/*
 * Serializable hero progress: missions by name with a completion flag, and nine item slots, each
 * starting as a fresh ItemData with enabled false. Clone copies the mission table and each slot's
 * enabled flag into new objects.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HeroData
{
    public Dictionary<string, bool> missions = new Dictionary<string, bool>(); // value: complete

    public ItemData[] items = new ItemData[9];

    public HeroData()
    {
        for(int i = 0; i < items.Length; i++)
            items[i] = new ItemData();
    }

    public void EnableMission(string name)
    {
        // Enabling a mission that is already known keeps its completion flag.
        if(!missions.ContainsKey(name))
            missions.Add(name, false);
    }

    public bool IsMissionComplete(string name)
    {
        // An unknown mission counts as not complete.
        return missions.ContainsKey(name) && missions[name];
    }

    public HeroData Clone()
    {
        HeroData h = new HeroData();
        h.missions = new Dictionary<string, bool>(missions);
        for(int i = 0; i < items.Length; i++)
            h.items[i].enabled = items[i].enabled;
        return h;
    }
}
