using System.Text.RegularExpressions;

// The play jobs, each run from the start with typed commands, and the rules they rest on.
public class PlayTest {
    static readonly string[] toPlay = { "wait 3.5", "tap start", "wait 0.1", "tap play", "wait 0.1" };

    static int counter(string output, string name) {
        MatchCollection found = Regex.Matches(output, "counter " + name + " (\\d+)");
        return int.Parse(found[found.Count - 1].Groups[1].Value);
    }

    static int counterOf(GameRun game, string name) {
        return GameRun.field(game.find("ScenePlay"), name).getValue();
    }

    // Stops the sea making more (a disabled stage's coroutines wait) and takes away its fish and pick-ups,
    // so that nothing else meets the submarine.
    static dynamic calmSea(GameRun game) {
        game.find("RandomStage").enabled = false;
        foreach (dynamic e in (Array)game.call("UnityEngine.Object", "FindObjectsOfType", game.type("Enemy"))) {
            game.call("UnityEngine.Object", "DestroyImmediate", e.gameObject);
        }
        foreach (dynamic c in (Array)game.call("UnityEngine.Object", "FindObjectsOfType", game.type("UnityEngine.Collider2D"))) {
            if (c != null && c.gameObject.name.StartsWith("item")) {
                game.call("UnityEngine.Object", "DestroyImmediate", c.gameObject);
            }
        }
        return game.find("Submarine");
    }

    // Runs until the submarine may be hurt again.
    static void waitImmunityOut(GameRun game, dynamic sub) {
        for (int i = 0; i < 200 && sub.isDamaged; i++) {
            game.frames(1);
        }
    }

    [Fact]
    public void playCountsUpSteersSlowsAndUsesItems() {
        GameRun game = GameRun.returning();
        for (int i = 1; i <= 3; i++) {
            game.call("Profile", "incItem", i, 2);
        }
        string output = game.run(GameRun.after(toPlay, "wait 1.5", "show"));
        Assert.Contains("music stage", output);
        Assert.True(counter(output, "sec") >= 1 && counter(output, "dist") > 0 && counter(output, "score") > 0, output);

        dynamic sub = calmSea(game);
        float x = sub.transform.position.x;
        game.run("hold LeftArrow", "wait 0.5", "release LeftArrow");
        Assert.True(sub.transform.position.x < x);
        x = sub.transform.position.x;
        game.run("tilt 0.8", "wait 1.5", "tilt 0");
        Assert.True(sub.transform.position.x > x);

        game.run("down slow", "wait 2.5");
        float y = sub.transform.position.y;
        game.run("wait 0.5");
        Assert.Equal(y, (float)sub.transform.position.y, 0);
        game.run("up", "wait 0.5");
        Assert.True(sub.transform.position.y < y);

        // A pick-up on the way may have added to a slot already.
        int[] held = { 0, (int)game.call("Profile", "getItem", 1), (int)game.call("Profile", "getItem", 2), (int)game.call("Profile", "getItem", 3) };
        output = game.run("tap icon1", "tap icon2", "tap icon3", "point 360 200", "wait 0.1", "show");
        GameRun.inOrder(output, "sound cure", "sound drill", "sound fist", "sound fistShot",
            "counter num1 " + (held[1] - 1) + "\ncounter num2 " + (held[2] - 1) + "\ncounter num3 " + (held[3] - 1));
    }

    [Fact]
    public void pauseResumesReplaysAndExits() {
        GameRun game = GameRun.returning();
        string output = game.run(GameRun.after(toPlay, "wait 2", "tap stop", "show", "wait 2", "show", "tap resume", "wait 1.2", "show"));
        Assert.Contains("touch stop icon1 icon2 icon3 slow resume replay exit", output);
        MatchCollection sec = Regex.Matches(output, "counter sec (\\d+)");
        Assert.Equal(sec[0].Groups[1].Value, sec[1].Groups[1].Value);
        Assert.True(int.Parse(sec[2].Groups[1].Value) > int.Parse(sec[1].Groups[1].Value));

        output = game.run("tap stop", "tap replay", "wait 0.5", "show");
        Assert.Equal(0, counter(output, "sec"));
        Assert.Contains("screen SceneTop", game.run("tap stop", "tap exit", "wait 0.1", "show"));
    }

    [Fact]
    public void deathShowsTheResultAndSavesTheRecords() {
        GameRun game = GameRun.returning();
        game.run(GameRun.after(toPlay, "wait 2"));
        calmSea(game).damage(10);
        string output = game.run("wait 2", "show");
        int depth = counter(output, "depth"), score = counter(output, "score");
        GameRun.inOrder(output, "sound gameover", "touch stop icon1 icon2 icon3 slow top ad", "counter hiscore 0\ncounter hidepth 0");
        Assert.True(depth > 0 && score > 0);
        Assert.Equal(score, game.call("Profile", "getHiscore"));
        Assert.Equal(depth, game.call("Profile", "getHidepth"));
        Assert.Equal(1, game.call("Profile", "getPlayCount"));
        Assert.Equal(depth, game.call("Profile", "getTotalDepth"));
        Assert.Contains("touch stop icon1 icon2 icon3 slow facebook twitter line whatsapp top", game.run("tap ad", "wait 0.1", "show"));
    }

