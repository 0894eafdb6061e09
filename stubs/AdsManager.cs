// Stand-in for the ad network's manager: a rewarded video counts as watched to its end.
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public void ShowRewardedVideo(Action onRewarded)
    {
        Debug.Log("Rewarded video watched");
        onRewarded();
    }
}
