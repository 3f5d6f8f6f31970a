/*
 * On Start, registers the AppsFlyer dev key and app ID and initializes the SDK with this
 * GameObject's name; purchase reports a fixed one-item 0.99 USD af_purchase event.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartUp : MonoBehaviour
{
	private bool tokenSent;

	private void Start()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", gameObject.name);
	}

	public string getAppsFlyerId()
	{
		return AppsFlyer.getAppsFlyerId();
	}

	public void purchase()
	{
		Dictionary<string, string> eventValue = new Dictionary<string, string>();
		eventValue.Add("af_currency", "USD");
		eventValue.Add("af_revenue", "0.99");
		eventValue.Add("af_quantity", "1");
		AppsFlyer.trackRichEvent("af_purchase", eventValue);
	}
}
