/*
 * Loads scenes from UI buttons. Any scene other than Levels, MainMenu and Settings costs one power
 * through FixedManager, and each load is reported to UrlController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LevelLoader : MonoBehaviour
{

	public void LoadLevel(string name)
    {
		string requestedName = name;
		// The alias last resolves to the stored last level, defaulting to lv1. The aliases this
		// and next resolve to the current GameManager's level names. The upload records the alias
		// as it was requested.
		if (name == "last")
		{
			name = PlayerPrefs.GetString("last", "lv1");
		}
		if (name=="this")
        {
			name = FindObjectOfType<GameManager>().thisLevel;
        }
		if(name=="next")
        {
			name = FindObjectOfType<GameManager>().nextLevel;
        }

		if (name != "Levels" && name != "MainMenu" && name != "Settings")
		{
			if (FixedManager.instance != null && !FixedManager.instance.SubtractPower(1, name))
			{
				return;
			}
		}
		if(name=="Levels")
        {
			ServicesManager.instance.ShowInterstitialAdmob();
		}
		if (UrlController.instance != null)
		{
			UrlController.instance.UploadGameMove("LoadScene", name, new Dictionary<string, object>() { { "name", requestedName } }, null);
		}
		
		SceneManager.LoadScene(name);
	}

	public void LoadLevel(GameObject obj)
	{
		// The object's name is the scene name, with no alias handling.
		string name = obj.name;

		if (name != "Levels" && name != "MainMenu" && name != "Settings")
		{
			if (FixedManager.instance != null && !FixedManager.instance.SubtractPower(1, name))
			{
				return;
			}
		}

		if (UrlController.instance != null)
		{
			UrlController.instance.UploadGameMove("LoadScene", name, new Dictionary<string, object>() { { "name", name } }, null);
		}
		
		SceneManager.LoadScene(name);
	}
}
