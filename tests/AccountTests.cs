/*
 * Drives sign-in, cross-device sync, friends, invites, promo codes, settings and notifications
 * through GameSession, then reads the static Player, LevelManager and other singletons that the
 * last start leaves behind. OnMap restarts a player with levels 1 and 2 open and closes whatever
 * start windows appear; LoggedIn adds the map's log-in tap on top of that. Sign-in and invites are
 * steered by process-wide environment variables. Dispose clears them because xUnit makes and
 * disposes one instance per test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

/// <summary>
/// Account, social and settings through the host against the server stand-in. Each test signs in
/// with its own Facebook user (FB_USER), so accounts made by other tests do not meet it.
/// </summary>
public class AccountTests : IDisposable
{
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("FB_USER", null);
		Environment.SetEnvironmentVariable("FB_INVITE_IDS", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_TOKEN_LIFETIME", null);
	}

	/// <summary>A player past level 1 (level 2 open, as the game's own prefs say), started again onto the map with its start windows closed.</summary>
	static GameSession OnMap(string fbUser, Action prefs = null)
	{
		// Set before the restart so every sign-in in this session uses this user.
		Environment.SetEnvironmentVariable("FB_USER", fbUser);
		GameSession session = GameSession.Restarted(2, 1, () =>
		{
			// 120 is above level 1's three-star mark of 80 (BootTests shows 20/50/80), in line
			// with the three stars Restarted gives it.
			LevelManager.Instance.GetLevel(1).BestScore = 120;
			if (prefs != null) prefs();
		});
		CloseWindows(session);
		return session;
	}

	static void CloseWindows(GameSession session)
	{
		// At most three passes, so a window that neither button closes cannot loop forever; each
		// pass prefers a close button and falls back to cancel.
		for (int i = 0; i < 3 && session.Look().Contains("window: "); i++)
			session.Run(session.Look().Contains("OnClickCloseButton") ? "tap OnClickCloseButton" : "tap OnClickCancelButton");
	}

	static GameSession LoggedIn(string fbUser, Action prefs = null)
	{
		GameSession session = OnMap(fbUser, prefs);
		session.Run("tap OnClickLoginButton");
		CloseWindows(session);
		return session;
	}

	[Fact]
	public void GuestRegistrationKeepsTheServersIdAndSessionKey()
	{
		GameSession session = new GameSession();
		int id = Player.Id;
		string key = Player.SessionKey;
		Assert.True(id > 0);
		Assert.False(string.IsNullOrEmpty(key));

		// A second GameSession on the same folder is a second start of the same install, so Id and
		// SessionKey must come from saved data rather than a new registration.
		new GameSession(session.DataFolder);
		Assert.Equal(id, Player.Id);
		Assert.Equal(key, Player.SessionKey);
	}

	[Fact]
	public void LogInFromTheMapGivesANewAccountFiftyCoinsAndKeepsItsProgress()
	{
		GameSession session = OnMap("acct_login");
		int id = Player.Id;
		Assert.Contains("OnClickLoginButton", session.Look());

		// The 50 coins are the log-in bonus; the Id stays the guest's, so the guest becomes the
		// account instead of being replaced.
		string output = session.Run("tap OnClickLoginButton");
		Assert.Contains("coins 50", output);
		Assert.Equal(id, Player.Id);
		Assert.Equal(3, LevelManager.Instance.GetLevel(1).Stars);
		Assert.False(string.IsNullOrEmpty(Player.AccessToken));
		Assert.DoesNotContain("OnClickLoginButton", session.Look());
	}

	[Fact]
	public void LogOutFromSettingsWipesAndRegistersANewGuestOnTheMap()
	{
		GameSession session = LoggedIn("acct_logout");
		int id = Player.Id;

		session.Run("tap OnClickSettingsButton");
		// The logout button only asks for confirmation; the wipe happens on OK.
		Assert.Contains("Log out", session.Run("tap OnClickLogoutButton"));
		session.Run("tap OnClickOkButton");

		Assert.Contains("scenes: MainScene+MapScene", session.Look());
		Assert.True(Player.Id > 0 && Player.Id != id);
		Assert.True(string.IsNullOrEmpty(Player.AccessToken));
		Assert.Equal(0, Player.Coins);
		// Restarted had opened level 2, so its being closed shows the progress was wiped along
		// with the account.
		Assert.False(LevelManager.Instance.GetLevel(2).IsOpen);
	}

	[Fact]
	public void MapStartSyncsProgressThatALogInOnAnotherDeviceRestores()
	{
		GameSession first = LoggedIn("acct_sync", () => {
			LevelManager.Instance.GetLevel(2).Stars = 2;
			LevelManager.Instance.GetLevel(2).BestScore = 345;
			LevelManager.Instance.GetLevel(3).IsOpen = true;
			Player.BoostFind = 7;
		});
		int id = Player.Id;
		// Both flags turn true once the map start has sent the level and player data.
		Assert.True(LevelManager.Instance.GetLevel(2).IsSync);
		Assert.True(Player.IsSync);

		// A new data folder with the same FB_USER stands for another device; it first registers as
		// a new guest with another Id.
		GameSession other = OnMap("acct_sync");
		Assert.NotEqual(id, Player.Id);
		// Finding an existing account asks before switching; OK takes the account's Id and
		// progress in place of the guest's.
		Assert.Contains("Account found", other.Run("tap OnClickLoginButton"));
		other.Run("tap OnClickOkButton");

		Assert.Equal(id, Player.Id);
		Assert.Equal(345, LevelManager.Instance.GetLevel(2).BestScore);
		Assert.True(LevelManager.Instance.GetLevel(3).IsOpen);
		Assert.Equal(7, Player.BoostFind);
		// 50 matches the first device after its log-in bonus, so switching to the account adds no
		// second 50.
		Assert.Equal(50, Player.Coins);
	}

	[Fact]
	public void FriendsShowOnTheMapAndInTheLevelWindowsBar()
	{
		LoggedIn("acct_friend", () => {
			LevelManager.Instance.GetLevel(2).BestScore = 98765;
			LevelManager.Instance.GetLevel(3).IsOpen = true;
			LevelManager.Instance.GetLevel(4).IsOpen = true;
		});
		// Read before the next start replaces the statics with the second account's.
		string friendName = Player.Name;

		GameSession session = LoggedIn("acct_friends");
		// The map lists the friend at level 4, its highest open level set above.
		Assert.Contains(" " + friendName + " at 4", session.Look());

		string bar = session.Run("tap MapLevel 2");
		// The friends bar of level 2's window shows the friend's best score there and the name in
		// capitals.
		Assert.Contains("scoreText='98765'", bar);
		Assert.Contains("nameText='" + friendName.ToUpper() + "'", bar);
	}

	[Fact]
	public void AnExpiredTokenAsksForANewSignInWhoseTokenTheServerTakesAgain()
	{
		// Another account exists so that the final map start has friends to list.
		LoggedIn("acct_expiry_friend");
		GameSession session = LoggedIn("acct_expired");
		string token = Player.AccessToken;
		Environment.SetEnvironmentVariable("GAME_SERVER_TOKEN_LIFETIME", "3");
		Thread.Sleep(3100);

		session = new GameSession(session.DataFolder);
		Assert.Contains("Please sign in again", session.Look());
		session.Run("tap OnClickOkButton");
		// Signing in again gives the same token string, and the start below asks no more while the
		// short lifetime is still set.
		Assert.Equal(token, Player.AccessToken);

		session = new GameSession(session.DataFolder);
		Assert.DoesNotContain("Please sign in again", session.Look());
		Assert.Contains("map friends: ", session.Look());
	}

	[Fact]
	public void InvitingFromTheFriendsBarPaysTenCoinsPerFriendAndCountsForTheQuest()
	{
		// The quest is put into the saved state before the restart, so the invites count toward
		// it.
		GameSession session = LoggedIn("acct_invite", () => DailyQuestManager.CurrDailyQuest = DailyQuestManager.GetDailyQuest(E_DailyQuestType.InviteFriends));
		int coins = Player.Coins;
		// Three ids at 10 coins each give the +30 checked below, and the quest counts one per
		// friend, reaching 3.
		Environment.SetEnvironmentVariable("FB_INVITE_IDS", "f1,f2,f3");

		// Level 1's window carries the friends bar with the invite button.
		session.Run("tap MapLevel 1");
		session.Run("tap OnClickInviteButton");
		Assert.Equal(coins + 30, Player.Coins);
		Assert.Equal(3, DailyQuestManager.CurrDailyQuest.Value);
	}

	[Fact]
	public void TheInviteFriendsWindowListsTheServersFriends()
	{
		LoggedIn("acct_listed");
		string friendName = Player.Name.ToUpper();
		GameSession session = LoggedIn("acct_lister");
		// With the social type switched to Vk, the invite button opens a window listing friends,
		// among them the first account's capitalised name.
		Player.SocialType = E_SocialType.Vk;

		session.Run("tap MapLevel 1");
		Assert.Contains("nameText='" + friendName + "'", session.Run("tap OnClickInviteButton"));
	}

	[Fact]
	public void PromoCodesGiveWhatTheirTypeSays()
	{
		GameSession session = OnMap("acct_promo");
		session.Run("tap OnClickSettingsButton");
		// Each use types the code, submits it and confirms the result window with OK.
		Func<string, string> use = code => session.Run("type promoInputField " + code, "tap OnClickPromoButton", "tap OnClickOkButton");

		use("COINS50");
		// Lower case is accepted: 50 + 100 = 150.
		use("coins100");
		Assert.Equal(150, Player.Coins);

		use("ENERGYDAY");
		Assert.True(Player.IsEnergyInfinity);
		// ENERGYDAY gives infinite energy ending about 24 hours from now and turns ads off.
		Assert.InRange(new DateTime(Player.EndDateEnergyInfinity), DateTime.UtcNow.AddHours(23), DateTime.UtcNow.AddHours(24));
		Assert.False(AdsController.IsShowAds);
		use("ENERGYWEEK");
		// ENERGYWEEK adds 7 days to the running end, so it lies about 1 + 7 = 8 days out.
		Assert.InRange(new DateTime(Player.EndDateEnergyInfinity), DateTime.UtcNow.AddDays(8).AddHours(-1), DateTime.UtcNow.AddDays(8));

		use("STARTERPACK");
		// The starter pack adds 30 coins (150 + 30), one Swap boost (1 + 1) and a day of energy (8
		// + 1 = 9 days).
		Assert.Equal(180, Player.Coins);
		Assert.Equal(2, Player.BoostSwap);
		Assert.True(Player.IsPurchasedStarterPack);
		Assert.InRange(new DateTime(Player.EndDateEnergyInfinity), DateTime.UtcNow.AddDays(9).AddHours(-1), DateTime.UtcNow.AddDays(9));

		use("ENERGYFOREVER");
		Assert.True(Player.IsEnergyInfinity);
		// Permanent infinite energy is stored as an end date of 0, the same value MapTests uses
		// for it.
		Assert.Equal(0L, Player.EndDateEnergyInfinity);
	}

	[Fact]
	public void UsedAndShortPromoCodesGiveNothing()
	{
		GameSession session = OnMap("acct_badcode");
		session.Run("tap OnClickSettingsButton");
		session.Run("type promoInputField COINS50", "tap OnClickPromoButton", "tap OnClickOkButton");

		Assert.Contains("Wrong code", session.Run("type promoInputField COINS50", "tap OnClickPromoButton"));
		session.Run("tap OnClickCloseButton");
		// Both commands print no change for a two-letter code: no result window opens and nothing
		// is paid.
		Assert.Equal("(no change)\n(no change)\n", session.Run("type promoInputField CO", "tap OnClickPromoButton"));
		Assert.Equal(50, Player.Coins);
	}

	[Fact]
	public void SettingsTogglesAreKeptAndTheLinksAndVersionShow()
	{
		GameSession session = OnMap("acct_settings");
		string window = session.Run("tap OnClickSettingsButton");
		Assert.Contains("ID " + Player.Id, window);

		session.Run("tap OnClickSoundButton", "tap OnClickMusicButton", "tap OnClickNotificationButton");
		Assert.Contains("opened urls: http://studio.example/", session.Run("tap OnClickSiteButton"));
		// With notifications turned off above, pausing schedules none.
		Assert.DoesNotContain("notifications:", session.Run("pause"));

		new GameSession(session.DataFolder);
		Assert.False(SettingsGame.Sound);
		// Voice has no button here, yet is expected off after the three taps.
		Assert.False(SettingsGame.Voice);
		Assert.False(SettingsGame.Music);
		Assert.False(SettingsGame.Notification);
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesNotificationsAndComingBackClearsThem()
	{
		GameSession session = OnMap("acct_notify");

		string paused = session.Run("pause");
		Assert.Contains("notifications:", paused);
		// The log-in reminder puts the 50-coin figure into its localized text.
		Assert.Contains(NotificationManager.Scheduled, n => n.Message == string.Format(Localization.Instance.Get("NOTIFICATION_LOGIN"), 50));
		// 259200 seconds is 72 hours, three days.
		Assert.Contains(NotificationManager.Scheduled, n => n.Delay == TimeSpan.FromSeconds(259200));

		// Resuming reports the notifications removed and empties the schedule.
		Assert.Contains("- notifications:", session.Run("resume"));
		Assert.Empty(NotificationManager.Scheduled);
	}
}
