// Stand-in for the Appodeal SDK's AppodealAds.Unity.Api.Appodeal: forwards to the client from AppodealAdsClientFactory.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int INTERSTITIAL = 1;
		public const int BANNER = 4;
		public const int BANNER_BOTTOM = 8;
		public const int REWARDED_VIDEO = 128;
		public const int NON_SKIPPABLE_VIDEO = 256;

		/// <summary>
		/// Only None is declared here; the Appodeal SDK's LogLevel also has Debug and Verbose.
		/// </summary>
		public enum LogLevel { None }

		private static IAppodealAdsClient client;

		private static IAppodealAdsClient getInstance()
		{
			if (client == null) client = AppodealAdsClientFactory.GetAppodealAdsClient();
			return client;
		}

		public static void initialize(string appKey, int adTypes)
		{
			getInstance().initialize(appKey, adTypes);
		}

		public static bool isLoaded(int adTypes)
		{
			return getInstance().isLoaded(adTypes);
		}

		public static bool show(int adTypes)
		{
			return getInstance().show(adTypes);
		}

		public static void hide(int adTypes)
		{
			getInstance().hide(adTypes);
		}

		public static void setLogLevel(LogLevel logLevel)
		{
			getInstance().setLogLevel(logLevel);
		}

		public static void disableNetwork(string network)
		{
			getInstance().disableNetwork(network);
		}

		public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener)
		{
			getInstance().setNonSkippableVideoCallbacks(listener);
		}
	}
}
