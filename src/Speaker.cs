/*
 * Shows queued sentences one at a time in a centred label, each in its own colour for its own
 * number of seconds, and then moves on to the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class Speaker : MonoBehaviour
{
    class Sentence
    {
        public string text;
        public Color color;
        public float seconds;
    }

    private Queue<Sentence> sentences = new Queue<Sentence>();

    private float shownTime; // time the current sentence has been shown

    public void AddSentence(string text, Color color, float seconds)
    {
        Sentence s = new Sentence();
        s.text = text;
        s.color = color;
        s.seconds = seconds;
        sentences.Enqueue(s);
    }

    void Update()
    {
        if(sentences.Count == 0)
            return;
        // The time is counted in scaled seconds. It restarts at 0 on each change, so any overshoot
        // past the limit is not carried to the next sentence.
        shownTime += Time.deltaTime;
        if(shownTime >= sentences.Peek().seconds)
        {
            sentences.Dequeue();
            shownTime = 0f;
        }
    }

    void OnGUI()
    {
        if(sentences.Count == 0)
            return;
        Sentence s = sentences.Peek();
        // The old GUI colour is restored afterwards, so GUI drawn later in the frame is not
        // tinted.
        Color old = GUI.color;
        GUI.color = s.color;
        // The label covers the middle half of the width, from 40% to 60% of the height.
        GUI.Label(new Rect(Screen.width * 0.25f, Screen.height * 0.4f, Screen.width * 0.5f, Screen.height * 0.2f), s.text);
        GUI.color = old;
    }
}
