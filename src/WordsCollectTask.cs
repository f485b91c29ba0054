/*
 * Tracks collected words against a limit; the description also passes lettersCount, so the
 * localized text gets the remaining word count as {0} and the letter count as {1}.
 */
using System;

[Serializable]
public class WordsCollectTask : LevelTask {
	public int		wordCollected;
	public int		wordLimit;
	public int		lettersCount;

	public WordsCollectTask () {
		TaskType = E_LevelTaskType.WordsCollect;
	}

	public override bool IsComplete () {
		if (wordCollected >= wordLimit) {
			return true;
		}
		return false;
	}

	public override void Reset () {
		wordCollected = 0;
	}

	public override string GetDescription () {
		// The remaining words choose the key: 1, 2–4, or 5 and more. For example, a limit of 3
		// with 1 collected gives 2 and the second key.
		int		count = wordLimit - wordCollected;

		if (IsComplete ()) {
			return Localization.Instance.Get ("TASK_COMPLETE");
		}
		else if (count == 1) {
			return string.Format (Localization.Instance.Get ("TASK_WORDS_COLLECT"), count, lettersCount);
		}
		else if (count < 5) {
			return string.Format (Localization.Instance.Get ("TASK_WORDS_COLLECT2"), count, lettersCount);
		}
		else {
			return string.Format (Localization.Instance.Get ("TASK_WORDS_COLLECT3"), count, lettersCount);
		}
	}
}
