using Xunit;

public class MenuTests
{
    [Fact]
    public void newGameStartsFromTheMenu()
    {
        var shown = Play.start("click NewGameBtn\nclick StartGameBtn\nshow");
        Assert.Contains("MessageTxt: Welcome...", shown);
        Assert.Equal(20, GameConf.instance.mapSize);
    }
}
