/*
 * Shows one level button on the level map. Start reads the stored value for lv<level> and shows
 * the lock when it is 0; otherwise it shows the info panel with stars lit. The value is stars plus
 * one, so 2 lights one star, 3 lights two and 4 lights all three.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelIco : MonoBehaviour
{
	[SerializeField]
	public int level;
	[SerializeField]
	private GameObject infoObj, lockObj, star1Light, star1Dark,star2Light, star2Dark,star3Light, star3Dark;
	[SerializeField]
	private TMP_Text tMP_Text;
	SoundPlayer soundPlayer;
	[SerializeField]
	public GameObject redTips;
	// Start is called before the first frame update
	void Start()
    {
		soundPlayer = FindObjectOfType<SoundPlayer>();
		int stars = PlayerPrefs.GetInt("lv" + level, 0);

		tMP_Text.text = level.ToString();
		if (stars == 0)
		{
			Locked();
		}
		else
		{
			Unlocked(stars);
		}
    }

	void Locked()
	{
		infoObj.SetActive(false);
		lockObj.SetActive(true);
	}

	void Unlocked(int stars)
	{
		infoObj.SetActive(true);
		lockObj.SetActive(false);
		if (stars >= 2)
		{
			star1Dark.SetActive(false);
			star1Light.SetActive(true);
		}
		if (stars >= 3)
		{
			star2Dark.SetActive(false);
			star2Light.SetActive(true);
		}
		if (stars >= 4)
		{
			star3Dark.SetActive(false);
			star3Light.SetActive(true);
		}
	}

	/// <summary>
	/// Relies on Start having found the SoundPlayer first.
	/// </summary>
	public void PlaySound()
    {
		soundPlayer.PlaySound("button");
	}
}
