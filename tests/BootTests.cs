/*
 * Boots a new player from LoaderScene through pack loading, sign-in, the store and the intro
 * cartoon into level 1, and checks that a second start with level 2 open skips sign-in and opens
 * the map.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void NewPlayerBootsThroughTheIntroCartoonToLevelOne()
	{
		GameSession session = new GameSession();
		// The pack number runs from 1 to 3 and the percentage varies with progress, so both are
		// matched loosely.
		Assert.Matches("loader: statusText='Loading pack [1-3] of 3: [0-9]+%'", session.BootOutput);
		Assert.Contains("loader: statusText='Signing in...'", session.BootOutput);
		Assert.Contains("loader: statusText='Opening the shop...'", session.BootOutput);
		Assert.True(Player.Id > 0);
		Assert.True(SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized());
		Assert.Contains("scenes: MainScene+CartoonScene", session.BootOutput);

		// Twelve seconds play the cartoon until both slides and the continue button show.
		string cartoon = session.Run("wait 12");
		Assert.Contains("uiSlides 1/text='One night a storm blew through and scattered every word.' uiSlides 2/text='Help us put the words back together!'", cartoon);
		Assert.Contains("OnClickContinueButton", cartoon);
		string level = session.Run("tap OnClickContinueButton");
		Assert.Contains("+ window: ManWindow messageText='Hi! Let's make words.", level);

		string look = session.Look();
		Assert.Contains("level 1 (Pause) score 0 stars at 20/50/80 steps 0 rule Steps stepsLimit=20", look);
		Assert.Contains("task: WordsCollect 'Make 4 words of 3+ letters'", look);
		Assert.Contains("3 | h     h     o     u     s     e     a", look);
		Assert.Contains("uiSteps/text='20'", look);
	}

	[Fact]
	public void SecondStartWithLevelTwoOpenOpensTheMap()
	{
		// Restarted(2, 1) saves levels 1 and 2 open with level 1 at three stars, which the map
		// line shows along with level 3 locked.
		GameSession session = GameSession.Restarted(2, 1);
		Assert.DoesNotContain("Signing in", session.BootOutput);
		Assert.Contains("scenes: MainScene+MapScene", session.BootOutput);
		Assert.Contains("map levels (# locked, * stars): 1*** 2 3#", session.BootOutput);
	}
}
