// Stand-in for the ad services. There is no ad network here: no ad shows, and a rewarded video
// never finishes (PlayerPrefs "rewardvdo" = 2, as when the video fails).
using UnityEngine;

public class AdsTest
{
    public static void ShowUnityAdWhenReady()
    {
        MonoBehaviour.print("ads: no ad network, interstitial not shown");
    }

    public static void _ShowAdmobIntertitial()
    {
        ShowUnityAdWhenReady();
    }

    public static void ShowUnityRewardedvideo()
    {
        PlayerPrefs.SetInt("rewardvdo", 2);
    }
}
