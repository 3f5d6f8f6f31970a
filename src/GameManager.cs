/*
 * Runs one level scene. Awake reads the level number from the scene name. Update eases the
 * progress slider toward score over maxScore and starts the win sequence once figures reaches
 * zero. The win coroutine stores stars and best score in PlayerPrefs, unlocks the next level and
 * reports the result, while TryToLose drives the death, ad-revive and lose panels. A tutorial
 * guide state decides what a tap does and can freeze time until the player taps. figures and score
 * are public, and Update reads them every frame to move the slider and to detect the win.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public GameObject wonPanel, loseAdsPanel, losePanel, gamePanel;
    public Slider progress;
    public Text scoreText1;
    public TMP_Text scoreText2;
    public Text bestScoreText1;
    public TMP_Text bestScoreText2;
    public TMP_Text guideText;
    public StarDisplay starBar, starGame;
    /// <summary>
    /// Set true when the level is won or the cat dies, and back to false by a revive.
    /// </summary>
    public bool isOver = false;
    public Text winMessageText;
    public Text levelText;
    public GameObject retryButton, levelsButton;
    [SerializeField]
    GameObject buttonMagnet;
    public int score, stars;
    /// <summary>
    /// Scene names of the form lv&lt;n&gt;, filled in Awake.
    /// </summary>
    public string thisLevel, nextLevel;
    public float maxScore;
    /// <summary>
    /// Guards the win check in Update so WinSteps is not started again once the level is won.
    /// </summary>
    public bool playerWon = false;
    [HideInInspector]
    public int figures;
    int totalScore;
    Figure[] levelFigures;
    GameData gameData;
    Cat cat;
    /// <summary>
    /// GuideNull makes taps do nothing. With GuideTips the first tap dismisses the guide.
    /// GuideSuspend freezes the game while the cat is in JumpDown, until the player taps.
    /// </summary>
    public enum GuideEnum
    {
        GuideNull,
        GuideTips,
        GuideSuspend,
    }
    /// <summary>
    /// Starts as GuideTips, so even without a guide set, the first tap clears the guide text and
    /// switches to GuideNull.
    /// </summary>
    GuideEnum guideType = GuideEnum.GuideTips;
    GameObject guideGameobject;
    GameObject guideHand;
    public Figure lastFigure;
    public int stepnumber;
    void Awake()
    {
        gameData = GetComponent<GameData>();
        levelFigures = FindObjectsOfType<Figure>();
        cat = FindObjectOfType<Cat>();
        figures = levelFigures.Length;
        // Each figure adds 15 to the slider's full range. For example, 8 figures give maxScore
        // 120, so a score of 60 puts score / maxScore at 0.5.
        maxScore = figures*15;
        thisLevel = SceneManager.GetActiveScene().name;
        // For example, "lv7" gives 7. int.Parse throws if the scene name is not lv followed by
        // digits.
        int levelNumber = int.Parse(Regex.Replace(thisLevel, "lv", ""));
        // On the level whose number equals LevesNumber, nextLevel becomes lv10. Otherwise lv7
        // leads to lv8.
        if (levelNumber == Prefs.LevesNumber)
        {
            nextLevel = "lv" + 10;
        }
        else
        {
            nextLevel = "lv" + (levelNumber + 1);
        }
        buttonMagnet.SetActive(true);
        levelText.text = ConvertFromData(thisLevel);
        if(FixedManager.instance!=null) {
            FixedManager.instance.SetPowerShow(false);
            // The coroutine is started by name on FixedManager, with the cat's position as its
            // argument.
            FixedManager.instance.StartCoroutine("PowerEffect", cat.transform.position);
        }
    }
    void Update()
    {
        float value = progress.value;
        // While the bar lags by more than 0.01, it moves a tenth of the gap each frame. With a
        // target of 0.5 from 0, it goes to 0.05, then 0.095, and so on. A smaller gap, or a score
        // below the bar, snaps straight to the target.
        if (score / maxScore - value > 0.01)
        {
            progress.value = value + (score / maxScore - value) / 10;
        }
        else
        {
            progress.value = score / maxScore;
        }
        if (figures <= 0 && playerWon == false)
        {
            // StartCoroutine runs WinSteps at once up to its first yield, which sets playerWon, so
            // it starts only once.
            StartCoroutine(WinSteps());
        }
        if(cat!=null)
        {
            // In GuideSuspend, any frame with the cat in JumpDown freezes time and shows the hand.
            // Update still runs at timeScale 0, so the tap below can resume the game.
            if (guideType == GuideEnum.GuideSuspend && cat.catState == CatState.JumpDown)
            {
                guideText.text = "TAP TWICE AND JUMP HIGHER&FARTHER";
                Time.timeScale = 0;
                if (guideHand)
                {
                    guideHand.SetActive(true);
                }
            }
            if (Input.GetMouseButtonDown(0))
            {
                switch (guideType)
                {
                    case GuideEnum.GuideNull:
                        break;
                    case GuideEnum.GuideTips:
                        // A tap in GuideTips ends the guide for good and hides its objects.
                        guideType = GuideEnum.GuideNull;
                            guideText.text = "";
                            if (guideGameobject)
                        {
                            guideGameobject.SetActive(false);
                        }
                        if (guideHand)
                        {
                            guideHand.SetActive(false);
                        }
                        break;
                    case GuideEnum.GuideSuspend:
                            // A tap before the freeze only hides the text and hand and keeps
                            // GuideSuspend, so the next JumpDown freezes again. A tap during the
                            // freeze also ends the guide and restores timeScale 1.
                            guideText.text = "";
                            if (guideHand)
                        {
                            guideHand.SetActive(false);
                        }
                        if (Time.timeScale == 0)
                        {
                                if (guideGameobject)
                            {
                                guideGameobject.SetActive(false);
                            }
                            guideType = GuideEnum.GuideNull;
                            Time.timeScale = 1;
                        }
                        break;
                    default:
                        break;
                }
                
            }
        }
    }

    /// <summary>
    /// Keeps the guide text 100 pixels above the cat's screen position. FixedUpdate does not run at
    /// timeScale 0, so the text stays where it is during a freeze.
    /// </summary>
    void FixedUpdate()
    {
        if(cat!=null)
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(cat.transform.position);

            guideText.transform.position = pos + Vector3.up * 100;
        }
    }
    /// <summary>
    /// Runs once per win. It records results immediately, waits one second of scaled time, then
    /// shows the won panel and sends the tracking and upload events.
    /// </summary>
    IEnumerator WinSteps()
    {
        isOver = true;
        playerWon = true;
        FindObjectOfType<SoundPlayer>().PlaySound("win");
        scoreText1.text = score.ToString();
        gameData.Save(thisLevel, stars);

        winMessageText.text = ConvertFromData(thisLevel)+" COMPLETE";
        // The best score is replaced only by a higher one, while totalScore grows on every win,
        // replays included.
        if (score > PlayerPrefs.GetInt(thisLevel+ "Score", 0))
        {
            PlayerPrefs.SetInt(thisLevel + "Score", score);
        }
        PlayerPrefs.SetInt("totalScore", PlayerPrefs.GetInt("totalScore", 0)+score) ;
        bestScoreText1.text = PlayerPrefs.GetInt(thisLevel + "Score", 0).ToString();
        starBar.ShowStars(stars);
        // Three stars leave nothing to improve, so the retry button is hidden.
        if (stars==3) {
            retryButton.SetActive(false);
        }
        // A stored value of 0 means locked, so GameData is asked to save nextLevel only in that
        // case, which leaves earned stars untouched.
        if (PlayerPrefs.GetInt(nextLevel, 0) == 0)
        {
            gameData.Save(nextLevel, 0);
        }
        yield return new WaitForSeconds(1f);
        // AdMobel runs after 0.2 seconds and shows an interstitial only once lv5 has a non-zero
        // stored value.
        Invoke("AdMobel",0.2f);
        if (FixedManager.instance != null)
        {
            FixedManager.instance.SetPowerShow(true);
            FixedManager.instance.PowerAddShow();
        }
        wonPanel.SetActive(true);
        gamePanel.SetActive(false);
        
        Prefs.SetLevleCount(thisLevel);

        int level = int.Parse(Regex.Replace(thisLevel, "lv", ""));
        // The tracking event fires only when the finished level differs from Prefs.CurLevel, so
        // winning the same level twice in a row sends it once.
        if (Prefs.CurLevel != level)
        {
            Prefs.CurLevel = level;
            AFTrackRichEvent(level, stars);
        }

        // Records the tick count of the first lv24 win only.
        if (thisLevel == "lv24" && Prefs.TimeLevle24==0)
        {
            Prefs.TimeLevle24 = DateTime.Now.Ticks;
        }

        if (thisLevel == "lv12" && Prefs.OneLevle12 == 0)
        {
            int sumStars = 0;
            // Stored values are stars plus one, since 0 means locked, so star - 1 is the stars
            // earned; the sum stops at the first locked level.
            for (int i = 1; i <= Prefs.LevesNumber; i++)
            {
                int star = PlayerPrefs.GetInt("lv"+ i, 0);
                if (star == 0) {
                    break;
                }
                sumStars += (star - 1);
            }
            // The one-time flag is set only when UrlController exists. Without it, the sum is
            // computed again on a later win.
            if (UrlController.instance != null)
            {
                UrlController.instance.UploadGameMove("Game", "OneLevle12", new Dictionary<string, object>() { { "stars", sumStars }}, null);
                Prefs.OneLevle12 = 1;
            }
        }
        if (thisLevel == "lv24" && Prefs.OneLevle24 == 0)
        {
            int sumStars = 0;
            for (int i = 1; i <= Prefs.LevesNumber; i++)
            {
                int star = PlayerPrefs.GetInt("lv" + i, 0);
                if (star == 0)
                {
                    break;
                }
                sumStars += (star - 1);
            }
            if (UrlController.instance != null)
            {
                UrlController.instance.UploadGameMove("Game", "OneLevle24", new Dictionary<string, object>() { { "stars", sumStars } }, null);
                Prefs.OneLevle24 = 1;
            }
        }

        if (UrlController.instance != null)
        {
            UrlController.instance.UploadGameMove("Game", "win", new Dictionary<string, object>() { { "level", thisLevel },{ "stars", stars }, { "stepnumber", stepnumber }, { "power", Prefs.CurPower } }, null);
        }
    }

    public void ClickNext()
    {
        int nextLevelNum = int.Parse(Regex.Replace(nextLevel, "lv", ""));
        // Finishing the last level of the unlocked block of 12 returns to Levels instead. For
        // example, with CurUnLockBigLevel 1, a nextLevel of lv13 goes to Levels and costs no
        // power.
        if (nextLevelNum == Prefs.CurUnLockBigLevel * 12+1)
        {
            SceneManager.LoadScene("Levels");
        }
        else
        {
            // Any other level costs one power. If SubtractPower refuses, nothing loads and nothing
            // is uploaded.
            if (FixedManager.instance != null && !FixedManager.instance.SubtractPower(1, nextLevel))
            {
                return;
            }
            SceneManager.LoadScene(nextLevel);
        }
        // SceneManager.LoadScene completes on the next frame, so this upload still runs after the
        // load call.
        if (UrlController.instance != null)
        {
            UrlController.instance.UploadGameMove("LoadScene", nextLevel, new Dictionary<string, object>() { { "name", "next" } }, null);
        }
    }

    /// <summary>
    /// Sends only levels 4, 8 and 12 upward, each as LEVEL_&lt;n&gt;, with the level and star
    /// rating as strings.
    /// </summary>
    void AFTrackRichEvent(int level,int starRating)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("af_LevelComplete", "" + level);
        eventValue.Add("af_starRating", "" + starRating);

        if (level == 4)
        {
            AppsFlyer.trackRichEvent("LEVEL_4", eventValue);
        }
        if (level == 8)
        {
            AppsFlyer.trackRichEvent("LEVEL_8", eventValue);
        }
        if (level >= 12)
        {
            AppsFlyer.trackRichEvent("LEVEL_" + level, eventValue);
        }
    }

    /// <summary>
    /// Fills the lose panel with this run's score and the stored best score, and swaps it in for
    /// the ad panel and game panel.
    /// </summary>
    void Lose()
    {
        scoreText2.text = score.ToString();
        bestScoreText2.text = PlayerPrefs.GetInt(thisLevel + "Score", 0).ToString();
        loseAdsPanel.SetActive(false);
        losePanel.SetActive(true);
        gamePanel.SetActive(false);
    }

    void AdMobel()
    {
        if (ServicesManager.instance != null && PlayerPrefs.GetInt("lv5", 0) >= 1)
        {
            ServicesManager.instance.ShowInterstitialAdmob();
        }
    }
    public void TryToLose()
    {
        StartCoroutine(TryToLoseShow());
    }

    /// <summary>
    /// The cat dies first. The ad panel appears after one second, the second interstitial 0.2
    /// seconds later, and the replay button after one more second.
    /// </summary>
    IEnumerator TryToLoseShow()
    {
        cat.PlayDie();
        isOver = true;
        yield return new WaitForSeconds(1f);
        loseAdsPanel.SetActive(true);
        Invoke("AdMobel2",0.2f);
        if (FixedManager.instance != null)
        {
            FixedManager.instance.SetPowerShow(true);
            FixedManager.instance.PowerAddShow();
        }
        yield return new WaitForSeconds(1f);
        loseAdsPanel.transform.Find("ReplayButton").gameObject.SetActive(true);
        // Shows the Levels button's Image child when any level's stored value is 1 to 3, that is,
        // unlocked with at most two stars.
        for (int i = 1; i <= Prefs.LevesNumber; i++)
        {
            int star = PlayerPrefs.GetInt("lv" + i, 0);
            if (star == 1 || star == 2 || star == 3)
            {
                levelsButton.transform.Find("Image").gameObject.SetActive(true);
                break;
            }
        }

        if (UrlController.instance != null)
        {
            UrlController.instance.UploadGameMove("Game", "Lose", new Dictionary<string, object>() { { "level", thisLevel }, { "power", Prefs.CurPower } }, null);
        }
    }

    void AdMobel2()
    {
        // The second interstitial shows only when the cost model is "CPE" and lv12 has a non-zero
        // stored value.
        if(Prefs.AfCostModel=="CPE" && ServicesManager.instance!=null && PlayerPrefs.GetInt("lv12", 0) >= 1)
        {
            ServicesManager.instance.ShowInterstitialAdmob2();
        }
    }

    public void SecondChance()
    {
        if (ServicesManager.instance != null)
        {
            // FuHuo is passed as the callback of the rewarded video, and the request is uploaded
            // right away.
            ServicesManager.instance.ShowRewardedVideoAdAdmob(FuHuo);
            if (UrlController.instance != null)
            {
                UrlController.instance.UploadGameMove("RewardedVideo", "Revive", new Dictionary<string, object>() { { "level", thisLevel } }, null);
            }
        }
    }
    void FuHuo()
    {
        loseAdsPanel.SetActive(false);
        // Stops every coroutine this component started, including a pending TryToLoseShow, so its
        // later steps do not run after the revive.
        StopAllCoroutines();
        cat.gameObject.SetActive(true);
        FindObjectOfType<Cat>().Respawn();
        isOver = false;
        if(FixedManager.instance!=null)
        {
            FixedManager.instance.SetPowerShow(false);
        }
    }

    public void ButtonMagnet()
    {
        if (ServicesManager.instance != null)
        {
            ServicesManager.instance.ShowRewardedVideoAdAdmob(MagnetTakeEffect);
            if (UrlController.instance != null)
            {
                UrlController.instance.UploadGameMove("RewardedVideo", "ButtonMagnet",new Dictionary<string, object>() { { "level", thisLevel } }, null);
            }
        }
    }

    public void MagnetTakeEffect()
    {
        // Every Star present at this moment gets distance 10; Stars created later keep their own
        // value.
        cat.MagnetStar();
        Star[] stars = FindObjectsOfType<Star>();
        foreach (var item in stars)
        {
            item.distance = 10;
        }
    }

    public void SetGuideText(GuideEnum type,string text, GameObject gameObject,GameObject hand)
    {
        // The text is left unchanged for GuideNull. The new objects replace the stored ones and
        // are activated, while objects stored before are not deactivated.
        if (type!= GuideEnum.GuideNull)
        {
            guideText.text = text;
        }
        
        guideType = type;
        guideGameobject = gameObject;
        guideHand = hand;
        if (guideGameobject)
        {
            guideGameobject.SetActive(true);
        }
        if (guideHand)
        {
            guideHand.SetActive(true);
        }
    }

    public void StarAdd()
    {
        // This count is what WinSteps saves and uses for the retry rule.
        stars += 1;
        starGame.ShowStars(stars);
    }

    string ConvertFromData(string name)
    {
        // For example, "lv12" becomes "LEVEL 12".
        return Regex.Replace(name, "lv", "LEVEL ");
    }

}
