/*
 * Receives the Appodeal non-skippable video callbacks and logs each one. Finishing and closing are
 * passed on to two events, while loaded, failed and shown only log.
 */
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

public class NonSkippableVideoAdListener : INonSkippableVideoAdListener
{
    /// <summary>
    /// Null until subscribed, so each raise checks for null first.
    /// </summary>
    public event System.Action nonSkippableVideoFinished = null;
    public event System.Action nonSkippableVideoClosed = null;

    public void onNonSkippableVideoLoaded()
    {
        Debug.Log("NonSkippableVideoAd loaded");
    }

    public void onNonSkippableVideoFailedToLoad()
    {
        Debug.Log("NonSkippableVideoAd failed");
    }

    public void onNonSkippableVideoShown()
    {
        Debug.Log("NonSkippableVideoAd shown");
    }

    public void onNonSkippableVideoFinished()
    {
        Debug.Log("NonSkippableVideoAd finished");
        // This is the only event that marks a video watched to the end. With no subscriber it only
        // logs.
        if (nonSkippableVideoFinished != null)
        {
            nonSkippableVideoFinished();
        }
    }

    public void onNonSkippableVideoClosed(bool finished)
    {
        Debug.Log("NonSkippableVideoAd closed, finished: " + finished);
        // Raised whether or not the video was finished; the reward comes from
        // nonSkippableVideoFinished alone.
        if (nonSkippableVideoClosed != null)
        {
            nonSkippableVideoClosed();
        }
    }
}
