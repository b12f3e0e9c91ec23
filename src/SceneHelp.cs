/*
 * Pages through five help screens, each with a picture, a title and two text paragraphs looked up
 * by page number. idx holds the current page and starts at 0, so the loadNext in Start shows page
 * 1. The right button after page 5 raises eventFinish instead. Every frame, Update sets the text
 * group's height to the text's height so that the scroll area fits the content.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class SceneHelp : MonoBehaviour {

    public event Action eventFinish;

    private GameObject help;
    private int idx;
    private Canvas canvas;

    // Use this for initialization
    void Start() {
        float width = Util.getWidth();
        float height = width / Camera.main.aspect;

        canvas = Util.createComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = Camera.main;
        canvas.planeDistance = 20;
        canvas.transform.SetParent(transform);

        CanvasScaler scaler = canvas.gameObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(width, height);
        canvas.gameObject.AddComponent<GraphicRaycaster>();

        Main.playBackground("title");
        GameObject back = Util.createSprite("setting/back", (Component) null);
        Util.fillRectAlignBottom(back);
        Util.fitRectCenter(help = Util.createPrefab("help/help", canvas), 0, 0, 0, 0);
        
        loadNext();
    }

    private void load(int i) {
        // Assets and strings follow the page number: page 3 uses sprite help/help3, title
        // helptitle3, and texts helptext3_1 and helptext3_2.
        Util.deepFind(help, "pic").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("help/help" + i);
        Util.deepFind(help, "title").GetComponent<SysFontText>().Text = StrPack.get("helptitle" + i);
        SysFontText htext = Util.deepFind(help, "text").GetComponent<SysFontText>();
        htext.Text = StrPack.get("helptext" + i + "_1") + '\n' + StrPack.get("helptext" + i + "_2");

        // Layout is refreshed before and after the scrollbar reset, so the reset acts on the new
        // text's size rather than the previous page's.
        Canvas.ForceUpdateCanvases();
        Util.deepFind(help, "Scrollbar").GetComponent<Scrollbar>().value = 1;
        Canvas.ForceUpdateCanvases();

        InputHandler.registerClick(help, "left", loadPrev);
        InputHandler.registerClick(help, "right", loadNext);
    }

    private void loadPrev() {
        // Going back stops at page 1; the pre-decrement changes idx only when a move actually
        // happens.
        if (idx > 1) {
            load(--idx);
        }
    }

    private void loadNext() {
        if (idx < 5) {
            load(++idx);
        } else {
            eventFinish();
        }
    }

    // Update is called once per frame
    void Update() {
        if (help != null) {
            RectTransform rt = Util.deepFind(help, "textgroup").GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, Util.getHeight(Util.deepFind(help, "text")));
        }
    }
}
