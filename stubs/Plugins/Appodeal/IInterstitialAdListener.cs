// Stand-in for the Appodeal SDK's interstitial callbacks interface (AppodealAds.Unity.Common.IInterstitialAdListener).
namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
	}
}