    [Fact]
    public void recordPanelSharesTheDepth() {
        GameRun game = GameRun.returning();
        game.run(GameRun.after(toPlay, "wait 2"));
        calmSea(game).damage(10);
        string output = game.run("wait 2", "tap top", "wait 0.1", "show", "tap facebook", "tap twitter", "tap line", "tap whatsapp",
            "tap top", "wait 0.1", "tap statistics", "wait 0.1", "show");
        int depth = counter(output, "depth");
        string message = "I%20dived%20" + depth + "m%20deep!!%20Deep%20Deep%20Diver.%20http%3A%2F%2Fdeepdiver.example%2Fget";
        GameRun.inOrder(output, "text text New record! Share it with your friends.",
            "facebook signed in\nfacebook post New Record! I dived " + depth + "m deep!!", "open twitter://post?message=" + message,
            "open line://msg/text/" + message, "open whatsapp://send?text=" + message, "screen SceneStat", "counter depth " + depth);
    }

    [Fact]
    public void hitsCostScoreAndLifeOnceImmunityIsOut() {
        GameRun game = GameRun.returning();
        game.run(GameRun.after(toPlay, "wait 2"));
        dynamic sub = calmSea(game), fish = null;
        foreach (string what in new string[] { "rock:5:2", "break:10:3", "enemy:5:1" }) {
            string[] w = what.Split(':');
            sub.useItem("item2");
            waitImmunityOut(game, sub);
            int score = counterOf(game, "score"), dist = counterOf(game, "dist");
            float hp = sub.getHP();
            dynamic placed;
            if (w[0] == "enemy") {
                placed = fish = game.call("Enemy", "create", sub.transform.position.x, sub.transform.position.y, 0f, 0f, "fish2", 0, game.vector(0, 1), 100f, sub, null);
            } else {
                placed = game.prefab(w[0] == "rock" ? "map/prefab/rockl0u" : "map/prefab/breakl0");
                placed.transform.position = sub.transform.position;
            }
            game.frames(1);
            Assert.Equal(score + 10 * (counterOf(game, "dist") - dist) - int.Parse(w[1]), counterOf(game, "score"));
            Assert.Equal(hp - int.Parse(w[2]) / 10f, (float)sub.getHP(), 3);
            Assert.True(sub.isDamaged);
        }
        Assert.False(fish.collider2D.enabled);

        // Still damaged: a rock costs score but no life.
        float before = sub.getHP();
        game.prefab("map/prefab/rockr1d").transform.position = sub.transform.position;
        game.frames(1);
        Assert.Equal(before, (float)sub.getHP());

        dynamic scoreCounter = GameRun.field(game.find("ScenePlay"), "score");
        scoreCounter.setValue(-5, false, false);
        Assert.Equal(0, scoreCounter.getValue());
    }

    [Fact]
    public void aStageSetAgainOnThePlayScreenScoresAfreshAndTakesPickUps() {
        GameRun game = GameRun.returning();
        game.run(GameRun.after(toPlay, "wait 2"));
        game.call(game.find("ScenePlay"), "setStage", "stage1-6");
        dynamic stage = game.find("RandomStage"), sub = calmSea(game);
        game.run("wait 1");
        Assert.True(counterOf(game, "dist") > 0);
        Assert.Equal(10 * counterOf(game, "dist"), counterOf(game, "score"));
        game.call(stage, "createItem", 1, (float)sub.transform.position.x, (float)sub.transform.position.y);
        game.frames(1);
        Assert.Equal(1, game.call("Profile", "getItem", 1));
    }

    [Fact]
    public void pickUpsFillTheirSlotsAndRepairHeals() {
        GameRun game = GameRun.returning();
        game.run(toPlay);
        dynamic stage = game.find("RandomStage"), sub = calmSea(game);
        foreach (int kind in new int[] { 1, 2, 3 }) {
            game.call(stage, "createItem", kind, (float)sub.transform.position.x, (float)sub.transform.position.y);
            game.frames(1);
        }
        // Items 2, 3 and 4 fill slots 1, 3 and 2.
        Assert.Equal(new object[] { 1, 1, 1 }, Enumerable.Range(1, 3).Select(i => game.call("Profile", "getItem", i)));
        Assert.Contains("counter num1 1\ncounter num2 1\ncounter num3 1", game.run("show"));

        sub.damage(6);
        game.call(stage, "createItem", 0, (float)sub.transform.position.x, (float)sub.transform.position.y);
        game.frames(1);
        Assert.Equal(0.9f, (float)sub.getHP(), 3);
        Assert.Equal(1, game.call("Profile", "getItem", 1));
    }

