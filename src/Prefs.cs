/*
 * Caches player settings and progress in static fields that are backed by Unity PlayerPrefs. Each
 * getter loads its key from PlayerPrefs only while the field still holds its sentinel (-1, "-1" or
 * ""), then keeps returning the cached value. Each setter writes PlayerPrefs and the field
 * together, so later reads never touch PlayerPrefs again. A stored value equal to its sentinel is
 * read again from PlayerPrefs on every get.
 */
using UnityEngine;

public static class Prefs
{
	/// <summary>
	/// "-1" means not loaded yet; a missing key loads as "", which UrlController treats as no
	/// registered user.
	/// </summary>
	private static string m_UserID = "-1";

	private static string userName = "-1";

	private static int m_LoseAdLevel = -1;

	private static int m_WinAdLevel = -1;

	private static int m_RemoveAd = -1;

	private static int curLevel = -1;

	private static long curTimeCount = -1L;

	private static int curPower = -1;

	public static int LevesNumber = 35;

	public static int[] UnLockBigLevelStars = new int[6] { 0, 21, 60, 99999, 99999, 99999 };

	public static int UnLockBigLevelTime = 172800;

	private static int curUnLockBigLevel = -1;

	private static long unLockTimeBiglevel = -1L;

	private static long unLockTimeBiglevel2 = -1L;
	
	private static long timeLevle24 = -1L;

	private static int oneLevle24 = -1;
	
	private static int oneLevle12 = -1;

	private static string afCostModel = "";

	public static string UserID
	{
		get
		{
			if (m_UserID == "-1")
			{
				m_UserID = PlayerPrefs.GetString("UserID","");
			}
			return m_UserID;
		}
		set
		{
			PlayerPrefs.SetString("UserID",value);
			m_UserID = value;
		}
	}

	public static string UserName
	{
		get
		{
			if (userName == "-1")
			{
				userName = PlayerPrefs.GetString("UserName","");
			}
			return userName;
		}
		set
		{
			PlayerPrefs.SetString("UserName", value);
			userName = value;
		}
	}

	public static int LoseAdLevel
	{
		get
		{
			if (m_LoseAdLevel == -1)
			{
				// An unset key defaults to 5 here and to 4 for WinAdLevel; UrlController
				// overwrites both from the server reply.
				m_LoseAdLevel = PlayerPrefs.GetInt("LoseAdLevel", 5);
			}
			return m_LoseAdLevel;
		}
		set
		{
			PlayerPrefs.SetInt("LoseAdLevel", value);
			m_LoseAdLevel = value;
		}
	}

	public static int WinAdLevel
	{
		get
		{
			if (m_WinAdLevel == -1)
			{
				m_WinAdLevel = PlayerPrefs.GetInt("WinAdLevel", 4);
			}
			return m_WinAdLevel;
		}
		set
		{
			PlayerPrefs.SetInt("WinAdLevel", value);
			m_WinAdLevel = value;
		}
	}

	public static int RemoveAd
	{
		get
		{
			if (m_RemoveAd == -1)
			{
				m_RemoveAd = PlayerPrefs.GetInt("RemoveAd", 0);
			}
			return m_RemoveAd;
		}
		set
		{
			PlayerPrefs.SetInt("RemoveAd", value);
			m_RemoveAd = value;
		}
	}

	public static int CurLevel
	{
		get
		{
			if (curLevel == -1)
			{
				curLevel = PlayerPrefs.GetInt("CurLevel", 1);
			}
			return curLevel;
		}
		set
		{
			PlayerPrefs.SetInt("CurLevel", value);
			curLevel = value;
		}
	}

	public static long CurTimeCount
	{
		get
		{
			if (curTimeCount == -1)
			{
				// If the key was never written, this returns the current DateTime ticks without
				// storing them, so the cached value is that session's load time until a setter
				// runs.
				curTimeCount = long.Parse(PlayerPrefs.GetString("CurTimeCount", System.DateTime.Now.Ticks.ToString()));
			}
			return curTimeCount;
		}
		set
		{
			PlayerPrefs.SetString("CurTimeCount", value.ToString());
			curTimeCount = value;
		}
	}

