/*
 * Fills the start screen from PlayerPrefs and starts play from the last saved level. Awake sets
 * level 1's entry to at least 1, shows the score and last level, and shows redTips if any level
 * stores 1 or 2. It also creates the service and power managers when no instance exists yet.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DataDisplay : MonoBehaviour
{
	public Text totalScore;
	public Text currentLevel;
	public GameObject redTips;
	public GameObject GameMaster;
	public GameObject fixedManger;
	private void Awake()
	{
		if(PlayerPrefs.GetInt("lv1", 0) == 0)
		{
			PlayerPrefs.SetInt("lv1", 1);
		}
		totalScore.text = PlayerPrefs.GetInt("totalScore", 0).ToString();
		currentLevel.text = ConvertFromData(PlayerPrefs.GetString("last", "lv1"));
		for (int i = 1; i <= Prefs.LevesNumber; i++)
		{
			int star = PlayerPrefs.GetInt("lv" + i, 0);
			if (star == 1 || star == 2)
			{
				redTips.SetActive(true);
				break;
			}
		}

		// Duration makes the gap absolute, so a stored tick count more than a day before or after
		// now triggers the upload.
		if(Prefs.TimeLevle24 != 0)
        {
			System.TimeSpan beforeTime = new System.TimeSpan(Prefs.TimeLevle24);
			System.TimeSpan currentTime = new System.TimeSpan(System.DateTime.Now.Ticks);
			System.TimeSpan times = beforeTime.Subtract(currentTime).Duration();
			if (times.TotalSeconds > 86400 && UrlController.instance != null)
			{
				UrlController.instance.UploadGameMove("Game", "TimeLevle24", new Dictionary<string, object>() { { "TimeLevle24", "" } }, null);
			}
		}
		if (ServicesManager.instance == null)
		{
			Instantiate(GameMaster);
		}
		if (FixedManager.instance == null)
		{
			Instantiate(fixedManger);
		}
		else
		{
			FixedManager.instance.SetPowerShow(true);
		}
	}

	private string ConvertFromData(string name)
	{
		// Turns a save name such as lv7 into LEVEL 7.
		return Regex.Replace(name, "lv", "LEVEL ");
	}

	public void ClickPlay()
	{
		string name = PlayerPrefs.GetString("last", "lv1");
		// The name must be lv followed by digits or int.Parse throws; the level just past the
		// unlocked groups of 12 (25 when CurUnLockBigLevel is 2) opens the Levels scene instead.
		if(int.Parse(Regex.Replace(name, "lv", "")) == Prefs.CurUnLockBigLevel * 12 + 1)
        {
			SceneManager.LoadScene("Levels");
			return;
		}
		if (FixedManager.instance != null && !FixedManager.instance.SubtractPower(1, name))
        {
			return;
		}
        SceneManager.LoadScene(name);
        if (UrlController.instance != null) UrlController.instance.UploadGameMove("LoadScene", name, new Dictionary<string, object>() { { "name", "last" } }, null);
    }
}
