// Stand-in for the Google Analytics plugin the game logs page views and events with
// (Google.analytics.logEvent / logPageView). Nothing is sent: each call writes one line to standard output.
using System;

public static class Google
{
    public static readonly GoogleAnalytics analytics = new GoogleAnalytics();
}

public class GoogleAnalytics
{
    public void logEvent(string category, string action, string label)
    {
        Console.Out.WriteLine("Analytics event " + category + " / " + action + " / " + label);
    }

    public void logPageView(string page)
    {
        Console.Out.WriteLine("Analytics page " + page);
    }
}
