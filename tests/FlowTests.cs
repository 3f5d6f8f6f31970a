using System.Collections.Specialized;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FlowTests
{
    static void Run(params string[] commands)
    {
        foreach (var command in commands) Game.Run(command);
    }

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Throws rather than returning null when the object is inactive or missing, since Game.Active
    /// then gives null and GetComponent is called on a null reference.
    /// </summary>
    static string Shown(string path) => Game.Active(path).GetComponent<Text>().text;

    /// <summary>
    /// Looks only at events after index from and takes the last one with that name, so a repeated
    /// event gives its latest values; null when none was sent, which the callers' ?[] turns into a
    /// null parameter.
    /// </summary>
    static NameValueCollection Sent(string eventName, int from) =>
        Game.server.events.Skip(from).LastOrDefault(e => e["EventName"] == eventName);

    // A new game with a user id at the server; returns the count of events sent so far.
    static int Begin()
    {
        Game.Start();
        // The count is taken after the wait, so the start-up events are left out of every later
        // Sent lookup.
        Run("wait 1.5");
        return Game.server.events.Count;
    }

    // Play lv1 and drop the cat onto Figure1.
    static void DropCat() => Run("call DataDisplay ClickPlay", "key left", "wait 1");

    [Fact]
    public void MainMenuShowsProgressAndPlaySpendsPower()
    {
        Game.Start();
        PlayerPrefs.SetInt("totalScore", 120);
        PlayerPrefs.SetString("last", "lv3");
        Run("load MainMenu");
        Assert.Equal("120", Shown("Menu/totalScore"));
        Assert.Equal("LEVEL 3", Shown("Menu/currentLevel"));

        // One play costs one power; a new game holds 5, so 4 remains.
        Run("call DataDisplay ClickPlay");
        Assert.Equal("lv3", Scene);
        Assert.Equal(4, Prefs.CurPower);

        // lv13 opens chapter 2, which is still locked here, so Play goes to the Levels list
        // instead and charges nothing.
        PlayerPrefs.SetString("last", "lv13");
        Run("load MainMenu", "call DataDisplay ClickPlay");
        Assert.Equal("Levels", Scene);
        Assert.Equal(4, Prefs.CurPower);
    }

    [Fact]
    public void LevelListShowsChaptersStarsAndLocks()
    {
        int from = Begin();
        // Stored values are stars plus one: 4 lights all three stars of lv1, and 1 marks lv4 as
        // open with none lit; a level with no value stays locked.
        int[] stored = { 4, 3, 2, 1 };
        for (int i = 0; i < stored.Length; i++) PlayerPrefs.SetInt("lv" + (i + 1), stored[i]);
        Run("load Levels");
        // Twelve levels per chapter: (k - 1) / 12 + 1 puts lv12 in chapter 1, lv13 in chapter 2
        // and lv25 in chapter 3.
        string Icon(int k) => $"LevelList/Mask/Content/{(k - 1) / 12 + 1}/level/lv{k}";
        for (int k = 1; k <= 35; k++) Assert.NotNull(Game.Active(Icon(k)));
        // 35 levels in all: chapter 3 holds lv25 to lv35 and there is no lv36.
        Assert.Null(Game.Active("LevelList/Mask/Content/3/level/lv36"));
        for (int k = 1; k <= 4; k++)
            for (int s = 1; s <= 3; s++)
            {
                // Star s is lit when s is below the stored value and dark otherwise, so for lv2
                // (stored 3) stars 1 and 2 are lit and star 3 is dark.
                Assert.Equal(s < stored[k - 1], Game.Active($"{Icon(k)}/info/star{s}Light") != null);
                Assert.Equal(s >= stored[k - 1], Game.Active($"{Icon(k)}/info/star{s}Dark") != null);
            }
        Assert.Null(Game.Active(Icon(4) + "/lock"));
        Assert.NotNull(Game.Active(Icon(5) + "/lock"));
        Assert.Null(Game.Active(Icon(5) + "/info"));
        // Only lv2, with two of three stars, expects the redTips mark; lv1 with all three and lv3
        // with one do not.
        Assert.Null(Game.Active(Icon(1) + "/redTips"));
        Assert.NotNull(Game.Active(Icon(2) + "/redTips"));
        Assert.Null(Game.Active(Icon(3) + "/redTips"));
        // The total is 3 + 2 + 1 + 0 = 6, and the chapter 2 lock shows it against the 21 needed.
        Assert.Equal("6", Shown("LevelList/starsText"));
        Assert.Equal("6/21", Shown("LevelList/Mask/Content/2/suo/stars/number"));
        Assert.NotNull(Game.Active("LevelList/Mask/Content/3/suo1"));

        // The slider and the list's position mirror each other: setting the slider moves the list
        // at once, while a move of the list reaches the slider only after the next frame, hence
        // the short wait.
        var list = Game.Find<ScrollFix>();
        // 1 is the top of the list.
        Assert.Equal(1, list.content.verticalNormalizedPosition);
        list.slider.value = 0.3f;
        Assert.Equal(0.3f, list.content.verticalNormalizedPosition, 3);
        list.content.verticalNormalizedPosition = 0.8f;
        Run("wait 0.02");
        Assert.Equal(0.8f, list.slider.value, 3);

        // The toast text and the ModuleName are asserted exactly as the game spells them.
        Run("call ScrollFix ClickBuy");
        Assert.Equal("Loding...", Shown("fixedManger(Clone)/toast/message"));
        Assert.Equal("LevelsScence", Sent("ClickBuy", from)?["ModuleName"]);

        // Seven levels at three stars each give 21 stars, enough to open chapter 2; chapter 3's
        // lock then shows 21 of its 60.
        for (int k = 1; k <= 7; k++) PlayerPrefs.SetInt("lv" + k, 4);
        Run("load Levels");
        Assert.Equal(2, Prefs.CurUnLockBigLevel);
        Assert.Null(Game.Active("LevelList/Mask/Content/2/suo"));
        Assert.Equal("21/60", Shown("LevelList/Mask/Content/3/suo/stars/number"));
    }

    [Fact]
    public void LevelLoaderResolvesNamesAndChargesLevelsOnly()
    {
        Game.Start();
        PlayerPrefs.SetString("last", "lv4");
        // LoadLevel takes scene names and the words last, this and next. With last set to lv4,
        // power runs 5 to 4 (last), to 3 (this replays lv4) and to 2 (next goes to lv5); the list,
        // settings and menu scenes cost nothing.
        Run("call LevelLoader LoadLevel last");
        Assert.Equal(("lv4", 4), (Scene, Prefs.CurPower));
        Run("call LevelLoader LoadLevel this");
        Assert.Equal(("lv4", 3), (Scene, Prefs.CurPower));
        Run("call LevelLoader LoadLevel next");
        Assert.Equal(("lv5", 2), (Scene, Prefs.CurPower));
        Run("call LevelLoader LoadLevel Levels");
        Assert.Equal(("Levels", 2), (Scene, Prefs.CurPower));
        Run("call LevelLoader LoadLevel Settings");
        Assert.Equal(("Settings", 2), (Scene, Prefs.CurPower));
        Run("call LevelLoader LoadLevel MainMenu");
        Assert.Equal(("MainMenu", 2), (Scene, Prefs.CurPower));

        // With no power a level is refused: the scene stays MainMenu and the toast names the
        // level.
        Prefs.CurPower = 0;
        Run("call LevelLoader LoadLevel lv2");
        Assert.Equal(("MainMenu", 0), (Scene, Prefs.CurPower));
        Assert.Equal("Not enough power to play lv2", Shown("fixedManger(Clone)/toast/message"));
    }

    [Fact]
    public void CatLandsJumpsTwiceCollectsStarsAndCameraZooms()
    {
        Game.Start();
        Run("call DataDisplay ClickPlay", "wait 0.5");
        var cat = Game.Find<Cat>();
        var game = Game.Find<GameManager>();
        // Half a second in, the cat still hangs at its start height of 6 and the camera is at its
        // base size of 12.
        Assert.Equal(6, cat.transform.position.y);
        Assert.Equal(12, Camera.main.orthographicSize);

        // Holding the mouse widens the camera up to 16, and holding longer widens it further.
        Run("mouse hold 360 640", "wait 0.2");
        float size = Camera.main.orthographicSize;
        Assert.InRange(size, 12.1f, 16);
        Assert.True(Camera.main.GetComponent<CameraFollow>().enabled);
        Run("wait 1", "mouse up");
        Assert.InRange(Camera.main.orthographicSize, size + 0.1f, 16);

        // Dropping onto Figure1 parents the cat to it and scores 15.
        Run("key left", "wait 1");
        Assert.Equal("Figure1", cat.transform.parent?.name);
        Assert.Equal(15, game.score);
        Assert.InRange(game.progress.value, 0.3f, 0.5f);

        // The first jump leaves the figure up and to the right; 0.6 seconds later the cat is
        // falling and has picked up one star.
        Run("key right", "wait 0.1");
        Assert.Null(cat.transform.parent);
        Assert.True(cat.myRB.velocity.x > 0 && cat.myRB.velocity.y > 0);
        Run("wait 0.6");
        Assert.True(cat.myRB.velocity.y < 0);
        Assert.Equal(1, game.stars);
        // A second jump in the air sends it upward again, faster than 10.
        Run("key right", "wait 0.02");
        Assert.True(cat.myRB.velocity.y > 10);
    }

    [Fact]
    public void WinSavesProgressShowsPanelAndReports()
    {
        int from = Begin();
        PlayerPrefs.SetInt("totalScore", 100);
        DropCat();
        Run("key right", "wait 2.5");
        // lv1 stores 2 (one star plus one), lv2 opens with 1, and the level score of 30 is added
        // to the 100 already in totalScore.
        Assert.Equal(2, PlayerPrefs.GetInt("lv1"));
        Assert.Equal(1, PlayerPrefs.GetInt("lv2"));
        Assert.Equal(30, PlayerPrefs.GetInt("lv1Score"));
        Assert.Equal(130, PlayerPrefs.GetInt("totalScore"));
        Assert.NotNull(Game.Active("Canvas/wonPanel"));
        Assert.Equal("30", Shown("Canvas/wonPanel/score"));
        Assert.Equal("30", Shown("Canvas/wonPanel/bestScore"));
        Assert.NotNull(Game.Active("Canvas/wonPanel/starBar/star1Light"));
        Assert.NotNull(Game.Active("Canvas/wonPanel/starBar/star2Dark"));
        Assert.StartsWith("level:lv1,stars:1,", Sent("win", from)?["Param"]);

        // Power traced: 5 at the start, 4 after DropCat's Play, 3 after Next loads lv2.
        Run("call GameManager ClickNext");
        Assert.Equal(("lv2", 3), (Scene, Prefs.CurPower));

        // A level played with no power manager, as when it starts without the menu, is won all the same.
        FixedManager.instance = null;
        Game.Win("lv1");
        Assert.NotNull(Game.Active("Canvas/wonPanel"));
    }

    [Fact]
    public void FallIntoDeathZoneLosesAndReports()
    {
        int from = Begin();
        DropCat();
        var cat = Game.Find<Cat>();
        // Jumping left from Figure1 falls into the death zone. After 1.7 seconds the cat is hidden
        // and the game is over, but the lose panel comes a second later, and its replay button and
        // the Lose event a second after that.
        Run("key left", "wait 1.7");
        Assert.False(cat.gameObject.activeSelf);
        Assert.True(Game.Find<GameManager>().isOver);
        Assert.Null(Game.Active("Canvas/loseAdsPanel"));
        Run("wait 1");
        Assert.NotNull(Game.Active("Canvas/loseAdsPanel"));
        Assert.Null(Game.Active("Canvas/loseAdsPanel/ReplayButton"));
        Assert.Null(Sent("Lose", from));
        Run("wait 1");
        Assert.NotNull(Game.Active("Canvas/loseAdsPanel/ReplayButton"));
        Assert.StartsWith("level:lv1,", Sent("Lose", from)?["Param"]);

        // A level played with no power manager, as when it starts without the menu, is lost all the same.
        FixedManager.instance = null;
        // Counted again, so only the second run's Lose is matched.
        from = Game.server.events.Count;
        // The first key left drops the cat and the second sends it into the death zone; 3.7
        // seconds cover the fall and both one-second delays.
        Run("call LevelLoader LoadLevel lv1", "key left", "wait 1", "key left", "wait 3.7");
        Assert.NotNull(Game.Active("Canvas/loseAdsPanel/ReplayButton"));
        Assert.StartsWith("level:lv1,", Sent("Lose", from)?["Param"]);
    }

    [Fact]
    public void ReviveAndMagnetPaidWithRewardedAds()
    {
        int from = Begin();
        DropCat();
        var cat = Game.Find<Cat>();
        var game = Game.Find<GameManager>();
        // At 2.7 seconds the lose panel is up (1.7 + 1), but the loss is not yet reported (3.7),
        // so SecondChance prevents any Lose event and puts the cat back, active, at (0, 1, 0).
        Run("key left", "wait 2.7", "call GameManager SecondChance");
        Assert.True(cat.gameObject.activeSelf);
        Assert.Equal("(0.00, 1.00, 0.00)", cat.transform.position.ToString());
        Assert.Null(Game.Active("Canvas/loseAdsPanel"));
        Assert.False(game.isOver);

        // The magnet collects the level's star without counting a step.
        int steps = game.stepnumber;
        Run("call GameManager ButtonMagnet", "wait 0.5");
        Assert.Equal(1, game.stars);
        Assert.Null(Game.Active("Star"));
        Assert.Equal(steps, game.stepnumber);

        // The win counts the magnet's star, so lv1 stores 2.
        Run("key right", "wait 2.5");
        Assert.NotNull(Game.Active("Canvas/wonPanel"));
        Assert.Equal(2, PlayerPrefs.GetInt("lv1"));
        Assert.Null(Sent("Lose", from));
    }
}
