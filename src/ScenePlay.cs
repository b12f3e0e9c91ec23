/*
 * Runs a dive stage. setStage loads a stage and its player, builds the HUD on first use, and wires
 * the player's collision, pick-up, goal and death events. Each frame, Update advances the timer,
 * follows the player with the camera, and turns depth into distance and score. Goal or death stops
 * time and opens a result panel that records the best score and depth in the profile, then leads
 * to the top screen or, after a record, to a high-score panel with share buttons. setStage must
 * run before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class ScenePlay : MonoBehaviour {

    [Serializable]
    private struct Stat {
        public int hiscore;
        public int hidepth;
    }

    public delegate void StageClearHandler();

    public event Action eventTop;
    public event StageClearHandler eventStageClear;
    public event Action eventReplay;
    public event Action<string> eventNext;

    private Stage stage;
    private Canvas canvasUI;

    private SpriteCounter dist;
    private SpriteCounter goal;
    private SpriteCounter timeMin;
    private SpriteCounter timeSec;
    private SpriteCounter score;

    /// <summary>
    /// Elapsed play time in seconds. Update adds the scaled frame time, so the timer stops whenever
    /// timeScale is 0.
    /// </summary>
    private float second;

    private GameObject result;

    private GameObject hp;
    private SpriteCounter[] numItem;

    /// <summary>
    /// The deepest distance already scored in this run, so Update awards points only for new depth.
    /// </summary>
    private int maxdist = 0;
    private bool newRecord;
    /// <summary>
    /// The pick-up handler is kept so that setStage can attach it to each new player once the HUD
    /// exists.
    /// </summary>
    private Action<string> getItem;

    void Start() {
        Ad.requstResult();
        Camera.main.orthographic = true;
    }

    public void setStage(string stageName) {
        if (stage != null) {
            Destroy(stage.gameObject);
        }
        
        // This is half the height of a view 720 units wide; at aspect 0.5625 it is 1280 / 2 = 640.
        Camera.main.orthographicSize = (720.0f / Camera.main.aspect) / 2;
        // The camera starts at the centre of the stage's top screen; y is negative because depth
        // runs downward.
        Camera.main.transform.position = new Vector3(Util.getWidth() / 2, -Util.getHeight() / 2, -100);

        stage = Stage.create(stageName);
        stage.transform.SetParent(transform);

        second = 0;
        maxdist = 0;

        // The UI is built only once; replaying a stage reuses it, replaces the stage, starts the
        // score again and hands the new player the pick-up handler.
        if (canvasUI == null) {
            buildUI();
        } else {
            score.setValue(0, false, false);
            stage.getPlayer().eventGetItem += getItem;
        }
        // The background key is the part of the name before the hyphen, so stage2-3 plays stage2;
        // the name must contain a hyphen.
        Main.switchBackground(stageName.Substring(0, stageName.IndexOf("-")));
        
        // Colliding with an enemy or a rock costs 5 points, an object named with the break prefix
        // costs 10, and any other object costs nothing.
        stage.getPlayer().eventCollision += (obj) => {
            if (obj.name == "enemy" || obj.name.StartsWith("rock")) {
                score.inc(-5, true, false);
            } else if (obj.name.StartsWith("break")) {
                score.inc(-10, true, false);
            }
        };
        stage.getPlayer().eventGoal += clear;
        stage.getPlayer().eventDie += failed;
    }

    private void pause() {
        // Returns while time is already stopped, so a second tap adds no second overlay and the
        // pause menu cannot open over a result panel.
        if (Time.timeScale == 0) {
            return;
        }
        Time.timeScale = 0.0f;

        GameObject pause = Util.createPrefab("ui/pause", canvasUI);
        Util.fitRectCenter(pause, 0, 0, 0, 0);
        pause.transform.localPosition = new Vector3(0, 0, -5);

        InputHandler.registerClick(pause, "resume", () => {
            Time.timeScale = 1;
            Destroy(pause.gameObject);
        });

        InputHandler.registerClick(pause, "replay", () => {
            // Time is restored before replaying, because setStage does not reset timeScale.
            Time.timeScale = 1;
            eventNext(stage.getName());
        });
        InputHandler.registerClick(pause, "exit", exit);
    }

    private void clear() {
        showResult();
    }

    private void failed() {
        Main.playEffect("gameover", 1.0f);
        showResult();
    }

    private void facebook_login() {
        FB.Login(string.Empty, facebook_loginCallBack);
    }

    /// <param name="result">Result of login</param>
    private void facebook_loginCallBack(FBResult result) {
        if (FB.IsLoggedIn) {
            facebook_post();
        };
    }

    private void facebook_post() {
        FB.Feed(
            string.Empty,
            "http://deepdiver.example/get",
            "New Record!",
            string.Empty,
            "I dived " + dist.getValue() + "m deep!!",
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            null,
            null
        );
    }

    /// <summary>
    /// Posts at once when already logged in. Otherwise it initialises the SDK, logs in, and posts
    /// from the login callback only if the login succeeded.
    /// </summary>
    private void facebook() {
        if (!FB.IsLoggedIn) {
            FB.Init(facebook_login, null);
        } else {
            facebook_post();
        }
    }

    private string encodeURL(string url) {
        // EscapeURL encodes spaces as plus signs, and this turns them into %20. A plus sign in the
        // text is unaffected because it was already escaped as %2B.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    private string hiscoreMessage() {
        return "I dived " + dist.getValue() + "m deep!! Deep Deep Diver. http://deepdiver.example/get";
    }

    private void twitter() {
        Application.OpenURL("twitter://post?message=" + encodeURL(hiscoreMessage()));
    }

    private void line() {
        Application.OpenURL("line://msg/text/" + encodeURL(hiscoreMessage()));
    }

    private void whatsapp() {
        Application.OpenURL("whatsapp://send?text=" + encodeURL(hiscoreMessage()));
    }

    private void finishResultAd() {
        // Unsubscribes itself so that one ad dismissal leads to one continuation: a new record
        // opens the high-score panel, otherwise eventTop is raised.
        Ad.eventResultDismiss -= finishResultAd;
        if (newRecord) {
            showHiscore();
        } else {
            eventTop();
        }
    }

    private void showResultAd() {
        Ad.eventResultDismiss += finishResultAd;
        Ad.showResult();
    }

    private void showHiscore() {
        // Replaces the result panel. The stored bests it shows already include this run, because
        // showResult raised them.
        Destroy(result.gameObject);
        Time.timeScale = 0;

        result = Util.createPrefab("ui/result/hiscore", canvasUI);
        Util.fitRectCenter(result, 0, 0, Ad.bannerHeight(), Ad.nendHeight());
        result.transform.localPosition = Vector3.zero;
        Util.deepFind(result, "score").GetComponent<SpriteCounter>().setValue(Profile.getHiscore(), true, true);
        Util.deepFind(result, "depth").GetComponent<SpriteCounter>().setValue(Profile.getHidepth(), true, true);
        Util.deepFind(result, "text").GetComponent<SysFontText>().Text = StrPack.get("share");

        InputHandler.registerClick(canvasUI, "facebook", facebook);
        InputHandler.registerClick(canvasUI, "twitter", twitter);
        InputHandler.registerClick(canvasUI, "line", line);
        InputHandler.registerClick(canvasUI, "whatsapp", whatsapp);
        InputHandler.registerClick(result, "top", eventTop);
    }

    private void showResult() {
        Time.timeScale = 0;

        result = Util.createPrefab("ui/result/result", canvasUI);
        Util.fitRectCenter(result, 0, 0, Ad.bannerHeight(), Ad.nendHeight());
        result.transform.localPosition = Vector3.zero;
        Util.deepFind(result, "depth").GetComponent<SpriteCounter>().inc(dist.getValue(), true, false);
        SpriteCounter rscore = Util.deepFind(result, "score").GetComponent<SpriteCounter>();
        rscore.inc(score.getValue(), true, false);

        // The comparison runs before the profile is updated below; a higher score alone or a
        // deeper dive alone counts as a record.
        newRecord = Profile.getHiscore() < score.getValue() || Profile.getHidepth() < dist.getValue();
        if (newRecord) {
            InputHandler.registerClick(canvasUI, "top", () => {
                showHiscore();
            });
        } else {
            InputHandler.registerClick(canvasUI, "top", eventTop);
        }

        // Counts taps on the ad button, so only the first tap shows the result ad and later taps
        // fall through the switch.
        int adCount = 0;
        InputHandler.registerClick(canvasUI, "ad", () => {
            switch(adCount++) {
                case 0:
                    showResultAd();
                    break;
            }
        });

        // The previous bests are shown before they are overwritten below.
        Util.deepFind(canvasUI, "hiscore").GetComponent<SpriteCounter>().inc(Profile.getHiscore(), true, true);
        Util.deepFind(canvasUI, "hidepth").GetComponent<SpriteCounter>().inc(Profile.getHidepth(), true, true);
        // Each best rises on its own: a score of 300 replaces a stored 250, while a larger stored
        // depth is kept.
        Profile.setHiscore(Math.Max(Profile.getHiscore(), score.getValue()));
        Profile.setHidepth(Math.Max(Profile.getHidepth(), dist.getValue()));
        Profile.incPlayCount();
        Profile.incTotalDepth(dist.getValue());
        Ad.showBanner();
        Ad.showNend();
    }

    private void exit() {
        eventStageClear();
    }

    private void buildUI() {
        float width = Util.getWidth();
        float height = width / Camera.main.aspect;

        Canvas cui = Util.createComponent<Canvas>();
        cui.renderMode = RenderMode.ScreenSpaceCamera;
        cui.worldCamera = Camera.main;
        cui.planeDistance = 20;
        cui.transform.SetParent(transform);
        canvasUI = cui;

        CanvasScaler scaler = cui.gameObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(width, height);

        GameObject header = (GameObject) Instantiate(Resources.Load("ui/ui", typeof(GameObject)));
        header.transform.SetParent(cui.transform);
        Util.scaleRect(header, width, 0);
        header.transform.localPosition = new Vector2(-width / 2, height / 2);

        GameObject footer = Util.createPrefab("ui/footer", (GameObject) null);
        footer.transform.SetParent(cui.transform);
        Util.scaleRect(footer, width, 0);
        footer.transform.localPosition = new Vector2(-width / 2, -height / 2);

        dist = header.transform.FindChild("dist").GetComponent<SpriteCounter>();
        score = Util.deepFind(header, "score").GetComponent<SpriteCounter>();
        timeMin = header.transform.FindChild("timeback").FindChild("min").GetComponent<SpriteCounter>();
        timeSec = header.transform.FindChild("timeback").FindChild("sec").GetComponent<SpriteCounter>();

        InputHandler.registerClick(header, "stop", pause);
        // Pressing the slow control slows the player, and the other two callbacks both end the
        // slowdown.
        InputHandler.registerMouseEvent(this, "slow", () => {
            stage.getPlayer().slow();
        }, () => {
            stage.getPlayer().slowOver();
        }, () => {
            stage.getPlayer().slowOver();
        });

        hp = Util.deepFind(this, "hp");
        numItem = new SpriteCounter[5];
        // The item name passed to useItem is looked up at idx + 1: slot 1 uses item2, slot 2 uses
        // item4 and slot 3 uses item3. These match the pick-ups credited to those slots below.
        string[] itemsName = {"", "", "item2", "item4", "item3"};
        for (int i = 1; i <= 3; i++) {
            SpriteCounter counter = numItem[i] = Util.deepFind(this, "num" + i).GetComponent<SpriteCounter>();
            numItem[i].setValue(Profile.getItem(i), false, false);
            int idx = i;
            InputHandler.registerClick(this, "icon" + i, () => {
                // An item is used only if one is owned and the player is alive. The stage is read
                // at click time, so the handler still works after setStage swaps the stage.
                if (Profile.getItem(idx) > 0 && !stage.getPlayer().isDead) {
                    stage.getPlayer().useItem(itemsName[idx + 1]);
                    Profile.incItem(idx, -1);
                    counter.inc(-1, true, false);
                }
            }); 
        }
        // An item1 pick-up takes effect at once. The other pick-ups play a sound and add one use
        // to the profile slot that the matching icon spends.
        stage.getPlayer().eventGetItem += getItem = (obj) => {
            switch (obj) {
                case "item1":
                    stage.getPlayer().useItem(obj);
                    break;
                case "item2":
                    Main.playEffect("cure", 1);
                    Profile.incItem(1, 1);
                    Util.deepFind(this, "num1").GetComponent<SpriteCounter>().setValue(Profile.getItem(1), false, false);
                    break;
                case "item3":
                    Main.playEffect("fist", 1);
                    Profile.incItem(3, 1);
                    Util.deepFind(this, "num3").GetComponent<SpriteCounter>().setValue(Profile.getItem(3), false, false);
                    break;
                case "item4":
                    Main.playEffect("drill", 1);
                    Profile.incItem(2, 1);
                    Util.deepFind(this, "num2").GetComponent<SpriteCounter>().setValue(Profile.getItem(2), false, false);
                    break;
            }
        };
    }

    // Update is called once per frame
    void Update() {
        second += Time.deltaTime;
        // The cast applies before the division: 125.7 seconds becomes 125, shown as 2 minutes and
        // 5 seconds.
        int second1 = (int) second / 60;
        int second2 = (int) second % 60;
        timeMin.setValue(second1, false, false);
        timeSec.setValue(second2, false, false);

        Vector2 pos = stage.playerPos();
        Camera cam = Camera.main;
        Vector3 tPos = cam.transform.position;
        // The camera follows the player's depth but stays between the stage's top and bottom
        // screens. With a screen height of 1280 and a stage height of 5000, y is held between -640
        // and -4360.
        tPos.y = Math.Min(-Util.getHeight() / 2, -pos.y);
        tPos.y = Math.Max(-stage.getHeight() + Util.getHeight() / 2, tPos.y);
        cam.transform.position = tPos;

        hp.transform.localScale = new Vector3(stage.getPlayer().getHP(), 1, 1);

        // Distance is depth times 25 per 1280 units, so a y of 2560 gives 50; it never drops below
        // 0.
        dist.setValue(Math.Max(0, (int)(((pos.y) / 1280.0f) * 250 / 10)), false, false);
        if (!stage.getPlayer().isGoal && maxdist < dist.getValue()) {
            // Adds 10 points per unit of new maximum distance, so moving from 48 to 50 adds 20. No
            // points are added after the goal.
            score.inc((dist.getValue() - maxdist) * 10, true, false);
            maxdist = dist.getValue();
        }
    }
    
}
