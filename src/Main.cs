using UnityEngine;
using System;
using System.Collections;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Security.Cryptography;

public class Main : MonoBehaviour {
    public static Main mainObj;
    public static AudioSource mainAudio, effectAudio;

    private static float mainVolume = 1;
    private static float effectVolume = 1;
    public static void setMainVolume(float v) {
        mainVolume = v * 0.5f;
        mainAudio.volume = v * 0.5f;
    }
    public static void setEffectVolume(float v) {
        effectVolume = v;
    }

    public static void playEffect (string clip, float volume = 1)
    {
        effectAudio.PlayOneShot((AudioClip)Resources.Load("sound/effect/" + clip, typeof(AudioClip)), effectVolume * volume * 0.5f);
    }

    static bool isSwitching = false;
    IEnumerator switchCoroutine(object parm) {
        string clip = (string)parm;
        {
            float t = 1;
            while (t > 0) {
                mainAudio.volume = mainVolume * t;
                yield return null;
                t -= Time.deltaTime;
            }
        }
        mainAudio.clip = (AudioClip)Resources.Load("sound/background/" + clip, typeof(AudioClip));
        mainAudio.loop = true;
        mainAudio.Play();
        {
            float t = 0;
            while (t < 1) {
                mainAudio.volume = mainVolume * t;
                yield return null;
                t += Time.deltaTime;
            }
        }
        isSwitching = false;
    }

    public static void switchBackground (string clip)
    {
        isSwitching = true;
        mainObj.StopCoroutine("switchCoroutine");
        mainObj.StartCoroutine("switchCoroutine", clip);
    }

    public static void stopBackground () {
        mainAudio.Stop();
    }

    public static void playBackground (string clip)
    {
        if (mainAudio.clip == null || mainAudio.clip.name != clip || isSwitching) {
            mainObj.StopCoroutine("switchCoroutine");
            mainAudio.volume = mainVolume;
            mainAudio.clip = (AudioClip)Resources.Load("sound/background/" + clip, typeof(AudioClip));
            mainAudio.loop = true;
            mainAudio.Play();
            isSwitching = false;
        }
    }

    MonoBehaviour nowScene;
    T changeScene<T> () where T : MonoBehaviour {
        Ad.closeBanner();
        Ad.closeNend();
        if (nowScene != null) {
            Destroy(nowScene.gameObject);
        }
        foreach (GameObject o in FindObjectsOfType(typeof(GameObject))) {
            if (o.tag == "Untagged") {
                Destroy(o);
            }
        }
        InputHandler.cancelAllMouseClick();
        Time.timeScale = 1;
        T component = Util.createComponent<T>();
        nowScene = component;
        return component;
    }

    public GoogleAnalyticsV3 anylytic;

    void Start () {
        anylytic.StartSession();
        anylytic.DispatchHits();
        anylytic.StopSession();

        RandomStage.preload();
        Ad.RequestBanner();
        Ad.RequestInterstitial();
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        mainObj = this;
        mainAudio = GameObject.FindGameObjectWithTag("MainAudio").GetComponent<AudioSource>();
        effectAudio = GameObject.FindGameObjectWithTag("effectAudio").GetComponent<AudioSource>();
        SceneSetting.applySetting();
        splash();
    }

    void powerup () {
        ScenePowerup scene = changeScene<ScenePowerup>();
        scene.eventTop += top;
        scene.eventShop += shop;
    }

    void shop() {
        SceneShop scene = changeScene<SceneShop>();
        scene.eventTop += top;
    }

    void stat() {
        SceneStat scene = changeScene<SceneStat>();
        scene.eventTop += top;
    }

    void credits () {
        SceneCredits scene = changeScene<SceneCredits>();
        scene.eventTop += top;
    }

    void splash () {
        SceneSplash scene = changeScene<SceneSplash>();
        scene.eventReady += playTitle;
    }

    void top () {
        SceneTop scene = changeScene<SceneTop>();
        scene.eventPlay += () => playStage("stage1-6");
        scene.eventShop += shop;
        scene.eventStatistics += stat;
        scene.eventCredits += credits;
        scene.eventPowerup += powerup;
        scene.eventCheat += cheat;
    }

    void cheat() {
        SceneCheat scene = changeScene<SceneCheat>();
        scene.eventTop += top;
    }

    void playTest () {
        playStage("item/test");
    }

    void playTitle () {
        SceneTitle scene = changeScene<SceneTitle>();
        if (!Profile.isFirst()) {
            scene.eventReady += top;
        } else {
            scene.eventReady += story;
        }
        scene.eventSetting += goSetting;
        scene.eventHelp += () => help(playTitle);
    } 

    void help (Action action) {
        SceneHelp scene = changeScene<SceneHelp>();
        scene.eventFinish += action;
    }

    void story () {
        SceneStory scene = changeScene<SceneStory>();
        scene.eventTouch += () => help(top);
    }

    void goSetting() {
        SceneSetting scene = changeScene<SceneSetting>();
        scene.eventBack += playTitle;
    }

    void selectStage () {
        SceneSelect scene = changeScene<SceneSelect>();
        scene.selectedEvent += (string stage) => playStage(stage);
        scene.backEvent += () => playTitle();
    }

    void playStage (string stage) {
        ScenePlay scene = changeScene<ScenePlay>();
        scene.eventTop += top;
        scene.setStage(stage);
        scene.eventStageClear += () => top();
        scene.eventReplay += () => playStage(stage);
        scene.eventNext += (string next) => playStage(next);
    }

    void buyItem () {
        SceneBuyItem scene = changeScene<SceneBuyItem>();
        scene.eventLeft += playTitle;
        scene.eventRight += () => playStage("stage1-6");
        scene.eventBuyStone += buyStone;
    }

    void buyStone() {
        SceneStone scene = changeScene<SceneStone>();
        scene.eventLeft += buyItem;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Ad.showInterstitial();
        }
    }
}
