// Stand-in for the Unity engine: legacy animations. Clips carry no curves (the art is blank);
// a playing state runs with time and sends its clip's events to the object.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        internal List<AnimationEvent> eventList = new List<AnimationEvent>();
        public float length;
        public AnimationEvent[] events => eventList.ToArray();
        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
    }

    public class AnimationState
    {
        float stateTime;
        internal float lastEventTime = -1f;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed = 1f;
        public float length => clip.length;

        /// <summary>Setting the time jumps there without sending the events passed over.</summary>
        public float time
        {
            get => stateTime;
            set { stateTime = value; lastEventTime = value; }
        }

        public float normalizedTime
        {
            get => clip.length > 0 ? stateTime / clip.length : 1f;
            set => time = value * clip.length;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;

        public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState { clip = clip, name = newName };
        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;
        public bool isPlaying => new List<AnimationState>(states.Values).Exists(s => s.playing);
        public IEnumerator GetEnumerator() => new List<AnimationState>(states.Values).GetEnumerator();

        public bool Play() => clip != null && Play(clip.name);

        /// <summary>Plays the named state from its start, stopping the others; one already playing goes on.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                return false;
            foreach (AnimationState s in states.Values)
            {
                if (s != state)
                    s.playing = false;
            }
            if (!state.playing)
            {
                state.time = 0f;
                state.lastEventTime = -1f;
                state.playing = true;
            }
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states.Values)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        /// <summary>Applies the current poses; blank clips have no curves to apply.</summary>
        public void Sample() { }

        internal void Advance(float deltaTime)
        {
            foreach (AnimationState s in new List<AnimationState>(states.Values))
            {
                if (!s.playing || !enabled)
                    continue;
                float from = s.lastEventTime, to = Mathf.Min(s.time + deltaTime * s.speed, s.length);
                s.time = to;
                foreach (AnimationEvent e in s.clip.events)
                {
                    if (e.time > from && e.time <= to && gameObject)
                        gameObject.SendMessage(e.functionName, e.objectReferenceParameter);
                }
                // Every state stops at its clip's end and keeps its time at the length; this stub
                // has no wrap mode, whereas Unity's legacy Animation can loop or ping-pong a clip
                // through its wrapMode.
                if (to >= s.length)
                    s.playing = false;
            }
        }

        internal override void CopyState()
        {
            var copies = new Dictionary<string, AnimationState>();
            foreach (var pair in states)
                copies[pair.Key] = new AnimationState { clip = pair.Value.clip, name = pair.Key, speed = pair.Value.speed };
            states = copies;
        }
    }
}
