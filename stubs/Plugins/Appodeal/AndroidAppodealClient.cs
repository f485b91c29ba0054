// Stand-in for the Appodeal SDK's Android bridge: every ad is loaded; show keeps what it showed and plays a video, calling the registered listener when show has returned.
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Android
{
	public class AndroidAppodealClient : IAppodealAdsClient
	{
		private static readonly List<string> shown = new List<string>();

		private INonSkippableVideoAdListener videoListener;

		/// <summary>The ad types shown, in showing order ("INTERSTITIAL", "REWARDED_VIDEO", ...).</summary>
		public static IReadOnlyList<string> Shown
		{
			get { return shown; }
		}

		public void initialize(string appKey, int adTypes)
		{
			Debug.Log("Appodeal initialize: types " + adTypes);
		}

		public bool isLoaded(int adTypes)
		{
			return true;
		}

		/// <summary>
		/// A video (rewarded or non-skippable) plays on the next frame, after show has returned (the caller goes on
		/// meanwhile, as with the SDK's ad screen), and calls the registered video listener: shown, finished, closed(true).
		/// Every ad shown is kept in Shown.
		/// </summary>
		public bool show(int adTypes)
		{
			Debug.Log("Appodeal show: " + TypeName(adTypes));
			shown.Add(TypeName(adTypes));

			if ((adTypes & (Appodeal.REWARDED_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO)) != 0)
			{
				if (videoListener != null)
					new GameObject("AppodealVideo").AddComponent<VideoScreen>().listener = videoListener;
			}
			return true;
		}

		public void hide(int adTypes)
		{
			Debug.Log("Appodeal hide: " + TypeName(adTypes));
		}

		public void setLogLevel(Appodeal.LogLevel logLevel)
		{
		}

		public void disableNetwork(string network)
		{
		}

		public void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener)
		{
			videoListener = listener;
		}

		/// <summary>The video's screen: plays to the end on its first frame, then closes.</summary>
		private class VideoScreen : MonoBehaviour
		{
			public INonSkippableVideoAdListener listener;

			private void Start()
			{
				listener.onNonSkippableVideoShown();
				listener.onNonSkippableVideoFinished();
				listener.onNonSkippableVideoClosed(true);
				Destroy(gameObject);
			}
		}

		private static string TypeName(int adTypes)
		{
			switch (adTypes)
			{
				case Appodeal.INTERSTITIAL: return "INTERSTITIAL";
				case Appodeal.BANNER: return "BANNER";
				case Appodeal.BANNER_BOTTOM: return "BANNER_BOTTOM";
				case Appodeal.REWARDED_VIDEO: return "REWARDED_VIDEO";
				case Appodeal.NON_SKIPPABLE_VIDEO: return "NON_SKIPPABLE_VIDEO";
				default: return adTypes.ToString();
			}
		}
	}
}
