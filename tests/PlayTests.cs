using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Playing levels through the host's GameScene.</summary>
public class PlayTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	/// <summary>Levels 1..index open, the program started again: on the map, that level, Play.</summary>
	static GameSession Level(int index)
	{
		GameSession session = GameSession.Restarted(index, index);
		session.Run("tap OnClickCloseButton", "tap OnClickCancelButton", "tap MapLevel " + index, "tap OnClickPlayButton");
		return session;
	}

	static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
	static ChipObject At(int c, int r) => ((Grid)typeof(GameController).GetField("grid", Any).GetValue(Game)).GetChipObject(c, r);
	static string Letter(int c, int r) => At(c, r) is LetterChipObject l ? Wordbook.Instance.Letters[l.LetterId] : At(c, r)?.ChipType.ToString();
	static IEnumerable<ChipObject> Chips() => Enumerable.Range(0, 49).Select(i => At(i % 7, i / 7));
	static string Board() => string.Concat(Enumerable.Range(0, 49).Select(i => Letter(i % 7, i / 7)));

	[Fact]
	public void WordsCountWhenInTheDictionaryAndLongEnough()
	{
		GameSession s = Level(8);
		// "dire" runs through a tile of limit 5: a real word, too short; no step.
		Assert.Contains("flew: '5 letters or more!'", s.Run("swipe 2,3 3,3 2,4 3,5"));
		Assert.Contains("(no change)", s.Run("swipe 6,0 6,1 6,2")); // not a word
		Assert.Contains("score 0 stars at 30/60/90 steps 0", s.Look());
		// "seedi", back onto the second-to-last tile: "seed" (limit 4) scores 16 and uses a step.
		string result = s.Run("swipe 1,1 2,1 2,2 2,3 3,3 2,3");
		Assert.Contains("flew: '16'", result);
		Assert.Contains("score 16 stars at 30/60/90 steps 1", result);
		Assert.Equal("i", Letter(3, 3));
		Assert.All(Enumerable.Range(0, Grid.CELL_COL), c => Assert.NotNull(At(c, 6)));
	}

	[Fact]
	public void ChipsRefillAsTheLevelSays()
	{
		// Level 1 adds none (and is never saved).
		GameSession s = new GameSession();
		s.Run("wait 30", "tap OnClickContinueButton", "tap OnClickCloseButton");
		s.Run("swipe 1,3 2,3 3,3 4,3 5,3");
		Assert.Contains("level 1 (Pause) score 25", s.Look());
		Assert.All(Enumerable.Range(1, 5), c => Assert.Null(At(c, 6)));
		Assert.False(File.Exists(Path.Combine(s.DataFolder, "save.bytes")));

		// Level 15 adds a row after each word, under the three letter rows.
		s = Level(15);
		s.Run("swipe 1,2 1,1 2,0");
		Assert.Equal(new[] { 4, 2, 3, 4, 4, 4, 4 }, Enumerable.Range(0, Grid.CELL_COL).Select(c => Enumerable.Range(0, Grid.CELL_ROW).Count(r => At(c, r) != null)));
	}

	[Fact]
	public void BonusesFireAndChainWithoutAStep()
	{
		GameSession s = Level(12);
		// "solar" (5 letters) leaves a bomb on its last cell, beside the row bonus.
		s.Run("swipe 3,2 2,3 2,2 1,2 0,1");
		Assert.Equal(E_BonusType.Bomb, ((BonusChipObject)At(0, 1)).BonusType);
		Assert.Contains("score 25 stars at 40/80/120 steps 1", s.Look());
		// The bomb hits 5 chips and the row bonus, which takes row 1: 6 + 6.
		s.Run("touch 0,1");
		Assert.Contains("score 37 stars at 40/80/120 steps 1", s.Look());
		Assert.All(Enumerable.Range(0, Grid.CELL_COL), c => Assert.IsType<LetterChipObject>(At(c, 1)));
	}

	[Fact]
	public void ParasitesSpreadAndTheSwirlTurns()
	{
		GameSession s = Level(29);
		// "pad" hits the parasite at (4,2); the block above (5,4) falls a row.
		s.Run("swipe 3,0 4,1 5,1");
		Assert.Contains("parasiteCount=2", s.Look());
		Assert.Equal("Block", Letter(5, 5));
		Assert.Equal(2, ((SwirlChipObject)At(1, 5)).CurrWaitStep);
		// "set" hits the one at (5,3); "new" removes none, so the one at (1,1) spreads.
		s.Run("swipe 4,1 5,2 6,1");
		Assert.Contains("parasiteCount=1", s.Look());
		s.Run("swipe 5,0 4,1 4,2");
		Assert.Contains("parasiteCount=2", s.Look());
		Assert.Equal("Parasite", Letter(2, 1));
		// The swirl's counter ran out: its ring (i o e l a k o t, clockwise) turned; it waits 3 again.
		Assert.Equal("tioelako", string.Concat(new[] { (0, 4), (0, 5), (0, 6), (1, 6), (2, 6), (2, 5), (2, 4), (1, 4) }.Select(p => Letter(p.Item1, p.Item2))));
		Assert.Equal(3, ((SwirlChipObject)At(1, 5)).CurrWaitStep);
	}

	[Fact]
	public void TheTaskCountsAndWins()
	{
		GameSession s = Level(7);
		s.Run("swipe 0,1 1,1 2,1", "swipe 4,2 5,2 6,2");
		Assert.Contains("isWordFinds=[True,True,False]", s.Look());
		Assert.Contains("uiTask/descriptionText='Find the word:\\n<color=#E05364>tree</color>'", s.Look());
		s.Run("swipe 0,3 1,3 2,3 3,4");
		Assert.Contains("level 7 (Win)", s.Look());
	}

	[Fact]
	public void ACompletedTaskBelowOneStarIsALoss()
	{
		GameSession s = Level(7);
		Level level = (Level)typeof(GameController).GetField("level", Any).GetValue(Game);
		level.scoreOneStar = level.scoreTwoStar = level.scoreThreeStar = 10000;
		s.Run("swipe 0,1 1,1 2,1", "swipe 4,2 5,2 6,2", "swipe 0,3 1,3 2,3 3,4", "wait 40");
		Assert.Contains("window: LossWindow", s.Look());
		Assert.Equal(0, LevelManager.Instance.GetLevel(7).Stars);
	}

	[Fact]
	public void AWinPaysStepsStarsEnergyAndGift()
	{
		GameSession s = Level(10);
		int swaps = Player.BoostSwap;
		s.Run("swipe 1,1 2,1 3,1 4,1", "swipe 2,3 3,3 4,3 5,3", "wait 20");
		// 32 for the words, 23 steps left at 25 each.
		Assert.Contains("window: WinWindow scoreText='Score: 607'", s.Look());
		Assert.Equal(3, Player.Energy);
		Assert.Equal(3, LevelManager.Instance.GetLevel(10).Stars);
		Assert.Equal(607, LevelManager.Instance.GetLevel(10).BestScore);
		Assert.Equal(swaps + 1, Player.BoostSwap);
		// Restart asks first (a life is left).
		Assert.Contains("titleText='Restart?'", s.Run("tap OnClickRestartButton"));
		Assert.Contains("level 10 (Play) score 0", s.Run("tap OnClickOkButton"));
		// A second win gives neither energy nor gift; on the map the next level is open and the gift
		// won first is shown once.
		s.Run("swipe 1,1 2,1 3,1 4,1", "swipe 2,3 3,3 4,3 5,3", "wait 20");
		Assert.Equal(2, Player.Energy);
		Assert.Equal(swaps + 1, Player.BoostSwap);
		string map = s.Run("tap OnClickMapButton");
		Assert.Contains("+ window: PrizeWindow", map);
		Assert.Contains(" 10*** 11 12# ", map);
		s.Run("tap OnClickExitButton");
		Assert.Equal(E_LevelGiftType.None, LevelManager.Instance.LevelGiftType);
	}

	/// <summary>Plays the longest word on the board (found by the game's own search).</summary>
	static string PlayLongestWord(GameSession s)
	{
		var word = (KeyValuePair<string, List<Pos2>>)typeof(GameController).GetMethod("FindLongWord", Any).Invoke(Game, null);
		return s.Run("swipe " + string.Join(" ", word.Value.Select(p => p.x + "," + p.y)));
	}

	[Fact]
	public void OutOfStepsOrRowsAContinueIsSoldOrTheLevelLost()
	{
		GameSession s = Level(7);
		Player.Coins = 15;
		for (int i = 0; i < 15; i++)
			PlayLongestWord(s);
		Assert.Contains("StepsWindow bodyText='Out of moves! Get 2 more moves for 15 coins?'", s.Look());
		Assert.Contains("steps 13", s.Run("tap OnClickOkButton"));
		Assert.Equal(0, Player.Coins);
		PlayLongestWord(s);
		PlayLongestWord(s);
		Assert.Contains("Get 2 more moves for 30 coins?", s.Look());
		// Short of coins: the shop; closed, the offer is back; Cancel ends in the loss window.
		Assert.Contains("window: ShopWindow", s.Run("tap OnClickOkButton"));
		s.Run("tap OnClickCloseButton");
		Assert.Contains("LossWindow titleText='Level failed'", s.Run("tap OnClickCancelButton"));
		Assert.Contains("+ scenes: MainScene+MapScene", s.Run("tap OnClickMapButton"));

		// Level 24, new letters drawn from seed 2 (a vowel turn first): the last of four words leaves a
		// bomb in row 6 and raises column 6 to row 7; two rows go for 15 coins, the bomb hits its neighbours.
		s = Level(24);
		Player.Coins = 15;
		typeof(Wordbook).GetField("isGlasTurn", Any).SetValue(Wordbook.Instance, false);
		EngineHost.SetRandomSeed(2);
		s.Run("swipe 1,0 2,0 1,1", "swipe 0,0 1,1 1,0", "swipe 1,0 2,1 3,2", "swipe 3,5 3,4 4,4 5,5 6,6");
		Assert.Contains("RowsWindow bodyText='The letters reached the top! Remove 2 rows for 15 coins?'", s.Look());
		Assert.IsType<BonusChipObject>(At(6, 6));
		s.Run("tap OnClickOkButton", "wait 2");
		Assert.Contains("level 24 (Play) score 55", s.Look());
		Assert.All(new[] { At(6, 6), At(5, 6), At(5, 5), At(6, 5) }, Assert.Null);
	}

	[Fact]
	public void ThePauseMenu()
	{
		GameSession s = Level(16);
		Player.Coins = 30;
		Assert.Contains("PauseWindow titleText='Level 16' hintButton/Text='Buy hint'", s.Run("tap OnClickPauseButton"));
		Assert.Contains("level 16 (Play)", s.Run("tap OnClickResumeButton"));
		// "planet" (six letters) picks the first flower; then "garden".
		s.Run("swipe 0,1 1,1 2,1 3,1 4,1 5,1");
		Assert.Contains("uiTask/descriptionText='Pick 2 flowers'", s.Look());
		Assert.False(((LetterChipObject)At(1, 4)).Flower);
		// The hint is bought with 30 coins, then shown at once and later for free.
		s.Run("tap OnClickPauseButton");
		Assert.Contains("titleText='Hint' messageText='Read the second row", s.Run("tap OnClickHintButton"));
		Assert.Equal(0, Player.Coins);
		Assert.Contains("hintButton/Text='Hint'", s.Run("tap OnClickOkButton"));
		s.Run("tap OnClickRestartButton");
		Assert.Contains("level 16 (Play) score 0", s.Run("tap OnClickOkButton"));
		s.Run("tap OnClickPauseButton");
		Assert.Contains("titleText='Leave the level?'", s.Run("tap OnClickMapButton"));
		Assert.Contains("+ scenes: MainScene+MapScene", s.Run("tap OnClickOkButton"));
	}

	[Fact]
	public void PauseGatesRestartByEnergyAndUndoByCoins()
	{
		GameSession s = Level(7);
		s.Run("swipe 0,1 1,1 2,1", "swipe 4,2 5,2 6,2", "tap OnClickPauseButton");
		// Undo Cancel goes back to the pause window; short of coins the shop opens.
		s.Run("tap OnClickUndoButton", "tap OnClickCancelButton");
		Assert.Contains("window: PauseWindow titleText='Level 7'", s.Look());
		Assert.Contains("window: ShopWindow", s.Run("tap OnClickUndoButton", "tap OnClickOkButton"));
		s.Run("tap OnClickCloseButton", "tap OnClickCancelButton");
		// No energy: the energy window; unlimited energy: at once.
		Player.Energy = 0;
		Assert.Contains("window: EnergyWindow", s.Run("tap OnClickRestartButton"));
		s.Run("tap OnClickCloseButton");
		Player.IsEnergyInfinity = true;
		Assert.Contains("level 7 (Play) score 0", s.Run("tap OnClickRestartButton"));
	}

	[Fact]
	public void MovesAreSavedResumedAndUndoneOnce()
	{
		GameSession s = Level(7);
		Player.Coins = 20;
		s.Run("swipe 0,1 1,1 2,1", "swipe 4,2 5,2 6,2");
		PlayerPrefs.Save();
		string board = Board();
		s = new GameSession(s.DataFolder);
		Assert.Contains("level 7 (Play) score 18 stars at 30/60/90 steps 2", s.Look());
		Assert.Equal(board, Board());
		s.Run("tap OnClickPauseButton", "tap OnClickUndoButton");
		Assert.Contains("score 9 stars at 30/60/90 steps 1", s.Run("tap OnClickOkButton"));
		Assert.Contains("isWordFinds=[True,False,False]", s.Look());
		Assert.DoesNotContain("OnClickUndoButton", s.Run("tap OnClickPauseButton"));
	}

	[Fact]
	public void LettersAreAlwaysDrawnAndPraiseAndBonusSoundRight()
	{
		GameSession s = Level(8);
		Assert.DoesNotContain(-1, Enumerable.Range(0, 20000).Select(i => Wordbook.Instance.RandomLetterId()));
		int played = EngineHost.PlayedAudio.Count;
		Assert.Contains("flew: '49' 'Excellent!'", s.Run("swipe 2,3 3,3 4,3 5,4 5,5 5,6 4,5"));
		List<string> sounds = EngineHost.PlayedAudio.Skip(played).ToList();
		Assert.Single(sounds, "Bonus_Create");
		Assert.Contains("Other_Excellent", sounds);
		Assert.Contains(Chips(), c => c is BonusChipObject b && b.BonusType == E_BonusType.Firework);
	}

	[Fact]
	public void ANewGridForgetsTheFoundWord()
	{
		GameSession s = Level(27);
		Player.BoostFind = 2;
		s.Run("tap OnClickBoostButton 3", "touch 3,3", "tap OnClickPauseButton", "tap OnClickRestartButton", "tap OnClickOkButton");
		Assert.Equal(1, Player.BoostFind);
		Assert.Contains("uiWord/wordText='BORROWED'", s.Run("tap OnClickBoostButton 3", "touch 3,3"));
		Assert.Equal(0, Player.BoostFind);
	}

	[Fact]
	public void LayersTakeAHitEachAnchorsLeaveEqualLettersReroll()
	{
		// "light" between two locked rows: every lock loses its one degree, the letters stay.
		GameSession s = Level(23);
		s.Run("tap OnClickCloseButton", "swipe 1,1 2,1 3,1 4,1 5,1");
		Assert.All(Enumerable.Range(1, 5), c => Assert.Equal(0, ((LetterChipObject)At(c, 0)).LockedDegree));

		// Level 30: the frozen r of "warm" thaws and stays; "nor" brings the anchor to row 0.
		s = Level(30);
		s.Run("swipe 1,5 0,5 1,4 0,3", "swipe 1,3 2,2 1,1 1,0");
		Assert.Equal("r", Letter(1, 0));
		Assert.Equal(0, ((LetterChipObject)At(1, 0)).FreezeDegree);
		Assert.Contains("anchorCollected=1", s.Run("swipe 1,1 2,0 1,0"));
		Assert.Contains("uiTask/descriptionText='Bring 1 anchor down'", s.Look());

		// Level 19: four p's are drawn again, for no step.
		s = Level(19);
		s.Run("swipe 0,5 1,4 0,3 1,2");
		Assert.Contains("score 0 stars at 30/60/90 steps 0", s.Look());
		Assert.NotEqual("pppp", Letter(0, 5) + Letter(1, 4) + Letter(0, 3) + Letter(1, 2));
	}

	[Fact]
	public void EnergyLettersChargeBatteries()
	{
		// Level 13 (its tutorial asks for "star"): four energy letters fill the empty battery.
		GameSession s = Level(13);
		Assert.Contains("uiTask/descriptionText='Charge 2 batteries'", s.Look());
		s.Run("tap OnClickCloseButton", "touch 0,0", "swipe 1,4 1,3 2,3 3,3");
		Assert.Contains("uiTask/descriptionText='Charge 1 battery'", s.Look());
		Assert.Single(Chips(), c => c is BatteryChipObject);
	}
}
