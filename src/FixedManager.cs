using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's power: each level costs one, and time brings it back one at a time, up to 5.
/// </summary>
public class FixedManager : MonoBehaviour
{
    public static FixedManager instance;
    // Seconds for one power to come back.
    public const int RecoverySeconds = 600;
    public GameObject powerBar;
    public Text powerText;
    public GameObject powerEffect;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        Recover();
    }

    public void SetPowerShow(bool show)
    {
        if (show)
        {
            Recover();
        }
        powerBar.SetActive(show);
    }

    public bool SubtractPower(int n, string level)
    {
        Recover();
        if (Prefs.CurPower < n)
        {
            Toast.instance.ShowMessage("Not enough power to play " + level, 2f);
            return false;
        }
        // The recovery clock starts when power drops below full.
        if (Prefs.CurPower >= 5)
        {
            Prefs.CurTimeCount = DateTime.Now.Ticks;
        }
        Prefs.CurPower -= n;
        powerText.text = Prefs.CurPower.ToString();
        return true;
    }

    /// <summary>
    /// After a win or a loss: adds what time has restored and shows the bar.
    /// </summary>
    public void PowerAddShow()
    {
        SetPowerShow(true);
    }

    // One power per whole interval since CurTimeCount; the clock moves on by the intervals used.
    private void Recover()
    {
        if (Prefs.CurPower < 5)
        {
            long interval = TimeSpan.TicksPerSecond * RecoverySeconds;
            long restored = (DateTime.Now.Ticks - Prefs.CurTimeCount) / interval;
            if (restored > 0)
            {
                Prefs.CurPower += (int)Math.Min(restored, 5);
                Prefs.CurTimeCount += restored * interval;
            }
        }
        powerText.text = Prefs.CurPower.ToString();
    }

    IEnumerator PowerEffect(Vector3 position)
    {
        powerEffect.transform.position = position;
        powerEffect.SetActive(true);
        yield return new WaitForSeconds(1f);
        powerEffect.SetActive(false);
    }
}
