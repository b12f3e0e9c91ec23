/*
 * Tests of persistence drive a GameRun harness, calling game members by class and method name and
 * checking what they return. A run built from another run's saveDir reads the files the first one
 * left there, so state carries between runs only through that directory. The tests cover the
 * profile save, a damaged save, item count bounds, the settings file and the localized string
 * table.
 */
using System.Globalization;

// The files and tables the jobs rest on: the save, the settings and the string table.
public class SaveTest {
    [Fact]
    public void saveIsWrittenAndReadBack() {
        GameRun first = new GameRun();
        first.call("Profile", "incStone", 12);
        first.call("Profile", "incItem", 2, 3);
        first.call("Profile", "setHiscore", 450);
        first.call("Profile", "incPlayCount");

        // No save call is made, so these checks pass only if the first run's calls already left
        // their data in saveDir.
        GameRun again = new GameRun(first.saveDir);
        Assert.Equal(12, again.call("Profile", "getStone"));
        Assert.Equal(3, again.call("Profile", "getItem", 2));
        Assert.Equal(450, again.call("Profile", "getHiscore"));
        Assert.Equal(1, again.call("Profile", "getPlayCount"));

        // Records reset first thing after a start keep the stones and items.
        GameRun reset = new GameRun(first.saveDir);
        reset.call("Profile", "reset");
        Assert.Equal(0, reset.call("Profile", "getHiscore"));
        Assert.Equal(12, reset.call("Profile", "getStone"));
        Assert.Equal(3, reset.call("Profile", "getItem", 2));
    }

    [Fact]
    public void missingOrDamagedSaveStartsAfresh() {
        GameRun missing = new GameRun();
        Assert.Equal(0, missing.call("Profile", "getStone"));
        Assert.True((bool)missing.call("Profile", "isFirst"));

        GameRun damaged = new GameRun();
        // Nine arbitrary bytes replace the save file; reads must then give zero and first-start
        // state rather than throw.
        File.WriteAllBytes(Path.Combine(damaged.saveDir, ".savexx"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        Assert.Equal(0, damaged.call("Profile", "getItem", 3));
        Assert.True((bool)damaged.call("Profile", "isFirst"));
    }

    [Fact]
    public void itemCountsStayWithinZeroAnd99() {
        GameRun game = new GameRun();
        // Worked bounds: 0 + 150 is held at 99, then 99 - 200 is held at 0.
        game.call("Profile", "incItem", 1, 150);
        Assert.Equal(99, game.call("Profile", "getItem", 1));
        game.call("Profile", "incItem", 1, -200);
        Assert.Equal(0, game.call("Profile", "getItem", 1));
    }

    [Fact]
    public void settingsUnderAnotherHeaderGiveTheDefaults() {
        GameRun game = new GameRun();
        // A "config" header and four false flags must be ignored, so the title music keeps its
        // default volume of 0.5.
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(game.saveDir, ".config")))) {
            w.Write("config");
            w.Write(false);
            w.Write(false);
            w.Write(false);
            w.Write(false);
        }
        Assert.Contains("music title volume 0.5", game.run("wait 2", "quit"));
    }

    [Fact]
    public void stringTableReadsQuotedFieldsAndFallsBackToTraditionalChinese() {
        GameRun game = new GameRun();
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try {
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // Embedded quotes and the line break inside the quoted field must survive reading.
            Assert.Equal("Deep under the sea, a treasure sleeps.\nDive, dodge the fish and the rocks, and go \"deeper\" than anyone!",
                game.call("StrPack", "get", "story"));
            Assert.Equal("Tap a slot: heal, drill or fist.", game.call("StrPack", "get", "helptext3_2"));

            CultureInfo.CurrentUICulture = new CultureInfo("zh-TW");
            Assert.Equal("新紀錄！和朋友分享吧。", game.call("StrPack", "get", "share"));
            // French has no text of its own here, so the Traditional Chinese entry is returned.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Assert.Equal("新紀錄！和朋友分享吧。", game.call("StrPack", "get", "share"));
        } finally {
            // CurrentUICulture is shared state, so it is put back even when an assertion fails.
            CultureInfo.CurrentUICulture = culture;
        }
    }
}
