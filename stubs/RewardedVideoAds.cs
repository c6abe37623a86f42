// Stand-in for the rewarded video ad service: shows nothing and reports the video as watched.
using UnityEngine;

public static class RewardedVideoAds
{
    public static void Show(System.Action onWatched)
    {
        Debug.Log("Rewarded video (stand-in): watched");
        onWatched();
    }
}
