/*
 * Builds a three-chapter level-select screen from saved per-level records and keeps a slider in
 * step with its scroll view. Awake reads PlayerPrefs keys "lv"+n to total the stars. It may
 * advance the static Prefs.CurUnLockBigLevel by one and overlays locks on the chapters past it. It
 * then clones a hidden icon template into each chapter, marking one icon with a red tip. Start
 * moves the view to the furthest chapter reached and wires the slider to the scroll view. Update
 * copies the scroll position back to the slider each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ScrollFix : MonoBehaviour
{
    public ScrollRect content;
    public Slider slider;
    public Text starsText;
    CountDownManager countBuffTime;

    void Awake()
    {

        GameObject icoTemplate = transform.Find("Mask/LevelIco").gameObject;
        int i;
        int sumStars = 0;

        // A stored value counts as stars plus one, and zero means no record. Summing stops at the
        // first level with no record, so nothing after it counts. Example: stored values 4, 2, 0,
        // 3 give 3 + 1 = 4 stars.
        for (i = 1; i <= Prefs.LevesNumber; i++)
        {
            int star = PlayerPrefs.GetInt("lv" + i, 0);
            if (star == 0)
            {
                break;
            }
            sumStars += star - 1;
        }
        starsText.text = sumStars.ToString();
        // The threshold is looked up by the current chapter index, so the array needs an entry for
        // it. At most one chapter unlocks per Awake, even if the total passes several thresholds.
        if (sumStars >= Prefs.UnLockBigLevelStars[Prefs.CurUnLockBigLevel])
        {
            Prefs.CurUnLockBigLevel++;
        }

        bool hasRedTips = false;
        for (i = 1; i <= 3; i++)
        {
            Transform levelParent = transform.Find("Mask/Content/" + i + "/level");
            // Only the chapter right after the unlocked one shows the "suo" overlay with a star
            // count. Chapters further on get the plain "suo1" overlay.
            if (i > Prefs.CurUnLockBigLevel)
            {
                if (i == Prefs.CurUnLockBigLevel + 1)
                {
                    Transform lockedChapter = transform.Find("Mask/Content/" + i + "/suo");
                    lockedChapter.gameObject.SetActive(true);
                    // This reads the threshold after any increment above. Example: 10 stars
                    // against a threshold of 15 shows "10/15".
                    lockedChapter.Find("stars/number").GetComponent<Text>().text = string.Format("{0}/{1}", sumStars, Prefs.UnLockBigLevelStars[Prefs.CurUnLockBigLevel]);
                }
                else
                {
                    transform.Find("Mask/Content/" + i + "/suo1").gameObject.SetActive(true);
                }
            }
            int j;
            for (j = 1; j <= 12; j++)
            {
                // Each chapter holds twelve slots, so chapter 2, slot 3 is level 15. Slots past
                // Prefs.LevesNumber are left empty. Icons are still created inside locked
                // chapters.
                int level = (i - 1) * 12 + j;
                if (level > Prefs.LevesNumber)
                {
                    break;
                }
                GameObject ico = Instantiate(icoTemplate);
                ico.SetActive(true);
                ico.transform.SetParent(levelParent);
                ico.transform.localPosition = Vector3.zero;
                ico.transform.localScale = Vector3.one;
                ico.name = "lv" + level;
                ico.GetComponent<LevelIco>().level = level;
                // The flag is shared across all chapters, so at most one icon in the whole screen
                // gets the red tip. That is the first icon, in level order, whose stored value is
                // 1, 2 or 3.
                if (!hasRedTips)
                {
                    int levelStar = PlayerPrefs.GetInt("lv" + level, 0);
                    if (levelStar == 1 || levelStar == 2 || levelStar == 3)
                    {
                        ico.GetComponent<LevelIco>().redTips.SetActive(true);
                        hasRedTips = true;
                    }
                }
            }
        }
    }
    void OnDestroy()
    {
        if (countBuffTime != null)
        {
            countBuffTime.UnRegisterTriggerTime();
        }
    }
    void Start()
    {
        if (FixedManager.instance != null)
        {
            FixedManager.instance.SetPowerShow(false);
        }
        // Together with Update this keeps both controls in step: dragging the slider scrolls the
        // view, and scrolling by hand moves the slider.
        slider.onValueChanged.AddListener(delegate (float value)
        {
            content.verticalNormalizedPosition = slider.normalizedValue;
        });
        // Levels 25 and 13 are the first levels of chapters 3 and 2. A ScrollRect vertical
        // position of 0 is the bottom and 1 is the top.
        if (PlayerPrefs.GetInt("lv" + 25, 0) != 0)
        {
            slider.normalizedValue = 0;
        }
        else if (PlayerPrefs.GetInt("lv" + 13, 0) != 0)
        {
            slider.normalizedValue = 0.5f;
        }
        else
        {
            slider.normalizedValue = 1;
        }
        // Sets the scroll position directly as well, so the view matches the slider on the first
        // frame.
        content.verticalNormalizedPosition = slider.normalizedValue;
    }
    void Update()
    {
        slider.normalizedValue = content.verticalNormalizedPosition;
    }
    public void ScrollWithFinger()
    {
        print("Scrolling" + Time.time);
    }
    public void CoutUnLock()
    {
        // Reloads the "Levels" scene, which runs Awake again and re-checks the unlock threshold.
        SceneManager.LoadScene("Levels");
    }
    public void ClickBuy()
    {
        Toast.instance.ShowMessage("Loding...", 1.5f);
        if (UrlController.instance != null)
        {
            // The toast shows even when no UrlController exists. The report itself is skipped in
            // that case.
            UrlController.instance.UploadGameMove("LevelsScence", "ClickBuy", new Dictionary<string, object>() { { "ClickBuy", "" } }, null);
        }
    }
}
