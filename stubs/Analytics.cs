// Stand-in for the Google Analytics service: each hit is printed, nothing is sent.
using UnityEngine;

public class Analytics
{
    public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}

public class GoogleUniversalAnalytics
{
    public void sendEventHit(string category, string action, string label, int value)
    {
        Debug.Log("Analytics event: " + category + "/" + action + "/" + label + "/" + value);
    }
}
