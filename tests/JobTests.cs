using Xunit;

public class JobTests
{
    [Fact]
    public void Start_ShowsLoadingThenTitleAndAsksForConsentOnFirstLaunch()
    {
        using var game = new Session();
        Assert.Contains("LoadingPanel", game.Run("show"));
        string title = game.Run("wait 3", "show");
        Assert.Contains("run None, ui Title, title Title", title);
        Assert.Contains("PlayButton: Play", title);
        Assert.Contains("AcceptButton", title);
        Assert.DoesNotContain("LoadingPanel", title);
    }
}
