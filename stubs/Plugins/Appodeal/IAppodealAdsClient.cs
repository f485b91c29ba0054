// Stand-in for the Appodeal SDK's client interface (AppodealAds.Unity.Common.IAppodealAdsClient).
using AppodealAds.Unity.Api;

namespace AppodealAds.Unity.Common
{
	/// <summary>
	/// The SDK's interface declares many more members.
	/// </summary>
	public interface IAppodealAdsClient
	{
		void initialize(string appKey, int adTypes);
		bool isLoaded(int adTypes);
		bool show(int adTypes);
		void hide(int adTypes);
		void setLogLevel(Appodeal.LogLevel logLevel);
		void disableNetwork(string network);
		void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener);
	}
}
