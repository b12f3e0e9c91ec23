using System.Globalization;
using System.Text.RegularExpressions;

// The menu jobs, each run from the start with typed commands.
public class MenuTest {
    static readonly string[] toTop = { "wait 3.5", "tap start", "wait 0.1" };


    [Fact]
    public void splashThenTitleSlidesInThenButtonsAndBanner() {
        string output = new GameRun().run("show", "wait 1.5", "show", "wait 2", "show");
        GameRun.inOrder(output, "screen SceneSplash", "screen SceneTitle\ntouch \n", "banner shown", "screen SceneTitle\ntouch setting sublogo start help");
    }

    [Fact]
    public void firstStartTellsTheStoryAndHelpThenLaterStartsGoToTop() {
        GameRun game = new GameRun();
        string output = game.run("wait 3.5", "tap start", "wait 0.1", "show", "tap touch", "wait 0.1", "show",
            "tap right", "tap right", "tap right", "tap right", "tap right", "wait 0.1", "show");
        GameRun.inOrder(output, "screen SceneStory", "text text Deep under the sea, a treasure sleeps.\\nDive", "screen SceneHelp", "screen SceneTop");

        Assert.Contains("screen SceneTop", new GameRun(game.saveDir).run(GameRun.after(toTop, "show")));
    }

    [Fact]
    public void helpWalksPagesOneToFiveAndReturnsToTheTitle() {
        string output = new GameRun().run("wait 3.5", "tap help", "wait 0.1", "show", "tap right", "show", "tap left", "show",
            "tap right", "tap right", "tap right", "tap right", "show", "tap right", "wait 0.1", "show");
        Assert.Equal(new string[] { "Dive", "Steer", "Dive", "Stones" }, Regex.Matches(output, "text title (\\w+)").Select(m => m.Groups[1].Value));
        GameRun.inOrder(output, "text text Your submarine sinks by itself.\\nEvery metre scores 10 points.", "text text Stones buy power-ups.",
            "screen SceneTitle");
    }

    [Fact]
    public void settingsSwitchMusicAndSoundAndTheNextStartAppliesThem() {
        GameRun game = new GameRun();
        game.run("wait 3.5", "tap setting", "wait 0.1");
        foreach (dynamic s in (Array)game.call("UnityEngine.Object", "FindObjectsOfType", game.type("ValueSprite"))) {
            Assert.Equal(1, s.transform.childCount);
        }
        string output = game.run("tap musicOff", "tap soundOff", "show", "tap left", "wait 0.1", "show");
        GameRun.inOrder(output, "switch musicOn 0\nswitch musicOff 1\nswitch soundOn 0\nswitch soundOff 1", "sound click volume 0\n", "screen SceneTitle");
        dynamic saved = game.call("SceneSetting", "loadSetting");
        Assert.True(saved.shake && saved.finger);

        output = new GameRun(game.saveDir).run("wait 3.5", "tap help");
        GameRun.inOrder(output, "music title volume 0\n", "sound click volume 0\n");
    }

    [Fact]
    public void topShowsStonesAndItemsOpensEachScreenAndCreditsTheRewardBalance() {
        GameRun game = GameRun.returning();
        game.call("Profile", "incStone", 7);
        for (int i = 1; i <= 3; i++) {
            game.call("Profile", "incItem", i, i + 3);
        }
        game.type("TapjoyUnity.Tapjoy").GetField("balance").SetValue(null, 30);
        string output = game.run(GameRun.after(toTop, "show", "wait 10.5", "show"));
        GameRun.inOrder(output, "reward balance 30", "reward spent 30", "counter money 37\ncounter num1 4\ncounter num2 5\ncounter num3 6");
        Assert.Equal(3, Regex.Matches(output, "reward balance").Count);
        Assert.Equal(37, game.call("Profile", "getStone"));

        foreach (string button in new string[] { "statistics:SceneStat", "credits:SceneCredits", "shop:SceneShop", "powerup:ScenePowerup", "cheat:SceneCheat" }) {
            string[] b = button.Split(':');
            Assert.Contains("screen " + b[1], game.run("tap " + b[0], "wait 0.1", "show", "tap top", "wait 0.1"));
        }
        Assert.Contains("screen ScenePlay", game.run("tap play", "wait 0.1", "show"));
    }

