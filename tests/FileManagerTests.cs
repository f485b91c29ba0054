using System;
using System.IO;
using Xunit;

public class FileManagerTests
{
	[Fact]
	public void LevelRoundTrips()
	{
		Level level = new Level(7);
		level.score = 120;
		level.steps = 3;
		level.scoreOneStar = 100;
		level.hint = "hint";
		level.rule = new StepsRule { stepsLimit = 25, LevelAddChipsType = E_LevelAddChipsType.RowStep };
		level.task = new WordsCollectTask { wordLimit = 4, lettersCount = 5 };
		level.chips = new ChipBase[7, 7];
		level.chips[0, 0] = new LetterChipBase { letterId = 3, freezeDegree = 2 };
		level.chips[1, 2] = new BonusChipBase { bonusType = (E_BonusType)1 };
		level.chips[6, 5] = new SwirlChipBase { waitStep = 2, currWaitStep = 1 };
		level.chips[3, 3] = new BlockChipBase();

		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "level.bytes");
		FileManager.Serialize(level, path);
		Level read = FileManager.Deserialize<Level>(path);
		Level readFromBytes = FileManager.Deserialize<Level>(File.ReadAllBytes(path));
		FileManager.Delete(path);

		Assert.False(FileManager.Exists(path));
		Assert.Equal(7, readFromBytes.index);
		Assert.Equal(7, read.index);
		Assert.Equal(120, (int)read.score);
		Assert.Equal(3, (int)read.steps);
		Assert.Equal(100, read.scoreOneStar);
		Assert.Equal("hint", read.hint);

		StepsRule rule = Assert.IsType<StepsRule>(read.rule);
		Assert.Equal(E_LevelRuleType.Steps, rule.RuleType);
		Assert.Equal(E_LevelAddChipsType.RowStep, rule.LevelAddChipsType);
		Assert.Equal(25, rule.stepsLimit);

		WordsCollectTask task = Assert.IsType<WordsCollectTask>(read.task);
		Assert.Equal(E_LevelTaskType.WordsCollect, task.TaskType);
		Assert.Equal(4, task.wordLimit);
		Assert.Equal(5, task.lettersCount);

		Assert.Equal(7, read.chips.GetLength(0));
		Assert.Equal(7, read.chips.GetLength(1));
		LetterChipBase letter = Assert.IsType<LetterChipBase>(read.chips[0, 0]);
		Assert.Equal(E_ChipType.Letter, letter.ChipType);
		Assert.Equal(3, letter.letterId);
		Assert.Equal(2, letter.freezeDegree);
		Assert.Equal((E_BonusType)1, Assert.IsType<BonusChipBase>(read.chips[1, 2]).bonusType);
		SwirlChipBase swirl = Assert.IsType<SwirlChipBase>(read.chips[6, 5]);
		Assert.Equal(E_ChipType.Swirl, swirl.ChipType);
		Assert.Equal(2, swirl.waitStep);
		Assert.Equal(1, swirl.currWaitStep);
		Assert.Equal(E_ChipType.Block, Assert.IsType<BlockChipBase>(read.chips[3, 3]).ChipType);
		Assert.Null(read.chips[2, 1]);
	}
}
