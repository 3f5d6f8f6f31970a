/*
 * Sends user registration, game events and level replays to a PHP server as form POSTs and returns
 * the text replies through callbacks. Awake publishes the component as the static instance, and
 * Start schedules registration and the ad-level fetch. Every request refills the one shared
 * postData dictionary and starts the PostUrl coroutine. That coroutine posts the form with WWW and
 * invokes the callback only when no error is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UrlController : MonoBehaviour
{
	public  bool isobject = true;

	// The game server's address; the six URLs below are built from it.
	public string serverAddress = "http://203.0.113.10";

	private string m_UploadGameMoveDate => serverAddress + "/index.php?m=GameRec&c=index&a=UploadGameMoveDate";

	private string m_GetGameUser => serverAddress + "/index.php?m=GameRec&c=index&a=Get_game_user";

	private string m_Get_Level_AD => serverAddress + "/index.php?m=GameRec&c=index&a=Get_Level_AD";

	private string m_UserSaveReplay => serverAddress + "/index.php?m=GameRec&c=index&a=UserSaveReplay";

	private string m_UserLoadReplay => serverAddress + "/index.php?m=GameRec&c=index&a=UserLoadReplay2";

	private string userLoadRaceReplay => serverAddress + "/index.php?m=GameRec&c=index&a=UserLoadRaceReplay";
	
	
	public static UrlController instance;
	
	private Dictionary<string, string> postData = new Dictionary<string, string>();

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// StartCoroutine runs this body up to the yield before returning, so the form is copied from
	/// postData before a later request clears that dictionary.
	/// </summary>
	private IEnumerator PostUrl(string url, Dictionary<string, string> postData, Action<string> action)
	{
		var form = new WWWForm();
		foreach (var item in postData)
		{
			form.AddField(item.Key,item.Value);
		}
		
		var www = new WWW(url, form);
		yield return www;

		// On error the callback is never invoked, so callers get no signal of failure beyond this
		// log.
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
		}
		else
		{
			if (action != null)
				action.Invoke(www.text);
		}
		www.Dispose();
	}

	private void Start()
	{
		// Registration is scheduled about 0.3 seconds before the ad fetch, but the ad fetch does
		// not wait for registration to finish.
		Invoke("SetGameUser", 0.7f);
		Invoke("GetAdvertisementData", 1f);
	}

	public void SetGameUser()
	{
		// Only an empty UserID starts registration; the "-1" sentinel never shows here because
		// Prefs.UserID loads from PlayerPrefs first.
		if (Prefs.UserID != "")
		{
			return;
		}
		postData.Clear();
		postData["UserName"] = SystemInfo.deviceUniqueIdentifier;
		postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
		postData["IPaddr"] = GetIP();
		postData["Version"] = Application.version;
		StartCoroutine(PostUrl(m_GetGameUser,postData,RevertGameUser));
	}

	public string GetIP()
	{
		return "";
	}

	private void RevertGameUser(string data)
	{
		// The reply text is stored as-is as the user ID, and the user name is "PLAY" followed by
		// it, e.g. reply 42 gives PLAY42.
		Prefs.UserID = data;
		Prefs.UserName = "PLAY" + data;
	}

	public void UploadGameMove(string ModuleName, string EventName, string Param, Action<string> action = null)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		// Without a user ID this event is dropped rather than queued; only a registration request
		// goes out.
		if (Prefs.UserID == "")
		{
			SetGameUser();
			return;
		}
		postData.Clear();
		postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
		postData["UserID"] = Prefs.UserID;
		postData["ModuleName"] = ModuleName;
		postData["EventName"] = EventName;
		postData["Param"] = Param;
		postData["Version"] = Application.version;
		StartCoroutine(PostUrl(m_UploadGameMoveDate,postData,action));

	}

	public void UploadGameMove(string ModuleName, string EventName, Dictionary<string, object> dic, Action<string> action = null)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		if (Prefs.UserID == "")
		{
			SetGameUser();
			return;
		}
		List<Firebase.Analytics.Parameter> parms = new List<Firebase.Analytics.Parameter>();
		if (dic != null)
		{
			foreach (var item in dic)
			{
				parms.Add(new Firebase.Analytics.Parameter(item.Key, item.Value.ToString()));
			}
		}

		// Each pair is appended as key:value with a trailing comma, e.g. {a:1, b:2} gives
		// "a:1,b:2,". A null dic sends nothing.
		string Param = "";
		if (dic != null)
		{
			foreach (var item in dic)
			{
				Param = Param + $"{item.Key}:{item.Value.ToString()},";
			}
			
			
			postData.Clear();
			postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
			postData["UserID"] = Prefs.UserID;
			postData["ModuleName"] = ModuleName;
			postData["EventName"] = EventName;
			postData["Param"] = Param;
			postData["Version"] = Application.version;
			StartCoroutine(PostUrl(m_UploadGameMoveDate,postData,action));
		}

	}


	public void GetAdvertisementData()
	{
		postData.Clear();
		postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
		StartCoroutine(PostUrl(m_Get_Level_AD,postData,UpdataAdvertisementData));
	}

	private void UpdataAdvertisementData(string data)
	{
		// A reply "6:3" sets LoseAdLevel to 6 and WinAdLevel to 3; with fewer than two parts both
		// keep their cached values, and non-numeric parts make int.Parse throw.
		List<string> strListWithChar = getStrListWithChar(data, ":");
		if (strListWithChar.Count >= 2)
		{
			Prefs.LoseAdLevel = int.Parse(strListWithChar[0]);
			Prefs.WinAdLevel = int.Parse(strListWithChar[1]);
		}

		// The values now in effect are reported back through UploadGameMove, which itself returns
		// early in the macOS editor or without a user ID.
		string ModuleName = "Url";
		string EventName = "UpdataAdvertisement";
		Dictionary<string , object> dic = new Dictionary<string, object>();
		dic.Add("LoseAdLevel", Prefs.LoseAdLevel);
		dic.Add("WinAdLevel", Prefs.WinAdLevel);
		UploadGameMove(ModuleName, EventName, dic);
	}

	/// <summary>
	/// Splits str at each occurrence of separator, e.g. "6:3" gives ["6","3"], "a::b" gives
	/// ["a","","b"], and a trailing separator adds a final "". Null or empty input returns an empty
	/// list.
	/// </summary>
	public static List<string> getStrListWithChar(string str, string separator)
	{
		List<string> list = new List<string>();
		if (str != null && str != "")
		{
			for (int index = str.IndexOf(separator); index != -1; index = str.IndexOf(separator))
			{
				list.Add(str.Substring(0, index));
				str = str.Substring(index + 1, str.Length - index - 1);
			}
			list.Add(str);
		}
		return list;
	}

	public void SetLevelData(int iswin, string level, float time, int Star, string data, Action<string> action = null)
	{
		// With no user ID only registration starts and this result is not sent; null data also
		// sends nothing.
		if (Prefs.UserID == "")
		{
			SetGameUser();
		}
		else if (data != null)
		{
			postData.Clear();
			postData["UserID"] = Prefs.UserID;
			postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
			postData["GameData"] = data;
			postData["Version"] = Application.version;
			postData["Level"] = level;
			postData["Result"] = iswin.ToString();
			postData["TimesCount"] = time.ToString();
			postData["Star"] = Star.ToString();
			StartCoroutine(PostUrl(m_UserSaveReplay,postData,action));
		}
	}

	public void LoadLevelData(string level, int index, Action<string> action = null)
	{
		// Unlike LoadRaceReplay, this request carries no UserID.
		postData.Clear();
		postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
		postData["Version"] = Application.version;
		postData["Level"] = level;
		postData["Index"] = $"{index}";
		StartCoroutine(PostUrl(m_UserLoadReplay,postData,action));
	}

	public void LoadRaceReplay(string level,int Index, Action<string> action = null)
	{
		postData.Clear();
		postData["GameName"] = ((Application.platform == RuntimePlatform.Android) ? "ShineUpAndroid" : "ShineUpIos");
		postData["Version"] = Application.version;
		postData["Level"] = level;
		postData["Index"] = Index.ToString();
		postData["UserID"] = Prefs.UserID;
		StartCoroutine(PostUrl(userLoadRaceReplay,postData,action));
	}
}
