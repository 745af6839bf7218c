// Stand-in for the ad and analytics service, which cannot be had here. It shows no ad and sends
// nothing; it logs each call, so that a run shows the events.
using UnityEngine;

public class AdsManager
{
    private static AdsManager _instance = null;

    public static AdsManager getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AdsManager();
            }
            return _instance;
        }
    }

    public void ShowAdmobInterstitial()
    {
        Debug.Log("Ad: interstitial (none shown)");
    }

    public void LogCustomEvent(string eventName, int value)
    {
        Debug.Log("Event: " + eventName + " " + value);
    }
}
