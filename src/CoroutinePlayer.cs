/*
 * Runs one supplied coroutine factory inside a wrapper coroutine that is started by name, so stop
 * can cancel that wrapper by the same name.
 */
using UnityEngine;
using System.Collections;

public class CoroutinePlayer : MonoBehaviour {
    public delegate IEnumerator Func();

    private Func func;

    public void play(Func func) {
        this.func = func;
        StartCoroutine("_play");
    }
    IEnumerator _play() {
        yield return StartCoroutine(func());
    }
    public void stop() {
        StopCoroutine("_play");
    }
}
