/*
 * Checks the four boost buttons of the game screen: each test starts a new player, skips the intro
 * and jumps into a chosen level, then taps a boost and touches a chip while the host logs
 * verbosely. OnClickBoostButton takes an index, which these tests use as 0 Swap, 1 Break, 2 Remove
 * and 3 Find. A new player holds one of each, so one use leaves 0. SetLetters rewrites the board
 * to force Find's no-word and short-word cases.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The four boost buttons of the game screen, through the host on levels where they are unlocked:
/// 24 (Swap, Remove, Find; Break opens at 26), 27 and 30 (all four).
/// </summary>
public class BoostTests
{
	/// <summary>A new player past the intro cartoon, straight into the level; the game's log shown (design events).</summary>
	static GameSession Play(int level, bool findBoostLeft = true)
	{
		var session = new GameSession();
		// Thirty seconds lets the intro cartoon run out so its continue button shows.
		session.Run("wait 30");
		// Set before the continue tap, so the tap opens this level instead of level 1.
		LevelManager.Instance.CurrLevelIndex = level;
		if (!findBoostLeft)
			Player.BoostFind = 0;
		session.Run("tap OnClickContinueButton");
		// Turned on only after the boot, so the output holds just the level's own log, design
		// events included.
		Debug.unityLogger.logEnabled = true;
		session.Host.Verbose = true;
		return session;
	}

	/// <summary>Sets the letters of the board, rows given from row 6 down (letters the game reads from its chips).</summary>
	static void SetLetters(params string[] rows)
	{
		var grid = Object.FindObjectOfType<Grid>();
		// Row r of the input lands on board row 6 - r, so rows[0] is the top row; cells without a
		// letter chip keep what they hold.
		for (int r = 0; r < Grid.CELL_ROW; r++)
			for (int c = 0; c < Grid.CELL_COL; c++)
				if (grid.GetChipObject(c, 6 - r) is LetterChipObject letter)
					letter.LetterId = Wordbook.Instance.GetLetterId(rows[r][c]);
	}

	/// <summary>
	/// No word forms from these letters, so Find answers with a No words message.
	/// </summary>
	static readonly string[] NoWordBoard = { "qxzqxzq", "zqxzqxz", "xzqxzqx", "qxzqxzq", "zqxzqxz", "xzqxzqx", "qxzqxzq" };
	/// <summary>
	/// Row index 4 lands on board row 2 and holds the letters of TAX, a three-letter word that Find
	/// treats as short.
	/// </summary>
	static readonly string[] CatBoard = { "qxzqxzq", "zqxzqxz", "xzqxzqx", "qxzqxzq", "zqcatxz", "xzqxzqx", "qxzqxzq" };

	[Fact]
	public void SwapExchangesTwoTouchedChipsWithoutAStepAndSpendsOne()
	{
		var session = Play(27);
		// Swap takes two touches; the chips at 0,0 and 1,0 trade places, as row 0 of the output
		// shows.
		string output = session.Run("tap OnClickBoostButton 0", "touch 0,0", "touch 1,0");
		Assert.Contains("0 | n     e     l     e     e     b     o", output);
		// steps 0: the swap spends no step.
		Assert.Contains("level 27 (Play) score 0 stars at 50/100/150 steps 0", session.Look());
		Assert.Equal(0, Player.BoostSwap);
		Assert.Contains("uiBoosts 0/countText='0'", output);
		Assert.Contains("design event: boostUse:levelId_27:boostType_Swap", output);
	}

	[Fact]
	public void BreakTakesOneDegreeFromEveryFrozenLetterScoringOneEach()
	{
		var session = Play(30);
		// Break acts on the whole board from any touch; score 5 is five degrees removed at one
		// point each.
		string output = session.Run("tap OnClickBoostButton 1", "touch 3,3");
		Assert.Contains("score 5 ", output);
		Assert.DoesNotContain("*1", session.Look());
		Assert.Equal(0, Player.BoostBreak);
	}

	[Fact]
	public void RemoveDeletesTheTouchedChipScoringOne()
	{
		var session = Play(27);
		string output = session.Run("tap OnClickBoostButton 2", "touch 1,6");
		// The removed chip's cell, column 1 of row 6, gets a letter that cannot be predicted,
		// hence [a-z] there.
		Assert.Matches("6 \\| u     [a-z]     r     Blo   s     Blo   p", output);
		Assert.Contains("score 1 ", output);
		Assert.Equal(0, Player.BoostRemove);
	}

	[Fact]
	public void FindShowsAndHighlightsTheLongestWord()
	{
		var session = Play(27);
		string output = session.Run("tap OnClickBoostButton 3", "touch 3,3");
		// BORROWED has eight letters, and the eight cells below are where they sit on level 27's
		// board.
		Assert.Contains("uiWord/wordText='BORROWED'", output);
		var grid = Object.FindObjectOfType<Grid>();
		// spriteRenderer is private, so it is read by reflection to check the highlight colour.
		var renderer = typeof(ChipObject).GetField("spriteRenderer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		foreach (var cell in new[] { (5, 0), (6, 0), (6, 1), (6, 2), (5, 1), (5, 2), (5, 3), (4, 2) })
			Assert.Equal(Config.COLOR_LETTER_FIND, ((SpriteRenderer)renderer.GetValue(grid.GetChipObject(cell.Item1, cell.Item2))).color);
		Assert.Equal(0, Player.BoostFind);
	}

	[Fact]
	public void LockedBoostShowsItsLevelEmptyBoostOpensTheShopCancelUnselects()
	{
		var session = Play(24);
		string output = session.Run("tap OnClickBoostButton 1");
		Assert.Contains("window: BoostWindow messageText='Break opens at level 26.'", output);
		Assert.Contains("level 24 (Play)", session.Run("tap OnClickCloseButton"));

		Player.BoostSwap = 0;
		// With no Swap left, the button opens the shop instead of selecting the boost.
		Assert.Contains("window: ShopWindow", session.Run("tap OnClickBoostButton 0"));
		Assert.Contains("level 24 (Play)", session.Run("tap OnClickCloseButton"));

		session.Run("tap OnClickBoostButton 2");
		// Cancelling restores the button bar, so the touch that follows removes nothing and
		// BoostRemove stays 1.
		Assert.Contains("+ buttons: OnClickBoostButton 0..3, OnClickPauseButton", session.Run("tap OnClickCancelBoostButton"));
		session.Run("touch 3,3");
		Assert.Equal(1, Player.BoostRemove);
	}

	[Fact]
	public void FindWithoutAWordSpendsNothingAndAShortWordAsksFirst()
	{
		var session = Play(27);
		SetLetters(NoWordBoard);
		// With no word, Find shows a message and keeps its boost.
		Assert.Contains("titleText='No words'", session.Run("tap OnClickBoostButton 3", "touch 3,3"));
		session.Run("tap OnClickOkButton");
		Assert.Equal(1, Player.BoostFind);

		SetLetters(CatBoard);
		Assert.Contains("titleText='Short word'", session.Run("tap OnClickBoostButton 3", "touch 3,3"));
		// Only after OK does the short word show and the boost get spent.
		Assert.Contains("uiWord/wordText='TAX'", session.Run("tap OnClickOkButton"));
		Assert.Equal(0, Player.BoostFind);
	}

	[Fact]
	public void FindByVideoIsOfferedToANonPayerWithoutFindBoostsAndRewardsOnce()
	{
		var session = Play(27, findBoostLeft: false);
		SetLetters(CatBoard);
		// The video offer for Find shows within 185 seconds of play once no Find boost is left.
		Assert.Contains("OnClickBoostAdsButton", session.Run("wait 185"));
		string output = session.Run("tap OnClickBoostAdsButton", "tap OnClickOkButton");
		Assert.Contains("window: MessageWindow titleText='Short word'", output);
		// Single makes sure the video's design event is logged once, not once per window.
		Assert.Single(Regex.Matches(output, "design event: showAds:boostFind"));
		Assert.Contains("uiWord/wordText='TAX'", session.Run("tap OnClickOkButton"));
		Assert.Equal(0, Player.BoostFind);
	}
}
