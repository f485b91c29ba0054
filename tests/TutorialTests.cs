/*
 * Each test drives a GameSession with scripted commands (tap, swipe, touch, wait) and checks the
 * text it prints back. It also reads the TutorialController's IsComplete flag, either from a new
 * session at level 1 or from one restarted at level n and opened from the map. Each test plays a
 * tutorial through and checks what follows: the win window, further play, or a cartoon scene
 * before the map.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
	/// <summary>A player whose levels up to n are open, started again and playing level n from the map.</summary>
	static GameSession AtLevel(int n)
	{
		GameSession session = GameSession.Restarted(n, n);
		session.Run("tap OnClickCloseButton", "tap MapLevel " + n, "tap OnClickPlayButton");
		return session;
	}

	/// <summary>
	/// Takes the first TutorialController in the scene; with none loaded, FindObjectOfType returns
	/// null and reading IsComplete throws.
	/// </summary>
	static bool TutorialComplete() => Object.FindObjectOfType<TutorialController>().IsComplete;

	[Fact]
	public void LevelOneTutorialRunsToItsEnd()
	{
		GameSession session = new GameSession();
		// A new session opens on level 1. The waits give each tutorial step time to appear before
		// its pointer or text is checked.
		session.Run("wait 12", "tap OnClickContinueButton");
		Assert.Contains("~ pointer: 1,3 2,3 3,3 4,3 5,3", session.Run("wait 4"));
		string output = session.Run("swipe 1,3 2,3 3,3 4,3 5,3", "wait 5");
		Assert.Contains("Well done! A word can turn corners.", output);
		Assert.Contains("3 | Fix   h     o     u     s     Fix   Fix", output);
		Assert.Contains("~ pointer: 1,3 2,3 3,3 4,3 5,2", output);
		output = session.Run("swipe 1,3 2,3 3,3 4,3 5,2", "wait 3", "swipe 2,3 3,3 4,3", "wait 4");
		Assert.Contains("A word needs three letters or more.", output);
		Assert.Contains("Up here is your task.", output);
		// A pointer in parentheses is a screen position, not board cells; here it marks the task,
		// and the touch below moves the tutorial on.
		Assert.Contains("~ pointer: (0,313)", output);
		output = session.Run("touch 0,0", "wait 4");
		Assert.Contains("Letters join in any direction", output);
		Assert.Contains("~ pointer: 2,3 3,3 3,4 4,3 3,2", output);
		// The tutorial stays incomplete until the last pointed word is played.
		Assert.False(TutorialComplete());

		Assert.Contains("task: WordsCollect 'Task complete!' wordCollected=4", session.Run("swipe 2,3 3,3 3,4 4,3 3,2"));
		Assert.True(TutorialComplete());
		Assert.Contains("+ window: WinWindow", session.Run("wait 20"));
	}

	[Fact]
	public void LevelFiveTutorialSwapsWithTheBoostAndGoesOnPlaying()
	{
		GameSession session = AtLevel(5);
		Assert.Contains("Tap the Swap boost.", session.Look());
		Assert.Contains("~ pointer: (-194,-319)", session.Run("wait 5"));
		// Each OnClickButton tap takes the step the tutorial points at, and the wait lets the next
		// step show.
		Assert.Contains("Tap the first letter you want to move.", session.Run("tap OnClickButton", "wait 5"));
		session.Run("tap OnClickButton", "wait 5");
		string output = session.Run("tap OnClickButton", "wait 5");
		Assert.Contains("3 | s     r     w     o     n     i     w", output);
		Assert.Contains("2 | r     c     a     i     t     u     p", output);
		Assert.Contains("~ pointer: 1,3 2,2 3,2 4,3 4,4 3,3 2,3", output);
		Assert.Equal(1, Player.BoostSwap);

		Assert.Contains("score 49", session.Run("swipe 1,3 2,2 3,2 4,3 4,4 3,3 2,3", "wait 2"));
		Assert.True(TutorialComplete());
		Assert.Contains("(Play)", session.Look());
	}

	[Fact]
	public void LevelTwentyEightNarratorDoesNotCollectTheWordTwice()
	{
		GameSession session = AtLevel(28);
		string output = session.Run("wait 5", "swipe 2,1 2,0 3,1 4,1", "wait 5");
		Assert.Contains("See? After your move the chips around the whirl moved one place.", output);
		string look = session.Look();
		// The trailing spaces keep "steps 1" and "wordCollected=1" from also matching 10 or more.
		Assert.Contains("steps 1 ", look);
		Assert.Contains("wordCollected=1 ", look);
		Assert.True(TutorialComplete());
	}

	/// <summary>The intro cartoon is seen by BootTests; this is the one after level 12, on the way to the map.</summary>
	[Fact]
	public void CartoonAfterLevelTwelveGoesOnToTheMap()
	{
		GameSession session = AtLevel(12);
		GameController game = Object.FindObjectOfType<GameController>();
		// The level field is read by reflection and its task's count set to 7, so one swipe
		// finishes the task; the cast throws unless level 12's task is a WordsCollectTask.
		Level level = (Level)typeof(GameController).GetField("level", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(game);
		((WordsCollectTask)level.task).wordCollected = 7;
		Assert.Contains("+ window: WinWindow", session.Run("wait 3", "swipe 0,5 1,4 2,5 3,5 3,4 2,4", "wait 40"));

		string cartoon = session.Run("tap OnClickMapButton");
		Assert.Contains("+ scenes: MainScene+CartoonScene", cartoon);
		Assert.Contains("You saved the first village!", cartoon);
		cartoon = session.Run("wait 12");
		Assert.Contains("uiSlides 2/text='Let's follow it!'", cartoon);
		Assert.Contains("+ buttons: OnClickContinueButton", cartoon);
		string map = session.Run("tap OnClickContinueButton");
		Assert.Contains("+ scenes: MainScene+MapScene", map);
		// After the cartoon, the map shows level 12 with at least one star.
		Assert.Contains(" 12*", map);
	}
}
