using UnityEngine;

public class StartUp : MonoBehaviour
{
	private bool tokenSent;

	private void Start()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", base.gameObject.name);
	}

	public string getAppsFlyerId()
	{
		return AppsFlyer.getAppsFlyerId();
	}

	public void purchase()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("af_currency", "USD");
		dictionary.Add("af_revenue", "0.99");
		dictionary.Add("af_quantity", "1");
		AppsFlyer.trackRichEvent("af_purchase", dictionary);
	}
}
