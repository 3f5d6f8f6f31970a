using Xunit;

public class SmokeTests
{
    [Fact]
    public void PlayStartsTheLastLevel()
    {
        Game.Start();
        Game.Run("call DataDisplay ClickPlay");
        Assert.Equal("lv1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(4, Prefs.CurPower);
    }
}
