/*
 * Tests the shop, starter pack, free coins, spinner, daily quest, interstitial ads and rate offer.
 * Each test starts from Map, which restarts a player on the map at a given level with every
 * earlier level won. Map marks the three start windows as already seen so they stay shut, and a
 * test clears one flag to see that window. A money purchase stays unpaid unless
 * StandardPurchasingModule.AnswerNextPurchasePaidForTest is called before the tap. Field reads
 * private fields by reflection to check what the spinner and prize windows drew.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Shop and purchases, starter pack, hint, free coins, spinner, daily quest, ads, rate.</summary>
public class EconomyTests
{
	/// <summary>
	/// A player started again on the map at `level` (the earlier ones won), the map's start windows
	/// (daily quest, starter pack, rate) taken as already seen this session unless `setup` says otherwise.
	/// </summary>
	static GameSession Map(int level, Action setup = null)
	{
		return GameSession.Restarted(level, level, () => {
			DailyQuestWindow.isShowDailyQuest = true;
			StarterPackWindow.isShowStarterPack = true;
			RateWindow.isShowRateApp = true;
			setup?.Invoke();
		});
	}

	/// <summary>
	/// GetField returns null for a missing name, so a wrong name throws here instead of reading a
	/// value.
	/// </summary>
	static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

	/// <summary>
	/// Split on '|' into four commands: three swipes that each make a word (the quest count below
	/// goes from 19 to 22), then a wait for the win to play out.
	/// </summary>
	const string WinLevel7 = "swipe 0,4 1,4 2,4 3,4|swipe 0,1 1,1 2,1|swipe 4,2 5,2 6,2|wait 40";

	[Fact]
	public void StoreBuysByCurrencyUnpaidGivesNothingPaidGivesTheItemAndSaves()
	{
		GameSession s = Map(16);
		// Item 0 is priced in money and item 3 in coins.
		Assert.Contains("uiTovars 0/costText='0.99 USD'", s.Run("tap MapLevel 16", "tap OnClickShopButton"));
		Assert.Contains("uiTovars 3/costText='50'", s.Look());
		// With 0 coins item 3 gives nothing, and the unpaid money item 9 gives nothing either,
		// leaving no purchase pending.
		s.Run("tap uiTovars 3");
		s.Run("tap uiTovars 9");
		Assert.Equal(0, Player.Coins);
		Assert.Equal(1, Player.BoostSwap);
		Assert.False(PurchaseHandler.Instance.IsPurchaseProcess);

		StandardPurchasingModule.AnswerNextPurchasePaidForTest();
		// Paid, item 9 gives 1000 coins.
		Assert.Contains("topbar: shown coins 1000", s.Run("tap uiTovars 9"));
		s.Run("tap uiTovars 3");
		// 1000 - 50 = 950, and item 3 adds three Swap boosts to the new player's one (1 + 3 = 4).
		Assert.Equal(950, Player.Coins);
		Assert.Equal(4, Player.BoostSwap);

		// A fresh start on the same folder shows the purchases were saved.
		new GameSession(s.DataFolder);
		Assert.Equal(950, Player.Coins);
		Assert.Equal(4, Player.BoostSwap);
	}

	[Fact]
	public void StarterPackAndFreeCoinsGoThroughTheStore()
	{
		GameSession s = Map(16, () => StarterPackWindow.isShowStarterPack = false);
		Assert.Contains("window: StarterPackWindow bodyText='30 coins, one of each boost, unlimited lives for 24 hours and no ads. Only 0.99 USD!'", s.BootOutput);
		s.Run("tap OnClickOkButton");
		Assert.False(Player.IsPurchasedStarterPack);
		StandardPurchasingModule.AnswerNextPurchasePaidForTest();
		// The first OK went to the store unpaid and left the window open; this second OK, answered
		// paid, closes it.
		Assert.Contains("- window: StarterPackWindow", s.Run("tap OnClickOkButton"));
		Assert.True(Player.IsPurchasedStarterPack && Player.IsEnergyInfinity && !AdsController.IsShowAds);
		Assert.Equal(30, Player.Coins);
		// BoostFind 2 is the new player's one plus the pack's one.
		Assert.Equal(2, Player.BoostFind);

		s.Run("tap MapLevel 16", "tap OnClickShopButton", "tap OnClickFreeCoinsButton");
		// The free-coins video adds 10 coins (30 + 10 = 40) and closes its window.
		Assert.Contains("+ topbar: shown coins 40", s.Run("tap OnClickAdsButton"));
		Assert.DoesNotContain("FreeCoinsWindow", s.Look());
	}

	[Fact]
	public void SpinnerFreeAndAdSpinsStopOnTheDrawnPrizeAndCountDown()
	{
		GameSession s = Map(2);
		s.Run("tap OnClickSpinnerButton", "tap OnClickFreeSpinButton");
		Assert.Contains("+ window: PrizeWindow", s.Run("wait 20"));

		SpinnerWindow spinner = UnityEngine.Object.FindObjectOfType<SpinnerWindow>();
		PrizeWindow prizeWindow = UnityEngine.Object.FindObjectOfType<PrizeWindow>();
		int prize = (int)Field(spinner, "currPrize");
		// The wheel's z rotation turned into a clockwise angle, 360 - z.
		float angle = 360 - ((RectTransform)Field(spinner, "whellRectTransform")).rotation.eulerAngles.z;
		float centre = ((float[])Field(spinner, "anglePrizes"))[prize];
		// ((d % 360) + 540) % 360 - 180 folds the difference into -180..180 even for negative d:
		// angle 5 and centre 355 give d = -350, then 190, then 10, inside the 18-degree tolerance.
		Assert.True(Math.Abs(((angle - centre) % 360 + 540) % 360 - 180) < 18, "wheel at " + angle + ", prize " + prize);
		Assert.Same(((Sprite[])Field(prizeWindow, "sprites"))[prize], ((UnityEngine.UI.Image)Field(prizeWindow, "prizeImage")).sprite);
		// A new player holds one of each boost and no coins, a sum of 4, so any prize raises it
		// above 4.
		Assert.True(Player.Coins + Player.BoostSwap + Player.BoostBreak + Player.BoostRemove + Player.BoostFind > 4);

		// The free spin is used up, so its button shows the wait for the next one.
		Assert.Contains("spinFreeButtonDisabledText='23h 59m'", s.Run("tap OnClickExitButton"));
		int before = Player.Coins + Player.BoostSwap + Player.BoostBreak + Player.BoostRemove + Player.BoostFind;
		s.Run("tap OnClickAdsSpinButton", "wait 20", "tap OnClickExitButton");
		Assert.True(Player.Coins + Player.BoostSwap + Player.BoostBreak + Player.BoostRemove + Player.BoostFind > before);
		// The ad spin then waits about thirty minutes, its timer starting at 29:5x.
		Assert.Contains("spinAdsButtonDisabledText='29:5", s.Look());
		Assert.DoesNotContain("OnClickFreeSpinButton", s.Look());

		// Moving the free-spin date one second into the past brings the free button back within
		// the 1.5-second wait.
		Player.SpinnerFreeDate = DateTime.UtcNow.AddSeconds(-1).Ticks;
		Assert.Contains("OnClickFreeSpinButton", s.Run("wait 1.5"));
	}

	[Fact]
	public void DailyQuestCountsPlayAndPaysOnceWhenComplete()
	{
		GameSession s = Map(7, () => {
			DailyQuestManager.CurrDailyQuest = DailyQuestManager.GetDailyQuest(E_DailyQuestType.CollectWords);
			DailyQuestManager.CurrDailyQuest.Value = 19;
			DailyQuestWindow.isShowDailyQuest = false;
		});
		Assert.Contains("window: DailyQuestWindow titleText='Daily quest' coinsText='25' descriptionText='Make 20 words. Reward: 25 coins.' valueText='<color=#80838C>19</color>/20'", s.BootOutput);
		s.Run("tap OnClickCloseButton", "tap MapLevel 7", "tap OnClickPlayButton");
		s.Run(WinLevel7.Split('|'));
		// The three words of WinLevel7 take the quest from 19 to 22 of 20, and the map shows it as
		// complete.
		Assert.Contains("titleText='Quest complete!' coinsText='25' descriptionText='Make 20 words. Reward: 25 coins.' valueText='<color=#80838C>22</color>/20' buttonText='Get coins'", s.Run("tap OnClickMapButton"));
		// Closing the window pays the 25 coins.
		Assert.Contains("+ topbar: shown coins 25", s.Run("tap OnClickCloseButton"));

		s = new GameSession(s.DataFolder);
		// A restart shows no quest window, since the paid quest was saved.
		Assert.DoesNotContain("DailyQuestWindow", s.BootOutput);
		Assert.Equal(25, Player.Coins);
	}

	[Fact]
	public void InterstitialsAfterALevelAndOnResumeUnlessAdsAreBoughtOff()
	{
		// Infinite energy lets level 7 be replayed many times below without running out.
		GameSession s = Map(7, () => Player.IsEnergyInfinity = true);
		Assert.DoesNotContain("ad: ", s.Run("pause", "resume"));
		// The first pause and resume shows no ad; the second one does.
		Assert.Contains("ad: INTERSTITIAL", s.Run("pause", "resume"));

		// The resume arms the pause ad; the level's end shows one and disarms it; then every third end shows one.
		s.Run("pause", "resume", "tap MapLevel 7", "tap OnClickPlayButton");
		Assert.Contains("ad: INTERSTITIAL", s.Run(WinLevel7.Split('|')));
		Assert.Contains("WinWindow", s.Look());
		Assert.DoesNotContain("ad: ", s.Run("pause", "resume"));
		string[] replay = ("tap OnClickRestartButton|tap OnClickOkButton|" + WinLevel7).Split('|');
		Assert.DoesNotContain("ad: ", s.Run(replay) + s.Run(replay));
		Assert.Contains("ad: INTERSTITIAL", s.Run(replay));

		AdsController.IsShowAds = false;
		Statistics.ShowAdsLevelCount = 6;
		Assert.DoesNotContain("ad: ", s.Run(replay) + s.Run("pause", "resume", "pause", "resume"));
	}

	[Fact]
	public void RateOkOpensTheStoreWithFourOrFiveStarsAndIsShownOnce()
	{
		GameSession s = Map(2, () => RateWindow.isShowRateApp = false);
		// Three stars get a thank-you but open no store page.
		s.Run("tap OnClickStarButton 3", "tap OnClickOkButton");
		Assert.Contains("messageText='Thanks for rating the game!'", s.Look());
		Assert.Empty(EngineHost.OpenedUrls);

		s = Map(2, () => RateWindow.isShowRateApp = false);
		Assert.Contains("window: RateWindow", s.BootOutput);
		s.Run("tap OnClickStarButton 5", "tap OnClickOkButton");
		// Five stars open exactly one market link to the game's reviews.
		string url = EngineHost.OpenedUrls.Single();
		Assert.StartsWith("market://details?id=", url);
		Assert.EndsWith("#details-reviews", url);
		Assert.DoesNotContain("RateWindow", s.Look());

		// The store page puts the game in the background; started again later, it asks no more.
		s.Run("pause");
		// Cleared as a fresh process would have it, so only the saved rate state keeps the window
		// away.
		RateWindow.isShowRateApp = false;
		Assert.DoesNotContain("RateWindow", new GameSession(s.DataFolder).BootOutput);
	}
}
