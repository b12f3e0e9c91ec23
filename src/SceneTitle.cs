/*
 * Title screen that sets the orthographic camera size, plays the title music and builds the
 * background and center layout. A SimpleAnimator slides the logo and its backing from their start
 * markers to their final markers over two seconds. A zero-length second section then adds the
 * header and footer, wires the settings, sublogo, start and help buttons, sets ready and shows the
 * banner. So the buttons respond only after the slide ends.
 */
using UnityEngine;
using System;

public class SceneTitle : MonoBehaviour
{
    public event Action eventSetting;

    public event Action eventHelp;

    public event Action eventReady;

    bool ready;
	void Start ()
    {
        Camera.main.orthographicSize = 640f;
        Main.playBackground("title");

        Util.fillRectAlignBottom(Util.createPrefab("title/back", this));
        Util.alignRectCenter(Util.createPrefab("title/centerRect", this));
        // These are created without a parent, so the logos are not children of this scene object.
        GameObject logo = Util.createPrefab("title/logo", (GameObject)null);
        GameObject logoback = Util.createPrefab("title/logoback", (GameObject)null);
        Vector3 logoPos1 = Util.deepFind(this, "logoStartRect").transform.position;
        Vector3 logoPos2 = Util.deepFind(this, "logoRect").transform.position;
        Vector3 logobackPos1 = Util.deepFind(this, "logobackStartRect").transform.position;
        Vector3 logobackPos2 = Util.deepFind(this, "logobackRect").transform.position;

        SimpleAnimator anim = Util.createComponent<SimpleAnimator>();
        // Linear interpolation: at rate 0.5 each logo sits halfway between its two marker
        // positions.
        anim.add(2f, delegate(float rate){ 
                logo.transform.position = (1f-rate)*logoPos1 + rate*logoPos2;
                logoback.transform.position = (1f-rate)*logobackPos1 + rate*logobackPos2;
            }
        );
        anim.add(0, delegate(float a){
            Util.alignRectHeader(Util.createPrefab("title/header", this));
            Util.fitRectFooter(Util.createPrefab("title/footer", this), 0, 0, Ad.bannerHeight(), 0);
            InputHandler.registerClick(this, "setting", () => { eventSetting(); } );
            InputHandler.registerClick(this, "sublogo", () => { Application.OpenURL("market://search?q=SAMPLE%20STUDIO"); } );
            InputHandler.registerClick(this, "start", eventReady);
            InputHandler.registerClick(this, "help", eventHelp);
            ready = true;
            Ad.showBanner ();
        });
        anim.play();
	}
}
