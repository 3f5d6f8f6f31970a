/*
 * Checks the game's subsystems one at a time: guide pauses, sound preferences, power spending and
 * timed recovery, server round trips, attribution events, the count-down timer and its formats,
 * the scratch-off texture and level navigation. Every test except the split check begins with
 * Game.Start, so it runs on a new engine with cleared PlayerPrefs. Printed swaps the console
 * writer to capture what the game and stubs print. Answers collects the replies that a server
 * request hands to its callback after a short wait. Intervals turns a number of power recovery
 * intervals into ticks, which tests subtract from the stored time so that many intervals seem to
 * have passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SystemTests
{
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// For example, Intervals(2) is twice RecoverySeconds in ticks; subtracting it from
    /// Prefs.CurTimeCount moves the last recovery time back by two intervals.
    /// </summary>
    static long Intervals(int k) => k * FixedManager.RecoverySeconds * TimeSpan.TicksPerSecond;

    // Runs the commands with the console captured and returns what they printed.
    static string Printed(params string[] commands)
    {
        var was = Console.Out;
        var output = new StringWriter();
        // The old writer is put back in finally, so a failing command cannot leave later output
        // going into this buffer.
        Console.SetOut(output);
        try { foreach (var c in commands) Game.Run(c); }
        finally { Console.SetOut(was); }
        return output.ToString();
    }

    static List<string> Answers(Action<Action<string>> request)
    {
        var answers = new List<string>();
        // The request hands each reply to the callback, and the 0.1-second wait gives the server
        // time to answer before the list is read.
        request(answers.Add);
        Game.Run("wait 0.1");
        return answers;
    }

    [Fact]
    public void GuideSuspendFreezesTheFallUntilATap()
    {
        Game.Start();
        Game.Run("call DataDisplay ClickPlay");
        GameObject guide = new GameObject("guide"), hand = new GameObject("hand");
        // GuideSuspend shows the given text at once. When the cat is dropped, it stops time and
        // switches to the double-jump hint until the next tap.
        Game.Find<GameManager>().SetGuideText(GameManager.GuideEnum.GuideSuspend, "hint", guide, hand);
        Assert.Equal("hint", Game.Find<GameManager>().guideText.text);
        Game.Run("key left");
        Game.Run("wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("TAP TWICE AND JUMP HIGHER&FARTHER", Game.Find<GameManager>().guideText.text);
        // The cat is still at its start height of 6, so it has not fallen while time is stopped.
        Assert.Equal(6f, Game.Find<Cat>().transform.position.y, 2);
        // A tap restarts time and hides both guide objects; the cat then goes on to land on
        // Figure1.
        Game.Run("mouse down 360 640");
        Assert.Equal(1, Time.timeScale);
        Assert.False(guide.activeSelf);
        Assert.False(hand.activeSelf);
        Game.Run("mouse up");
        Game.Run("wait 1");
        Assert.Equal("Figure1", Game.Find<Cat>().transform.parent?.name);
    }

    [Fact]
    public void MusicAndSoundPreferencesRuleWhatPlays()
    {
        Game.Start();
        // With music off, the background music does not start; PlaySound music starts it only
        // while the music preference is on.
        Game.Run("pref music 0");
        Game.Run("wait 0.1");
        var music = Game.Find<SoundPlayer>().GetComponent<AudioSource>();
        Assert.False(music.isPlaying);
        Game.Run("pref music 1");
        Game.Run("call SoundPlayer PlaySound music");
        Assert.True(music.isPlaying);
        Game.Run("pref music 0");
        Game.Run("call SoundPlayer PlaySound music");
        Assert.False(music.isPlaying);

        // Jumps print "[sound] jump" only while the sound preference is on.
        Game.Run("call DataDisplay ClickPlay");
        Game.Run("key left");
        Game.Run("wait 1");
        Game.Run("pref sound 0");
        Assert.DoesNotContain("[sound] jump", Printed("key right"));
        Game.Run("pref sound 1");
        Assert.Contains("[sound] jump", Printed("key right"));
    }

    [Fact]
    public void PowerIsSpentRefusedAtZeroAndRestoredByTime()
    {
        Game.Start();
        // With one power left, Play spends it, and the next level is refused at 0 with the scene
        // kept.
        Prefs.CurPower = 1;
        Game.Run("call DataDisplay ClickPlay");
        Assert.Equal("lv1", Scene);
        Assert.Equal(0, Prefs.CurPower);

        Game.Run("call LevelLoader LoadLevel lv2");
        Assert.Equal("lv1", Scene);
        Assert.Equal(0, Prefs.CurPower);
        Assert.Equal("Not enough power to play lv2", Game.Active("fixedManger(Clone)/toast/message").GetComponent<Text>().text);

        // With the clock moved back by two intervals, power is back at 2 by the time the loss is
        // shown, and the power bar shows it too.
        Prefs.CurTimeCount -= Intervals(2);
        foreach (var c in new[] { "key left", "wait 1", "key left", "wait 4" }) Game.Run(c);
        Assert.True(Game.Find<GameManager>().isOver);
        Assert.Equal(2, Prefs.CurPower);
        Assert.Equal("2", Game.Active("fixedManger(Clone)/powerBar/count").GetComponent<Text>().text);

        // Ten more intervals would reach 12, but PowerAddShow caps power at 5.
        Prefs.CurTimeCount -= Intervals(10);
        FixedManager.instance.PowerAddShow();
        Assert.Equal(5, Prefs.CurPower);
    }

    [Fact]
    public void ServerRegistersOnceSendsEventsAndKeepsReplays()
    {
        (int lose, int win) = (Game.server.loseAdLevel, Game.server.winAdLevel);
        try
        {
            Game.server.loseAdLevel = 7;
            Game.server.winAdLevel = 9;
            Game.Start();
            Game.Run("wait 1.5");
            string id = Prefs.UserID;
            Assert.NotEqual("", id);
            Assert.Equal(7, Prefs.LoseAdLevel);
            Assert.Equal(9, Prefs.WinAdLevel);
            int sent = Game.server.events.Count;
            Game.Run("call DataDisplay ClickPlay");
            // Play sends exactly one event, naming the loaded level and the name it was loaded by.
            var play = Game.server.events.Skip(sent).Single();
            Assert.Equal((id, "LoadScene", "lv1", "name:last,"), (play["UserID"], play["ModuleName"], play["EventName"], play["Param"]));

            // A new name on each run keeps this replay apart from ones that earlier runs stored on
            // the shared server.
            string level = "replay" + Guid.NewGuid().ToString("N");
            UrlController.instance.SetLevelData(1, level, 12.5f, 3, "moves", null);
            Game.Run("wait 0.1");
            // Index 0 returns the stored moves; index 1, with nothing stored there, answers with
            // one empty string.
            Assert.Equal(new[] { "moves" }, Answers(a => UrlController.instance.LoadLevelData(level, 0, a)));
            Assert.Equal(new[] { "" }, Answers(a => UrlController.instance.LoadLevelData(level, 1, a)));

            // Game.Start clears PlayerPrefs, yet the next registration returns the same user id.
            Game.Start();
            Game.Run("wait 1.5");
            Assert.Equal(id, Prefs.UserID);

            // An id already in Prefs when start-up runs is kept and sent with the events.
            Game.Start();
            Prefs.UserID = "stored";
            Game.Run("wait 1.5");
            Assert.Equal("stored", Prefs.UserID);
            Assert.Equal("stored", Game.server.events.Last()["UserID"]);
        }
        finally
        {
            (Game.server.loseAdLevel, Game.server.winAdLevel) = (lose, win);
        }
    }

    [Fact]
    public void StartUpSetsUpAppsFlyerAndTracksPurchasesAndLevelFour()
    {
        Game.Start();
        // Start-up initialises AppsFlyer from the GameMaster prefab. The stub makes one id per run
        // and returns that same id afterwards.
        Assert.Contains("[appsflyer] init for GameMaster(Clone)", Printed("wait 0.1"));
        string id = Game.Find<StartUp>().getAppsFlyerId();
        Assert.False(string.IsNullOrEmpty(id));
        Assert.Equal(id, Game.Find<StartUp>().getAppsFlyerId());

        // The purchase is reported as af_purchase, with revenue 0.99 as a string.
        Game.Run("call StartUp purchase");
        var (name, values) = AppsFlyer.events.Last();
        Assert.Equal("af_purchase", name);
        Assert.Equal("0.99", values["af_revenue"]);

        // Winning lv4 tracks LEVEL_4 once; winning it again through "this" adds no second event.
        Game.Win("lv4");
        Assert.Equal("4", AppsFlyer.events.Single(e => e.name == "LEVEL_4").values["af_LevelComplete"]);
        Game.Win("this");
        Assert.Single(AppsFlyer.events, e => e.name == "LEVEL_4");
    }

    [Fact]
    public void CountDownTicksThroughTimeManagerAndCallsBack()
    {
        Game.Start();
        var text = new GameObject("t").AddComponent<Text>();
        int atThree = 0, done = 0;
        var count = new CountDownManager(5, text, TimeFormat.None_M_S, () => done++);
        // The text shows 00:05 at once and then ticks once a second. The callback registered at 3
        // runs after two seconds, when 3 remain.
        count.RegisterTriggerTime(3, () => atThree++);
        count.RegisterTriggerTime(1f);
        // A timer given only a text list counts on past its first display.
        var list = new List<Text> { new GameObject("l").AddComponent<Text>() };
        int listDone = 0;
        new CountDownManager(3, list, TimeFormat.None_M_S, () => listDone++, "{0}").RegisterTriggerTime(1f);
        Assert.Equal("00:05", text.text);
        Game.Run("wait 1");
        Assert.Equal(("00:04", 0), (text.text, atThree));
        Game.Run("wait 1");
        Assert.Equal((1, 0), (atThree, done));
        // After six seconds in all, the timer rests at 00:00 and each callback has run exactly
        // once.
        Game.Run("wait 4");
        Assert.Equal("00:00", text.text);
        Assert.Equal((1, 1), (atThree, done));
        // The three-second list timer also reached 00:00 and called back.
        Assert.Equal(("00:00", 1), (list[0].text, listDone));
    }

    [Fact]
    public void HoldingTheMouseClearsTheSquareUnderIt()
    {
        Game.Start();
        Game.Run("load TestDrow");
        // TestDrow's image starts opaque. A tap at screen point (360, 640) clears the 20 by 20
        // square of pixels 45 to 64 on both axes and leaves every other pixel's alpha at 1.
        Game.Run("mouse down 360 640");
        Game.Run("mouse up");
        var texture = Game.Find<Image>().sprite.texture;
        for (int x = 0; x < 100; x++)
            for (int y = 0; y < 100; y++)
                Assert.Equal(x >= 45 && x < 65 && y >= 45 && y < 65 ? 0f : 1f, texture.GetPixel(x, y).a);
    }

    /// <summary>
    /// 90000 s is 25 hours, which None_H_M_S shows whole without a day part. 90061 is one day plus
    /// 3661 s (1 h 1 min 1 s), and D_H_M_S drops the day part when it is zero, as for 3661. ZM_M_S
    /// fills the pattern, giving "left 2m5s" for 125 s.
    /// </summary>
    [Theory]
    [InlineData(TimeFormat.None_H_M_S, 90000, "{0}", "25:00:00")]
    [InlineData(TimeFormat.D_H_M_S, 3661, "{0}", "01:01:01")]
    [InlineData(TimeFormat.D_H_M_S, 90061, "{0}", "1天01:01:01")]
    [InlineData(TimeFormat.D_H, 90061, "{0}", "1天1时")]
    [InlineData(TimeFormat.H_M_S, 3725, "{0}", "1时2分5秒")]
    [InlineData(TimeFormat.H_M, 3720, "{0}", "1时2分")]
    [InlineData(TimeFormat.M_S, 125, "{0}", "2分5秒")]
    [InlineData(TimeFormat.ZM_M_S, 125, "left {0}", "left 2m5s")]
    [InlineData(TimeFormat.None_S, 75, "{0}s", "75s")]
    public void CountDownFormats(TimeFormat format, int seconds, string pattern, string shown)
    {
        Game.Start();
        var text = new GameObject("t").AddComponent<Text>();
        new CountDownManager(seconds, text, format, null, pattern).RegisterTriggerTime(1f);
        Assert.Equal(shown, text.text);
    }

    [Fact]
    public void CountUpCallsBackOnceAtTheEndTime()
    {
        Game.Start();
        var text = new GameObject("t").AddComponent<Text>();
        int done = 0;
        // Counts up from 0 to an end of 3. The callback fires once on reaching 3, and the text
        // then stays at 3.
        new CountDownManager(0, text, TimeFormat.None_S, () => done++, 3, 1).RegisterTriggerTime(1f);
        Game.Run("wait 2");
        Assert.Equal(("2", 0), (text.text, done));
        Game.Run("wait 1");
        Assert.Equal(("3", 1), (text.text, done));
        Game.Run("wait 2");
        Assert.Equal(("3", 1), (text.text, done));
    }

    [Fact]
    public void StoredPowerIsCappedAtFive()
    {
        Game.Start();
        // The setter caps the value at 5 and writes the capped value to PlayerPrefs.
        Prefs.CurPower = 9;
        Assert.Equal(5, Prefs.CurPower);
        Assert.Equal(5, PlayerPrefs.GetInt("CurPower"));
    }

    [Fact]
    public void ServerAnswersSplitByTheSeparator()
    {
        Assert.Equal(new[] { "7", "9" }, UrlController.getStrListWithChar("7:9", ":"));
        // An empty answer gives no parts, not one empty part.
        Assert.Empty(UrlController.getStrListWithChar("", ":"));
        // Without the separator, the whole string is one part.
        Assert.Equal(new[] { "79" }, UrlController.getStrListWithChar("79", ":"));
    }

    [Fact]
    public void NextLevelWrapsFromTheLastAndStopsAtALockedChapter()
    {
        Game.Start();
        // lv35 is the last level, and its next level wraps to lv10, not lv1.
        Game.Run("load lv35");
        Assert.Equal("lv10", Game.Find<GameManager>().nextLevel);
        Game.Run("call GameManager ClickNext");
        Assert.Equal("lv10", Scene);
        // After lv12 comes lv13 in chapter 2, still locked in a new game, so Next opens the Levels
        // list and spends no power.
        Game.Run("load lv12");
        int power = Prefs.CurPower;
        Game.Run("call GameManager ClickNext");
        Assert.Equal("Levels", Scene);
        Assert.Equal(power, Prefs.CurPower);
    }

    [Theory]
    [InlineData("Prop_bomb1", true)]
    [InlineData("Figure1", false)]
    public void ResetCatDropsTheCatOnlyFromABomb(string figure, bool drops)
    {
        Game.Start();
        Game.Run("call DataDisplay ClickPlay");
        // Renaming Figure1 is enough for ResetCat to tell a bomb from a plain figure.
        Game.Active("Figure1").name = figure;
        Game.Run("key left");
        Game.Run("wait 1");
        var cat = Game.Find<Cat>();
        Assert.Equal(figure, cat.transform.parent?.name);
        Game.Run("call Cat ResetCat");
        Game.Run("wait 0.2");
        // From a bomb, the cat is unparented, flipped to scale x -1, and falls below 0.9 within
        // 0.2 seconds; from any other figure it stays put with scale 1.
        Assert.Equal(drops ? null : figure, cat.transform.parent?.name);
        Assert.Equal(drops ? -1f : 1f, cat.transform.localScale.x);
        Assert.Equal(drops, cat.transform.position.y < 0.9f);
    }
}
