/*
 * Hands out the ads client: each call returns a new Android client, whatever the running platform.
 */
using AppodealAds.Unity.Android;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity
{
    internal class AppodealAdsClientFactory
    {
        internal static IAppodealAdsClient GetAppodealAdsClient()
        {
            return new AndroidAppodealClient();
        }
    }
}
