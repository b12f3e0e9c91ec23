public class SmokeTest {
    [Fact]
    public void splashShows() {
        string output = new GameRun().run("show", "quit");
        Assert.Contains("screen SceneSplash", output);
    }
}
