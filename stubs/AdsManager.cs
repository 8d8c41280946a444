// Stand-in for the ad service: ready once initialised; a rewarded video plays to its end and pays out at once.
// It prints what it shows.
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    bool m_ready;
    public event Action<string, double> onRewardAds;
    public event Action<string, double> onAdsSkipped;

    public void InitAds() { m_ready = true; }
    public bool IsRewardsVideoReady() { return m_ready; }

    public void ShowRewardAds()
    {
        Console.Error.WriteLine("ad: rewarded video");
        onRewardAds?.Invoke("reward", 1);
    }

    public void ShowIntersialAds() { Console.Error.WriteLine("ad: interstitial"); }
}