    [Fact]
    public void statisticsShowTheSavedRecords() {
        GameRun game = GameRun.returning();
        game.call("Profile", "setHidepth", 120);
        game.call("Profile", "setHiscore", 3400);
        game.call("Profile", "incTotalDepth", 500);
        game.call("Profile", "incPlayCount");
        string output = game.run(GameRun.after(toTop, "tap statistics", "wait 0.1", "show", "tap top", "wait 0.1", "show"));
        GameRun.inOrder(output, "screen SceneStat", "counter depth 120\ncounter score 3400\ncounter totaldepth 500\ncounter count 1", "screen SceneTop");
    }

    [Fact]
    public void creditsOpenTheStudioPage() {
        string output = GameRun.returning().run(GameRun.after(toTop, "tap credits", "wait 0.1", "tap web", "tap top", "wait 0.1", "show"));
        GameRun.inOrder(output, "open http://www.studio.example/deepdeepdiver/index.html", "screen SceneTop");
    }

    [Fact]
    public void powerupBuysItemsWithinTheStonesAnd99() {
        GameRun poor = GameRun.returning();
        string output = poor.run(GameRun.after(toTop, "tap powerup", "wait 0.1", "tap i1", "tap buy1", "show"));
        GameRun.inOrder(output, "counter num1 0\ncounter item1 0");
        Assert.Equal(0, poor.call("Profile", "getItem", 1));

        GameRun game = GameRun.returning();
        game.call("Profile", "incStone", 12);
        game.call("Profile", "incItem", 2, 98);
        output = game.run(GameRun.after(toTop, "tap powerup", "wait 0.1", "tap i1", "tap i1", "show", "tap d1", "show", "tap i1", "tap buy1", "tap i2", "show"));
        GameRun.inOrder(output, "counter num1 2", "counter num1 1", "counter money 2\ncounter num1 0\ncounter item1 2\ncounter num2 0\ncounter item2 98");
        Assert.Equal(2, game.call("Profile", "getStone"));
        Assert.Equal(2, game.call("Profile", "getItem", 1));

        GameRun.inOrder(game.run("tap shop", "wait 0.1", "show", "tap top", "wait 0.1", "show"), "screen SceneShop", "screen SceneTop");
    }

    [Fact]
    public void shopPurchasesAnswerUnpaidUnlessATestPays() {
        GameRun game = GameRun.returning();
        string output = game.run(GameRun.after(toTop, "tap shop", "wait 0.1", "tap buy1", "tap tapjoy", "show"));
        GameRun.inOrder(output, "purchase jp.co.telrenor.ddd.005 unpaid", "offers shown", "touch buy1 buy2 buy3 buy4 tapjoy top\ncounter money 0");

        game.call("OnePF.OpenIAB", "payNextPurchase");
        output = game.run("tap buy2", "show", "tap buy2", "show", "tap top", "wait 0.1", "show");
        GameRun.inOrder(output, "purchase jp.co.telrenor.ddd.002 paid", "counter money 35", "purchase jp.co.telrenor.ddd.002 unpaid", "counter money 35", "screen SceneTop");
        Assert.Equal(35, game.call("Profile", "getStone"));
    }

    [Fact]
    public void shopRuleShowsInJapaneseOnly() {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try {
            CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
            string output = GameRun.returning().run(GameRun.after(toTop, "tap shop", "wait 0.1", "tap rule"));
            Assert.Contains("open http://www.sample-games.example/transaction4.html", output);
        } finally {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void cheatSetsItemsAndResetsRecords() {
        GameRun game = GameRun.returning();
        game.call("Profile", "setHiscore", 900);
        game.run(GameRun.after(toTop, "tap cheat", "wait 0.1", "tap 1", "tap 2", "tap 3"));
        Assert.Equal(new object[] { 99, 99, 99 }, Enumerable.Range(1, 3).Select(i => game.call("Profile", "getItem", i)));
        game.run("tap 4", "tap 5");
        Assert.Equal(new object[] { 0, 0, 0 }, Enumerable.Range(1, 3).Select(i => game.call("Profile", "getItem", i)));
        Assert.Equal(0, game.call("Profile", "getHiscore"));
        Assert.Contains("screen SceneTop", game.run("tap top", "wait 0.1", "show"));
    }

    [Fact]
    public void backKeyShowsTheInterstitialAndQuits() {
        string output = GameRun.returning().run(GameRun.after(toTop, "key Escape", "show"));
        GameRun.inOrder(output, "interstitial shown\ninterstitial closed");
        Assert.DoesNotContain("screen", output);
    }
}
