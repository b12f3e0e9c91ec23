/*
 * Shows a centered splash sprite and fades its alpha from 1 to 0 over one second with
 * SimpleAnimator. A zero-length final section then raises eventReady.
 */
using UnityEngine;
using System;

public class SceneSplash : MonoBehaviour
{
    private GameObject splash;

    public event Action eventReady;
    void Start()
    {
        splash = Util.createSprite("splash/splash", (Component)null);
        splash.AddComponent<RectTransform>();
        Util.alignRectCenter(splash);

        SimpleAnimator anim = Util.createComponent<SimpleAnimator>();
        anim.add(1f, (obj) => { splash.renderer.material.color = new Color(1f, 1f, 1f, 1f - obj); });
        anim.add(0f, (obj) => { eventReady(); });
        anim.play();
    }

    void Update()
    {
        
    }
}
