using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void TheGameStartsOnTheMainPageWithTheHeader()
    {
        string screen = Screen;
        Assert.Contains("page: Menu_Main", screen);
        Assert.Contains("Menu_Header/TxtCoin: 500", screen);
        Assert.Contains("Menu_Header/TxtStar: 0", screen);
    }
}