    [Fact]
    public void damageMakesImmuneForAWhileAndDeathEndsThePlay() {
        GameRun game = GameRun.returning();
        game.call("Profile", "incItem", 1, 3);
        game.run(toPlay);
        dynamic sub = calmSea(game);
        Assert.True(sub.damage(1));
        Assert.False(sub.damage(1));
        Assert.Equal(0.9f, (float)sub.getHP(), 3);
        game.frames(95);
        Assert.False(sub.isDamaged);

        Assert.True(sub.damage(20));
        Assert.True(sub.isDead);
        Assert.Equal(0f, (float)sub.getHP());
        string output = game.run("tap icon1", "wait 1.6", "show");
        Assert.Equal(3, game.call("Profile", "getItem", 1));
        GameRun.inOrder(output, "sound gameover", "touch stop icon1 icon2 icon3 slow top ad");
    }

    [Fact]
    public void resultKeepsBetterRecordsAndAddsThePlay() {
        GameRun game = GameRun.returning();
        game.call("Profile", "setHiscore", 100000);
        game.call("Profile", "setHidepth", 100000);
        game.call("Profile", "incTotalDepth", 1000);
        game.run(GameRun.after(toPlay, "wait 1"));
        calmSea(game).damage(10);
        string output = game.run("wait 2", "show", "tap top", "wait 0.1", "show");
        int depth = counter(output, "depth");
        GameRun.inOrder(output, "counter hiscore 100000\ncounter hidepth 100000", "screen SceneTop");
        Assert.Equal(100000, game.call("Profile", "getHiscore"));
        Assert.Equal(100000, game.call("Profile", "getHidepth"));
        Assert.Equal(1, game.call("Profile", "getPlayCount"));
        Assert.Equal(1000 + depth, game.call("Profile", "getTotalDepth"));
    }

    [Fact]
    public void bossAttacksHurtTheSubmarineAndLeaveTheScreen() {
        GameRun game = GameRun.returning();
        game.run(toPlay);
        dynamic sub = calmSea(game);
        sub.slow();
        foreach (string attack in new string[] { "stone", "spray", "sonic" }) {
            sub.useItem("item2");
            waitImmunityOut(game, sub);
            dynamic made;
            if (attack == "spray") {
                made = game.prefab("object/attack/2/attack").GetComponent(game.type("SprayAttack"));
                made.setDirection(game.vector(1, 0));
            } else {
                made = ((dynamic)Activator.CreateInstance(game.type("UnityEngine.GameObject"))).AddComponent(game.type(attack == "stone" ? "attackStone" : "SonicAttack"));
                if (attack == "sonic") {
                    made.direction = game.vector(1, 0);
                }
            }
            made.transform.position = sub.transform.position;
            game.frames(2);
            Assert.Equal(0.9f, (float)sub.getHP(), 3);
            if (attack == "sonic") {
                // Each segment comes one step (720 / 160) further on than the one before.
                game.frames(30);
                float[] xs = ((System.Collections.IEnumerable)GameRun.field(made, "que")).Cast<dynamic>().Select(g => (float)g.transform.position.x).ToArray();
                Assert.True(xs.Length > 2);
                for (int i = 1; i < xs.Length; i++) {
                    Assert.Equal(4.5f, xs[i] - xs[i - 1], 3);
                }
            }
            game.frames(600);
            Assert.Null(game.find(attack == "stone" ? "attackStone" : attack == "spray" ? "SprayAttack" : "SonicAttack"));
        }
    }

    [Fact]
    public void seaAreasEnemiesAndABossComeAsTheSubmarineDives() {
        GameRun game = GameRun.returning();
        string output = game.run(toPlay);
        // The first section is in the first sea area.
        Assert.Equal(0, GameRun.field(game.find("RandomStage"), "worldIndex"));
        dynamic sub = game.find("Submarine");
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < 90 && !(seen.Any(s => s.StartsWith("boss")) && output.Contains("music stage3")); i++) {
            sub.useItem("item5");
            output += game.frames(60);
            foreach (object e in (Array)game.call("UnityEngine.Object", "FindObjectsOfType", game.type("Enemy"))) {
                seen.Add(GameRun.field(e, "type"));
            }
        }
        output += game.frames(120);
        Assert.Contains(seen, s => s.StartsWith("boss"));
        Assert.Contains(seen, s => !s.StartsWith("boss"));
        GameRun.inOrder(output, "music stage1", "music stage2", "music stage3");
    }
}
