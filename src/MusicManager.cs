/*
 * Plays named musics from Resources/Musics, each on its own AudioSource, and lets only the one
 * with the highest priority be heard: each Update pauses every other music and resumes the top
 * one. The held flag marks a music that this manager paused. PauseAllMusics pauses every music and
 * freezes that switching until ResumeAllMusics. GetAudioSource starts an unknown name as a looping
 * music at priority 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : Singleton<MusicManager>
{
    class Music
    {
        public string name;
        public int priority;
        public AudioSource source;
        public bool held; // paused by this manager, to be played again
    }

    private List<Music> musics = new List<Music>();
    private bool paused; // PauseAllMusics holds every music until ResumeAllMusics

    Music Find(string name)
    {
        return musics.Find(m => m.name == name);
    }

    public void AddMusic(string name, int priority, bool loop)
    {
        // A second AddMusic with the same name is ignored, so the first call's priority and loop
        // setting stay.
        if(Find(name) != null)
            return;
        Music m = new Music();
        m.name = name;
        m.priority = priority;
        m.source = gameObject.AddComponent<AudioSource>();
        m.source.clip = Resources.Load("Musics/" + name) as AudioClip;
        m.source.loop = loop;
        m.source.Play();
        musics.Add(m);
    }

    public void RemoveMusic(string name)
    {
        Music m = Find(name);
        if(m == null)
            return;
        m.source.Stop();
        Destroy(m.source);
        musics.Remove(m);
    }

    public void StopAllMusics()
    {
        // Each call removes index 0, so the loop ends when the list is empty.
        while(musics.Count > 0)
            RemoveMusic(musics[0].name);
        paused = false;
    }

    public void PauseAllMusics()
    {
        foreach(Music m in musics)
        {
            m.source.Pause();
            m.held = true;
        }
        paused = true;
    }

    public void ResumeAllMusics()
    {
        // Only the flag is cleared here: PauseAllMusics left every music held, so the next Update
        // plays the top one and leaves the others paused.
        paused = false;
    }

    // An unknown name starts that music as a looping level theme.
    public AudioSource GetAudioSource(string name)
    {
        if(Find(name) == null)
            AddMusic(name, 0, true);
        return Find(name).source;
    }

    Music GetHighest()
    {
        Music best = null;
        foreach(Music m in musics)
        {
            // The strict > keeps the earliest added music on a tie. With a at 0 and b at 0, a
            // stays on top; with b at 1, b takes over.
            if(best == null || m.priority > best.priority)
                best = m;
        }
        return best;
    }

    public string GetHighestMusic()
    {
        Music best = GetHighest();
        return best != null ? best.name : null;
    }

    void Update()
    {
        if(paused)
            return;
        Music best = GetHighest();
        foreach(Music m in musics)
        {
            if(m == best && m.held)
                m.source.Play();
            else if(m != best && !m.held)
                m.source.Pause();
            // After this pass, every music except the top one is held.
            m.held = m != best;
        }
    }
}
