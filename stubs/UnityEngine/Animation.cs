// Stand-in for the engine's animation: Animator states that come with a prefab and follow each
// other in time, legacy Animation clips with their events, and particle systems that play for
// their duration. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public struct AnimatorStateInfo {
    internal string stateName;

    public bool IsName(string name) {
        return stateName == name;
    }
}

public class Animator : Behaviour {
    // A state as the prefab gives it: the method called when it has run its length, and the
    // state that follows.
    public class State {
        public string name;
        public int layer;
        public float length;
        public string end;
        public string next;
    }

    public State[] states = new State[0];
    Dictionary<int, State> current = new Dictionary<int, State>();
    Dictionary<int, float> time = new Dictionary<int, float>();

    // A layer starts in the first of its states.
    State currentState(int layer) {
        if (!current.ContainsKey(layer)) {
            current[layer] = states.FirstOrDefault(s => s.layer == layer);
            time[layer] = 0;
        }
        return current[layer];
    }

    /// <summary>
    /// The layer argument is ignored here: the state is found by name alone and plays on its own
    /// layer, unlike Unity, which plays it on the given layer.
    /// </summary>
    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
        State s = states.FirstOrDefault(x => x.name == stateName);
        if (s == null) {
            Debug.Log("Animator has no state " + stateName);
            return;
        }
        if (currentState(s.layer) != s || !float.IsNegativeInfinity(normalizedTime)) {
            current[s.layer] = s;
            time[s.layer] = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * s.length;
        }
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
        State s = currentState(layer);
        return new AnimatorStateInfo { stateName = s == null ? null : s.name };
    }

    internal void tick(float dt) {
        foreach (int layer in states.Select(s => s.layer).Distinct().ToArray()) {
            State s = currentState(layer);
            if (s == null || s.length <= 0) {
                continue;
            }
            float before = time[layer];
            time[layer] = before + dt;
            if (before < s.length && time[layer] >= s.length) {
                if (s.end != null) {
                    Engine.send(gameObject, s.end, null);
                }
                if (s.next != null && current[layer] == s) {
                    Play(s.next);
                }
            }
        }
    }
}

public enum WrapMode { Once = 1, Loop = 2 }

public class AnimationCurve {
    internal List<float> times = new List<float>();

    /// <summary>
    /// Only the key's time is kept, and its value is dropped, so a curve here just stretches its
    /// clip's length.
    /// </summary>
    public void AddKey(float time, float value) {
        times.Add(time);
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
        AnimationCurve c = new AnimationCurve();
        c.AddKey(timeStart, valueStart);
        c.AddKey(timeEnd, valueEnd);
        return c;
    }
}

public class AnimationEvent {
    public string functionName;
    public float time;
}

public class AnimationClip : Object {
    public WrapMode wrapMode = WrapMode.Once;
    internal List<AnimationEvent> events = new List<AnimationEvent>();
    internal float length;

    /// <summary>
    /// The path, type and property are ignored here: nothing is animated, and only the clip's
    /// length grows to the curve's last key time.
    /// </summary>
    public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) {
        length = Math.Max(length, curve.times.DefaultIfEmpty(0).Max());
    }

    public void AddEvent(AnimationEvent evt) {
        events.Add(evt);
        length = Math.Max(length, evt.time);
    }
}

public class Animation : Behaviour {
    Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
    AnimationClip playing;
    float time;

    public bool isPlaying { get { return playing != null; } }

    public void AddClip(AnimationClip clip, string name) {
        clips[name] = clip;
    }

    /// <summary>
    /// An unknown clip name throws KeyNotFoundException here, unlike Unity, which logs it and
    /// returns false.
    /// </summary>
    public void Play(string name) {
        playing = clips[name];
        time = 0;
    }

    // Events fire as the clip passes them; a looping clip starts again at its end.
    internal void tick(float dt) {
        if (playing == null) {
            return;
        }
        float before = time;
        time += dt;
        foreach (AnimationEvent e in playing.events.ToArray()) {
            // An event at time 0 never fires here, because it needs a start time below the event's
            // time, unlike Unity, which fires it when the clip starts.
            if (before < e.time && e.time <= time) {
                Engine.send(gameObject, e.functionName, null);
            }
        }
        if (time >= playing.length) {
            if (playing.wrapMode == WrapMode.Loop && playing.length > 0) {
                time -= playing.length;
            } else {
                playing = null;
            }
        }
    }
}

public class ParticleSystem : Component {
    public float duration = 1;
    public bool playOnAwake = true;
    internal bool playing;
    float time;

    public bool isPlaying { get { return playing; } }

    public void Play() {
        playing = true;
        time = 0;
    }

    public void Stop() {
        playing = false;
    }

    internal void tick(float dt) {
        if (playing) {
            time += dt;
            // A system stops once its duration has passed, whether or not it would loop, and no
            // particles are made, unlike Unity, whose default system loops.
            playing = time < duration;
        }
    }
}

}
