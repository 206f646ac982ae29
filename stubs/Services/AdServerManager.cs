// Plain stand-in of the ads service: nothing is shown, it writes to the log, and a rewarded
// video always counts as watched to the end.
using System;
using UnityEngine;

public class AdServerManager : Singleton_Normal<AdServerManager>
{
    public void init()
    {
        Debug.Log("Ads: ready");
    }

    public void ShowAd_Normal()
    {
        Debug.Log("Ads: interstitial shown");
    }

    public void ShowAd_Reward(Action<bool> callback)
    {
        Debug.Log("Ads: rewarded video watched to the end");
        callback(true);
    }
}
