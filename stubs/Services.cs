// Stand-ins for the outside services that the scripts call: AppsFlyer (attribution), Firebase Analytics'
// Parameter, and ServicesManager (the ad service). Nothing leaves this machine: events are printed and
// kept, and a rewarded video counts as watched to its end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    static string appsFlyerId;

    /// <summary>Every tracked event, in order.</summary>
    public static readonly List<(string name, Dictionary<string, string> values)> events = new List<(string, Dictionary<string, string>)>();

    public static void setAppsFlyerKey(string key) => Console.WriteLine($"[appsflyer] key {key}");
    public static void setAppID(string appId) => Console.WriteLine($"[appsflyer] app {appId}");

    public static void init(string key, string objectName)
    {
        appsFlyerId ??= Guid.NewGuid().ToString("N");
        Console.WriteLine($"[appsflyer] init for {objectName}: {appsFlyerId}");
    }

    public static string getAppsFlyerId() => appsFlyerId;

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        events.Add((eventName, eventValues));
        Console.WriteLine($"[appsflyer] {eventName} {string.Join(",", eventValues)}");
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; }
        public string Value { get; }
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
    }
}

public class ServicesManager : MonoBehaviour
{
    public static ServicesManager instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowInterstitialAdmob() => print("[ads] interstitial shown");
    public void ShowInterstitialAdmob2() => print("[ads] interstitial 2 shown");

    public void ShowRewardedVideoAdAdmob(Action reward)
    {
        print("[ads] rewarded video shown");
        reward();
    }
}
