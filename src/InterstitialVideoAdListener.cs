/*
 * Receives Appodeal interstitial ad callbacks and logs each one. It turns both a failed load and a
 * closed ad into one interstitialClosed event, so code waiting on that event resumes however the
 * ad ends.
 */
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

public class InterstitialVideoAdListener : IInterstitialAdListener
{
    public event System.Action interstitialClosed = null;

    public void onInterstitialLoaded(bool isPrecache)
    {
        Debug.Log("InterstitialVideoAd loaded");
    }

    public void onInterstitialFailedToLoad()
    {
        Debug.Log("InterstitialVideoAd failed");
        // The null check avoids a NullReferenceException when nothing has subscribed.
        if (interstitialClosed != null)
        {
            interstitialClosed();
        }
    }

    public void onInterstitialShown()
    {
        Debug.Log("InterstitialVideoAd shown");
    }

    public void onInterstitialClosed()
    {
        Debug.Log("InterstitialVideoAd closed");
        if (interstitialClosed != null)
        {
            interstitialClosed();
        }
    }

    public void onInterstitialClicked()
    {
        Debug.Log("InterstitialVideoAd clicked");
    }
}
