// Stand-in for the Appodeal SDK's interstitial callbacks interface (AppodealAds.Unity.Common.IInterstitialAdListener).
namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded(bool isPrecache);

		void onInterstitialFailedToLoad();

		void onInterstitialShown();

		void onInterstitialClosed();

		void onInterstitialClicked();
	}
}
