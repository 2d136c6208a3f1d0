// Stand-in for the interstitial ad plugins (Chartboost, AdMob). No ad is fetched or shown: caching or
// requesting sets a ready flag, showing writes one line and uses the cached ad up.
using System;
using System.Collections.Generic;

public static class Chartboost
{
    private static readonly HashSet<string> Cached = new HashSet<string>();

    public static void init(string appId, string appSignature, string androidAppId, string androidAppSignature,
        bool flag)
    {
    }

    public static void cacheInterstitial(string location)
    {
        Cached.Add(location);
    }

    public static bool hasCachedInterstitial(string location)
    {
        return Cached.Contains(location);
    }

    public static void showInterstitial(string location)
    {
        bool cached = Cached.Remove(location);
        Console.Out.WriteLine("Chartboost interstitial " + location + (cached ? " shown" : " not cached"));
    }
}

public static class AdMob
{
    private static bool _ready;

    public static void requestInterstital(string interstitialIdA, string interstitialIdB)
    {
        _ready = true;
    }

    public static bool isInterstitalReady()
    {
        return _ready;
    }

    public static void displayInterstital()
    {
        Console.Out.WriteLine("AdMob interstitial " + (_ready ? "shown" : "not ready"));
        _ready = false;
    }
}
