/*
 * Shows a scrolling credits page on its own world-space canvas sized to the screen width. The top
 * button raises eventTop, the web button opens the project page in a browser, and an ad banner is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class SceneCredits : MonoBehaviour {

    public event Action eventTop;

    // Use this for initialization
    void Start() {
        float width = Util.getWidth();
        float height = width / Camera.main.aspect;

        Canvas canvas = Util.createComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = Camera.main;
        canvas.planeDistance = 20;
        canvas.transform.SetParent(transform);

        CanvasScaler scaler = canvas.gameObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // The reference height is the width divided by the aspect, so the canvas matches the
        // actual screen shape; a width of 720 at aspect 0.5625 gives 1280.
        scaler.referenceResolution = new Vector2(width, height);
        canvas.gameObject.AddComponent<GraphicRaycaster>();

        GameObject credits = Util.createPrefab("credits/credits", canvas);
        // The ad banner's height is passed into the fit, so the layout makes room for the banner
        // shown at the end of Start.
        Util.fitRectHeader(credits, 0, 0, Ad.bannerHeight(), 0);
        GameObject back = Util.createSprite("top/back", (Component) null);
        Util.fillRectAlignTop(back);
        // The scroll position is set after the prefab is fitted, so the page starts at value 1
        // whatever the layout left.
        Util.deepFind(canvas, "Scrollbar").GetComponent<Scrollbar>().value = 1;

        InputHandler.registerClick(this, "top", eventTop);
        InputHandler.registerClick(this, "web", () => {
            Application.OpenURL("http://www.studio.example/deepdeepdiver/index.html");
        });
        Ad.showBanner();
    }

    // Update is called once per frame
    void Update() {

    }
}
