/*
 * Checks the map screen and energy by restarting players through OnMap, which keeps the daily
 * quest, starter pack and rate windows shut unless setup turns them back on. Tests read what the
 * host shows through Look, with Window taking its second line, where the open window appears.
 * Field reads private window fields by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The map screen and energy, through the host's MapScene and GameScene.</summary>
public class MapTests
{
	static LevelManager Levels => SingletonResources<LevelManager>.Instance;

	/// <summary>
	/// A player whose levels 1..lastOpen are open (all but the last with 3 stars) restarts the program on the
	/// map at level curr; no start window (daily quest, starter pack, rate) unless setup asks for one.
	/// </summary>
	static GameSession OnMap(int lastOpen, int curr, Action setup = null)
	{
		return GameSession.Restarted(lastOpen, curr, () =>
		{
			// A null quest, a bought starter pack and a rated app are the saved states that keep
			// those three windows shut.
			DailyQuestManager.CurrDailyQuest = null;
			Player.IsPurchasedStarterPack = true;
			Player.IsRateApp = true;
			setup?.Invoke();
		});
	}

	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	static string Window(GameSession session) => session.Look().Split('\n')[1];

	[Fact]
	public void MapOpensOnTheCurrentWorldAndScrollingLoadsTheNeighboursUpToTheFutureWorldFog()
	{
		GameSession session = OnMap(25, 5);
		// Level 5 lies in the first world, levels 1-10, so only that world's nodes are loaded.
		Assert.Contains("map levels (# locked, * stars): 1*** 2*** 3*** 4*** 5*** 6*** 7*** 8*** 9*** 10***\n", session.Look());
		Assert.DoesNotContain("map fog", session.Look());

		// Each scroll to the top loads the next world; the first scroll adds levels 11-20.
		Assert.Contains("+ map levels (# locked, * stars): 1*** 2*** 3*** 4*** 5*** 6*** 7*** 8*** 9*** 10*** 11*** 12*** 13*** 14*** 15*** 16*** 17*** 18*** 19*** 20***\n", session.Run("scroll top"));
		string top = session.Run("scroll top");
		// The second scroll drops 1-10 and loads 21-30: 25 is the open, unstarred current level
		// and 26-30 are locked, so the next world's fog appears.
		Assert.Contains("+ map levels (# locked, * stars): 11*** 12*** 13*** 14*** 15*** 16*** 17*** 18*** 19*** 20*** 21*** 22*** 23*** 24*** 25 26# 27# 28# 29# 30#\n", top);
		Assert.Contains("+ map fog: futureWorld=BannerWorld_4\n", top);
		// Scrolling back down reloads the first world, and the fog goes.
		Assert.Contains("+ map levels (# locked, * stars): 1*** 2***", session.Run("scroll bottom"));
		Assert.DoesNotContain("map fog", session.Look());
	}

	[Fact]
	public void FogOfAClosedFreeWorldAndOfABoughtWorldBehindAnUnstarredLevelIsPlain()
	{
		// With only levels 1-5 open, the closed next world is free and its fog carries nothing
		// more.
		Assert.Contains("map fog:\n", OnMap(5, 5).Look());
		// Level 21 is open but level 20 has no stars, so the bought world's fog is plain too.
		Assert.Contains("map fog:\n", OnMap(20, 20, () => Levels.GetLevel(21).IsOpen = true).Look());
	}

	[Fact]
	public void LevelNodeOpensTheLevelWindowWhosePlayGoesToTheGame()
	{
		GameSession session = OnMap(10, 10);
		session.Run("tap MapLevel 9");
		LevelWindow levelWindow = WindowManager.Instance.GetWindow<LevelWindow>();
		// Level 9 was won with three stars, so every star image shows and the gift does not.
		Assert.All(Field<UnityEngine.UI.Image[]>(levelWindow, "starImages"), star => Assert.True(star.gameObject.activeSelf));
		Assert.False(Field<GameObject>(levelWindow, "giftGameObject").activeSelf);
		session.Run("tap OnClickCloseButton", "tap MapLevel 10");
		Assert.Equal("window: LevelWindow titleText='Level 10' taskText='Collect the letters of the phrase' uiBoosts 0/countText='1' uiBoosts 1/countText='1' uiBoosts 2/countText='1' uiBoosts 3/countText='1'", Window(session));
		// Level 10, the last open and unstarred one, shows the gift.
		Assert.True(Field<GameObject>(levelWindow, "giftGameObject").activeSelf);

		Assert.Contains("+ window: ShopWindow", session.Run("tap OnClickShopButton"));
		Assert.Contains("- window: ShopWindow", session.Run("tap OnClickCloseButton"));
		Assert.Contains("+ scenes: MainScene+GameScene", session.Run("tap OnClickPlayButton"));
		Assert.Contains("level 10 (Play)", session.Look());
		Assert.Equal(10, Levels.CurrLevelIndex);
		// Playing spends one of the three energy.
		Assert.Equal(2, Player.Energy);
	}

	[Fact]
	public void PaidWorldBoughtWithCoinsOpensButUnpaidMoneyLeavesItClosed()
	{
		// Three stars on level 20 bring up the paid world's offer, and 250 coins cover its price
		// of 200.
		GameSession session = OnMap(20, 20, () => { Levels.GetLevel(20).Stars = 3; Player.Coins = 250; });
		Assert.Contains("map fog: paidWorld=BannerWorld_3\ntexts: paidWorldGameObject/moneyButtonText='0.99 USD' paidWorldGameObject/coinsButtonText='200'\n", session.Look());

		// Unpaid money changes nothing, so level 21 stays closed.
		Assert.Equal("(no change)\n", session.Run("tap OnClickMoneyButton"));
		Assert.False(Levels.GetLevel(21).IsOpen);

		string bought = session.Run("tap OnClickCoinsButton");
		Assert.Contains("- map fog: paidWorld=BannerWorld_3\n", bought);
		// 250 - 200 = 50.
		Assert.Contains("+ topbar: shown coins 50", bought);
		Assert.Contains(" 20*** 21 22# ", session.Run("scroll top"));
	}

	[Fact]
	public void MapStartShowsTheDailyQuestThenTheStarterPackThenTheRateOfferAndItsButtonsWork()
	{
		// Clears the static flags so each start window may show again in this process.
		DailyQuestWindow.isShowDailyQuest = StarterPackWindow.isShowStarterPack = RateWindow.isShowRateApp = false;
		// A zero creation date makes a new daily quest due at this start.
		GameSession session = OnMap(5, 5, () => { Player.IsPurchasedStarterPack = Player.IsRateApp = false; DailyQuestManager.LastDateCreateDailyQuest = 0; });
		Assert.StartsWith("window: DailyQuestWindow titleText='Daily quest'", Window(session));
		Assert.Contains("topbar: shown", session.Look());
		session.Run("tap OnClickCloseButton");

		Assert.Contains("+ window: SpinnerWindow", session.Run("tap OnClickSpinnerButton"));
		Assert.Contains("- window: SpinnerWindow", session.Run("tap OnClickCloseButton"));

		// Logging in while the starter pack is unbought brings its window up.
		Assert.Contains("+ window: StarterPackWindow", session.Run("tap OnClickLoginButton"));
		Assert.NotEmpty(Player.AccessToken);
		session.Run("tap OnClickCancelButton");
		Assert.DoesNotContain("OnClickLoginButton", session.Look());

		// The rate offer comes at the next start, once the other two have been seen.
		Assert.StartsWith("window: RateWindow", Window(new GameSession(session.DataFolder)));
	}

	[Fact]
	public void EnergyRefillsEvery15MinutesAndAtZeroTheEnergyWindowGivesOneForAVideo()
	{
		// Energy 0 and a last refill 16 minutes ago: one point is back and the next is 15 minutes
		// off.
		GameSession session = OnMap(5, 5, () => { Player.Energy = 0; Player.LastDateEnergy = DateTime.UtcNow.AddMinutes(-16).Ticks; });
		session.Run("wait 1");
		Assert.Matches("topbar: shown coins 0 energy 1 timerText='(15:00|14:5\\d)'", session.Look());

		Player.LastDateEnergy = DateTime.UtcNow.Ticks;
		// Empty and just refilled, so tapping play opens the energy window instead of the game.
		Player.Energy = 0;
		session.Run("tap MapLevel 5", "tap OnClickPlayButton");
		Assert.Contains("\nwindow: EnergyWindow\n", session.Look());
		Assert.Contains("+ window: ShopWindow", session.Run("tap OnClickShopButton"));
		session.Run("tap OnClickCloseButton");
		// The video gives one energy, which the play spends at once, leaving 0.
		Assert.Contains("+ scenes: MainScene+GameScene", session.Run("tap OnClickAdsButton"));
		Assert.Equal(0, Player.Energy);
	}

	[Fact]
	public void TimedInfiniteEnergyCountsDownAndEndsFullWhilePermanentShowsNoTimer()
	{
		// Ten minutes left shows as 10:00, or 09:5x once a second has passed.
		GameSession session = OnMap(5, 5, () => { Player.IsEnergyInfinity = true; Player.EndDateEnergyInfinity = DateTime.UtcNow.AddMinutes(10).Ticks; });
		Assert.Matches("topbar: shown coins 0 energy infinite timerText='(10:00|09:5\\d)'", session.Look());
		Player.EndDateEnergyInfinity = DateTime.UtcNow.Ticks;
		session.Run("wait 1");
		// When the end date passes, infinite energy stops and the energy is full at 3, shown as
		// 100%.
		Assert.Contains("topbar: shown coins 0 energy 3 timerText='100%'", session.Look());

		// An end date of 0 is permanent, so no timer is shown.
		session = OnMap(5, 5, () => { Player.IsEnergyInfinity = true; Player.EndDateEnergyInfinity = 0; });
		Assert.Contains("topbar: shown coins 0 energy infinite\n", session.Look());
	}
}
