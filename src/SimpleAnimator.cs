/*
 * Plays a sequence of timed sections, calling each section's callback every frame with its
 * progress from 0 to 1. Update adds the frame time, finishes each elapsed section with a call at 1
 * and carries leftover time into the next, so zero-length sections fire as soon as they are
 * reached. At the end it restarts when looping, otherwise it destroys its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimator : MonoBehaviour
{
    struct Section
    {
        public float duration;
        public System.Action<float> play;
    };

    private List<Section> section = new List<Section>();
    private bool loop;
    private bool stoped = true;
    private float now = 0f;
    private int idx = 0;

    public void add(float duration, System.Action<float> play)
    {
        section.Add(new Section { duration = duration, play = play });
    }

    void Update()
    {
        if(stoped) return;
        now+=Time.deltaTime;
        // Example with sections of 2s and 0s after 2.1s: the first gets 1 and now becomes 0.1,
        // then the second fires and the object is destroyed.
        while(section[idx].duration <= now) {
            if(section[idx].play != null) {
                section[idx].play(1f);
            }
            now-=section[idx].duration;
            ++idx;
            if(idx == section.Count) {
                if(loop) {
                    idx = 0;
                }
                else {
                    Destroy(gameObject);
                    return;
                }
            }
        }
        if(section[idx].play != null) {
            // The loop leaves now below the current duration, so this divides by a positive value.
            section[idx].play(now/section[idx].duration);
        }
    }

    public static void play(float duration, System.Action<float> func, bool loop = false)
    {
        SimpleAnimator _this = Util.createComponent<SimpleAnimator>();
        _this.add(duration, func);
        _this.play(loop);
    }

    public void play(bool loop = false)
    {
        this.loop = loop;
        stoped = false;
    }

    public void stop()
    {
        stoped = true;
    }
}