	public static int CurPower
	{
		get
		{
			if (curPower == -1)
			{
				curPower = PlayerPrefs.GetInt("CurPower", 5);
			}
			return curPower;
		}
		set
		{
			// Values above 5 are capped, so setting 7 stores 5; there is no lower bound here.
			if (value > 5)
			{
				value = 5;
			}
			PlayerPrefs.SetInt("CurPower", value);
			curPower = value;
		}
	}

	public static int CurUnLockBigLevel
	{
		get
		{
			if (curUnLockBigLevel == -1)
			{
				curUnLockBigLevel = PlayerPrefs.GetInt("CurUnLockBigLevel", 1);
			}
			return curUnLockBigLevel;
		}
		set
		{
			PlayerPrefs.SetInt("CurUnLockBigLevel", value);
			curUnLockBigLevel = value;
		}
	}

	public static long UnLockTimeBiglevel
	{
		get
		{
			if (unLockTimeBiglevel == -1)
			{
				// As with CurTimeCount, a missing key yields the current ticks without saving
				// them.
				unLockTimeBiglevel = long.Parse(PlayerPrefs.GetString("UnLockTimeBiglevel", System.DateTime.Now.Ticks.ToString()));
			}
			return unLockTimeBiglevel;
		}
		set
		{
			PlayerPrefs.SetString("UnLockTimeBiglevel", value.ToString());
			unLockTimeBiglevel = value;
		}
	}

	public static long UnLockTimeBiglevel2
	{
		get
		{
			if (unLockTimeBiglevel2 == -1)
			{
				unLockTimeBiglevel2 = long.Parse(PlayerPrefs.GetString("UnLockTimeBiglevel2", System.DateTime.Now.Ticks.ToString()));
			}
			return unLockTimeBiglevel2;
		}
		set
		{
			PlayerPrefs.SetString("UnLockTimeBiglevel2", value.ToString());
			unLockTimeBiglevel2 = value;
		}
	}

	public static long TimeLevle24
	{
		get
		{
			if (timeLevle24 == -1L)
			{
				// Unlike the tick-based timestamps above, a missing key loads as 0.
				timeLevle24 = long.Parse(PlayerPrefs.GetString("TimeLevle24", "0"));
			}
			return timeLevle24;
		}
		set
		{
			PlayerPrefs.SetString("TimeLevle24", value.ToString());
			timeLevle24 = value;
		}
	}

	public static int OneLevle24
	{
		get
		{
			if (oneLevle24 == -1)
			{
				oneLevle24 = PlayerPrefs.GetInt("OneLevle24", 0);
			}
			return oneLevle24;
		}
		set
		{
			PlayerPrefs.SetInt("OneLevle24", value);
			oneLevle24 = value;
		}
	}
	
	public static int OneLevle12
	{
		get
		{
			if (oneLevle12 == -1)
			{
				oneLevle12 = PlayerPrefs.GetInt("OneLevle12", 0);
			}
			return oneLevle12;
		}
		set
		{
			PlayerPrefs.SetInt("OneLevle12", value);
			oneLevle12 = value;
		}
	}

	/// <summary>
	/// Reads a per-level counter stored under "LevleCount" plus the level string, defaulting to 1
	/// when unset.
	/// </summary>
	public static int GetLevleCount(string level)
	{
		return PlayerPrefs.GetInt("LevleCount" + level, 1);
	}

	public static void SetLevleCount(string level)
	{
		// Increments from what GetLevleCount returns, so the first call on an unset level stores
		// 2.
		PlayerPrefs.SetInt("LevleCount" + level, GetLevleCount(level) + 1);
	}

	public static string AfCostModel
	{
		get
		{
			// The empty string is this field's not-loaded sentinel; an unset key loads as "CPI".
			if (afCostModel == "")
			{
				afCostModel = PlayerPrefs.GetString("AfCostModel", "CPI");
			}
			return afCostModel;
		}
		set
		{
			PlayerPrefs.SetString("AfCostModel", value);
			afCostModel = value;
		}
	}
}
